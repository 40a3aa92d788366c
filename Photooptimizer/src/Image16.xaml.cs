/*
 * Code-behind for a user control whose constructor only loads the XAML-defined content and adds
 * nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for image16.xaml
    /// </summary>
    public partial class Image16 : UserControl
    {
        public Image16()
        {
            this.InitializeComponent();
        }
    }
}
