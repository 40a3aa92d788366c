using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Photooptimizer.classes;

namespace Photooptimizer
{
    public partial class ShareSelection : UserControl
    {
        public ShareSelection()
        {
            InitializeComponent();

            AshWebuploadItem.MainCommand = MainCommands.ashwebupload;
        }

        /// <summary>
        /// Shows the popup at the given point; in the lower half it is shifted up by its own height
        /// so it opens above the point, for example Y 500 with height 120 gives a top margin of
        /// 380.
        /// </summary>
        public void HandleShowModal(Point point, bool bInLowerHalf)
        {
            Margin = new Thickness(point.X, point.Y - (bInLowerHalf == true ? this.ActualHeight : 0), 0, 0);
            Visibility = Visibility.Visible;
            Focusable = true;
            Focus();
        }

        /// <summary>
        /// Any loss of focus, mouse press or mouse leave hides the popup, which makes it behave
        /// like a transient menu.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
