using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Photooptimizer.classes;
using System.Windows.Media.Imaging;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for ViewModeSelector.xaml
    /// </summary>
    public partial class ViewModeSelector : System.Windows.Controls.UserControl
    {
        //window of selection for this mode selector
        public ViewModeSelection ViewModeSelectionWindow { get; set; }

        public ViewModeSelector()
        {
            InitializeComponent();

            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(UserControl_MouseDown);
        }

        public void SetViewMode(MainCommands viewMode)
        {
            initIcon(viewMode);
        }

        public void Init()
        {
        }

        private void initIcon(MainCommands command)
        {
            // Uses the same "<command>_normal.png" naming as the default ResourceFilenameFormat of
            // ViewModeSelectionItem.
            string path = "/Resources/" + command.ToString() + "_normal.png";
            icon.Source = new BitmapImage(new Uri(path, UriKind.Relative));
        }

        private void HandleMouseClick()
        {
            // Takes the vertical middle of this control's left edge and converts it into main
            // window coordinates, where the popup is placed.
            Point point = MainWindow.Instance.PointFromScreen(this.PointToScreen(new Point(0, this.ActualHeight / 2)));
            // True when the selector sits in the lower half of the main window, measured against
            // the window's rendered height (maximized or sized to content as well).
            var bInLowerHalf = point.Y > MainWindow.Instance.ActualHeight / 2;
            ViewModeSelectionWindow.HandleShowModal(point, bInLowerHalf);
        }

        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HandleMouseClick(); 
        }

        private void ImageButton_Click(object sender, EventArgs e)
        {
            HandleMouseClick();
        }
    }
}
