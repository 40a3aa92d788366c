/*
 * Menu entry showing a command's icon from /Resources/menu_<command>.png and its translated label.
 * Outside the designer, it binds IsEnabled to the main window's binding for that command.
 * Assigning MainCommand rebuilds all of this, and a failure while loading is logged and leaves the
 * entry blank. The parameterless constructor always wires MouseDown and the other only when asked,
 * and a press hands the command to the main window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Photooptimizer.classes;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using System.ComponentModel;

namespace Photooptimizer
{
    /// <summary>
    /// Interaktionslogik für MenuItem.xaml
    /// </summary>
    public partial class menuItem : System.Windows.Controls.UserControl
    {
        private MainCommands m_MainCommand;
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        public menuItem()
        {
            this.InitializeComponent();

            this.MouseDown += new MouseButtonEventHandler(userControl_MouseDown);

            InitIcon();
        }

        public menuItem(bool bEnableEvents)
        {
            this.InitializeComponent();
            if (bEnableEvents)
            {
                this.MouseDown += new MouseButtonEventHandler(userControl_MouseDown);
            }

            InitIcon();
        }

        public MainCommands MainCommand
        {
            get { return m_MainCommand; }
            set
            {
                m_MainCommand = value;
                InitIcon();
            }
        }

        private void InitIcon()
        {
            if (m_MainCommand != MainCommands.none)
            {
                try
                {
                    string path = "/Resources/menu_" + m_MainCommand.ToString() + ".png";
                    icon.Source = new BitmapImage(new Uri(path, UriKind.Relative));
                    label.Content = Globals.GetMenuTranslationObject(m_MainCommand, label, ContentControl.ContentProperty);

                    // The binding is only requested from the main window at runtime, not in the
                    // designer.
                    if (!DesignerProperties.GetIsInDesignMode(this))
                    {
                        this.SetBinding(UIElement.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(m_MainCommand));
                    }
                }
                catch(Exception exc)
                {
                    // Any exception from loading, translating or binding lands here; icon and
                    // label are blanked, but an IsEnabled binding set by an earlier assignment
                    // stays in place.
                    log.Exception(exc);
                    icon.Source = null;
                    label.Content = "";
                }
            }
            else
            {
                icon.Source = null;
                label.Content = "";
                // Without a command no command's enabled state is followed.
                System.Windows.Data.BindingOperations.ClearBinding(this, UIElement.IsEnabledProperty);
            }
        }

        private void userControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the view mode tile, the event is not marked handled, so it keeps bubbling.
            MainWindow.Instance.HandleMainCommands(m_MainCommand, false);
        }
    }
}
