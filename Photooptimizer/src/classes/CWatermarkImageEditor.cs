using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Photooptimizer.Interop.classes;
using Uri = Peru.Uri;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Watermark: the panel's text or image settings go to the processor, which makes the
    /// watermark and tells its size. The editor shows where it goes; dragging moves it. On the end
    /// the processor puts it there.
    /// </summary>
    public class CWatermarkImageEditor : CBaseImageEditor, IOutputEventListener, ILiveOverlayActionHandler, ILiveWatermarkActionHandler
    {
        /// <summary>
        /// Place of the watermark in view units; empty until the first update.
        /// </summary>
        private Rect m_OverlayRect;
        private Point m_LastMousePoint;
        private bool m_bDragged;

        public CWatermarkImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {
            m_bDragged = false;
        }

        public void Init()
        {
            m_OverlayRect = Rect.Empty;
            Reset();
            m_PictureView.ImageProcessorObject().WatermarkInit();
        }

        /// <summary>
        /// With bBreak false the watermark is added at its place, given in pixels of the real image.
        /// </summary>
        public override int EndInit(bool bBreak)
        {
            // Without a watermark made there is nothing to place.
            if (m_OverlayRect.IsEmpty)
                return m_PictureView.ImageProcessorObject().WatermarkEndInit(false, 0, 0, 0, 0);
            double fScale = ImageScale();
            return m_PictureView.ImageProcessorObject().WatermarkEndInit(!bBreak, m_OverlayRect.X * fScale, m_OverlayRect.Y * fScale, m_OverlayRect.Width * fScale, m_OverlayRect.Height * fScale);
        }

        /// <summary>
        /// A new watermark is asked for at a third of the image's width and height, later ones at
        /// the size it has when bTakeOldSize is set. bReloadImagePosition centres it. A negative
        /// result means the watermark could not be made.
        /// </summary>
        public int UpdateOverlayAction(watermarkMode nState, Uri imageUri, string sUsertext, string sFontName, int nFontStyle, int nTextColor, int nOpacity, bool bKeepAspectRatio, bool bReloadImagePosition, bool bTakeOldSize)
        {
            double fScale = ImageScale();
            Size size = new Size(m_PictureView.getImageWidth() / 3, m_PictureView.getImageHeight() / 3);
            if (bTakeOldSize && !m_OverlayRect.IsEmpty)
                size = m_OverlayRect.Size;

            double fResultWidth = 0;
            double fResultHeight = 0;
            int nRes = m_PictureView.ImageProcessorObject().WatermarkUpdateOverlayImage((int)nState, imageUri, sUsertext, sFontName, nFontStyle, nTextColor, nOpacity,
                size.Width * fScale, size.Height * fScale, bKeepAspectRatio, ref fResultWidth, ref fResultHeight);
            if (nRes < 0)
                return nRes;

            size = new Size(fResultWidth / fScale, fResultHeight / fScale);
            Point position = m_OverlayRect.IsEmpty ? new Point() : m_OverlayRect.Location;
            if (bReloadImagePosition || m_OverlayRect.IsEmpty)
                position = new Point((m_PictureView.getImageWidth() - size.Width) / 2, (m_PictureView.getImageHeight() - size.Height) / 2);
            m_OverlayRect = new Rect(position, size);
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
            return nRes;
        }

        public int UpdateWatermarkAction(watermarkMode nState, Uri imageUri, string sUsertext, string sFontName, int nFontStyle, Int32 nTextColorARGB, int nOpacity, bool bKeepAspectRatio, bool bReloadImagePosition, bool bTakeOldSize)
        {
            return UpdateOverlayAction(nState, imageUri, sUsertext, sFontName, nFontStyle, nTextColorARGB, nOpacity, bKeepAspectRatio, bReloadImagePosition, bTakeOldSize);
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_LastMousePoint = e.GetPosition(m_InputElement);
            m_bDragged = !m_OverlayRect.IsEmpty && m_OverlayRect.Contains(m_LastMousePoint);
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_bDragged = false;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_bDragged)
                return;
            Point mousePoint = e.GetPosition(m_InputElement);
            m_OverlayRect.Offset(mousePoint - m_LastMousePoint);
            m_LastMousePoint = mousePoint;
            m_PictureView.doInvalidateVisual();
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            if (!m_OverlayRect.IsEmpty)
                dc.DrawRectangle(null, new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1), m_OverlayRect);
        }
    }
}
