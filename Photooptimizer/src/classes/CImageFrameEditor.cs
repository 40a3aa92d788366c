using System.Windows;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Image frame: shows the image with the frame chosen in the popup, rendered by the processor
    /// under the index 1100 plus the frame as the popup's previews are; on the end the frame is
    /// applied. Frame -1 is "none".
    /// </summary>
    public class CImageFrameEditor : CBaseImageEditor, IOutputEventListener, ILiveImageFrameActionHandler
    {
        private int m_nFrameMode;

        public CImageFrameEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
            m_nFrameMode = -1;
        }

        public int UpdateImageFrameAction(bool bOverlayUpdate, bool bInvalidateVisual, int nFrameMode)
        {
            m_nFrameMode = nFrameMode;
            if (bInvalidateVisual)
                UpdatePreviewImage(1100 + nFrameMode);
            return 0;
        }

        public override int EndInit(bool bBreak)
        {
            if (bBreak || m_nFrameMode < 0)
                return 0;
            return m_PictureView.ImageProcessorObject().DoCommand_6i((ulong)MainCommands.image_frame, 1, m_nFrameMode, 0, 0, 0, 0, 0);
        }
    }
}
