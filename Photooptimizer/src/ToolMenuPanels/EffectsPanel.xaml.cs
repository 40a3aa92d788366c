using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.ToolMenuPanels
{
    /// <summary>
    /// Panel of the image effects (LUT presets): lists the effect files of the command's folder and
    /// of the user's filter folder, hands the chosen one to the editor for the preview and applies
    /// it, to the shown image or as a batch to the selected images.
    /// </summary>
    public partial class EffectsPanel : UserControl, ICancelAction
    {
        private ILiveImageEffectsActionHandler m_LiveImageEffectsActionHandler;
        private MainCommands m_Command;
        private bool m_bMultiplePicturesSelected;
        private string m_sSelectedEffectUri;

        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        public EffectsPanel()
        {
            InitializeComponent();
        }

        public int setActionHandler(MainCommands command, ILiveImageEffectsActionHandler liveImageEffectsActionHandler, bool bMultiplePicturesSelected)
        {
            m_Command = command;
            m_LiveImageEffectsActionHandler = liveImageEffectsActionHandler;
            m_bMultiplePicturesSelected = bMultiplePicturesSelected;
            m_sSelectedEffectUri = "";
            applyButton.IsEnabled = false;

            effectsListBox.Items.Clear();
            // The command's folder, then the user's own filters where they are another folder.
            string sFolder = Globals.GetDefaultLutFolder(command);
            string sUserFolder = Globals.GetDefaultLutFolder(MainCommands.filter_user);
            addEffects(sFolder);
            if (sUserFolder != sFolder)
                addEffects(sUserFolder);
            return 0;
        }

        private void addEffects(string sFolder)
        {
            try
            {
                foreach (string sFile in Directory.GetFiles(sFolder))
                {
                    effectsListBox.Items.Add(new ListBoxItem() { Content = Path.GetFileNameWithoutExtension(sFile), Tag = Peru.Pathes.NativePathToUri(sFile).ToString() });
                }
            }
            catch (Exception ex)
            {
                // A missing folder adds nothing.
                log.Exception(ex);
            }
        }

        private void effectsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = effectsListBox.SelectedItem as ListBoxItem;
            if (item == null || m_LiveImageEffectsActionHandler == null)
                return;

            m_sSelectedEffectUri = (string)item.Tag;
            applyButton.IsEnabled = true;
            m_LiveImageEffectsActionHandler.UpdateImageEffectsAction(m_sSelectedEffectUri, true);
        }

        /// <summary>
        /// The handler is dropped before the end is sent, so the panel sends it only once and no
        /// later click reaches a finished action.
        /// </summary>
        private void OnApplyButtonClick(object sender, RoutedEventArgs e)
        {
            m_LiveImageEffectsActionHandler = null;
            applyButton.IsEnabled = false;
            MainWindow.Instance.onEndImageEffectsAction(m_Command, m_bMultiplePicturesSelected, m_sSelectedEffectUri, false, true);
        }

        public void cancelAction(bool bDefault, bool bUpdateImages)
        {
            if (m_LiveImageEffectsActionHandler == null)
                return;
            m_LiveImageEffectsActionHandler = null;
            MainWindow.Instance.onEndImageEffectsAction(m_Command, m_bMultiplePicturesSelected, m_sSelectedEffectUri, true, bUpdateImages);
        }
    }
}
