using System.Windows;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Image overlay: shows the image with the overlay chosen in the popup, rendered by the
    /// processor under the index 1200 plus the overlay as the popup's previews are; on the end
    /// the overlay is applied.
    /// </summary>
    public class CImageOverlayEditor : CBaseImageEditor, IOutputEventListener, ILiveImageOverlayActionHandler
    {
        private int m_nOverlayNumber;

        public CImageOverlayEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
            m_nOverlayNumber = -1;
        }

        public int UpdateImageOverlayAction(bool bInvalidateVisual, int nOverlayNumber)
        {
            m_nOverlayNumber = nOverlayNumber;
            if (bInvalidateVisual)
                UpdatePreviewImage((int)Common.Enum_ImageView.PO_OVERLAY_IMAGE + nOverlayNumber);
            return 0;
        }

        public override int EndInit(bool bBreak)
        {
            if (bBreak || m_nOverlayNumber < 0)
                return 0;
            return m_PictureView.ImageProcessorObject().DoCommand_6i((ulong)MainCommands.image_overlay, 1, m_nOverlayNumber, 0, 0, 0, 0, 0);
        }
    }
}
