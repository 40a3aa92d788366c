using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Shows the image of the image processor, zoomed, inside the main scroll viewer. The view
    /// mode puts the original beside or above the edited image. While a tool runs, its editor
    /// (outputEventListener) draws the view instead, with the edited image alone at 0,0.
    /// </summary>
    public class PictureView : FrameworkElement, IPictureView, IInputEventListener, IZoomControlListener
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Space between original and edited image in the before/after view modes, not zoomed.
        /// </summary>
        private const double ViewModeGap = 10.0;

        private ScrollViewer m_ScrollViewer;
        private IZoomControl m_ZoomControl;
        private PO_ImageProcessorObject m_ImageProcessor;
        private ImageProcessorBitmapSource m_Image;
        private ImageProcessorBitmapSource m_OriginalImage;
        private double m_fZoomFactor = 1.0;
        private MainCommands m_ViewMode = MainCommands.viewmode_single;
        private IOutputEventListener m_OutputEventListener;

        private bool m_bDragging;
        private Point m_DragStartPoint;
        private Point m_DragStartOffset;

        public void Init(PictureScrollViewer scrollViewer, IZoomControl zoomControl)
        {
            m_ScrollViewer = scrollViewer;
            m_ZoomControl = zoomControl;
            // Smaller than the viewer, the picture stays in its middle.
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            m_ScrollViewer.KeyDown += scrollViewer_KeyDown;
        }

        public IOutputEventListener outputEventListener
        {
            get { return m_OutputEventListener; }
            set
            {
                m_OutputEventListener = value;
                InvalidateMeasure();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// A null processor empties the view.
        /// </summary>
        public void setImageProcessor(PO_ImageProcessorObject imageProcessor)
        {
            m_ImageProcessor = imageProcessor;
            updateImagesAndSize(1, 1);
        }

        /// <summary>
        /// Reloads the original (nOriginal != 0) and the edited image (nModified != 0) and fits
        /// the zoom to the new size.
        /// </summary>
        public void updateImagesAndSize(int nOriginal, int nModified)
        {
            loadImages(nOriginal != 0, nModified != 0);
            zoomToFit();
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Reloads the images named by the flags at the size they have; the zoom is kept.
        /// </summary>
        public void updateModifiedImage(bool bOriginal, bool bModified)
        {
            loadImages(bOriginal, bModified);
            InvalidateVisual();
        }

        private void loadImages(bool bOriginal, bool bModified)
        {
            try
            {
                if (m_ImageProcessor == null)
                {
                    m_Image = null;
                    m_OriginalImage = null;
                    return;
                }
                int nWidth = m_ImageProcessor.GetWidth();
                int nHeight = m_ImageProcessor.GetHeight();
                if (bModified || m_Image == null)
                    m_Image = new ImageProcessorBitmapSource(m_ImageProcessor, (int)PoRawImage.ImageType.imageScaled, nWidth, nHeight);
                // A size change (e.g. a rotation) also needs the original at the new size.
                if (bOriginal || m_OriginalImage == null || m_OriginalImage.PixelWidth != nWidth || m_OriginalImage.PixelHeight != nHeight)
                    m_OriginalImage = new ImageProcessorBitmapSource(m_ImageProcessor, (int)PoRawImage.ImageType.imageOriginalScaled, nWidth, nHeight);
            }
            catch (Exception ex)
            {
                log.Exception(ex);
            }
        }

        public MainCommands GetViewMode()
        {
            return m_ViewMode;
        }

        /// <summary>
        /// A new mode fits the zoom to its layout; the same mode again changes nothing.
        /// </summary>
        public void SetViewMode(MainCommands viewMode)
        {
            if (viewMode == m_ViewMode)
                return;
            m_ViewMode = viewMode;
            zoomToFit();
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Zoom to fit, width or height, or scroll one page left or right. bByUser is true for the
        /// user's command; the view moves the same either way.
        /// </summary>
        public void handleMoveCommand(MainCommands command, bool bByUser)
        {
            if (m_Image == null)
                return;
            int nColumns, nRows;
            getLayout(out nColumns, out nRows);
            switch (command)
            {
                case MainCommands.zoom_fit:
                    zoomToFit();
                    break;
                case MainCommands.zoom_fitwidth:
                    // Room is left for the vertical scroll bar the taller picture then needs.
                    setZoomByControl(calcFitFactor(m_ScrollViewer.ActualWidth - SystemParameters.VerticalScrollBarWidth, m_Image.PixelWidth, nColumns));
                    break;
                case MainCommands.zoom_fitheight:
                    setZoomByControl(calcFitFactor(m_ScrollViewer.ActualHeight - SystemParameters.HorizontalScrollBarHeight, m_Image.PixelHeight, nRows));
                    break;
                case MainCommands.scroll_left:
                    m_ScrollViewer.PageLeft();
                    break;
                case MainCommands.scroll_right:
                    m_ScrollViewer.PageRight();
                    break;
            }
        }

        /// <summary>
        /// The zoom control is given the fit factor as its middle, and the view zooms to it.
        /// </summary>
        private void zoomToFit()
        {
            if (m_Image == null)
                return;
            int nColumns, nRows;
            getLayout(out nColumns, out nRows);
            double fFit = Math.Min(calcFitFactor(m_ScrollViewer.ActualWidth, m_Image.PixelWidth, nColumns),
                                   calcFitFactor(m_ScrollViewer.ActualHeight, m_Image.PixelHeight, nRows));
            double fMinZoomFactor = 0.0;
            double fMaxZoomFactor = 0.0;
            m_ZoomControl.InitRange(fFit, ref fMinZoomFactor, ref fMaxZoomFactor);
            SetZoomExternal(fFit);
        }

        /// <summary>
        /// Zoom factor at which nCount images of fImageSize and the gaps between them fill
        /// fViewSize, e.g. view 810, image 200, 2 images gives (810 - 10) / 400 = 2. A view not
        /// laid out yet gives 1.
        /// </summary>
        private static double calcFitFactor(double fViewSize, double fImageSize, int nCount)
        {
            double fFactor = (fViewSize - (nCount - 1) * ViewModeGap) / (nCount * fImageSize);
            return (double.IsFinite(fFactor) && fFactor > 0) ? fFactor : 1.0;
        }

        /// <summary>
        /// The slider follows and reports the factor back, held to its range.
        /// </summary>
        private void setZoomByControl(double fFactor)
        {
            SetZoomExternal(fFactor);
            m_ZoomControl.SetValue(fFactor);
        }

        public void SetZoomExternal(double fFactor)
        {
            m_fZoomFactor = fFactor;
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Images side by side and one above the other; while an editor draws, only the edited
        /// image is shown.
        /// </summary>
        private void getLayout(out int nColumns, out int nRows)
        {
            nColumns = (m_OutputEventListener == null && m_ViewMode == MainCommands.viewmode_sidebyside) ? 2 : 1;
            nRows = (m_OutputEventListener == null && m_ViewMode == MainCommands.viewmode_topbottom) ? 2 : 1;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            int nColumns, nRows;
            getLayout(out nColumns, out nRows);
            return new Size(nColumns * getImageWidth() + (nColumns - 1) * ViewModeGap, nRows * getImageHeight() + (nRows - 1) * ViewModeGap);
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (m_OutputEventListener != null)
            {
                m_OutputEventListener.OnRender(dc, RenderSize);
                return;
            }
            if (m_Image == null)
                return;
            int nColumns, nRows;
            getLayout(out nColumns, out nRows);
            if (nColumns * nRows > 1)
                dc.DrawImage(m_OriginalImage, new Rect(0, 0, getImageWidth(), getImageHeight()));
            // The edited image takes the last place.
            dc.DrawImage(m_Image, new Rect((nColumns - 1) * (getImageWidth() + ViewModeGap), (nRows - 1) * (getImageHeight() + ViewModeGap), getImageWidth(), getImageHeight()));
        }

        private void scrollViewer_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_OutputEventListener != null)
                m_OutputEventListener.ExecuteShortCut(e.Key.ToString());
        }

        #region IPictureView

        public double getImageWidth()
        {
            return (m_Image == null) ? 0.0 : m_Image.PixelWidth * m_fZoomFactor;
        }

        public double getImageHeight()
        {
            return (m_Image == null) ? 0.0 : m_Image.PixelHeight * m_fZoomFactor;
        }

        public PO_ImageProcessorObject ImageProcessorObject()
        {
            return m_ImageProcessor;
        }

        public void doInvalidateVisual()
        {
            InvalidateVisual();
        }

        public ImageSource Image()
        {
            return m_Image;
        }

        #endregion IPictureView

        #region IInputEventListener

        // Without a tool, dragging with the left button moves the picture in the scroll viewer.

        public void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_bDragging = true;
            m_DragStartPoint = e.GetPosition(m_ScrollViewer);
            m_DragStartOffset = new Point(m_ScrollViewer.HorizontalOffset, m_ScrollViewer.VerticalOffset);
        }

        public void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_bDragging = false;
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!m_bDragging)
                return;
            Vector move = e.GetPosition(m_ScrollViewer) - m_DragStartPoint;
            m_ScrollViewer.ScrollToHorizontalOffset(m_DragStartOffset.X - move.X);
            m_ScrollViewer.ScrollToVerticalOffset(m_DragStartOffset.Y - move.Y);
        }

        #endregion IInputEventListener
    }
}
