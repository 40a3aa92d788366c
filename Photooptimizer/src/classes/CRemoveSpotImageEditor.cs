using System.Windows;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Remove spot: removes the spot inside the circle that is clicked.
    /// </summary>
    public class CRemoveSpotImageEditor : CCircleToolImageEditor
    {
        public CRemoveSpotImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement, MainCommands.removespot)
        {
        }
    }
}
