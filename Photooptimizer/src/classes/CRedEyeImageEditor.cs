/*
 * Sends a rectangle dragged on the view to the processor's red-eye scan and draws the circles the
 * processor keeps, one of which can be selected for the popup's remove button. Init has to run
 * first: it stores the popup and starts the processor's red-eye session, which EndInit closes. The
 * list of circles lives in the processor; this class reads it back by index on each press and each
 * render. An X below 0 in m_MouseDownPoint means no rectangle is being dragged, and
 * m_nSelectedIndex -1 means no circle is selected.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Ash_Lang2.Interop;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Red eye: a rectangle dragged around an eye is scanned by the processor, which keeps the
    /// red eyes it finds as circles. A click on a circle selects it for the popup's remove button.
    /// </summary>
    public class CRedEyeImageEditor : CBaseImageEditor, IOutputEventListener
    {
        /// <summary>
        /// Set by Init; both mouse handlers and RemoveIndex use it without a null check.
        /// </summary>
        private RedEyePopupWindow m_RedEyePopupWindow;
        private Point m_MouseDownPoint;
        private Point m_MouseMovePoint;
        /// <summary>
        /// Index of the circle drawn in red and stored as the remove button's tag; -1 for none.
        /// </summary>
        private int m_nSelectedIndex;

        public CRedEyeImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
            m_MouseDownPoint.X = -1;
            m_nSelectedIndex = -1;
        }

        public void Init(RedEyePopupWindow redEyePopupWindow)
        {
            m_RedEyePopupWindow = redEyePopupWindow;
            m_PictureView.ImageProcessorObject().RedEyeInit();
            m_RedEyePopupWindow.SetText(Lang._("Photooptimizer.RedEyePopupWindow.Explanation", "Drag a rectangle around an eye to find and remove the red eye."));
            m_RedEyePopupWindow.SetImage(RedEyePopupWindow.images.img_rectangle);
        }

        public override int EndInit(bool bBreak)
        {
            // The flag is inverted, so it is true when the edit ends without a break.
            return m_PictureView.ImageProcessorObject().RedEyeEndInit(!bBreak);
        }

        /// <summary>
        /// Called by the popup's remove button with the index of the selected circle.
        /// </summary>
        public void RemoveIndex(int nIndex)
        {
            m_PictureView.ImageProcessorObject().RedEyeRemoveIndex(nIndex);
            // The removed index no longer names a drawn circle, so the selection and the button's
            // tag are cleared together.
            m_nSelectedIndex = -1;
            m_RedEyePopupWindow.SetRemoveButtonTag(-1);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
        }

        /// <summary>
        /// Centre and radius of a used circle in view units; false for a removed one.
        /// </summary>
        private bool GetCircle(int nIndex, ref Point center, ref double fRadius)
        {
            double fCenterX = 0, fCenterY = 0, fCircleRadius = 0;
            bool bIsUsed = false;
            m_PictureView.ImageProcessorObject().RedEyeGetCircleInformation(nIndex, ref fCenterX, ref fCenterY, ref fCircleRadius, ref bIsUsed);
            // The processor reports real-image pixels; at scale 2, a centre of (400, 300) with
            // radius 20 becomes (200, 150) with radius 10 in view units.
            double fScale = ImageScale();
            center = new Point(fCenterX / fScale, fCenterY / fScale);
            fRadius = fCircleRadius / fScale;
            return bIsUsed;
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            if (!isPointOnPicture(mousePoint))
                return;

            // A press on a found circle selects it; anywhere else it starts a new rectangle.
            int nCount = m_PictureView.ImageProcessorObject().RedEyeGetIndexCount();
            for (int i = 0; i < nCount; i++)
            {
                Point center = new Point();
                double fRadius = 0;
                // Removed circles are skipped, and the lowest matching index wins when circles
                // overlap.
                if (GetCircle(i, ref center, ref fRadius) && (mousePoint - center).Length <= fRadius)
                {
                    m_nSelectedIndex = i;
                    m_RedEyePopupWindow.SetRemoveButtonTag(i);
                    m_PictureView.doInvalidateVisual();
                    return;
                }
            }
            // Both points start at the press, so a release without a move scans an empty rectangle
            // rather than an old one.
            m_MouseDownPoint = mousePoint;
            m_MouseMovePoint = mousePoint;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            m_MouseMovePoint = e.GetPosition(m_InputElement);
            // The point is always tracked, but a redraw is only needed while a rectangle is being
            // dragged.
            if (m_MouseDownPoint.X >= 0)
                m_PictureView.doInvalidateVisual();
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_MouseDownPoint.X < 0)
                return;

            // The rectangle goes to the scan in pixels of the real image.
            Rect rect = new Rect(m_MouseDownPoint, m_MouseMovePoint);
            double fScale = ImageScale();
            // Rect orders the corners, so a drag from (50, 40) up to (10, 20) still sends 10, 20,
            // 50 and 40 before scaling; the casts truncate.
            m_PictureView.ImageProcessorObject().RedEyeDoScan((int)(rect.Left * fScale), (int)(rect.Top * fScale), (int)(rect.Right * fScale), (int)(rect.Bottom * fScale));
            m_MouseDownPoint.X = -1;

            m_RedEyePopupWindow.SetText(Lang._("Photooptimizer.RedEyePopupWindow.ExplanationRemove", "Click a circle and press Remove to keep that eye as it was."));
            m_RedEyePopupWindow.SetImage(RedEyePopupWindow.images.img_circle);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            System.Windows.Media.Pen lPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
            if (m_MouseDownPoint.X >= 0)
                dc.DrawRectangle(null, lPen, new Rect(m_MouseDownPoint, m_MouseMovePoint));

            int nCount = m_PictureView.ImageProcessorObject().RedEyeGetIndexCount();
            for (int i = 0; i < nCount; i++)
            {
                Point center = new Point();
                double fRadius = 0;
                // Only circles still in use are drawn.
                if (GetCircle(i, ref center, ref fRadius))
                    dc.DrawEllipse(null, (i == m_nSelectedIndex) ? new System.Windows.Media.Pen(System.Windows.Media.Brushes.Red, 2) : lPen, center, fRadius, fRadius);
            }
        }
    }
}
