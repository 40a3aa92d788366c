using Photooptimizer.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Drop-down of the auto-optimize button: optimize the selected image(s) or all images of the
    /// list; an item sends its command to the main window.
    /// </summary>
    public partial class OptimizeSelection : SelectionPopup
    {
        public OptimizeSelection()
        {
            InitializeComponent();

            autoOptimizeItem.MainCommand = MainCommands.autooptimize;
            optimizeAllItem.MainCommand = MainCommands.optimizeall;
        }
    }
}
