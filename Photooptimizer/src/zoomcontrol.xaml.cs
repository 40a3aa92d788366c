/*
 * Maps a slider running from 0 to 60 onto zoom factors on a base-2 scale around a fit factor, and
 * reports slider moves to an IZoomControlListener. Init sets the listener and range. InitRange
 * then sets the fit factor, returns the factor range and moves to fit. m_bBlocked keeps these
 * setup moves from reaching the listener. SetValue moves the slider to match an outside factor and
 * is ignored while the listener is being notified, so the two don't feed each other.
 */
using System;
using System.Windows.Controls;

using Photooptimizer.classes;


namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for zoomcontrol.xaml
    /// </summary>
    public partial class ZoomControl : UserControl, IZoomControl
    {
        IZoomControlListener m_ZoomControlListener;
        /// <summary>
        /// Zero until InitRange, so every computed factor is 0 before then.
        /// </summary>
        double m_fFitFactor;
        bool m_bBlocked;
        bool m_bNotifyingListener;


        public ZoomControl()
        {
            InitializeComponent();
            m_fFitFactor = 0.0;
            m_bBlocked = false;
            m_bNotifyingListener = false;
        }

        public void Init(IZoomControlListener zoomControlListener)
        {
            m_bBlocked = true;
            m_ZoomControlListener = zoomControlListener;

            zoomSlider.Minimum = 0.0;
            zoomSlider.Maximum = 60.0;
            zoomSlider.LargeChange = 10.0;
            zoomSlider.SmallChange = 1.0;

            m_bBlocked = false;
        }

        public void InitRange(double fFitValue, ref double minZoomFactor, ref double maxZoomFactor)
        {
            m_bBlocked = true;

            m_fFitFactor = fFitValue;


            // With slider 0 to 60 this gives minZoomFactor = fit/4 and maxZoomFactor = 16 × fit.
            minZoomFactor = calcZoomFactor(zoomSlider.Minimum);
            maxZoomFactor = calcZoomFactor(zoomSlider.Maximum);


            ZoomToFit();
            m_bBlocked = false;
        }

        public void Zoom_Plus()
        {
            // A large step of 10 doubles the factor; the slider coerces values past its range to
            // the nearest end.
            zoomSlider.Value += zoomSlider.LargeChange;
        }

        public void Zoom_Minus()
        {
            zoomSlider.Value -= zoomSlider.LargeChange;
        }


        private void Plus_Click(object sender, EventArgs e)
        {
            Zoom_Plus();
        }

        private void Minus_Click(object sender, EventArgs e)
        {
            Zoom_Minus();
        }


        private double calcZoomFactor(double fSliderValue)
        {
            // Slider 20 is fit. Slider 30 gives 2^1 = 2 × fit, and slider 10 gives fit/2.
            double fValue = (fSliderValue - 20.0) / 10.0;
            return Math.Pow(2.0, fValue) * m_fFitFactor;
        }

        private double calcSliderValue(double fFactor)
        {
            // A zero factor or zero fit factor has no logarithm, so it maps to slider 0, the smallest
            // zoom.
            if (Math.Abs(fFactor) < 0.0001 || Math.Abs(m_fFitFactor) < 0.0001)
                return 0.0;

            // For example, a factor of 4 × fit gives log2(4) = 2 and slider value 40.
            double fValue = Math.Log(fFactor / m_fFitFactor, 2.0);

            return fValue * 10.0 + 20.0;
        }


        private void Value_Changed(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_bBlocked)
                return;

            // zoom in, out, to fit

            m_bNotifyingListener = true;
            m_ZoomControlListener.SetZoomExternal( calcZoomFactor(zoomSlider.Value) );
            m_bNotifyingListener = false;
        }


        public void ZoomToFit()
        {
            zoomSlider.Value = 20.0;
        }

        public void SetValue(double fValue)
        {
            // The listener may call back with the factor it was just given; moving the slider then
            // would notify it again.
            if (m_bNotifyingListener)
                return;

            double fSliderValue = calcSliderValue( fValue );
            zoomSlider.Value = fSliderValue;
        }
    }
}
