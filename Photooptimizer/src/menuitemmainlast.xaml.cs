/*
 * A user control with no behaviour beyond its XAML layout.
 */
using System.Windows.Controls;

namespace Photooptimizer
{
    public partial class menuItemMainLast : UserControl
	{
        public menuItemMainLast()
        {
            InitializeComponent();
		}		
    }
}
