using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Free rotation: angle, mode and fill colour from the popup go to the processor's live
    /// action, whose result is shown. The black handle on a circle around the image centre turns
    /// the image with the mouse.
    /// </summary>
    public class CRotateImageEditor : CBaseImageEditor, IOutputEventListener, ILiveRotationActionHandler
    {
        private RotatePopupWindow m_RotatePopupWindow;
        private double m_fAngleDegrees;
        private int m_nMode;
        private int m_nColor;
        private bool m_bHandleDragged;

        public CRotateImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
            m_bHandleDragged = false;
        }

        public void Init(RotatePopupWindow rotatePopupWindow)
        {
            m_RotatePopupWindow = rotatePopupWindow;
        }

        public override int EndInit(bool bBreak)
        {
            return m_PictureView.ImageProcessorObject().EndLiveAction(!bBreak);
        }

        public void UpdateFreeRotation_RotateAction(double fAngleDegrees)
        {
            m_fAngleDegrees = fAngleDegrees;
            SendValues();
        }

        public void UpdateFreeRotation_ModeAction(int nMode)
        {
            m_nMode = nMode;
            SendValues();
        }

        public void UpdateFreeRotation_ColorAction(System.Drawing.Color color)
        {
            m_nColor = color.ToArgb();
            SendValues();
        }

        private void SendValues()
        {
            m_PictureView.ImageProcessorObject().UpdateLiveAction_3f(3, m_fAngleDegrees, m_nMode, m_nColor);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
        }

        private Point GetCenter()
        {
            return new Point(m_PictureView.getImageWidth() / 2, m_PictureView.getImageHeight() / 2);
        }

        /// <summary>
        /// The handle sits at the angle on a circle of 40 % of the shorter image side; 0 degrees
        /// points right, positive angles turn clockwise.
        /// </summary>
        private Point GetHandlePoint()
        {
            double fRadius = 0.4 * Math.Min(m_PictureView.getImageWidth(), m_PictureView.getImageHeight());
            double fAngle = m_fAngleDegrees * Math.PI / 180.0;
            return GetCenter() + new Vector(fRadius * Math.Cos(fAngle), fRadius * Math.Sin(fAngle));
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Vector fVector = e.GetPosition(m_InputElement) - GetHandlePoint();
            m_bHandleDragged = fVector.Length <= 10;
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_bHandleDragged = false;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_bHandleDragged)
                return;

            Vector fVector = e.GetPosition(m_InputElement) - GetCenter();
            double fAngleDegrees = Math.Atan2(fVector.Y, fVector.X) * 180.0 / Math.PI;
            // The popup only moves its slider; the angle is sent from here.
            if (m_RotatePopupWindow != null)
                m_RotatePopupWindow.HandleUpdateRotationAngle(fAngleDegrees);
            UpdateFreeRotation_RotateAction(fAngleDegrees);
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            System.Windows.Media.Pen lPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
            dc.DrawLine(lPen, GetCenter(), GetHandlePoint());
            dc.DrawEllipse(System.Windows.Media.Brushes.Black, lPen, GetHandlePoint(), 8, 8);
        }
    }
}
