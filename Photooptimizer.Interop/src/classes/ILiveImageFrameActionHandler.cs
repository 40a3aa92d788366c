/*
 * Declares one int-returning method for the frame tool, which takes overlay and invalidation flags
 * plus a frame mode number.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveImageFrameActionHandler
    {
        // POS_LiveImageFrameActionHandler_UpdateImageFrameAction
        int UpdateImageFrameAction(bool bOverlayUpdate, bool bInvalidateVisual, int nFrameMode);
    }
}
