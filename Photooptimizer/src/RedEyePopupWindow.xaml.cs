using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using Photooptimizer.classes;

namespace Photooptimizer {
    #region Public Classes
    /// <summary>
    /// Interaktionslogik für RedEyePopupWindow.xaml
    /// </summary>
    public partial class RedEyePopupWindow : ChromelessWindow {
        /// <summary>The id for the visible images</summary>
        public enum images {
            img_rectangle,
            img_circle
        }

        #region Member variables 
        /// <summary> Whether the end action has already been sent </summary>
        private bool m_bEndActionSent;
        /// <summary>
        /// -1 means nothing is selected for removal; any value of 0 or more enables the remove
        /// button and is passed back when it is clicked.
        /// </summary>
        private int m_nTag;
        #endregion

        public RedEyePopupWindow() {
            InitializeComponent();
            this.Owner = MainWindow.Instance;
            
            Image1.Visibility = Visibility.Hidden;
            Image2.Visibility = Visibility.Hidden;

            RemoveButton.IsEnabled = false;
            m_bEndActionSent = false;
            m_nTag = -1;

            Init();

            this.ResizeBorderSize = 17;
            this.Resizable = false;

        }
        /// <summary>
        /// Sets the textblock text 
        /// </summary>
        /// <param name="sText"></param>
        public void SetText(String sText) {
            TextBlock.Text = sText;
        }

        /// <summary>
        /// Switches the images
        /// </summary>
        /// <param name="nImage"></param>
        public void SetImage(images nImage) {
            Image1.Visibility = nImage == images.img_rectangle ? Visibility.Visible : Visibility.Hidden;
            Image2.Visibility = nImage == images.img_circle ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Sets the visibility of the remove button and also sets the tag data
        /// </summary>
        /// <param name="nTag"></param>
        public void SetRemoveButtonTag(int nTag) {
            m_nTag = nTag;
            // Only non-negative tags enable removal.
            RemoveButton.IsEnabled = m_nTag >= 0;
            InvalidateVisual();
        }

        /// <summary>
        /// Start showing the window
        /// </summary>
        /// <returns></returns>
        public int HandleShowModal() {

            this.Visibility = Visibility.Visible;
            this.Focusable = true;
            this.Focus();
            
            this.Show();
            return 0;
        }

        #region Private methods
        #endregion

        #region Event handlers

        /// <summary>
        /// The OK button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOkButtonClick(object sender, EventArgs e) {
            // The flag is set before the end action, which closes this window through the tool
            // menu, so that Window_Closed does not send a second, cancelling end action after OK.
            m_bEndActionSent = true;
            MainWindow.Instance.onEndRedEyeAction(false);
            Close();
        }

        /// <summary>
        /// The Cancel button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelButtonClick(object sender, EventArgs e) {
            m_bEndActionSent = true;
            MainWindow.Instance.onEndRedEyeAction(true);
            Close();
        }

        private void Window_Closed(object sender, EventArgs e) {
            // Covers closes that bypass the buttons; the window is then treated as cancelled, and
            // exactly one end action reaches the main window.
            if (!m_bEndActionSent) {
                MainWindow.Instance.onEndRedEyeAction(true);
            }

        }
        /// <summary>
        /// RemoveButton clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemoveButton(object sender, EventArgs e) {
            MainWindow.Instance.onRemoveButtonClick(m_nTag);
        }
        private void ImageButton_Click(object sender, EventArgs e) {
            /* Same as the Cancel button */
            m_bEndActionSent = true;
            MainWindow.Instance.onEndRedEyeAction(true);
            Close();
        }
        /// <summary>
        /// User clicked on help button for the RedEye window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpButton_Click(object sender, EventArgs e) {
            /* show the help page for redeye now */
            MainWindow.Instance.ShowHelp(Globals.HelpIDRedEye);
        }

        #endregion
    }
    #endregion // Public Classes
}
