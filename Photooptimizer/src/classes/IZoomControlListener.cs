namespace Photooptimizer.classes
{
    /// <summary>
    /// Told the zoom factor the user picked on the zoom control (1.0 = 100 %).
    /// </summary>
    public interface IZoomControlListener
    {
        void SetZoomExternal(double fFactor);
    }
}
