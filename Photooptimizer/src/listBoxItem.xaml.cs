/*
 * Shows one menu command as an icon and a translated label without handling clicks. Assigning
 * MainCommand reloads both, and the constructor loads them once for the field's default value.
 * Failed loads are logged and leave the item blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Photooptimizer.classes;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using Common.Logging.Interfaces;
using Common.Logging.Classes;

namespace Photooptimizer
{
    public partial class listBoxItem : System.Windows.Controls.UserControl
    {
        private MainCommands m_MainCommand;
        /// <summary>
        /// Used only to record exceptions thrown while loading the icon or translation.
        /// </summary>
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        public listBoxItem()
        {
            this.InitializeComponent();

            // Runs before any command is assigned, so the item first reflects the enum's default
            // value.
            InitIcon();
        }

        public MainCommands MainCommand
        {
            get { return m_MainCommand; }
            set
            {
                m_MainCommand = value;
                // Every assignment reloads the icon and label, even when the value is unchanged.
                InitIcon();
            }
        }

        /// <summary>
        /// Loads the icon from "/Resources/menu_&lt;command&gt;.png".
        /// </summary>
        private void InitIcon()
        {
            if (m_MainCommand != MainCommands.none)
            {
                // A failure while loading the image or the translation is logged, and the item is
                // left blank instead of the exception escaping the MainCommand setter.
                try
                {
                    string path = "/Resources/menu_" + m_MainCommand.ToString() + ".png";
                    icon.Source = new BitmapImage(new Uri(path, UriKind.Relative));
                    label.Content = Globals.GetMenuTranslationObject(m_MainCommand, label, ContentControl.ContentProperty);
                }
                catch (Exception exc)
                {
                    log.Exception(exc);
                    icon.Source = null;
                    label.Content = "";    
                }
            }
            else
            {
                // Unlike ViewModeSelectionItem, "none" also blanks the label, so no earlier text
                // remains.
                icon.Source = null;
                label.Content = "";
            }
        }

    }
}
