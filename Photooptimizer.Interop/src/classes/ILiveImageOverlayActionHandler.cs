/*
 * Declares one int-returning method for the overlay tool, which takes an invalidation flag and the
 * overlay number.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveImageOverlayActionHandler
    {
        // POS_LiveImageOverlayActionHandler_UpdateImageOverlayAction
        int UpdateImageOverlayAction(bool bInvalidateVisual, int nOverlayNumber);
    }
}
