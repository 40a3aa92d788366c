using System.Windows.Media;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// What an image editor reads from the picture view. Sizes are the displayed (zoomed) size of
    /// the image, in the view's own units, so mouse positions taken against the view fit them.
    /// </summary>
    public interface IPictureView
    {
        double getImageWidth();
        double getImageHeight();
        PO_ImageProcessorObject ImageProcessorObject();
        void doInvalidateVisual();
        ImageSource Image();
    }
}
