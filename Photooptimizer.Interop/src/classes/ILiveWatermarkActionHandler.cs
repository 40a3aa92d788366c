/*
 * Declares the watermark tool's int-returning update method. nState takes a watermarkMode value,
 * wm_image (0) or wm_text (1), alongside the image URI, text, font, style, ARGB colour and
 * opacity.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveWatermarkActionHandler
    {
        // POS_LiveWatermarkActionHandler_UpdateWatermarkAction
        int UpdateWatermarkAction( watermarkMode nState
                                , Peru.Uri imageUri, string sUsertext, string sFontName, int nFontStyle, Int32 nTextColorARGB
                                , int nOpacity
                                , bool bKeepAspectRatio
                                , bool bReloadImagePosition
                                , bool bTakeOldSize);
    }
}
