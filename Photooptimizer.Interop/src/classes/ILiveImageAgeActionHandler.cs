using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// The two mode buttons of the image age tool, used as indexes into their value arrays.
    /// </summary>
    public enum Enum_PO_ImageAge_ButtonModes
    {
        BUTTON_COLOR = 0, BUTTON_EFFECT
    }

    /// <summary>
    /// Image ageing update; the three leading flags choose which parts of the editor refresh.
    /// </summary>
    public interface ILiveImageAgeActionHandler
    {
        // POS_LiveImageAgeActionHandler_UpdateImageAgeAction
        int UpdateImageAgeAction(bool bSliderUpdate, bool bOverlayUpdate, bool bInvalidateVisual, int nBrightness, int nContrast, int nColorMode, int nEffectMode);
    }

    /// <summary>
    /// Supplies the bitmaps for the ageing effects and frames by numeric id.
    /// </summary>
    public interface IImageAgeEffectLoader
    {
        /// <summary>
        /// get the PO_IntPtr for the effect overlay bitmap
        /// </summary>
        /// <param name="nId">id of the effect, is of 0...4 (10, Phases)</param>
        /// POS_ImageAge_GetEffectPtr
        PO_ImageObject GetImageAgeEffect(int nId);


        /// <summary>
        /// get the PO_IntPtr for the frame bitmap
        /// </summary>
        /// <param name="nId">frame id, is of 0...2</param>
        // POS_ImageAge_GetFramePtr
        PO_ImageObject GetImageAgeFrame(int nId);
    }
}
