/*
 * Declares one method that takes an effect URI as a string and a flag for invalidating controls.
 */
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveImageEffectsActionHandler
    {
        // POS_LiveImageEffectsActionHandler_UpdateImageEffectsAction
        void UpdateImageEffectsAction(string sEffectUri, bool bInvalidateControls);
    }
}
