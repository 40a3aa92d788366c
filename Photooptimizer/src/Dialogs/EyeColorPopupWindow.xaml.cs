using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Common;
using Photooptimizer.classes;

namespace Photooptimizer.Dialogs
{
    /// <summary>
    /// Interaction logic for EyeColorPopupWindow.xaml
    /// </summary>
    public partial class EyeColorPopupWindow : ChromelessWindow, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Guards onEndRotateAction so it is sent once per dialog run: every button sets it before
        /// Close, and Window_Closed sends a cancel only when it is still false.
        /// </summary>
        bool m_bEndActionSent;
        Photooptimizer.Interop.classes.ILiveEyeColorActionHandler m_LiveEyeColorActionHandler;
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        // this is the actual var that saves the color, C# internal type is System.Drawing.Color
        /// </summary>
        private System.Drawing.Color m_Color;

        #endregion

        #region Construction

        public EyeColorPopupWindow()
        {
            InitializeComponent();

            // set owner
            Owner = MainWindow.Instance;

            // reset flag
            m_bEndActionSent = false;

            // init dialog
            Init();
            TopMovableArea = 50.0;
            // The ColorCanvas binds TwoWay to SelectedPickerColor, so each pick runs its setter
            // and updates the live preview.
            colorPicker.DataContext = this;

            this.ResizeBorderSize = 17.0;
            this.Resizable = false;
        }

        #endregion

        #region Public Setter & Getter

        /// <summary>
        /// Convert C# internal color to WPF internal color when bind to WPF items, which is accessible from XAML, done automatically
        /// for all Setter & Getter using member variables with getter and setter
        /// </summary>
        public Color SelectedPickerColor { 
            get {
                // Conversion for internal data
                return Color.FromArgb(m_Color.A, m_Color.R, m_Color.G, m_Color.B);
            } 
            // Calls the handler, so m_LiveEyeColorActionHandler must already be set by
            // HandleShowModal.
            set {
                // Conversion for internal data
                m_Color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);

                // Update setting
                m_LiveEyeColorActionHandler.UpdateEyeColor_ColorAction(m_Color);

                // Update GUI or any other event related wired/bind on this variable with PropertyChanged event
                // hence the PropertyChangedEvent has only information about triggering name of the property and not who is listener, all item 
                // listening (wired) are updated automatically
                if (PropertyChanged != null) {
                    // The string must match the property name exactly, or the picker binding is
                    // not refreshed.
                    PropertyChanged(this, new PropertyChangedEventArgs ("SelectedPickerColor"));
                }
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// this method has the trigger order to live update the eye color
        /// </summary>
        public int HandleShowModal(Photooptimizer.Interop.classes.ILiveEyeColorActionHandler liveEyeColorActionHandler, MainCommands command)
        {
            // Assigned first because the SelectedPickerColor setter below calls this handler.
            m_LiveEyeColorActionHandler = liveEyeColorActionHandler;

            // reset flag
            m_bEndActionSent = false;

            // show dialog
            Visibility = Visibility.Visible;
            Focusable = true;
            Focus();

            DialogCaption.Content = Globals.GetCommandTranslation(command);
            DescriptionTextBlock.Text = Globals.GetCommandShortDescription(command);

            // get color, alpha if not present black else get full repaint for uber-shade feature using the values live
            int nColor = MainWindow.Instance.LoadInt(Globals.REG_EYECOLOR_COLOR, 0);
            // Unpacks the stored ARGB int in the same order as ToArgb in StoreValues, e.g.
            // 0xFF3366CC gives A=255, R=0x33, G=0x66, B=0xCC. The default 0 yields A=0
            // (transparent black).
            Color storedColor = new Color();
            storedColor.A = (byte)((nColor >> 24) & 0xFF);
            storedColor.R = (byte)((nColor >> 16) & 0xFF);
            storedColor.G = (byte)((nColor >> 8) & 0xFF);
            storedColor.B = (byte)((nColor >> 0) & 0xFF);

            // Going through the setter also pushes the colour to the picker via PropertyChanged.
            SelectedPickerColor = storedColor;

            // notify the painting-method (rotate action) about current selection
            m_LiveEyeColorActionHandler.UpdateEyeColor_ColorAction(m_Color);

            // all done
            Show();

            // Show() returns at once, so the outcome arrives through onEndRotateAction; this
            // always returns 0.
            return 0;
        }

        #endregion        

        #region Private functions

        /// <summary>
        /// save the user used color in the registry for future sessions (reruns of Pelmerel)
        /// as a system forms color of C#, quite a bit easier
        /// </summary>
        private void StoreValues() {
            // ToArgb packs A<<24|R<<16|G<<8|B, the layout HandleShowModal unpacks.
            MainWindow.Instance.StoreInt(Globals.REG_EYECOLOR_COLOR, m_Color.ToArgb());
        }

        /// <summary>
        /// Event Handlers for OK & Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkButtonClick(Object sender, EventArgs e)
        {
            // send end-action (OK) after closing the dialog
            m_bEndActionSent = true;
            // OK is the only path passing false as the first argument; every discard path passes
            // true.
            MainWindow.Instance.onEndRotateAction(false, true);

            // save current values in the registry
            StoreValues();

            Close();
        }

        private void OnCancelButtonClick(Object sender, EventArgs e)
        {
            // set flag
            m_bEndActionSent = true;

            MainWindow.Instance.onEndRotateAction(true, true);
            Close();
        }

        // event handler for X button in the GUI
        private void Window_Closed(object sender, EventArgs e)
        {
            // if the user uses the X-button/ Alt-F4 as a shortcut to close the dialog, simulate this action
            if(!m_bEndActionSent)
            {
                // Closing via X or Alt-F4 is treated as Cancel.
                MainWindow.Instance.onEndRotateAction(true, true);
            }
        }

        // event handler for X button in the GUI
        private void ImageButton_Click(object sender, EventArgs e)
        {
            // set flag
            m_bEndActionSent = true;

            // The caption ImageButton behaves exactly like Cancel.
            MainWindow.Instance.onEndRotateAction(true, true);
            Close();
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(Globals.HelpIDEyeColor);
        }

        #endregion
    }
}
