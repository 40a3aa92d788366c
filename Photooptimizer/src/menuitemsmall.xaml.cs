/*
 * An icon-only menu button whose icon, hover icon, tooltip and enabled state are all derived from
 * its MainCommand. Each assignment of MainCommand reruns InitIcon, which loads DPI-dependent
 * images named after the command. When events are enabled, InitIcon also binds IsEnabled through
 * the main window. With events on, a mouse press runs the command, and the enter and leave
 * handlers play hover storyboards. The bool constructor can build a button that only shows a
 * command.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using System.Windows.Media.Imaging;
using Photooptimizer.classes;
using System.Windows;
using Photooptimizer.classes.utils;

namespace Photooptimizer
{	
    public partial class menuItemSmall
    {
        public menuItemSmall()
        {
            // m_bEnableEvents is set before InitIcon runs, because InitIcon reads it to decide
            // whether to bind IsEnabled.
            m_bEnableEvents = true;
            InitializeComponent();
            
            // Runs with the field's default command, so the images and tooltip exist before any
            // MainCommand is assigned.
            InitIcon();
            this.MouseDown += this.UserControl_MouseDown;
        }

        public menuItemSmall(bool bEnableEvents)
        {
            m_bEnableEvents = bEnableEvents;
            InitializeComponent();
            
            InitIcon();
            if (m_bEnableEvents) this.MouseDown += this.UserControl_MouseDown;
        }

        private MainCommands m_MainCommand;
        private bool m_bEnableEvents;
        public MainCommands MainCommand
        {
            get
            {
                return m_MainCommand;
            }
            set
            {
                m_MainCommand = value;                
                InitIcon();                
            }
        }

        private void InitIcon()
        {
            // For a command named xyz, the files are "menu_xyz.png" and "menu_xyz_hover.png", each
            // resolved by common.getResourceUriDpiDependent.
            if (!(MainCommands.none).Equals(m_MainCommand))
            {
                String resourceUri = common.getResourceUriDpiDependent("menu_" + m_MainCommand.ToString() + ".png", this);
                icon.Source = new BitmapImage(new Uri(resourceUri, UriKind.Relative));	

			    resourceUri = common.getResourceUriDpiDependent("menu_" + m_MainCommand.ToString() + "_hover.png", this);
                hovericon.Source = new BitmapImage(new Uri(resourceUri, UriKind.Relative));	

                // A button built with events off keeps its own enabled state instead of following
                // the command's.
                if (!DesignerProperties.GetIsInDesignMode(this) && m_bEnableEvents) this.SetBinding(UserControl.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(m_MainCommand));
            }                
            else
            {
                // Without a command no icon is shown and no command's enabled state is followed.
                icon.Source = null;
                hovericon.Source = null;
                System.Windows.Data.BindingOperations.ClearBinding(this, UserControl.IsEnabledProperty);
            }

            // The tooltip is set in both branches, including for MainCommands.none.
            this.ToolTip = Globals.GetCommandTranslation(m_MainCommand);			
        }

        #region Event Handlers
        private void UserControl_MouseDown(object sender, EventArgs e)
        {
            MainWindow.Instance.HandleMainCommands(m_MainCommand);            
        }

        private void UserControl_MouseEnter(object sender, EventArgs e)
        {
            // MouseLeave has no such check and always plays its storyboard.
            if (this.IsEnabled == false) return;//Wenn erst in OnInitialized aktiv wird beim Preview kein Mousleave
            this.BeginStoryboard((Storyboard)this.Resources["MouseEnterStoryboard"]);
        }

        private void UserControl_MouseLeave(object sender, EventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["MouseLeaveStoryboard"]);
        }
		#endregion
    }
}
