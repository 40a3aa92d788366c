using System.Windows;

namespace Photooptimizer.classes
{
    /// <summary>
    /// What the automatic rotation asks of the main window.
    /// </summary>
    public interface IRotationActionHandler
    {
        /// <summary>
        /// The size of the loaded image in pixels, or -1 by -1 when none is loaded.
        /// </summary>
        Size GetRealImageSize();
    }
}
