namespace Photooptimizer.classes
{
    public interface IZoomControl
    {
        void Init(IZoomControlListener zoomControlListener);
        /// <summary>
        /// Sets the fit factor as the middle of the range and returns the smallest and largest
        /// zoom factor the control offers.
        /// </summary>
        void InitRange(double fFitValue, ref double minZoomFactor, ref double maxZoomFactor);
        void Zoom_Plus();
        void Zoom_Minus();
        void ZoomToFit();
        void SetValue(double fValue);
    }
}
