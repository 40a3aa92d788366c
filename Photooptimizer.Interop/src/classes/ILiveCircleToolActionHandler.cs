using Common.Logging.Classes;
using Common.Logging.Interfaces;
using System.Linq;

namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// Callbacks for the live circle tool; the radius excludes the border.
    /// </summary>
    public interface ILiveCircleToolActionHandler
    {
        /// <summary>
        /// UpdateRadius of the tool Circle
        /// </summary>
        /// <param name="fRadius">isOfRadius without border</param>
        // POS_LiveCircleToolAction_Handler_UpdateRadius
        int UpdateRadius(double fRadius);

        // POS_LiveCircleToolAction_Handler_Undo, removes the last 2 actions from the editlist (also the no more necessary "Start/End editmarker"! 
        // Should only be called after "LiveCircleToolAction" is done and the last two editactions were the ones from LiveCircleToolAction - normally EOP_TOOL_CHANGE_POSITION and EOP_TOOL_CHANGE_SIZE 
        void Undo();

        // POS_LiveCircleToolHandler_GetUndoCount, required to check, if undo should be disabled. (no editactions choosen!)
        int GetUndoCount();
    }
}
