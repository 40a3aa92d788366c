/*
 * Drives the watermark and text tool's side panel. It loads the stored settings into an
 * OverlayPopupWindowData bound as DataContext, sends each change to the live overlay handler as a
 * preview, and on apply writes the settings back before ending the action. Changes to the bound
 * data only restart a 250 ms DispatcherTimer, whose tick sends one preview update. The mode radio
 * buttons and the aspect-ratio box call the update directly, because their values are not in the
 * data object. setActionHandler or setTextActionHandler must run first, since it builds the
 * controls, the data object and the timer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using Photooptimizer.classes;
using Photooptimizer.Dialogs;
using Photooptimizer.Interop.classes;

using Common.Logging.Classes;
using Common.Logging.Interfaces;
using utils = Photooptimizer.classes.utils;


namespace Photooptimizer.ToolMenuPanels
{
    /// <summary>
    /// Interaction logic for OverlayPanel.xaml
    /// </summary>
    public partial class OverlayPanel : UserControl, ICancelAction
    {
        /// <summary>
        /// Receives every preview update; set in setActionHandler and cleared on apply or cancel.
        /// </summary>
        private ILiveOverlayActionHandler     m_LiveOverlayActionHandler;
        /// <summary>
        /// Debounce timer for preview updates; null until the settings are loaded and again after
        /// apply or cancel, and the handlers that use it test for null first.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_Timer;
        private int                           m_nUpdateIntervall;
        
        /// <summary>
        /// Text or image mode; kept outside m_data, so changing it raises no PropertyChanged and
        /// its handlers must request the update themselves.
        /// </summary>
        private watermarkMode                 m_nState;
        /// <summary>
        /// While true, handleUpdateImage returns at once; set during loading so half-loaded values
        /// send no preview.
        /// </summary>
        private bool    m_bBlocked;
        /// <summary>
        /// Set when the panel serves the text tool, whose end goes to the text action.
        /// </summary>
        private bool    m_bTextAction;
        /// <summary>
        /// Opacity on the slider's 0 to 100 scale, used at start and by the reset button.
        /// </summary>
        private int m_nOpacityDefaultValue = 50;
        /// <summary>
        /// Bound as DataContext; every property change on it restarts m_Timer.
        /// </summary>
        OverlayPopupWindowData   m_data;

        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        public OverlayPanel()
        {
        }
        #region functions
        /// <summary>
        /// Sets the transparency slider to integer steps from 0 to 100 and writes the default
        /// opacity into m_data, so m_data must exist before this runs; exceptions are only logged.
        /// </summary>
        private void initControls()
        {
            m_nUpdateIntervall = 250;
            try
            {
                Value1Slider.Visibility = System.Windows.Visibility.Visible;
                Value1TextBox.Visibility = System.Windows.Visibility.Visible;
                Value1Label.Visibility = System.Windows.Visibility.Visible;
                OpacityResetButton.Visibility = System.Windows.Visibility.Visible;

                Value1Label.Content = Ash_Lang2.Interop.Lang._("Photooptimizer.Param.Transparency", "Transparency");
                Value1Slider.Minimum = 0;
                Value1Slider.Maximum = 100;
                Value1Slider.SmallChange = 1;
                Value1Slider.LargeChange = 1;
                Value1Slider.TickFrequency = 1;
                Value1Slider.IsSnapToTickEnabled = true;

                m_data.Opacity = m_nOpacityDefaultValue;
            }
            catch (Exception ex)
            {
                log.Exception(ex);
            }
        }

        private String getDefaultText()
        {
            return Ash_Lang2.Interop.Lang._("Photooptimizer.OverlayPopupWindow.PlaceYourOwnText", "Place your own text here.");
        }
        #endregion
        #region isection gui interactor handling
        /// <summary>
        /// Builds the panel and loads the stored settings in an order that matters: the data object
        /// is bound before initControls writes to it, m_bBlocked stays true while loading, and the
        /// timer is created only afterwards, so the property changes made while loading find no
        /// timer to start. It ends with one unblocked preview that reloads the image position, and
        /// returns 0.
        /// </summary>
        public int setActionHandler(ILiveOverlayActionHandler liveOverlayActionHandler)
        {
            // initiate the components
            InitializeComponent();

            m_data = new OverlayPopupWindowData();
            m_data.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(dataPropertyChanged);
            this.DataContext = m_data;

            this.UpdateLayout();

            m_bBlocked = true;
            initControls();

            // load data
            m_LiveOverlayActionHandler = liveOverlayActionHandler;
            // The stored int is cast back to the mode; with nothing stored it starts in text mode.
            m_nState = (watermarkMode)(MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_STATE, (int)watermarkMode.wm_text));
            m_data.UserText = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_TEXT, getDefaultText());
            String sLoadedUri = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_URI, "");
            // An empty stored path leaves UserUri unset instead of converting it.
            if (sLoadedUri != null &&
                sLoadedUri.Length > 0 )
            {
                m_data.UserUri = Peru.Pathes.NativePathToUri(sLoadedUri);
            }

            // If the stored image file is not found, the image is dropped and the mode falls back
            // to text, using the default text if the stored text is empty, so the first preview
            // has something to draw.
            if ( !Peru.System.FileExists(m_data.UserUri) )
            {
                m_data.UserUri = null;
                if (m_data.UserText.Length == 0)
                {
                    m_data.UserText = getDefaultText();
                }
                m_nState = watermarkMode.wm_text;
            }

            String sFontName = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_FONTNAME, "");
            // With no stored font name the first available family is used, which needs that list
            // to be non-empty.
            if ( !sFontName.Equals("") )
            {
                m_data.SelectedFontFamily = new FontFamily(sFontName);
            }
            else
            {
                m_data.SelectedFontFamily = m_data.AvailiableFontFamilies.ToArray()[0];
            }

            // ARGB layout as ToArgb writes it on apply: alpha in bits 24 to 31, then red, green
            // and blue; e.g. 0x7F00FF00 gives A 127, R 0, G 255, B 0. With alpha 128 or more the
            // int is negative, and the & 0xFF after each shift drops the copied sign bits.
            int nFontColorArgb = MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_FONTCOLOR, 0);
            m_data.FontColor = System.Drawing.Color.FromArgb((byte)(nFontColorArgb >> 24 & 0xFF),
                                                            (byte)(nFontColorArgb >> 16 & 0xFF),
                                                            (byte)(nFontColorArgb >> 8 & 0xFF),
                                                            (byte)(nFontColorArgb & 0xFF));
            
            m_data.Opacity = MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_OPACITY, m_nOpacityDefaultValue);

            // Style bits as getFontStyle builds them: 1 bold, 2 italic, 4 underline; e.g. 5 means
            // bold and underline.
            int iFontStyle = MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_FONTSTYLE, 0); // normal
            m_data.BoldChecked = (((iFontStyle & 1) != 0) ? true : false);
            m_data.ItalicChecked = (((iFontStyle & 2) != 0) ? true : false);
            m_data.UnderlineChecked = (((iFontStyle & 4) != 0) ? true : false);

            // Nothing stored counts as checked.
            checkBoxAspectRatio.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_ASPECTRATIO, 1) == 1);

            InitEnable();

            // Created only after loading and not started here; later property changes start it.
            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Interval = new System.TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
            m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);

            m_bBlocked = false;
            // Only this call passes true; every later update passes false.
            handleUpdateImage(true);
            return 0;
        }

        /// <summary>
        /// The text tool uses this panel too: its editor takes the same values as the watermark's.
        /// </summary>
        public int setTextActionHandler(ILiveTextActionHandler liveTextActionHandler)
        {
            m_bTextAction = true;
            // The handler object must also implement ILiveOverlayActionHandler, or the cast throws
            // InvalidCastException.
            return setActionHandler((ILiveOverlayActionHandler)liveTextActionHandler);
        }

        /// <summary>
        /// Sends mode, image, text, font, style bits, ARGB colour, rounded opacity and the aspect
        /// flag to the overlay handler.
        /// </summary>
        private void handleUpdateImage(bool bReloadImagePosition)
        {
            if (m_bBlocked)
            {
                return;
            }

            int iFontStyle = getFontStyle();

            int hrError;
            // Text mode always asks to keep the aspect ratio; image mode does so only when the box
            // is checked.
            hrError = m_LiveOverlayActionHandler.UpdateOverlayAction(
                m_nState, m_data.UserUri, m_data.UserText, m_data.SelectedFontFamily.Source, iFontStyle, 
                m_data.FontColor.ToArgb(),
                utils.common.roundToInt(m_data.Opacity),
                (   radioButtonText.IsChecked == true || 
                    checkBoxAspectRatio.IsChecked == true),
                bReloadImagePosition, true);

            // A negative result counts as failure and is shown as an image that could not be
            // loaded.
            if (hrError < 0)
            {
                String messageCaption = Ash_Lang2.Interop.Lang._("Photooptimizer.Information.Title", "Information");
                String messageText = Ash_Lang2.Interop.Lang._("pop.loadImageInfo"
                                     , "Could not load the image. It is possible that the file format is not supported.");
                POMessagebox mbox = new POMessagebox(messageCaption, messageText, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "");
                mbox.HandleShowModal();
            }
        }

        /// <summary>
        /// Packs the style checkboxes into bits 1, 2 and 4, the layout setActionHandler decodes;
        /// bold plus italic gives 3.
        /// </summary>
        private int getFontStyle()
        {
            int nFontStyle = 0;
            if (m_data.BoldChecked)
            {
                nFontStyle = nFontStyle | 1; // FontStyleBold;
            }
            if (m_data.ItalicChecked)
            {
                nFontStyle = nFontStyle | 2; // FontStyleItalic;
            }
            if (m_data.UnderlineChecked)
            {
                nFontStyle = nFontStyle | 4; // FontStyleUnderline;
            }
            return nFontStyle;
        }
        /// <summary>
        /// Stopping first makes the timer fire once per burst of changes.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if ( this.m_Timer != null )
            {
                this.m_Timer.Stop();
            }
            handleUpdateImage(false);
        }

        #endregion

        #region gui interaction
        /// <summary>
        /// Runs before apply and shows an error box for the first failing rule: image mode needs a
        /// chosen image whose file still exists, text mode needs non-empty text.
        /// </summary>
        private bool CheckValues()
        {
            if (m_nState == watermarkMode.wm_image)
            {
                if (m_data.UserUri == null)
                {
                    String strMessage = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkNoImage.Message", "Please select an image to continue.");
                    POMessagebox msgBox = new POMessagebox(Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkNoImage.Caption", "Error"), strMessage, POMessagebox.MessageImage.Error, POMessagebox.MessageButton.OK, "");
                    msgBox.HandleShowModal();
                    return false;
                }

                if (Photooptimizer.Interop.classes.PoApp.Instance.FileExists(m_data.UserUri) == false)
                {
                    String strMessage = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkInvalidImage.Message", "The selected image no longer exists.");
                    POMessagebox msgBox = new POMessagebox(Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkInvalidImage.Caption", "Error"), strMessage, POMessagebox.MessageImage.Error, POMessagebox.MessageButton.OK, "");
                    msgBox.HandleShowModal();
                    return false;
                }
            }
            else
            {
                if (m_data.UserText.Length == 0)
                {
                    String strMessage = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkTextMissing.Message", "Please enter some text.");
                    POMessagebox msgBox = new POMessagebox(Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkTextMissing.Caption", "Error"), strMessage, POMessagebox.MessageImage.Error, POMessagebox.MessageButton.OK, "");
                    msgBox.HandleShowModal();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the radio button for the loaded mode, then enables controls to match.
        /// </summary>
        private void InitEnable()
        {
            textBoxImage.IsEnabled = false;
            
            if (m_nState == watermarkMode.wm_image)
            {
                this.radioButtonImage.IsChecked = true;
            }
            else
            {
                radioButtonText.IsChecked = true;
            }
            UpdateEnable();
        }

        /// <summary>
        /// Text, font, colour and style controls are enabled only in text mode; the image box,
        /// aspect-ratio box and browse button only in image mode.
        /// </summary>
        private void UpdateEnable()
        {
            this.textBoxText.IsEnabled = (m_nState != watermarkMode.wm_image);
            this.fontFamilyListBox.IsEnabled = (m_nState != watermarkMode.wm_image);
            this.colorPicker.IsEnabled = (m_nState != watermarkMode.wm_image);
            this.checkBoxBold.IsEnabled = (m_nState != watermarkMode.wm_image);
            this.checkBoxItalic.IsEnabled = (m_nState != watermarkMode.wm_image);
            this.checkBoxUnderline.IsEnabled = (m_nState != watermarkMode.wm_image);
            textBoxImage.IsEnabled = (m_nState == watermarkMode.wm_image);
            checkBoxAspectRatio.IsEnabled = (m_nState == watermarkMode.wm_image);
            buttonBrowse.IsEnabled = (m_nState == watermarkMode.wm_image);
        }

        private void checkBoxAspectRatio_Checked(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_ASPECTRATIO, (checkBoxAspectRatio.IsChecked == false) ? 0 : 1); // default value == checked
            // Updates directly, as the checkbox is not part of m_data.
            handleUpdateImage(false);
        }

        /// <summary>
        /// Restarting pushes the tick 250 ms past the latest change, so several quick edits yield
        /// one preview after the last one; before the timer exists, changes do nothing.
        /// </summary>
        private void dataPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (this.m_Timer != null)
            {
                this.m_Timer.Stop();
                this.m_Timer.Start();
            }
        }
        #endregion

        #region buttonhandler
        private void OpacityResetButton_Click(Object sender, EventArgs e)
        {
            // Goes through the bound property, so the slider follows and the timer schedules a
            // preview.
            m_data.Opacity = m_nOpacityDefaultValue;
        }

        /// <summary>
        /// Stores nothing if validation fails; otherwise stores every setting and ends the action
        /// with false as first argument, where cancelAction passes true.
        /// </summary>
        private void OnApplyButtonClick(object sender, EventArgs e)
        {
            if (!CheckValues())
            {
                return;
            }

            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_STATE, (int)m_nState);
            MainWindow.Instance.StoreString(Globals.REG_WATERMARK_TEXT, m_data.UserText);
            // With no image chosen the earlier stored path is kept.
            if (m_data.UserUri != null)
            {
                MainWindow.Instance.StoreString(Globals.REG_WATERMARK_URI, Peru.Pathes.UriToNativePath(m_data.UserUri));
            }
            
            MainWindow.Instance.StoreString(Globals.REG_WATERMARK_FONTNAME, m_data.SelectedFontFamily.Source);
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_FONTCOLOR, m_data.FontColor.ToArgb());

            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_OPACITY, (int)m_data.Opacity);
            
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_FONTSTYLE, getFontStyle());

            // The timer is stopped and dropped before the handler is cleared, so no pending tick
            // reaches a cleared handler.
            if (this.m_Timer != null)
            {
                this.m_Timer.Stop();
                this.m_Timer = null;
            }
            m_LiveOverlayActionHandler = null;
            if (m_bTextAction)
                MainWindow.Instance.onEndTextAction(false, true);
            else
                MainWindow.Instance.onEndWatermarkAction(false, true);
        }
        #endregion

        /// <summary>
        /// Ends the action without storing settings, releasing timer and handler as apply does.
        /// </summary>
        public void cancelAction(bool bDefault, bool bUpdateImages)
        {
            // release dialog
            if (this.m_Timer != null)
            {
                this.m_Timer.Stop();
                this.m_Timer = null;
            }
            m_LiveOverlayActionHandler = null;
            if (m_bTextAction)
                MainWindow.Instance.onEndTextAction(true, bUpdateImages);
            else
                MainWindow.Instance.onEndWatermarkAction(true, bUpdateImages);
        }

        /// <summary>
        /// Lets the user pick one existing file of a supported type, starting in the last used
        /// folder.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.InitialDirectory = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_LASTFOLDER, "");
            ofd.Multiselect = false;
            ofd.ShowHelp = false;
            ofd.Filter = MainWindow.Instance.GetSupportedFileExtensionsLoad();
            if (System.Windows.Forms.DialogResult.OK == ofd.ShowDialog())
            {
                String sFilename = ofd.FileName;
                // Setting UserUri through m_data schedules the preview via the timer.
                m_data.UserUri = Peru.Pathes.NativePathToUri(sFilename);
                // Cuts the file name off the full path, e.g. D:\img\logo.png minus logo.png leaves
                // D:\img\ with its trailing separator.
                MainWindow.Instance.StoreString(Globals.REG_WATERMARK_LASTFOLDER, sFilename.Substring(0, sFilename.Length - ofd.SafeFileName.Length));
            }
        }

        /// <summary>
        /// The mode follows the image radio button; as m_nState is not in m_data, enabling and
        /// preview are updated here directly.
        /// </summary>
        private void radioButton_Click(object sender, RoutedEventArgs e)
        {
            m_nState = (radioButtonImage.IsChecked == true) ? watermarkMode.wm_image : watermarkMode.wm_text;
            UpdateEnable();
            handleUpdateImage(false);
        }

        private void TextBoxResetButton_Click(Object sender, EventArgs e)
        {
            m_data.UserText = getDefaultText();
        }

        private void fontFamilyListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // no need to start the update hear, becaues the SelectedFontFamily is connected with binding
            e.Handled = true; // handled
        }
    }
}
