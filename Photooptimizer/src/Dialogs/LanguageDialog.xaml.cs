using System;
using System.Windows;
using Common;
using Ash_Lang2;
using Ash_Lang2.Interop;

namespace Photooptimizer.Dialogs
{
    /// <summary>
    /// Lists the languages available for a product and switches the language manager to the one
    /// chosen. An empty caption or text gives the default one.
    /// </summary>
    public partial class LanguageDialog : ChromelessWindow
    {
        public LanguageDialog(string sProductId, string sCaption, string sText)
        {
            InitializeComponent();
            Init();

            Title = (sCaption.Length > 0) ? sCaption : Lang._("Photooptimizer.LanguageDialog.Caption", "Language");
            MessageTextBlock.Text = (sText.Length > 0) ? sText : Lang._("Photooptimizer.LanguageDialog.Text", "Please choose the language of the program:");
            OKButton.Content = Lang._("Photooptimizer.Messagebox.OK", "OK");
            CancelButton.Content = Lang._("Photooptimizer.LanguageDialog.Cancel", "Cancel");

            LanguageList.ItemsSource = AshLangManager.GetAvailableLanguages(sProductId);
            LanguageList.SelectedValue = AshLangManager.CurrentLanguage.FullID;
        }

        /// <summary>
        /// Shown above the list, e.g. the program's header.
        /// </summary>
        public object Header
        {
            get { return HeaderContent.Content; }
            set { HeaderContent.Content = value; }
        }

        /// <summary>
        /// Blocks until the dialog closes; on OK the chosen language becomes the current one.
        /// </summary>
        public bool HandleShowModal()
        {
            bool bOk = ShowDialog() == true;
            if (bOk && LanguageList.SelectedValue != null)
                AshLangManager.SetLanguage((string)LanguageList.SelectedValue);
            return bOk;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
