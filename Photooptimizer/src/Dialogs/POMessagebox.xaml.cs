using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Common;
using Ash_Lang2.Interop;

namespace Photooptimizer.Dialogs
{
    /// <summary>
    /// The program's message box: a caption, a text, an icon, OK, Yes/No or Yes/No/Cancel, and a
    /// help button when a help id is given.
    /// </summary>
    public partial class POMessagebox : ChromelessWindow
    {
        public enum MessageImage { Information, Error, Delete }
        public enum MessageButton { OK, YesNo, YesNoCancel }

        private string m_sHelpId;

        public POMessagebox(string sCaption, string sMessage, MessageImage image, MessageButton buttons, string sHelpId)
        {
            InitializeComponent();
            Init();
            // Before the main window is shown it can not own a window; the box then opens alone.
            if (MainWindow.Instance != null && MainWindow.Instance.IsLoaded)
                Owner = MainWindow.Instance;

            Title = sCaption;
            CaptionTextBlock.Text = sCaption;
            MessageTextBlock.Text = sMessage;

            System.Drawing.Icon icon = System.Drawing.SystemIcons.Information;
            if (image == MessageImage.Error)
                icon = System.Drawing.SystemIcons.Error;
            else if (image == MessageImage.Delete)
                icon = System.Drawing.SystemIcons.Warning;
            MessageImageControl.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (buttons != MessageButton.OK)
            {
                YesButton.Content = Lang._("Photooptimizer.Messagebox.Yes", "Yes");
                NoButton.Content = Lang._("Photooptimizer.Messagebox.No", "No");
            }
            else
            {
                YesButton.Content = Lang._("Photooptimizer.Messagebox.OK", "OK");
                NoButton.Visibility = Visibility.Collapsed;
            }

            if (buttons == MessageButton.YesNoCancel)
            {
                // ShowDialog gives null for Cancel; Escape no longer answers No
                CancelButton.Content = Lang._("Photooptimizer.Messagebox.Cancel", "Cancel");
                CancelButton.Visibility = Visibility.Visible;
                NoButton.IsCancel = false;
            }

            m_sHelpId = sHelpId;
            if (string.IsNullOrEmpty(sHelpId))
                HelpButton.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Blocks until the box closes; true when the user said Yes or OK.
        /// </summary>
        public bool HandleShowModal()
        {
            return ShowDialog() == true;
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ShowHelp(m_sHelpId);
        }
    }
}
