/*
 * Makes the text tool a watermark editor under another handler interface. Its one call goes
 * unchanged to UpdateOverlayAction, so sizing, centring, dragging and placement follow the
 * watermark editor's rules.
 */
using System;
using System.Windows;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Text on the image: the watermark editor with the text tool's handler.
    /// </summary>
    public class CTextEditor : CWatermarkImageEditor, ILiveTextActionHandler
    {
        public CTextEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
        }

        public int UpdateTextAction(watermarkMode nState, Peru.Uri imageUri, string sUsertext, string sFontName, int nFontStyle, Int32 nTextColorARGB, int nOpacity, bool bKeepAspectRatio, bool bReloadImagePosition, bool bTakeOldSize)
        {
            // All ten arguments pass through in order, and the result is returned as is, negative
            // when the watermark could not be made.
            return UpdateOverlayAction(nState, imageUri, sUsertext, sFontName, nFontStyle, nTextColorARGB, nOpacity, bKeepAspectRatio, bReloadImagePosition, bTakeOldSize);
        }
    }
}
