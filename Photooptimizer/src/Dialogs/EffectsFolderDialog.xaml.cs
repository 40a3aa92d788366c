/*
 * Shows the folder of the user's own effects in a modal dialog and opens it in the file explorer.
 * HandleShowModal fills the text and the folder before ShowDialog blocks, and the open button
 * hands that folder text to the shell.
 */
using System;
using System.Diagnostics;
using Common;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using Ash_Lang2.Interop;

namespace Photooptimizer.Dialogs
{
    /// <summary>
    /// Shows the folder of the user's own effect files and opens it in the file explorer, so
    /// effects can be added there.
    /// </summary>
    public partial class EffectsFolderDialog : ChromelessWindow
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        public EffectsFolderDialog()
        {
            InitializeComponent();
            Owner = MainWindow.Instance;
            Init();
            ResizeBorderSize = 17;
            Resizable = false;
        }

        public void HandleShowModal()
        {
            DescriptionTextBlock.Text = Lang._("Photooptimizer.EffectsFolderDialog.Description", "Put your own effect files into this folder to find them with your effects.");
            // This is the same folder the effects panel adds as its user folder, so files put here
            // show up with the effects.
            folderTextBox.Text = Globals.GetDefaultLutFolder(MainCommands.filter_user);
            ShowDialog();
        }

        private void OnOpenButtonClick(object sender, EventArgs e)
        {
            try
            {
                // UseShellExecute lets the shell open a folder path instead of trying to start it
                // as a program.
                Process.Start(new ProcessStartInfo(folderTextBox.Text) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // A failure, such as a missing folder, is only logged and the dialog stays open.
                log.Exception(ex);
            }
        }

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
