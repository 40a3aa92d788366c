/*
 * Declares a one-method contract that passes a watermarkMode, an image, text, font and opacity
 * settings, and returns an int.
 */
using Peru;

namespace Photooptimizer.Interop.classes {
    public interface ILiveOverlayActionHandler {
        /// <summary>
        /// Font style and text color arrive as plain ints, not as Font or Color values.
        /// </summary>
        int UpdateOverlayAction(watermarkMode nState, Uri imageUri, string sUsertext, string sFontName, int nFontStyle, int nTextColor, int nOpacity, bool bKeepAspectRatio, bool bReloadImagePosition, bool bTakeOldSize);
    }
}
