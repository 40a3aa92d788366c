using System;
using System.Windows;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Swirl, implode, wave and shear: the values of the tool's popup go to the processor's live
    /// action and the result is shown. The main window ends the live action itself.
    /// </summary>
    public class CResizableImageEditor : CBaseImageEditor, IOutputEventListener, ILiveResizingActionHandler
    {
        private string m_sHelpId;

        public CResizableImageEditor(IPictureView pictureView, IInputElement inputElement, string sHelpId, int nValueCount, FrameworkElement darkenRect) :
            base(pictureView, inputElement)
        {
            m_sHelpId = sHelpId;
        }

        /// <summary>
        /// Starts with the view's image until the first values arrive.
        /// </summary>
        public void Init()
        {
            Reset();
        }

        public void DeInit()
        {
            Reset();
        }

        public int HandleSendData(int nValueCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6)
        {
            int nRes = m_PictureView.ImageProcessorObject().UpdateLiveAction_6i(nValueCount, nValue1, nValue2, nValue3, nValue4, nValue5, nValue6);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
            return nRes;
        }

        public override void ExecuteShortCut(String sCommand)
        {
            if (sCommand == "F1")
                MainWindow.Instance.ShowHelp(m_sHelpId);
        }
    }
}
