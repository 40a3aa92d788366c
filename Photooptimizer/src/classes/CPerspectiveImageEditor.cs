using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Perspective correction: the four corners start on the image corners and are dragged onto
    /// the corners of what should become a rectangle. The tool has no popup: Return applies and
    /// starts again, Escape ends it.
    /// </summary>
    public class CPerspectiveImageEditor : CBaseImageEditor, IOutputEventListener, ICancelAction
    {
        private MainCommands m_Command;
        /// <summary>
        /// Top left, top right, bottom right, bottom left, in view units.
        /// </summary>
        private Point[] m_aCorners = new Point[4];
        private int m_nDragCorner;

        public CPerspectiveImageEditor(IPictureView pictureView, IInputElement inputElement, MainCommands command) :
            base(pictureView, inputElement)
        {
            m_Command = command;
        }

        public void Init()
        {
            double fWidth = m_PictureView.getImageWidth();
            double fHeight = m_PictureView.getImageHeight();
            m_aCorners[0] = new Point(0, 0);
            m_aCorners[1] = new Point(fWidth, 0);
            m_aCorners[2] = new Point(fWidth, fHeight);
            m_aCorners[3] = new Point(0, fHeight);
            m_nDragCorner = -1;
            Reset();
            m_PictureView.doInvalidateVisual();
        }

        public override int EndInit(bool bBreak)
        {
            if (bBreak)
                return 0;

            // The four corners go to the processor in pixels of the real image.
            double fScale = ImageScale();
            return m_PictureView.ImageProcessorObject().DoCommand_4i_8f((ulong)m_Command, 8, 0, 0, 0, 0,
                m_aCorners[0].X * fScale, m_aCorners[0].Y * fScale, m_aCorners[1].X * fScale, m_aCorners[1].Y * fScale,
                m_aCorners[2].X * fScale, m_aCorners[2].Y * fScale, m_aCorners[3].X * fScale, m_aCorners[3].Y * fScale);
        }

        public override void ExecuteShortCut(String sCommand)
        {
            switch (sCommand)
            {
                case "Return":
                    MainWindow.Instance.onEndPerspectiveAction(false);
                    break;
                case "Escape":
                    MainWindow.Instance.onEndPerspectiveAction(true);
                    break;
            }
        }

        /// <summary>
        /// Closing the tools ends the perspective as Escape does.
        /// </summary>
        public void cancelAction(bool bDefault, bool bUpdateImages)
        {
            MainWindow.Instance.onEndPerspectiveAction(true, bUpdateImages);
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            m_nDragCorner = findHandle(mousePoint, m_aCorners);
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_nDragCorner = -1;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_nDragCorner < 0)
                return;
            Point mousePoint = e.GetPosition(m_InputElement);
            if (isPointOnPicture(mousePoint))
            {
                m_aCorners[m_nDragCorner] = mousePoint;
                m_PictureView.doInvalidateVisual();
            }
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            System.Windows.Media.Pen lPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
            for (int i = 0; i < 4; i++)
            {
                dc.DrawLine(lPen, m_aCorners[i], m_aCorners[(i + 1) % 4]);
                dc.DrawEllipse(System.Windows.Media.Brushes.White, null, m_aCorners[i], 5, 5);
            }
        }
    }
}
