/*
 * A menu entry tied to one MainCommand. Assigning the command picks the normal and hover icons by
 * the command's name, and makes the control's enabled state follow MainWindow's binding for that
 * command. Clicks are sent to MainWindow.HandleMainCommands, the Text property feeds the label,
 * and storyboards from the control's resources animate mouse enter and leave.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Photooptimizer
{
    public partial class menuItemSub3 : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Defaults to the first enum member until set; InitIcon treats none as "no icon".
        /// </summary>
        private Photooptimizer.classes.MainCommands m_MainCommand;

        /// <summary>
        /// The named icon elements are created by InitializeComponent, so InitIcon has to come
        /// after it.
        /// </summary>
        public menuItemSub3()
        {
            this.InitializeComponent();

            this.MouseDown += new MouseButtonEventHandler(userControl_MouseDown);

            InitIcon();
        }

        /// <summary>
        /// Passing false gives a display-only entry with its icons shown but no click forwarding.
        /// </summary>
        public menuItemSub3(Boolean bEnableEvents)
        {
            this.InitializeComponent();

            if(bEnableEvents == true)
            {
                this.MouseDown += new MouseButtonEventHandler(userControl_MouseDown);
            }

            InitIcon();
        }

        public Photooptimizer.classes.MainCommands MainCommand
        {
            get { return m_MainCommand; }
            // Every set reloads both images and replaces the earlier IsEnabled binding, even if
            // the same command is assigned again.
            set
            {
                m_MainCommand = value;
                InitIcon();
            }
        }

        /// <summary>
        /// Object-typed so any content fits; the change callback does not run for the default null,
        /// so the label keeps its XAML content until Text is set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(Object), typeof(menuItemSub3),
                new PropertyMetadata(null, OnTextPropertyChanged));

        public static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            menuItemSub3 c = (menuItemSub3)d;
            c.label.Content = e.NewValue;
        }

        public Object Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// For an enum member named X the paths are Resources/menu_X.png and
        /// Resources/menu_X_hover.png.
        /// </summary>
        private void InitIcon()
        {
            if (m_MainCommand != classes.MainCommands.none)
            {
                String slink = "Resources/menu_" + m_MainCommand.ToString() + ".png";
                icon.Source = new BitmapImage(new Uri(@slink, UriKind.Relative));

                slink = "Resources/menu_" + m_MainCommand.ToString() + "_hover.png";
                hovericon.Source = new BitmapImage(new Uri(@slink, UriKind.Relative));

                // MainWindow.Instance is used only outside the designer.
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) == false)
                {
                    this.SetBinding(System.Windows.Controls.Image.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(m_MainCommand));
                }
            }
            else
            {
                // Without a command no icon is shown and no command's enabled state is followed.
                icon.Source = null;
                hovericon.Source = null;
                BindingOperations.ClearBinding(this, System.Windows.Controls.Image.IsEnabledProperty);
            }


        }

        private void userControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Fires even when the command is none; MainWindow decides what that means.
            MainWindow.Instance.HandleMainCommands(m_MainCommand);
        }

        /// <summary>
        /// Skipping when disabled keeps entries whose command is unavailable from reacting to
        /// hover.
        /// </summary>
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.IsEnabled == false)
            {
                return;
            }

            this.BeginStoryboard((System.Windows.Media.Animation.Storyboard)this.Resources["MouseEnterStoryboard"]);
        }

        /// <summary>
        /// Not gated on IsEnabled, so an entry that became disabled while hovered still animates
        /// back.
        /// </summary>
        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.BeginStoryboard((System.Windows.Media.Animation.Storyboard)this.Resources["MouseLeaveStoryboard"]);
        }
    }
}
