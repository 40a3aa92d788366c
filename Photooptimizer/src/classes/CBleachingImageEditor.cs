using System.Windows;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Teeth bleaching: brightens the teeth inside the circle that is clicked.
    /// </summary>
    public class CBleachingImageEditor : CCircleToolImageEditor
    {
        public CBleachingImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement, MainCommands.bleaching_tooth)
        {
        }
    }
}
