/*
 * Shows a popup with two integer sliders and a colour picker that preview a wave effect live
 * through an ILiveResizingActionHandler. InitParams sets the update interval and slider ranges
 * from the command parameters and has to run before HandleShow, which reads the stored background
 * colour, keeps the handler and starts a one-shot DispatcherTimer. Slider and colour changes
 * restart that timer, so a burst of changes leads to one send, while text and check-box changes
 * send at once. OK, Cancel, the image button and closing the window each end the action through
 * MainWindow, guarded by m_bEndActionSent, and only OK stores the colour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Photooptimizer.classes;
using Photooptimizer.Interop.classes;
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for wavepopupwindow.xaml
    /// </summary>
    public partial class WavePopupWindow : Common.ChromelessWindow
    {
        ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Null until HandleShow, and HandleSendData does nothing while it is null.
        /// </summary>
        ILiveResizingActionHandler m_LiveResizingActionHandler = null;
        /// <summary>
        /// Created only in HandleShow, so the change handlers check for null: slider values set in
        /// InitParams fire ValueChanged before the timer exists.
        /// </summary>
        DispatcherTimer m_Timer;
        /// <summary>
        /// Milliseconds between the last change and the send; the constructor sets 100 and
        /// InitParams replaces it.
        /// </summary>
        int m_nUpdateIntervall;

        /// <summary>
        /// Start values of the two sliders, restored by the reset buttons.
        /// </summary>
        int m_nDefaultAmplitude;
        int m_nDefaultWaveLength;

        string m_sHelpId;

        /// <summary>
        /// Set before each Close call so that Window_Closed doesn't send a second end action.
        /// </summary>
        bool m_bEndActionSent;


        public WavePopupWindow()
        {
            m_sHelpId = "";

            InitializeComponent();

            m_nDefaultAmplitude = 0;
            m_nDefaultWaveLength = 0;
            m_bEndActionSent = false;

            Owner = MainWindow.Instance;

            m_nUpdateIntervall = 100;

            TopMovableArea = 30.0;

            Init();

            ResizeBorderSize = 17.0;
            Resizable = false;
        }

        /// <summary>
        /// Returns false if the interval is not positive, if there are not exactly five int values,
        /// or if reading a value throws.
        /// </summary>
        public bool InitParams(PO_CommandParamInfoObject ParamInfo)
        {
            m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();
            if (m_nUpdateIntervall <= 0)
                return false;

            if (ParamInfo.GetIntValueCount() != 5)
                return false;

            // Only the first two of the five values drive controls: index 0 goes to the Value1 row
            // and the amplitude default, index 1 to the Value2 row and the wave-length default.
            for (int nInt = 0; nInt < 2; nInt++)
            {
                try
                {
                    int nValue = 0, nMax = 0, nMin = 0;
                    string sText = "";

                    // When this returns false, that row's controls keep their XAML state.
                    if (ParamInfo.GetIntValue(nInt, ref sText, ref nMin, ref nMax, ref nValue))
                    {
                        sText = Globals.TranslateLiveActionParam(sText);

                        if (nInt == 0)
                            m_nDefaultAmplitude = nValue;
                        else
                            m_nDefaultWaveLength = nValue;

                        Slider slider;
                        Label label;
                        TextBox textBox;
                        Button btnReset;

                        switch (nInt)
                        {
                            case 1: slider = Value2Slider; label = Value2Label; textBox = Value2TextBox; btnReset = Value2Reset; break;
                            default: slider = Value1Slider; label = Value1Label; textBox = Value1TextBox; btnReset = Value1Reset; break;
                        }

                        slider.Visibility = Visibility.Visible;
                        textBox.Visibility = Visibility.Visible;
                        label.Visibility = Visibility.Visible;
                        btnReset.Visibility = Visibility.Visible;

                        label.Content = sText;

                        slider.Minimum = nMin;
                        slider.Maximum = nMax;
                        slider.SmallChange = 1.0;
                        slider.LargeChange = 1.0;
                        slider.TickFrequency = 1.0;
                        // Snapping with steps of 1.0 keeps the slider on whole numbers, so the int
                        // cast in HandleSendData loses nothing.
                        slider.IsSnapToTickEnabled = true;
                        slider.Value = nValue;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and the whole setup is rejected.
                    log.Exception(ex);
                    return false;
                }
            }

            return true;
        }


        public bool HandleShow(MainCommands command, ILiveResizingActionHandler liveResizingActionHandler)
        {
            m_LiveResizingActionHandler = liveResizingActionHandler;

            m_sHelpId = Globals.MainCommandToHelpId(command);
            DialogCaption.Content = Globals.GetCommandTranslation(command);
            TextBlockDescription.Text = Globals.GetCommandShortDescription(command);

            // The colour is stored as packed ARGB, for example 0x7F102030 gives A=0x7F, R=0x10,
            // G=0x20, B=0x30. The default 0 gives fully transparent black.
            int nColor = MainWindow.Instance.LoadInt(Globals.REG_WAVE_BGCOLOR, 0);

            Color color = new Color();
            color.A = (byte)( (nColor >> 24) & 0xff );
            color.R = (byte)( (nColor >> 16) & 0xff );
            color.G = (byte)( (nColor >> 8) & 0xff );
            color.B = (byte)( (nColor >> 0) & 0xff );

            colorPicker.SelectedColor = color;

            m_Timer = new DispatcherTimer();
            // For the default of 100 this is a 100 ms interval.
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
            m_Timer.Tick += dispatcherTimer_Tick;

            Visibility = System.Windows.Visibility.Visible;
            Focusable = true;
            Focus();
            Show();

            // Starting after Show makes the first tick send the initial values one interval after
            // the window appears.
            m_Timer.Start();

            return true;
        }


        private void StoreValues()
        {
            Color color = (Color)colorPicker.SelectedColor;
            // This is the reverse of the unpacking in HandleShow. With A=0xFF the packed value
            // wraps to a negative int, and the byte masks there still restore each channel.
            int nColor = (((((color.A << 8) + color.R) << 8) + color.G) << 8) + color.B;
            MainWindow.Instance.StoreInt(Globals.REG_WAVE_BGCOLOR, nColor);
        }


        private void HandleSendData()
        {
            Color color = (Color)colorPicker.SelectedColor;

            if (m_LiveResizingActionHandler != null)
            {
                // Each slider value is clamped to its own range before the cast. Alpha is not
                // sent; R, G and B go out with a trailing 0, and the leading 5 matches the value
                // count InitParams requires.
                m_LiveResizingActionHandler.HandleSendData(5, (int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)), (int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)), color.R, color.G, color.B, 0); // 5 values
            }

        }


        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes the timer fire once per scheduled send.
            m_Timer.Stop();
            HandleSendData();
        }


        /// <summary>
        /// Sends at once and cancels any pending tick, since this send already carries the current
        /// values.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Timer != null)
                m_Timer.Stop();

            HandleSendData();
        }

        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (m_Timer != null)
                m_Timer.Stop();

            HandleSendData();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Restarting pushes the send back. While a slider is dragged with changes less than
            // 100 ms apart, nothing is sent until 100 ms pass without a change.
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer.Start();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            // True marks the end as cancelled; OK passes false.
            MainWindow.Instance.onResizableLiveActionEndAction(true);
            Close();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            StoreValues();
            // Values are stored before the end action is sent. Cancel and the close button skip
            // storing, so the colour is remembered only on OK. A change still waiting for the timer
            // is sent first, so OK confirms the values shown.
            if (m_Timer.IsEnabled)
                dispatcherTimer_Tick(m_Timer, EventArgs.Empty);
            MainWindow.Instance.onResizableLiveActionEndAction(false);
            Close();
        }

        private void ImageButton_Click(object sender, EventArgs e)
        {
            // Ends the action the same way Cancel does.
            m_bEndActionSent = true;
            MainWindow.Instance.onResizableLiveActionEndAction(true);
            Close();
        }

        private void ButtonReset_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;

            // Tag 1 resets the first slider and Tag 2 the second; other tags do nothing. The new
            // value fires Slider_ValueChanged, which schedules a send.
            switch (int.Parse(button.Tag.ToString()))
            {
                case 1:
                    Value1Slider.Value = m_nDefaultAmplitude;
                    break;
                case 2:
                    Value2Slider.Value = m_nDefaultWaveLength;
                    break;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // No pending tick may send data once the action has ended.
            if (m_Timer != null)
                m_Timer.Stop();
            // Closing by any other route than the three buttons counts as a cancel.
            if (!m_bEndActionSent)
                MainWindow.Instance.onResizableLiveActionEndAction(true);
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(m_sHelpId);
        }

        private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer.Start();
            }
        }
    }
}
