/*
 * Lets the user set up a text or image watermark while a live preview is drawn through an
 * ILiveOverlayActionHandler passed in by the caller. HandleShowModal loads the saved settings from
 * MainWindow into the bound OverlayPopupWindowData, shows the window and draws a first preview.
 * After that, every data property change restarts a DispatcherTimer, so a burst of edits produces
 * a single preview when the timer fires. The radio buttons switch m_nState between text and image
 * mode and toggle which controls are enabled. OK validates, stores the settings and ends the
 * action; Cancel, the X button and closing the window end it as cancelled, and m_bEndActionSent
 * keeps MainWindow.onEndWatermarkAction from being called twice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
using Common.Logging.Classes;
using Photooptimizer.classes;

using MessageBox = System.Windows.MessageBox;


namespace Photooptimizer {
    #region Public Classes
    /////////////////////////////////////////////
    //
    // OverlayWindow
    //
    /////////////////////////////////////////////
    public partial class OverlayPopupWindow : ChromelessWindow {


        #region Member variables

        /// <summary>
        /// Opacity on the slider's 0 to 100 scale. It is used by initControls, by the reset button,
        /// and as the fallback when no opacity is stored.
        /// </summary>
        int m_nOpacityDefaultValue = 50;
        private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Assigned in HandleShowModal; handleUpdateImage calls it without a null check, so no
        /// preview may be requested before HandleShowModal has run.
        /// </summary>
        private Interop.classes.ILiveOverlayActionHandler m_LiveOverlayActionHandler;
        /// <summary>
        /// Stays null until HandleShowModal creates it, so dataPropertyChanged ignores any changes
        /// made before then.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_Timer;
        private bool m_bEndActionSent;
        private int m_nUpdateIntervall;
        /// <summary>
        /// Current watermark mode. It decides which controls are enabled and which checks
        /// CheckValues runs, and it is passed to the preview handler.
        /// </summary>
        private Interop.classes.watermarkMode m_nState;
        /// <summary>
        /// While true, handleUpdateImage returns at once, so settings applied one at a time in
        /// HandleShowModal draw no preview until the final call draws them all together.
        /// </summary>
        private bool m_bBlocked;
        private OverlayPopupWindowData m_data;
        #endregion


        public OverlayPopupWindow() {

            m_bBlocked = false;
            InitializeComponent();
            
            this.Owner = MainWindow.Instance;
            
            m_bEndActionSent = false;
            this.TopMovableArea = 50;

            m_data = new OverlayPopupWindowData();
            // Property changes restart the preview timer, but only once the timer exists.
            m_data.PropertyChanged += new PropertyChangedEventHandler(dataPropertyChanged);
            this.MouseMove += new MouseEventHandler(OverlayWindow_MouseMove);
            this.DataContext = m_data; 
            Init();

            this.ResizeBorderSize = 17;
            this.Resizable = false;

        }

        private void OverlayWindow_MouseMove(object sender, MouseEventArgs e) {
        }

        #region Private methods
        /// <summary>
        /// Init all controls
        /// </summary>
        private void initControls()
        {
            try
            {
                // HandleShowModal reads this when it builds the timer, so initControls must run
                // first, which it does.
                m_nUpdateIntervall = 250;
                Value1Slider.Visibility = System.Windows.Visibility.Visible;
                Value1TextBox.Visibility = System.Windows.Visibility.Visible;
                Value1Label.Visibility = System.Windows.Visibility.Visible;
                OpacityResetButton.Visibility = System.Windows.Visibility.Visible;

                Value1Label.Content = Ash_Lang2.Interop.Lang._("Photooptimizer.Param.Transparency", "Transparency");

                // With snapping and a step of 1, the slider only yields whole values from 0 to
                // 100, matching the stored opacity range.
                Value1Slider.Minimum = 0;
                Value1Slider.Maximum = 100;
                Value1Slider.SmallChange = 1;
                Value1Slider.LargeChange = 1;
                Value1Slider.TickFrequency = 1;
                Value1Slider.IsSnapToTickEnabled = true;

                // This is overwritten by the stored opacity later in HandleShowModal; it only
                // matters if that load does not happen.
                m_data.Opacity = m_nOpacityDefaultValue;

            }
            catch (Exception ex) {
                // The exception is only logged, so HandleShowModal carries on with whatever
                // controls were set before the failure.
                log.Exception(ex);
            }
        }
        /// <summary>
        /// Get the default text
        /// </summary>
        /// <returns></returns>
        private string getDefaultText() {
            return Ash_Lang2.Interop.Lang._("Photooptimizer.OverlayPopupWindow.PlaceYourOwnText", "Place your own text here.");
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Start showing the window
        /// </summary>
        /// <param name="liveOverlayActionHandler">Handler that renders the live overlay preview</param>
        /// <returns></returns>
        public int HandleShowModal(Interop.classes.ILiveOverlayActionHandler liveOverlayActionHandler) {

            m_bBlocked = true;
            initControls();

            m_LiveOverlayActionHandler = liveOverlayActionHandler;
            m_bEndActionSent = false;

            // A stored mode is used if there is one; otherwise the default is text mode.
            m_nState = (Interop.classes.watermarkMode)MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_STATE, (int)Interop.classes.watermarkMode.wm_text);
            m_data.UserText = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_TEXT, getDefaultText());
            string sUserUriPath = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_URI, "");
            // An empty stored path leaves UserUri at the value the data object already holds.
            if (sUserUriPath != null && sUserUriPath.Length > 0) {
                m_data.UserUri = Peru.Pathes.NativePathToUri(sUserUriPath);
            }
            // If the image file cannot be found, the window falls back to text mode and makes sure
            // the text is not empty, so the first preview has something to draw.
            if (!Peru.System.FileExists(m_data.UserUri)) {
                m_data.UserUri = null;
                if (m_data.UserText.Length == 0) m_data.UserText = getDefaultText();
                m_nState = Interop.classes.watermarkMode.wm_text;
            }
            string sSelectedFontFamily = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_FONTNAME, "");
            // With no stored font name, the first available font family is used.
            if (!sSelectedFontFamily.Equals("")) {
                m_data.SelectedFontFamily = new System.Windows.Media.FontFamily(sSelectedFontFamily);
            }
            else {
                m_data.SelectedFontFamily = m_data.AvailiableFontFamilies.ToArray()[0];
            }
            int nColor = MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_FONTCOLOR, 0);
            // Unpacks the stored ARGB integer byte by byte, alpha in the top byte. For example,
            // 0xFF0000FF gives A 255, R 0, G 0, B 255. It is the reverse of the ToArgb value
            // stored on OK.
            m_data.FontColor = System.Drawing.Color.FromArgb((byte)((nColor >> 24) & 0xFF), (byte)((nColor >> 16) & 0xFF), (byte)((nColor >> 8) & 0xFF), (byte)((nColor) & 0xFF));
            m_data.Opacity = MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_OPACITY, m_nOpacityDefaultValue);
            // Bit flags: 1 is bold, 2 is italic, 4 is underline, the same layout getFontStyle
            // builds. For example, 5 means bold and underline.
            int nFontStyle = MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_FONTSTYLE, 0x00);
            m_data.BoldChecked = ((nFontStyle & 0x01) == 0 ? false : true);
            m_data.ItalicChecked = ((nFontStyle & 0x02) == 0 ? false : true);
            m_data.UnderlineChecked = ((nFontStyle & 0x04) == 0 ? false : true);
            // The default of 1 means keeping the aspect ratio is on.
            checkBoxAspectRatio.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_WATERMARK_ASPECTRATIO, 1) == 1);
            
            InitEnable();

            // The timer is created but not started here; dataPropertyChanged starts it the first
            // time data changes.
            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
            m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);

            // Show returns at once rather than blocking, so this method always returns 0 straight
            // after drawing the first preview.
            this.Show();
            m_bBlocked = false;
            // Only this first preview passes true for reloading the image position; every later
            // update passes false.
            handleUpdateImage(true);
            return 0;
        }

        private void handleUpdateImage(bool bReloadImagePosition) {
            if (m_bBlocked) return;

            int nflags = getFontStyle();

            int nRes;
            // Opacity is rounded to an int. Keeping the aspect ratio is always true in text mode,
            // and follows the checkbox in image mode.
            nRes = m_LiveOverlayActionHandler.UpdateOverlayAction(
                m_nState,
                m_data.UserUri,
                m_data.UserText,
                m_data.SelectedFontFamily.Source,
                nflags,
                m_data.FontColor.ToArgb(),
                classes.utils.common.roundToInt(m_data.Opacity),
                (radioButtonText.IsChecked == true ? true : (checkBoxAspectRatio.IsChecked == true ? true : false)),
                bReloadImagePosition,
                true);
            // A negative result from the handler is reported to the user as an image that could
            // not be loaded.
            if (nRes < 0) {
                MessageBox.Show(Ash_Lang2.Interop.Lang._("pop.loadImageInfo", "Could not load the image. It is possible that the file format is not supported."), Ash_Lang2.Interop.Lang._("Photooptimizer.Information.Title", "Information"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        
        /// <summary>
        /// Packs the style checkboxes into the bit layout read in HandleShowModal. For example,
        /// bold and italic give 0x03.
        /// </summary>
        private int getFontStyle() {
            
            int nflags = 0x00;
            if (m_data.BoldChecked) nflags |= 0x01;
            if (m_data.ItalicChecked) nflags |= 0x02;
            if (m_data.UnderlineChecked) nflags |= 0x04;

            return nflags;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Preview update processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dispatcherTimer_Tick(object sender, EventArgs e) {
            // Stopping the timer makes it one-shot, so each burst of changes gives exactly one
            // preview until dataPropertyChanged starts it again.
            m_Timer.Stop();

            handleUpdateImage(false);

        }

        /// <summary>
        /// Only one final message may be sent, so we use a flag for that.
        /// </summary>
        /// <param name="bCancel"></param>
        private void OnBeforeEnd(bool bCancel) {
            if (!m_bEndActionSent) {
                    MainWindow.Instance.onEndWatermarkAction(bCancel);
            }
            // No pending tick may send a preview once the action has ended.
            if (m_Timer != null) {
                m_Timer.Stop();
            }
            
            // The flag is set before Close because Close raises Window_Closed, which calls this
            // method again; the flag keeps that second call from sending a cancel after OK.
            m_bEndActionSent = true;
            Close();
        }

        /// <summary>
        /// Check input and show message box
        /// </summary>
        /// <returns></returns>
        private bool CheckValues() {
            // Image mode needs a chosen image file that still exists; text mode only needs
            // non-empty text.
            if (m_nState == Interop.classes.watermarkMode.wm_image) {
                if (m_data.UserUri == null) {
                    string sMessage = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkNoImage.Message", "Please select an image to continue.");
                    string sCaption = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkNoImage.Caption", "Error");
                    MessageBox.Show(sMessage,
                        sCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
                // The file is checked again here because it may have been removed after it was
                // chosen.
                if (!Interop.classes.PoApp.Instance.FileExists(m_data.UserUri)) {
                    string sMessage = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkInvalidImage.Message", "The selected image no longer exists.");
                    string sCaption = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkInvalidImage.Caption", "Error");
                    MessageBox.Show(sMessage,
                        sCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }

            }
            else {
                if (m_data.UserText.Length == 0) {
                    string sText = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkTextMissing.Message", "Please Input a text.");
                    string sCaption = Ash_Lang2.Interop.Lang._("Photooptimizer.Mainwindow.WatermarkTextMissing.Caption", "Error");
                    MessageBox.Show(sText,
                        sCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return false;
                }
            }
            return true;
        }

        private void Window_Closed(object sender, EventArgs e) {
            // Closing the window any other way counts as a cancel.
            OnBeforeEnd(true);
        }

        #endregion

        /// <summary>
        /// Initializes the enabled state of the controls.
        /// </summary>
        private void InitEnable() {
            // UpdateEnable re-enables this box in image mode.
            textBoxImage.IsEnabled = false;
            if (m_nState == Interop.classes.watermarkMode.wm_image) {
                radioButtonImage.IsChecked = true;
            }
            else {
                radioButtonText.IsChecked = true;
            }
            UpdateEnable();
        }
        /// <summary>
        /// Updates the value of enabled and disable based on the selection.
        /// </summary>
        private void UpdateEnable() {
            // The text and font controls are enabled only in text mode, and the image controls
            // only in image mode.
            textBoxText.IsEnabled = m_nState != Interop.classes.watermarkMode.wm_image;
            fontFamilyListBox.IsEnabled = m_nState != Interop.classes.watermarkMode.wm_image;
            colorPicker.IsEnabled = m_nState != Interop.classes.watermarkMode.wm_image;
            checkBoxBold.IsEnabled = m_nState != Interop.classes.watermarkMode.wm_image;
            checkBoxItalic.IsEnabled = m_nState != Interop.classes.watermarkMode.wm_image;
            checkBoxUnderline.IsEnabled = m_nState != Interop.classes.watermarkMode.wm_image;

            textBoxImage.IsEnabled = m_nState == Interop.classes.watermarkMode.wm_image;
            checkBoxAspectRatio.IsEnabled = m_nState == Interop.classes.watermarkMode.wm_image;
            buttonBrowse.IsEnabled = m_nState == Interop.classes.watermarkMode.wm_image;
        }
        /// <summary>
        /// Updates the event handler checkbox for aspect ratio.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxAspectRatio_Checked(object sender, RoutedEventArgs e) {
            // An indeterminate (null) check state is stored as 1. The value is saved at once
            // rather than on OK, and the preview is refreshed straight away instead of waiting for
            // the timer.
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_ASPECTRATIO, (checkBoxAspectRatio.IsChecked == true || checkBoxAspectRatio.IsChecked == null) ? 1 : 0);
            handleUpdateImage(false);
        }

        private void dataPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Stop followed by Start restarts the countdown. For example, with changes every 100
            // ms the preview waits until 250 ms pass with no change.
            if (m_Timer != null) {
                m_Timer.Stop();
                m_Timer.Start();
            }
        }

        #region Old Events

        private void OpacityResetButton_Click(object sender, System.EventArgs e) {
            m_data.Opacity = m_nOpacityDefaultValue;
        }

        /// <summary>
        /// OK Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageButtonEx_Click(object sender, EventArgs e) {
            if (!CheckValues()) return;

            // Settings are stored only after CheckValues passes, so a failed check leaves the
            // stored values as they were.
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_STATE, (int)m_nState);
            MainWindow.Instance.StoreString(Globals.REG_WATERMARK_TEXT, m_data.UserText);

            // When no image is set, the image path stored earlier is kept.
            if (m_data.UserUri != null) MainWindow.Instance.StoreString(Globals.REG_WATERMARK_URI, Peru.Pathes.UriToNativePath(m_data.UserUri));
            
            MainWindow.Instance.StoreString(Globals.REG_WATERMARK_FONTNAME, m_data.SelectedFontFamily.Source);
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_FONTCOLOR, m_data.FontColor.ToArgb());
            // The cast truncates toward zero, for example 49.6 becomes 49; the slider's snapping
            // normally keeps the value whole.
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_OPACITY, (int)m_data.Opacity);
            MainWindow.Instance.StoreInt(Globals.REG_WATERMARK_FONTSTYLE, getFontStyle());
            OnBeforeEnd(false);
        }

        /// <summary>
        /// Cancel Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageButtonEx_Cancel_Click(object sender, EventArgs e) {
            OnBeforeEnd(true);
        }
        /// <summary>
        /// Opens an browse dialog for image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonBrowse_Click(object sender, EventArgs e) {
            // Only one existing file can be chosen. The dialog starts in the last folder used, and
            // its filter comes from MainWindow.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.InitialDirectory = MainWindow.Instance.LoadString(Globals.REG_WATERMARK_LASTFOLDER, "");
            dlg.Multiselect = false;
            dlg.ShowHelp = false;
            dlg.Filter = MainWindow.Instance.GetSupportedFileExtensionsLoad();

            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK) {
                string fullname = dlg.FileName;
                // Setting UserUri raises a property change, so the preview updates through the
                // timer.
                m_data.UserUri = Peru.Pathes.NativePathToUri(fullname);
                // Removes the file name to keep its folder with the trailing separator. For
                // example, C:\Pics\logo.png becomes C:\Pics\.
                MainWindow.Instance.StoreString(Globals.REG_WATERMARK_LASTFOLDER, fullname.Substring(0, fullname.Length - dlg.SafeFileName.Length));
            }
        }
        /// <summary>
        /// Cancel Button (X) Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageButton_Click(object sender, EventArgs e) {
            OnBeforeEnd(true);
        }
        #endregion
        /// <summary>
        /// Click radio buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton_Click(object sender, RoutedEventArgs e) {
            // Any click that does not leave the image button checked selects text mode.
            m_nState = radioButtonImage.IsChecked == true ? Interop.classes.watermarkMode.wm_image : Interop.classes.watermarkMode.wm_text;
            UpdateEnable();
            handleUpdateImage(false);
        }

        /// <summary>
        /// User clicked on help button for the Watermark window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageButtonHelp_Click(object sender, EventArgs e) {
            /* show the help page for the watermark now */
            MainWindow.Instance.ShowHelp(Globals.HelpIDWatermark);
        }

        private void TextBoxResetButton_Click(object sender, EventArgs e) {
            // This raises a property change, so the preview updates through the timer.
            m_data.UserText = getDefaultText();
        }
    }
    /////////////////////////////////////////////
    // END OF CLASS
    /////////////////////////////////////////////

    #endregion //Public Classes

}
