using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Horizontal align: a click sets the first reference point, a second point appears beside
    /// it; both are dragged onto a line that should be level. On the end the image is turned so
    /// that the line becomes horizontal.
    /// </summary>
    public class CHorizontalAlignImageEditor : CBaseImageEditor, IOutputEventListener
    {
        private MainCommands m_Command;
        private Point[] m_aPoints = new Point[2];
        private bool m_bPointsSet;
        /// <summary>
        /// Index of the point being dragged, -1 otherwise.
        /// </summary>
        private int m_nDragPoint;

        public CHorizontalAlignImageEditor(IPictureView pictureView, IInputElement inputElement, MainCommands command) :
            base(pictureView, inputElement)
        {
            m_Command = command;
        }

        public void Init()
        {
            m_bPointsSet = false;
            m_nDragPoint = -1;
            Reset();
            m_PictureView.doInvalidateVisual();
        }

        public override int EndInit(bool bBreak)
        {
            if (bBreak || !m_bPointsSet)
                return 0;

            // The two points go to the processor in pixels of the real image.
            double fScale = ImageScale();
            return m_PictureView.ImageProcessorObject().DoCommand_4i_8f((ulong)m_Command, 4, 0, 0, 0, 0,
                m_aPoints[0].X * fScale, m_aPoints[0].Y * fScale, m_aPoints[1].X * fScale, m_aPoints[1].Y * fScale, 0, 0, 0, 0);
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            if (!m_bPointsSet)
            {
                if (!isPointOnPicture(mousePoint))
                    return;
                // The second point starts a quarter of the image width to the right.
                m_aPoints[0] = mousePoint;
                m_aPoints[1] = new Point(Math.Min(m_PictureView.getImageWidth(), mousePoint.X + m_PictureView.getImageWidth() / 4), mousePoint.Y);
                m_bPointsSet = true;
            }
            else
            {
                m_nDragPoint = findHandle(mousePoint, m_aPoints);
            }
            m_PictureView.doInvalidateVisual();
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_nDragPoint = -1;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_nDragPoint < 0)
                return;
            Point mousePoint = e.GetPosition(m_InputElement);
            if (isPointOnPicture(mousePoint))
            {
                m_aPoints[m_nDragPoint] = mousePoint;
                m_PictureView.doInvalidateVisual();
            }
        }

        /// <summary>
        /// Draws the line through both points and, as reference, a horizontal and a vertical line
        /// through the first.
        /// </summary>
        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            if (!m_bPointsSet)
                return;

            System.Windows.Media.Pen lPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
            dc.DrawLine(lPen, new Point(0, m_aPoints[0].Y), new Point(m_PictureView.getImageWidth(), m_aPoints[0].Y));
            dc.DrawLine(lPen, new Point(m_aPoints[0].X, 0), new Point(m_aPoints[0].X, m_PictureView.getImageHeight()));
            dc.DrawLine(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Yellow, 1), m_aPoints[0], m_aPoints[1]);
            foreach (Point point in m_aPoints)
                dc.DrawEllipse(System.Windows.Media.Brushes.White, null, point, 5, 5);
        }
    }
}
