/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for image2.xaml
    /// </summary>
    public partial class Image2 : UserControl
    {
        public Image2()
        {
            this.InitializeComponent();
        }
    }
}
