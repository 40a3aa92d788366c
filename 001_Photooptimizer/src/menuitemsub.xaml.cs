using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using System.Windows.Media.Imaging;
using Photooptimizer.classes.utils;

namespace Photooptimizer
{
    public partial class menuItemSub
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(object), typeof (menuItemSub), 
            new PropertyMetadata(null, OnTextPropertyChanged));

        public static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as menuItemSub).label.Content = e.NewValue;
        }

        /// <summary>
        /// Click handler is attached before InitIcon, unlike menuItemSmall.
        /// </summary>
        public menuItemSub()
        {
            InitializeComponent();
            this.MouseDown += this.userControl_MouseDown;
            InitIcon();
		}

        /// <summary>
        /// With bEnableEvents false clicks are not forwarded, but the enabled binding is still
        /// applied in InitIcon.
        /// </summary>
        public menuItemSub(bool bEnableEvents)
        {
            InitializeComponent();
            if (bEnableEvents) this.MouseDown += this.userControl_MouseDown;            
            InitIcon();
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
                // Reloads icons and enabled binding for the new command; unlike menuItemSmall, no
                // tooltip is set.
                InitIcon();
            }
        }
		
        public object Text
        {
            // The getter casts to string, so a non-string caption set through SetValue throws
            // here.
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        #region Private Methods
        /// <summary>
        /// Icon names derive from the command name, e.g. "menu_" + name + ".png" and "menu_" + name
        /// + "_hover.png", resolved per screen DPI.
        /// </summary>
        private void InitIcon()
        {            
            if (!(MainCommands.none).Equals(m_MainCommand))
            {
                String resourceUri = common.getResourceUriDpiDepencent("menu_" + m_MainCommand.ToString() + ".png", this);
                icon.Source = new BitmapImage(new Uri(resourceUri, UriKind.Relative));

                resourceUri = common.getResourceUriDpiDepencent("menu_" + m_MainCommand.ToString() + "_hover.png", this);
                hovericon.Source = new BitmapImage(new Uri(resourceUri, UriKind.Relative));	
                
                if (!DesignerProperties.GetIsInDesignMode(this)) this.SetBinding(UserControl.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(m_MainCommand));
            }                
            else icon.Source = null;
        }
        #endregion
        #region Event Handlers
        private void userControl_MouseDown(object sender, EventArgs e)
        {
            MainWindow.Instance.HandleMainCommands(m_MainCommand);
        }

        private void UserControl_MouseEnter(object sender, EventArgs e)
        {        
            // Disabled entries skip the hover animation.
            if(this.IsEnabled==false) return;//Wenn erst in OnInitialized aktiv wird beim Preview kein Mousleave            
            this.BeginStoryboard((Storyboard)this.Resources["MouseEnterStoryboard"]);
        }

        private void UserControl_MouseLeave(object sender, EventArgs e)
        {
            // Runs even when disabled, resetting any hover state left from before.
            this.BeginStoryboard((Storyboard)this.Resources["MouseLeaveStoryboard"]);
        }
        #endregion
    }
}
