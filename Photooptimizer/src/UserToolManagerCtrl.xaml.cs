/*
 * Control whose layout and behaviour come entirely from its XAML, and its code-behind only loads
 * that markup.
 */
#pragma warning disable
using System.Windows.Controls;
using Photooptimizer.Interop.classes;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Markup;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for UserToolManagerCtrl.xaml
    /// </summary>
    public partial class userToolManagerCtrl : UserControl
    {
        public userToolManagerCtrl()
        {
            this.InitializeComponent();
        }
    }
}
