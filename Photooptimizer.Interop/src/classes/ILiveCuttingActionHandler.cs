/*
 * Declares the live-update contract for the cutting tool. Reset takes an aspect ratio mode and a
 * border width, while UpdateCuttingAction takes only the aspect ratio mode.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveCuttingActionHandler
    {
        // POS_LiveCuttingAction_Handler_Reset 
        void Reset(int nAspectRatioMode, double fBorder);

        // POS_LiveCuttingActionHandler_UpdateCuttingAction
        void UpdateCuttingAction(int nAspectRatioMode);
    }
}
