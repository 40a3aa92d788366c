using System.Windows.Controls;
using System.Windows.Input;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Scroll viewer around the picture view. It hands its left-button and move input to the
    /// current input listener: the picture view, or the editor of the running tool.
    /// </summary>
    public class PictureScrollViewer : ScrollViewer
    {
        public IInputEventListener inputEventListener { get; set; }

        public void Init()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Captured, so a drag that leaves the viewer still ends with a button-up here.
            CaptureMouse();
            if (inputEventListener != null)
                inputEventListener.OnLeftMouseDown(this, e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
            if (inputEventListener != null)
                inputEventListener.OnLeftMouseUp(this, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (inputEventListener != null)
                inputEventListener.OnMouseMove(this, e);
        }
    }
}
