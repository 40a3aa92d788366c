using System.Windows.Controls;

namespace Photooptimizer
{
    /// <summary>
    /// Header shown at the top of dialogs such as the language dialog.
    /// </summary>
    public partial class HeaderUserControl : UserControl
    {
        public HeaderUserControl()
        {
            InitializeComponent();
        }
    }
}
