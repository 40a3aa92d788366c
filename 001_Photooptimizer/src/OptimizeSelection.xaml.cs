using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Photooptimizer.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Drop-down of the auto-optimize button: optimize the selected image(s) or all images of the
    /// list; an item sends its command to the main window.
    /// </summary>
    public partial class OptimizeSelection : UserControl
    {
        public OptimizeSelection()
        {
            InitializeComponent();

            autoOptimizeItem.MainCommand = MainCommands.autooptimize;
            optimizeAllItem.MainCommand = MainCommands.optimizeall;
        }

        /// <summary>
        /// Shows the popup at the given point; in the lower half it is shifted up by its own height
        /// so it opens above the point.
        /// </summary>
        public void HandleShowModal(Point point, bool bInLowerHalf)
        {
            Margin = new Thickness(point.X, point.Y - (bInLowerHalf == true ? this.ActualHeight : 0), 0, 0);
            Visibility = Visibility.Visible;
            Focusable = true;
            Focus();
        }

        /// <summary>
        /// A loss of focus or a mouse press hides the popup; the pressed item still runs its
        /// command.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
