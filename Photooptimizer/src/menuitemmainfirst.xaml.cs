/*
 * Behaves like menuItemMain: a labelled menu entry whose icon and label brush switch between open
 * and normal, and whose mouse press runs its command on the main window. Assigning MainCommand
 * binds IsEnabled to that command through the main window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;

namespace Photooptimizer
{
    public partial class menuItemMainFirst
    {
        /// <summary>
        /// Registered separately for this class, so its Text changes reach only this control's
        /// label.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register ("Text", typeof(object), typeof(menuItemMainFirst), 
            new PropertyMetadata(null, OnTextPropertyChanged));

        public static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as menuItemMainFirst).label.Content = e.NewValue;
        }

        public menuItemMainFirst()
        {
            InitializeComponent();
            // The mouse press is handled from construction on; there is no way to turn it off.
            this.MouseDown += this.userControl_MouseDown;
		}

        private MainCommands m_MainCommand;
        public MainCommands MainCommand
        {
            get
            {
                return m_MainCommand;
            }
            set
            {
                m_MainCommand = value;
                // Outside design mode, setting the command replaces any earlier IsEnabled binding
                // with the main window's binding for the new command.
                if(!DesignerProperties.GetIsInDesignMode (this)) this.SetBinding (UserControl.IsEnabledProperty,MainWindow.Instance.getBindingFromCommand (m_MainCommand) );
            }
        }		

        public object Text
        {
            get { return this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        #region Event Handlers
        /// <summary>
        /// Called with true, this shows the open icon and the selected font colour; called with
        /// false, it restores the normal pair.
        /// </summary>
        public void SetState (bool bOpen)
        {
            string strUri;
            if (bOpen)
            {
                strUri = "/Resources/MenuMainIconOpen.png";
                label.Foreground = (System.Windows.Media.Brush)this.FindResource("mainmenuitemfontColorSelected");
            }
            else
            {
                strUri = "/Resources/MenuMainIconNormal.png";
                label.Foreground = (System.Windows.Media.Brush)this.FindResource("mainmenuitemfontColor");
            }
            icon.Source = new BitmapImage(new Uri(strUri, UriKind.Relative));
        }

        private void userControl_MouseDown(object sender, EventArgs e)
        {
            // Runs whatever command is currently set, even if that command was never assigned.
            MainWindow.Instance.HandleMainCommands(m_MainCommand);
        }
        #endregion
    }
}
