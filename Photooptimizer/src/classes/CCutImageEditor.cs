using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Cut: a selection rectangle whose corners are dragged, held to the aspect ratio chosen in
    /// the popup; dragging inside moves it. On the end the image is cut to it.
    /// </summary>
    public class CCutImageEditor : CBaseImageEditor, IOutputEventListener, ILiveCuttingActionHandler
    {
        private MainCommands m_Command;
        private int m_nAspectRatioMode;
        private double m_fBorder;
        /// <summary>
        /// Selection in view units.
        /// </summary>
        private Rect m_CutRect;
        /// <summary>
        /// 0 to 3 for the corner being dragged (top left, top right, bottom right, bottom left),
        /// 4 while the rectangle is moved, -1 otherwise.
        /// </summary>
        private int m_nDragMode;
        private Point m_LastMousePoint;

        public CCutImageEditor(IPictureView pictureView, IInputElement inputElement, MainCommands command) :
            base(pictureView, inputElement)
        {
            m_Command = command;
            m_nDragMode = -1;
        }

        /// <summary>
        /// Selects the whole image less fBorder of its width and height on each side, then holds it
        /// to the aspect ratio.
        /// </summary>
        public void Reset(int nAspectRatioMode, double fBorder)
        {
            m_fBorder = fBorder;
            double fWidth = m_PictureView.getImageWidth();
            double fHeight = m_PictureView.getImageHeight();
            m_CutRect = new Rect(fWidth * fBorder, fHeight * fBorder, fWidth * (1 - 2 * fBorder), fHeight * (1 - 2 * fBorder));
            UpdateCuttingAction(nAspectRatioMode);
        }

        /// <summary>
        /// After a cut the selection starts again on the new image with the same aspect ratio.
        /// </summary>
        public void ResetSameAspect()
        {
            Reset(m_nAspectRatioMode, m_fBorder);
        }

        /// <summary>
        /// Shrinks the selection around its centre to the ratio of the mode.
        /// </summary>
        public void UpdateCuttingAction(int nAspectRatioMode)
        {
            m_nAspectRatioMode = nAspectRatioMode;
            double fRatio = GetAspectRatio();
            if (fRatio > 0)
            {
                Point center = new Point(m_CutRect.X + m_CutRect.Width / 2, m_CutRect.Y + m_CutRect.Height / 2);
                double fWidth = Math.Min(m_CutRect.Width, m_CutRect.Height * fRatio);
                double fHeight = fWidth / fRatio;
                m_CutRect = new Rect(center.X - fWidth / 2, center.Y - fHeight / 2, fWidth, fHeight);
            }
            m_PictureView.doInvalidateVisual();
        }

        /// <summary>
        /// Width to height of the mode, as the popup's radio buttons tag them: 1 the image's own,
        /// 2 1:1, 3 2:3, 4 4:5, 5 16:9, 6 4:3; 0 (free) and any other value give 0.
        /// </summary>
        private double GetAspectRatio()
        {
            switch (m_nAspectRatioMode)
            {
                case 1: return m_PictureView.getImageWidth() / m_PictureView.getImageHeight();
                case 2: return 1.0;
                case 3: return 2.0 / 3.0;
                case 4: return 4.0 / 5.0;
                case 5: return 16.0 / 9.0;
                case 6: return 4.0 / 3.0;
                default: return 0;
            }
        }

        public override int EndInit(bool bBreak)
        {
            if (bBreak)
                return 0;

            // The processor gets left, top, width and height in pixels of the real image.
            double fScale = ImageScale();
            return m_PictureView.ImageProcessorObject().DoCommand_6i((ulong)m_Command, 4,
                (int)(m_CutRect.X * fScale + 0.5), (int)(m_CutRect.Y * fScale + 0.5),
                (int)(m_CutRect.Width * fScale + 0.5), (int)(m_CutRect.Height * fScale + 0.5), 0, 0);
        }

        private Point GetCorner(int nCorner)
        {
            switch (nCorner)
            {
                case 0: return m_CutRect.TopLeft;
                case 1: return m_CutRect.TopRight;
                case 2: return m_CutRect.BottomRight;
                default: return m_CutRect.BottomLeft;
            }
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            m_nDragMode = findHandle(mousePoint, GetCorner(0), GetCorner(1), GetCorner(2), GetCorner(3));
            if (m_nDragMode < 0 && m_CutRect.Contains(mousePoint))
                m_nDragMode = 4;
            m_LastMousePoint = mousePoint;
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_nDragMode = -1;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_nDragMode < 0)
                return;

            Point mousePoint = e.GetPosition(m_InputElement);
            // The mouse is held on the image, so the selection never leaves it.
            mousePoint.X = Math.Max(0, Math.Min(m_PictureView.getImageWidth(), mousePoint.X));
            mousePoint.Y = Math.Max(0, Math.Min(m_PictureView.getImageHeight(), mousePoint.Y));
            if (m_nDragMode == 4)
            {
                Vector fMove = mousePoint - m_LastMousePoint;
                fMove.X = Math.Max(-m_CutRect.X, Math.Min(m_PictureView.getImageWidth() - m_CutRect.Right, fMove.X));
                fMove.Y = Math.Max(-m_CutRect.Y, Math.Min(m_PictureView.getImageHeight() - m_CutRect.Bottom, fMove.Y));
                m_CutRect.Offset(fMove);
            }
            else
            {
                // The opposite corner stays; with a ratio the height follows the width, held to the
                // room above or below the fixed corner so the rectangle stays on the image.
                Point fixedCorner = GetCorner((m_nDragMode + 2) % 4);
                double fWidth = Math.Abs(mousePoint.X - fixedCorner.X);
                double fHeight = Math.Abs(mousePoint.Y - fixedCorner.Y);
                double fRatio = GetAspectRatio();
                if (fRatio > 0)
                {
                    double fRoom = (mousePoint.Y < fixedCorner.Y) ? fixedCorner.Y : m_PictureView.getImageHeight() - fixedCorner.Y;
                    fHeight = Math.Min(fWidth / fRatio, fRoom);
                    fWidth = fHeight * fRatio;
                }
                double fLeft = (mousePoint.X < fixedCorner.X) ? fixedCorner.X - fWidth : fixedCorner.X;
                double fTop = (mousePoint.Y < fixedCorner.Y) ? fixedCorner.Y - fHeight : fixedCorner.Y;
                m_CutRect = new Rect(fLeft, fTop, fWidth, fHeight);
                // The corner order follows the new rectangle when the mouse crosses the fixed corner.
                m_nDragMode = ((mousePoint.X < fixedCorner.X) ? ((mousePoint.Y < fixedCorner.Y) ? 0 : 3) : ((mousePoint.Y < fixedCorner.Y) ? 1 : 2));
            }
            m_LastMousePoint = mousePoint;
            m_PictureView.doInvalidateVisual();
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            System.Windows.Media.Pen lPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
            dc.DrawRectangle(null, lPen, m_CutRect);
            for (int i = 0; i < 4; i++)
            {
                Point corner = GetCorner(i);
                dc.DrawRectangle(System.Windows.Media.Brushes.White, null, new Rect(corner.X - 4, corner.Y - 4, 8, 8));
            }
        }
    }
}
