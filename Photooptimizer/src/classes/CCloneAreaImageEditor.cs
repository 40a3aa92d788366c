using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Clone area: the press picks the area to copy, the release copies it to where the mouse is
    /// let go. Both circles have the radius chosen in the popup.
    /// </summary>
    public class CCloneAreaImageEditor : CCircleToolImageEditor
    {
        private Point m_SourcePoint;

        public CCloneAreaImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement, MainCommands.clonearea)
        {
            m_SourcePoint.X = -1;
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            if (isPointOnPicture(mousePoint))
                m_SourcePoint = mousePoint;
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            if (m_SourcePoint.X >= 0 && isPointOnPicture(mousePoint))
            {
                // Mode 0 takes the source circle, mode 1 copies it into the target circle; both
                // belong to one undo step.
                m_PictureView.ImageProcessorObject().CircleTool_MarkActualStep((ulong)m_Command);
                DoCircleFunction(0, m_SourcePoint);
                DoCircleFunction(1, mousePoint);
                HandleStepDone();
            }
            m_SourcePoint.X = -1;
            m_PictureView.doInvalidateVisual();
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            if (m_SourcePoint.X >= 0)
            {
                dc.DrawEllipse(null, new Pen(Brushes.White, 1), m_SourcePoint, m_fRadius, m_fRadius);
                dc.DrawLine(new Pen(Brushes.White, 1), m_SourcePoint, m_MousePoint);
            }
        }
    }
}
