using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Common;
using Photooptimizer.classes;
using Ash_Lang2.Interop;
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Dialogs
{
    public partial class UpgradeDialogPro : ChromelessWindow
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Shown instead of a command the edition does not allow; the caller drops the command.
        /// </summary>
        public UpgradeDialogPro(MainCommands command)
        {
            InitializeComponent();
            log.Info("Command not allowed in this edition: " + command);

            Init();

            Owner = MainWindow.Instance;
            CenterOnParent(MainWindow.Instance);

            String messageText = Lang.@_("Photooptimizer.UpgrateDialog.message", "You will find batch processing and many other great features in Pelmerel® Photo Optimizer 8");

            // A translation that still names version 7 of the product is raised to 8; other 7s stay.
            messageText = Regex.Replace(messageText, @"(optimizer\s*)7\b", "${1}8", RegexOptions.IgnoreCase);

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
