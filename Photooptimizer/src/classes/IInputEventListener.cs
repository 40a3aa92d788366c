using System.Windows.Input;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Receives the mouse input of the main scroll viewer: the picture view itself, or the editor
    /// of the running tool.
    /// </summary>
    public interface IInputEventListener
    {
        void OnLeftMouseDown(object sender, MouseButtonEventArgs e);
        void OnLeftMouseUp(object sender, MouseButtonEventArgs e);
        void OnMouseMove(object sender, MouseEventArgs e);
    }
}
