using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Base of the image editors: a tool that takes the mouse input of the picture view and draws
    /// the picture itself while it runs. Positions come in view units, with the image drawn from
    /// (0,0) at the view's image size; the processor works in pixels of the real image.
    /// </summary>
    public abstract class CBaseImageEditor : IInputEventListener
    {
        protected IPictureView m_PictureView;
        protected IInputElement m_InputElement;

        /// <summary>
        /// The processor's image with the live changes, copied at view size. Null until an editor
        /// asks for it; until then the view's own image is drawn.
        /// </summary>
        protected WriteableBitmap m_PreviewImage;

        public CBaseImageEditor(IPictureView pictureView, IInputElement inputElement)
        {
            m_PictureView = pictureView;
            m_InputElement = inputElement;
            m_PreviewImage = null;
        }

        /// <summary>
        /// Drops the preview, so the view's image is drawn again.
        /// </summary>
        public void Reset()
        {
            m_PreviewImage = null;
        }

        /// <summary>
        /// Ends the tool: with bBreak false its result is added to the image. Returns the
        /// processor's result, negative on an error.
        /// </summary>
        public virtual int EndInit(bool bBreak)
        {
            return 0;
        }

        public virtual void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public virtual void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        public virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        public virtual void ExecuteShortCut(String sCommand)
        {
        }

        public virtual void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            ImageSource img = (m_PreviewImage != null) ? m_PreviewImage : m_PictureView.Image();
            if (img != null)
            {
                dc.DrawImage(img, new Rect(0, 0, m_PictureView.getImageWidth(), m_PictureView.getImageHeight()));
            }
        }

        protected bool isPointOnPicture(Point p)
        {
            return p.X >= 0 && p.Y >= 0 && p.X <= m_PictureView.getImageWidth() && p.Y <= m_PictureView.getImageHeight();
        }

        /// <summary>
        /// The index of the last handle within 10 view units of the point, or -1.
        /// </summary>
        protected static int findHandle(Point p, params Point[] aHandles)
        {
            int nFound = -1;
            for (int i = 0; i < aHandles.Length; i++)
            {
                if ((p - aHandles[i]).Length <= 10)
                    nFound = i;
            }
            return nFound;
        }

        /// <summary>
        /// Pixels of the real image per view unit, e.g. 2 for a 2000 pixel wide image shown 1000
        /// units wide.
        /// </summary>
        protected double ImageScale()
        {
            return m_PictureView.ImageProcessorObject().GetRealWidth() / m_PictureView.getImageWidth();
        }

        /// <summary>
        /// Copies the processor's image of the given type into the preview at view size and
        /// repaints.
        /// </summary>
        protected void UpdatePreviewImage(int nImageType)
        {
            // Rounded to the nearest pixel, as the eye colour tool does it.
            int nWidth = (int)(m_PictureView.getImageWidth() + 0.5);
            int nHeight = (int)(m_PictureView.getImageHeight() + 0.5);
            if (m_PreviewImage == null || m_PreviewImage.PixelWidth != nWidth || m_PreviewImage.PixelHeight != nHeight)
            {
                m_PreviewImage = new WriteableBitmap(nWidth, nHeight, 96, 96, PixelFormats.Bgra32, null);
            }
            m_PreviewImage.Lock();
            m_PictureView.ImageProcessorObject().PutImageInBuffer(nImageType, m_PreviewImage.BackBuffer, m_PreviewImage.BackBufferStride * nHeight, nWidth, nHeight);
            m_PreviewImage.AddDirtyRect(new Int32Rect(0, 0, nWidth, nHeight));
            m_PreviewImage.Unlock();
            m_PictureView.doInvalidateVisual();
        }
    }
}
