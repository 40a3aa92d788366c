/*
 * Runs the horizontal-align tool's popup without blocking and reports the end of the action to the
 * main window through onEndHorizontalAlignAction, where false means OK and true means cancel. The
 * flag m_bEndActionSent records that Cancel or the close image has already reported, so
 * Window_Closed reports only for other ways of closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for HorizontalAlignPopupWindow.xaml
    /// </summary>
    public partial class HorizontalAlignPopupWindow : Common.ChromelessWindow
    {
        /// <summary>
        /// Set only by Cancel and the close image, just before they close the window; OK leaves it
        /// false because the window stays open.
        /// </summary>
        private bool m_bEndActionSent;        
        
        public HorizontalAlignPopupWindow()
        {
            InitializeComponent();
            Owner = MainWindow.Instance;
            m_bEndActionSent = false;
            Init();
            ResizeBorderSize = 17;
            Resizable = false;
        }

        

        public int HandleShowModal()
        {
            // Cleared at each show, so a later close reports the end unless a button has already
            // done so.
            m_bEndActionSent = false;
            Visibility = Visibility.Visible;
            Focusable = true;
            Focus();
            TextBlock.Text = Ash_Lang2.Interop.Lang._("Photooptimizer.CutAndScalePopupWindow.Explanation", "Click for first reference point. Three reference lines and two points will occur. Then move the two points to adjust the rotation angle.");
            EnableButtons(true);
            // Show does not block, so the call returns 0 at once; the outcome arrives later
            // through the button handlers and Window_Closed.
            Show();
            return 0;
        }

        /// <summary>
        /// OK ends the action with false. Cancel and the close image end it with true. After OK
        /// the tool starts again on the aligned image, so the window stays open.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // The window is disabled while the main window handles the end, so no second click can
            // start during that call.
            EnableButtons(false);
            MainWindow.Instance.onEndHorizontalAlignAction(false);
            EnableButtons(true);
        }

        private void EnableButtons(bool bEnable)
        {
            IsEnabled = bEnable;
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Set before Close, because Close raises Window_Closed, which would otherwise report
            // the end a second time.
            m_bEndActionSent = true;
            EnableButtons(false);
            MainWindow.Instance.onEndHorizontalAlignAction(true);
            EnableButtons(true);
            Close();
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // A close that Cancel or the close image did not start, including one after OK, ends
            // the action as cancelled.
            if (!m_bEndActionSent)
            {
                MainWindow.Instance.onEndHorizontalAlignAction(true);
            }
        }

        private void ImageButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            EnableButtons(false);
            MainWindow.Instance.onEndHorizontalAlignAction(true);
            EnableButtons(true);
            Close();
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(classes.Globals.HelpIDCutAndScale);
        }         
    }
}
