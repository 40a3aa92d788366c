/*
 * Declares the text tool's update method. Its parameter list is identical to
 * ILiveWatermarkActionHandler.UpdateWatermarkAction, so callers can forward the same arguments to
 * either.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;

namespace Photooptimizer.Interop.classes
{
    public interface ILiveTextActionHandler
    {
        int UpdateTextAction( watermarkMode nState
                            , Peru.Uri imageUri, string sUsertext, string sFontName, int nFontStyle, Int32 nTextColorARGB
                            , int nOpacity
                            , bool bKeepAspectRatio
                            , bool bReloadImagePosition
                            , bool bTakeOldSize);
    }
}
