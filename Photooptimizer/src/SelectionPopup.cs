using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Photooptimizer
{
    /// <summary>
    /// A small popup of command items placed in the main window (share, view mode, auto-optimize).
    /// </summary>
    public class SelectionPopup : UserControl
    {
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
        /// A loss of focus or a mouse press hides the popup, which makes it behave like a transient
        /// menu; the pressed item still runs its command.
        /// </summary>
        protected void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        protected void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
