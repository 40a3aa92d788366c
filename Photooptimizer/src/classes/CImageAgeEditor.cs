using System.Windows;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Image age: brightness, contrast, colour mode and ageing effect from the popup go to the
    /// processor's live action and the result is shown; on the end they are applied as the image
    /// age command.
    /// </summary>
    public class CImageAgeEditor : CBaseImageEditor, IOutputEventListener, ILiveImageAgeActionHandler
    {
        private int m_nBrightness;
        private int m_nContrast;
        private int m_nColorMode;
        private int m_nEffectMode;

        public CImageAgeEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
        }

        /// <summary>
        /// Every call carries all four values, so the flags that name the changed part need no
        /// own handling: the whole preview is taken anew.
        /// </summary>
        public int UpdateImageAgeAction(bool bSliderUpdate, bool bOverlayUpdate, bool bInvalidateVisual, int nBrightness, int nContrast, int nColorMode, int nEffectMode)
        {
            m_nBrightness = nBrightness;
            m_nContrast = nContrast;
            m_nColorMode = nColorMode;
            m_nEffectMode = nEffectMode;
            int nRes = m_PictureView.ImageProcessorObject().UpdateLiveAction_6i(4, nBrightness, nContrast, nColorMode, nEffectMode, 0, 0);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
            return nRes;
        }

        /// <summary>
        /// The main window has ended the live action already; with bBreak false the last values
        /// are applied.
        /// </summary>
        public override int EndInit(bool bBreak)
        {
            if (bBreak)
                return 0;
            return m_PictureView.ImageProcessorObject().DoCommand_6i((ulong)MainCommands.image_age, 4, m_nBrightness, m_nContrast, m_nColorMode, m_nEffectMode, 0, 0);
        }
    }
}
