/*
 * Runs a modal dialog for choosing which commands fill six toolbar slots. The picker list shows
 * every command whose value carries all the toolbar prefix bits and whose feature flag is on,
 * sorted by translated name. The slots are loaded from stored settings. Pressing on a list item
 * records the command and the position, and moving past the system drag distance starts a drag
 * that a slot accepts on drop. The two mouse fields are shared drag state that the press, release
 * and move handlers set and clear, and the OK handler persists the slots.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Photooptimizer.classes;
using Ash_Lang2.Interop;
using Common;
using Photooptimizer.Interop.classes;
using System.Collections.Generic;


namespace Photooptimizer {

    public partial class toolbarEditor : ChromelessWindow {

        /// <summary>
        /// Position of the last left press on the list, relative to the window root. X = -1 means
        /// no press is pending, so moves are ignored.
        /// </summary>
        private System.Windows.Point m_MouseDownPoint;
        /// <summary>
        /// Command under the last press. It is none when the press was not on an item or has been
        /// released, and then no drag can start.
        /// </summary>
        private MainCommands m_MouseDownMainCommand;

        private menuItemSmall[] m_MenuItems;
        public toolbarEditor() {
            InitializeComponent();
            this.Owner = MainWindow.Instance;

            // The array length sets both the number of slots built and the number of stored keys
            // read and written, from suffix 0 to 5.
            m_MenuItems = new menuItemSmall[6];
            Init();
            ResizeBorderSize = 17;
        }
        public void HandleShowModal() {
            // Clears any drag state left from an earlier showing, so a stale press cannot start a
            // drag.
            m_MouseDownPoint.X = -1;
            m_MouseDownMainCommand = MainCommands.none;
            FillList();
            InitItemCommands();
            // Blocks until one of the close paths calls Close.
            ShowDialog();
        }
        /// <summary>
        /// Gives a filled slot a one-entry Remove menu whose Tag holds the slot itself, so the
        /// shared click handler knows which slot to clear. An empty slot gets no menu. Call it
        /// after every change to a slot's command, or the menu goes out of step with the slot.
        /// </summary>
        private void UpdateItemContextMenu(menuItemSmall item) {
            MainCommands mc = item.MainCommand;
            if (mc == MainCommands.usertoolsnone) {
                item.ContextMenu = null;
                return;
            }
            ContextMenu cm = new ContextMenu();
            MenuItem mi = new MenuItem();
            mi.Header = Lang._("Photooptimizer.ToolbarEditor.RemoveItem", "Remove");
            mi.Click += new System.Windows.RoutedEventHandler(subitem_Click);
            mi.Tag = item;
            cm.Items.Add(mi);
            item.ContextMenu = cm;
        }
        private void subitem_Click(object sender, System.Windows.RoutedEventArgs e) {
            MenuItem mi = sender as MenuItem;
            menuItemSmall item = (menuItemSmall)mi.Tag;
            // Empties the slot. Running UpdateItemContextMenu again then drops the menu, because
            // the slot now holds usertoolsnone.
            item.MainCommand = MainCommands.usertoolsnone;
            UpdateItemContextMenu(item);
        }

        private void InitItemCommands() {
            // init menuItemSmall with the stored settings
            PoApp.AppFeatures features = PoApp.Instance.Features;
            for (int i = 0; i < m_MenuItems.Count(); i++) {
                menuItemSmall mi = new menuItemSmall(false);
                // The stored 64-bit value is passed through GetValidMainCommand, as the main
                // toolbar reads it. A missing key falls back to the per-slot default tool.
                mi.MainCommand = Globals.GetValidMainCommand(MainWindow.Instance.LoadInt64(Globals.REG_BUTTONCOMMAND_PREF + i.ToString(), (long)Globals.GetDefaultUserTool(i, features)));
                // Each slot is a drop target. DragEnter rejects foreign data, and Drop assigns the
                // dragged command.
                mi.AllowDrop = true;
                mi.DragEnter += new DragEventHandler(menuItemSmall_DragEnter);
                mi.Drop += new DragEventHandler(menuItemSmall_Drop);
                UpdateItemContextMenu(mi);
                // Only slots after the first get a 2-unit left gap, so the row starts flush.
                if (i != 0) {
                    mi.Margin = new System.Windows.Thickness(2, 0, 0, 0);
                }
                m_MenuItems[i] = mi;
                this.PreviewButtonPanel.Children.Add(mi);
            }
        }
        /// <summary>
        /// Comparison for the list sort that compares translated captions with string.CompareTo,
        /// which is culture-sensitive. The resulting order therefore depends on the current
        /// language and its translations.
        /// </summary>
        private static int _sortAlphanumeric(MainCommands a, MainCommands b) {
            string textA = Globals.GetCommandTranslation(a);
            string textB = Globals.GetCommandTranslation(b);
            return textA.CompareTo(textB);
        }
        /// <summary>
        /// Maps each gated command to the feature flag that enables it, where a nonzero flag means
        /// enabled. Any command not listed here is always allowed.
        /// </summary>
        private bool isCommandAllowed(MainCommands command, PoApp.AppFeatures features) {
            switch (command) {
                case MainCommands.image_overlay:
                    return features.bEnableEffectOverlays != 0;
                case MainCommands.autoreducenoise:
                    return features.bEnableColorEffects != 0;
                case MainCommands.autogamma:
                    return features.bEnableColorEffects != 0;
                case MainCommands.autolevel:
                    return features.bEnableColorEffects != 0;
                case MainCommands.swirl:
                    return features.bEnableColorEffects != 0;
                case MainCommands.charcoal:
                    return features.bEnableColorEffects != 0;
                case MainCommands.autodespeckle:
                    return features.bEnableColorEffects != 0;
                case MainCommands.emboss:
                    return features.bEnableColorEffects != 0;
                case MainCommands.oilpaint:
                    return features.bEnableColorEffects != 0;
                case MainCommands.sketch:
                    return features.bEnableColorEffects != 0;
                case MainCommands.posterize:
                    return features.bEnableColorEffects != 0;
                case MainCommands.shade:
                    return features.bEnableColorEffects != 0;
                case MainCommands.thresholdadaptive:
                    return features.bEnableColorEffects != 0;
                case MainCommands.shear:
                    return features.bEnableColorEffects != 0;
                case MainCommands.solarize:
                    return features.bEnableColorEffects != 0;
                case MainCommands.spread:
                    return features.bEnableColorEffects != 0;
                case MainCommands.threshold:
                    return features.bEnableColorEffects != 0;
                case MainCommands.wave:
                    return features.bEnableColorEffects != 0;
                case MainCommands.blueshift:
                    return features.bEnableColorEffects != 0;
                case MainCommands.autocontrast:
                    return features.bEnableColorEffects != 0;
                case MainCommands.autosharpen:
                    return features.bEnableColorEffects != 0;
                case MainCommands.bluradaptive:
                    return features.bEnableColorEffects != 0;
                case MainCommands.blurmotion:
                    return features.bEnableColorEffects != 0;
                case MainCommands.sharpenadaptive:
                    return features.bEnableColorEffects != 0;
                case MainCommands.bleaching_tooth:
                    return features.bEnableFaceEffects != 0;
                case MainCommands.clonearea:
                    return features.bEnableFaceEffects != 0;
                case MainCommands.removespot:
                    return features.bEnableFaceEffects != 0;
                case MainCommands.image_frame:
                    return features.bEnableEffectOverlays != 0; 
                case MainCommands.mn_eff_artistic:
                    return features.bEnableColorEffects != 0;
                case MainCommands.mn_eff_distort:
                    return features.bEnableColorEffects != 0;
                case MainCommands.ashwebupload:
                    return features.bEnableAshWebUpload != 0;
                default:
                    return true;
            }
        }

        private void FillList() { // must call after language.init();
            PoApp.AppFeatures features = PoApp.Instance.Features;
            Itemlist.Items.Clear();
            var values = Enum.GetValues(typeof(MainCommands));
            List<MainCommands> sorted = new List<MainCommands>();
            // filter
            foreach (MainCommands command in values) {
                // A command passes only if every bit of toolbarAllowedPrefix is set in its value,
                // so lacking even one of those bits excludes it. It must then also pass the
                // feature check.
                if (((ulong)command & Globals.toolbarAllowedPrefix) == Globals.toolbarAllowedPrefix && isCommandAllowed(command, features)) {
                    sorted.Add(command);
                }
            }
            // sort
            sorted.Sort(_sortAlphanumeric);
            // add to list
            listBoxItem li;
            foreach (MainCommands command in sorted) {
                li = new listBoxItem();
                li.MainCommand = command;
                // These item handlers record which command is pressed. The list-level preview
                // handler records where, and a drag needs both values.
                li.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Item_PreviewMouseDown);
                li.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(Item_PreviewMouseUp);
                li.Width = 300d;
                Itemlist.Items.Add(li);
            }
        }
        private void Item_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Preview events tunnel from the list down to the item, so the list has already stored
            // the press position by the time this runs. A press on empty list space leaves the
            // command at none.
            m_MouseDownMainCommand = (sender as listBoxItem).MainCommand;
        }
        private void Item_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            m_MouseDownMainCommand = MainCommands.none;
        }
        // DragDrop
        private void Itemlist_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            m_MouseDownPoint = e.GetPosition(null);
        }
        private void Itemlist_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Releasing clears both values, so moving afterwards, even over items, cannot start a
            // drag.
            m_MouseDownMainCommand = MainCommands.none;
            m_MouseDownPoint.X = -1;

        }
        private void StartDrag(MouseEventArgs e) {
            this.Cursor = Cursors.Hand;
            listBoxItem li = new listBoxItem(); // always new
            li.MainCommand = m_MouseDownMainCommand;
            // The payload is a new listBoxItem carrying only the command, under a private format
            // name. Drop looks for that same name.
            var dataObject = new DataObject("pos_listBoxItem_drag", li);
            DragDrop.DoDragDrop(li, dataObject, DragDropEffects.Move);
            // DoDragDrop returns when the drag ends, on a slot or anywhere else.
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Starts a drag only while a press on an item is pending and the pointer has moved far
        /// enough from it.
        /// </summary>
        private void Itemlist_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            // be careful with event since this event fires when you simply move mouse over a listBoxItem!
            if (m_MouseDownPoint.X < 0 || m_MouseDownMainCommand == MainCommands.none) {
                return;
            }
            Point mousePos = e.GetPosition(null);
            Vector diff = m_MouseDownPoint - mousePos;

            // diff.Length is the straight-line distance, checked against the horizontal threshold
            // alone. For example, a press at (10,10) and a move to (13,14) give a length of 5, and
            // the drag starts if 5 exceeds the system minimum.
            if (diff.Length > SystemParameters.MinimumHorizontalDragDistance) {
                StartDrag(e);
                // StartDrag has returned, so the drag is over. Clearing the state stops further
                // moves with the button still held from starting a second drag.
                m_MouseDownPoint.X = -1;
                m_MouseDownMainCommand = MainCommands.none;
            }
        }
        private void menuItemSmall_DragEnter(object sender, DragEventArgs e) {
            if (!e.Data.GetDataPresent("pos_listBoxItem_drag")) {
                // Marks foreign data as not droppable. Data in the private format keeps the
                // effects the drag offered.
                e.Effects = DragDropEffects.None;
            }
        }
        private void menuItemSmall_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent("pos_listBoxItem_drag")) {
                listBoxItem droppedData = e.Data.GetData("pos_listBoxItem_drag") as listBoxItem;
                // A none payload leaves the slot unchanged.
                if (droppedData.MainCommand != MainCommands.none) {
                    menuItemSmall target = sender as menuItemSmall;
                    // Other slots are not checked, so the same command can occupy several slots.
                    target.MainCommand = droppedData.MainCommand;
                    UpdateItemContextMenu(target);
                }
            }
            // Restores the hand cursor set in StartDrag. This only runs when the drop lands on a
            // slot; StartDrag restores it for a drag that ends elsewhere.
            this.Cursor = Cursors.Arrow;
        }

        private void ImageButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void OnOkButtonClick(object sender, EventArgs e) {
            // Slot i is written to the prefix key plus i, the same key InitItemCommands and the
            // main toolbar read, with all 64 bits of the command. Closing by Cancel or the close
            // button writes nothing, so edits are discarded.
            for (int i = 0; i < m_MenuItems.Count(); i++) {
                // The cast to long keeps the full 64-bit command value for the stored setting.
                MainWindow.Instance.StoreInt64(Globals.REG_BUTTONCOMMAND_PREF + i.ToString(), (long)m_MenuItems[i].MainCommand);
            }
            this.Close();
        }

        private void OnCancelButtonClick(object sender, EventArgs e) {
            this.Close();
        }

        private void ImageButtonHelp_Click(object sender, EventArgs e) {
            // Opens the help page for the toolbar through the main window.
            MainWindow.Instance.ShowHelp(Globals.HelpIDToolbar);
        }
    }
}
