using Photooptimizer.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Popup of the view modes; an item sends its view mode command to the main window.
    /// </summary>
    public partial class ViewModeSelection : SelectionPopup
    {
        public ViewModeSelection()
        {
            InitializeComponent();

            singleItem.MainCommand = MainCommands.viewmode_single;
            sideBySideItem.MainCommand = MainCommands.viewmode_sidebyside;
            topBottomItem.MainCommand = MainCommands.viewmode_topbottom;
        }
    }
}
