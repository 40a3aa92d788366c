/*
 * Share popup whose web-upload item is bound to its main command at construction; the popup hides
 * when the mouse leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Photooptimizer.classes;

namespace Photooptimizer
{
    public partial class ShareSelection : SelectionPopup
    {
        public ShareSelection()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates this named XAML item.
            AshWebuploadItem.MainCommand = MainCommands.ashwebupload;
        }

        /// <summary>
        /// Leaving the popup hides it as well.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
