/*
 * Clickable tile showing one main command's icon and translated label, with hover and click
 * overlay images. Assigning MainCommand reloads the icon from a filename built by putting the
 * command's enum name into ResourceFilenameFormat, so a changed format only takes effect on the
 * next MainCommand assignment. Mouse events start storyboards from the control's resources and
 * swap the label brush, and pressing the mouse also hands the command to the main window instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Photooptimizer.classes;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Windows.Media;

namespace Photooptimizer
{
    /// <summary>
    /// Interaktionslogik für ViewModeSelectionItem.xaml
    /// </summary>
    public partial class ViewModeSelectionItem : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing field for MainCommand; every write through the property rebuilds icon, overlays
        /// and label.
        /// </summary>
        private MainCommands m_MainCommand;
        public string ResourceFilenameFormat { get; set; }
        public ViewModeSelectionItem()
        {
            this.InitializeComponent();

            // Default pattern: %command% becomes the command's enum name, so a command named Foo
            // loads Foo_normal.png.
            ResourceFilenameFormat = "%command%_normal.png";

            this.MouseDown += new MouseButtonEventHandler(userControl_MouseDown);
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(userControl_MouseEnter);
            this.MouseUp += new System.Windows.Input.MouseButtonEventHandler(userControl_MouseUp);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(userControl_MouseLeave);

            // Runs with the field's default enum value, and builds images only if that value is
            // not none.
            InitIcon();
        }

        public MainCommands MainCommand
        {
            get { return m_MainCommand; }
            set
            {
                m_MainCommand = value;
                // The refresh runs on every assignment, even when the same command is set again.
                InitIcon();
            }
        }

        private void InitIcon()
        {
            if (m_MainCommand != MainCommands.none)
            {
                //Set overlay images
                var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                // The pack URI carries the executing assembly's short name, so the overlay images
                // come from this assembly's resources.
                hoveroverlay.ImageSource = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/view_modes_hover.png"));
                clickoverlay.ImageSource = new BitmapImage(new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/view_modes_click.png"));

                hoveroverlay.ScaleSizes = new System.Windows.Thickness(7);
                clickoverlay.ScaleSizes = new System.Windows.Thickness(7);

                //Set ViewModeImage
                var resourceFilename = ResourceFilenameFormat.Replace("%command%", m_MainCommand.ToString());

                // Relative pack path under Resources; with the default pattern and command Foo
                // this gives /Resources/Foo_normal.png.
                string path = "/Resources/" + resourceFilename;
                icon.Source = new BitmapImage(new Uri(path, UriKind.Relative));

                // translation
                label.Content = Globals.GetMenuTranslationObject(m_MainCommand, label, ContentControl.ContentProperty);
            }
            else
            {
                // For "none" only the icon is cleared. The label keeps whatever text it had
                // before.
                icon.Source = null;
            }
        }

        private void userControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Plays the press animation before forwarding the command, passing false as the second
            // argument.
            this.BeginStoryboard((Storyboard)this.Resources["MouseDownStoryboard"]);

            // Marking it handled stops the MouseDown route from bubbling further up the element
            // tree.
            e.Handled = true;
            MainWindow.Instance.HandleMainCommands(m_MainCommand, false);
        }

        private void userControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["MouseEnterStoryboard"]);

            // FindResource throws if the key is missing, and the as cast yields null if the
            // resource is not a SolidColorBrush.
            this.label.Foreground = this.FindResource("LabelColorSelected") as SolidColorBrush;
        }

        private void userControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["MouseLeaveStoryboard"]);
            // Leaving also plays the mouse-up animation, so a press released outside the tile does
            // not keep its pressed look.
            this.BeginStoryboard((Storyboard)this.Resources["MouseUpStoryboard"]);

            this.label.Foreground = this.FindResource("LabelBasicColor") as SolidColorBrush;
        }

        private void userControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["MouseUpStoryboard"]);

            e.Handled = true;
        }
    }
}
