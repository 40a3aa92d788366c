using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Common;
using Photooptimizer.classes;
using Ash_Lang2.Interop;

namespace Photooptimizer.Dialogs
{
    public partial class UpgrateDialog : ChromelessWindow
    {
        public UpgrateDialog()
        {
            InitializeComponent();

            Init();

            Owner = MainWindow.Instance;
            CenterOnParent(MainWindow.Instance);

            String messageText = Lang.@_("Photooptimizer.UpgrateDialog.message", "You will find batch processing and many other great features in Pelmerel® Photo Optimizer 8");

            // Every "7" in the translated text becomes "8", including any other 7 in the sentence.
            if (messageText.Contains("7"))
                messageText = messageText.Replace("7", "8");

            MessageTextBlock.Text = messageText;
        }

        private void OnYesButtonClick(Object sender, EventArgs e)
        {
            // send answer for closing the nag screen
            DialogResult = true;

            Close();
        }

        private void OnMoreButtonClick(Object sender, EventArgs e)
        {
            // More starts the upgrade process and still reports false to the caller.
            AshInetHelper.ExecuteAshInetProcessUpgrades();

            DialogResult = false;
            Close();
        }

        private void closeImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // set dialog result accordingly
            if (OKButton.Visibility == Visibility.Visible)
                DialogResult = true;
            else
                DialogResult = false;

            Close();
        }
    }
}
