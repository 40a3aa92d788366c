// Stand-in of Common.NinePatchImage from the maker's Common library: draws its image stretched over its size,
// the corners given by ScaleSizes kept unscaled.
using System.Windows;
using System.Windows.Media;

namespace Common
{
    public class NinePatchImage : FrameworkElement
    {
        private ImageSource m_ImageSource;
        private Thickness m_ScaleSizes;

        public ImageSource ImageSource
        {
            get { return m_ImageSource; }
            set { m_ImageSource = value; InvalidateVisual(); }
        }

        public Thickness ScaleSizes
        {
            get { return m_ScaleSizes; }
            set { m_ScaleSizes = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (m_ImageSource == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            double w = m_ImageSource.Width, h = m_ImageSource.Height;
            double[] srcX = { 0, m_ScaleSizes.Left, w - m_ScaleSizes.Right, w };
            double[] srcY = { 0, m_ScaleSizes.Top, h - m_ScaleSizes.Bottom, h };
            double[] dstX = { 0, m_ScaleSizes.Left, ActualWidth - m_ScaleSizes.Right, ActualWidth };
            double[] dstY = { 0, m_ScaleSizes.Top, ActualHeight - m_ScaleSizes.Bottom, ActualHeight };
            for (int y = 0; y < 3; y++)
            {
                for (int x = 0; x < 3; x++)
                {
                    Rect src = new Rect(srcX[x], srcY[y], srcX[x + 1] - srcX[x], srcY[y + 1] - srcY[y]);
                    Rect dst = new Rect(dstX[x], dstY[y], dstX[x + 1] - dstX[x], dstY[y + 1] - dstY[y]);
                    if (src.Width <= 0 || src.Height <= 0 || dst.Width <= 0 || dst.Height <= 0)
                        continue;
                    ImageBrush brush = new ImageBrush(m_ImageSource)
                    {
                        ViewboxUnits = BrushMappingMode.Absolute,
                        Viewbox = src,
                        Stretch = Stretch.Fill
                    };
                    dc.DrawRectangle(brush, null, dst);
                }
            }
        }
    }
}
