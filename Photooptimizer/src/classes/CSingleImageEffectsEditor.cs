using System;
using System.Windows;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Image effect on the shown image: the effect chosen in the effects panel is previewed
    /// through the live action and applied on the end.
    /// </summary>
    public class CSingleImageEffectsEditor : CBaseImageEditor, IOutputEventListener, ILiveImageEffectsActionHandler
    {
        private string m_sEffectUri;

        public CSingleImageEffectsEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
            m_sEffectUri = "";
        }

        public void UpdateImageEffectsAction(string sEffectUri, bool bInvalidateControls)
        {
            m_sEffectUri = sEffectUri;
            m_PictureView.ImageProcessorObject().UpdateLiveAction_1i_1s(0, sEffectUri);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
        }

        /// <summary>
        /// The main window has ended the live action already; with bBreak false the chosen effect
        /// is applied. Returns -1 when the processor gives no result.
        /// </summary>
        public int EndInit(MainCommands command, bool bBreak)
        {
            if (bBreak || String.IsNullOrEmpty(m_sEffectUri))
                return 0;
            using (PO_ResultInfoObject result = m_PictureView.ImageProcessorObject().ImageEffect_Apply(m_sEffectUri))
            {
                return (result == null) ? -1 : 0;
            }
        }
    }
}
