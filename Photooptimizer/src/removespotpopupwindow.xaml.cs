/*
 * Shows a non-modal popup where the user sets the radius of a live circle tool, and passes slider
 * changes to an ILiveCircleToolActionHandler after a delay. InitParams sets up the single slider
 * and has to run before HandleShowModal. HandleShowModal loads the stored radius, sends it once,
 * creates the delay timer and shows the window. Each slider change restarts the timer, so only a
 * value held for the whole interval reaches UpdateRadius. OK, Cancel, the image button and closing
 * the window each end the action on the main window, and m_bEndActionSent stops a second end call;
 * only OK ends it without cancelling.
 */
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.Interop.classes;
using Photooptimizer.classes;
using System;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for RemoveSpotPopupWindow.xaml
    /// </summary>
    public partial class RemoveSpotPopupWindow : ChromelessWindow
    {
        private ILiveCircleToolActionHandler m_LiveCircleToolActionHandler;
        private System.Windows.Threading.DispatcherTimer m_Timer;
        /// <summary>
        /// Timer interval in milliseconds; InitParams replaces this 250 ms default.
        /// </summary>
        private int m_nUpdateIntervall = 250;
        /// <summary>
        /// Set before each Close from a button, so Window_Closed does not end the action a second
        /// time.
        /// </summary>
        private bool m_bEndActionSent;
        private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// The default radius from InitParams, which Reset puts back on the slider.
        /// </summary>
        private int m_nDefaultValue;

        // Constructor
        public RemoveSpotPopupWindow()
        {
            InitializeComponent();

            this.Owner = MainWindow.Instance;
            m_bEndActionSent = false;
            this.Init();
            this.ResizeBorderSize = 17;
            this.Resizable = false;
        }

        // Initialisierung
        public bool InitParams(PO_CommandParamInfoObject ParamInfo)
        {
            // The interval is read before the count check, so it is kept even when InitParams
            // returns false.
            m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();

            // Exactly one int parameter is accepted; with any other count the slider stays
            // unconfigured.
            if (ParamInfo.GetIntValueCount() != 1)
                return false;

            try
            {
                int nMin = 0, nMax = 0, nDefault = 0;
                string strDescription = "";

                // Ersten Parameter holen
                if (ParamInfo.GetIntValue(0, ref strDescription, ref nMin, ref nMax, ref nDefault))
                {
                    Value1Slider.Visibility = System.Windows.Visibility.Visible;
                    Value1TextBox.Visibility= System.Windows.Visibility.Visible;
                    Value1Label.Visibility = System.Windows.Visibility.Visible;
                    strDescription = Globals.TranslateLiveActionParam(strDescription);
                    Value1Label.Content = strDescription;

                    // Steps and ticks of 1 with snapping keep the slider on whole numbers, so the
                    // int cast on OK drops nothing.
                    Value1Slider.Minimum = nMin;
                    Value1Slider.Maximum = nMax;
                    Value1Slider.SmallChange = 1;
                    Value1Slider.LargeChange = 1;
                    Value1Slider.TickFrequency = 1;
                    Value1Slider.IsSnapToTickEnabled = true;
                    // This raises ValueChanged, but m_Timer is still null here, so no radius is
                    // sent yet.
                    Value1Slider.Value = nDefault;
                    m_nDefaultValue = nDefault;
                }
            }
            catch(Exception ex)
            {
                log.Exception(ex);
                return false;
            }

            return true;
        }

        public void UpdateControls()
        {
            if (m_LiveCircleToolActionHandler == null)
            {
                undoButton.IsEnabled = false;
                return;
            }
            undoButton.IsEnabled = m_LiveCircleToolActionHandler.GetUndoCount() > 0;
        }

        /// <summary>
        /// Needs InitParams first, since the slider range clamps the loaded value. Show is
        /// modeless, so this returns 0 at once, and the buttons or closing end the action later.
        /// </summary>
        public int HandleShowModal(ILiveCircleToolActionHandler liveCircleToolActionHandler)
        {
            m_LiveCircleToolActionHandler = liveCircleToolActionHandler;

            // Wert laden
            double dValue = System.Math.Max(Value1Slider.Minimum, System.Math.Min(Value1Slider.Maximum, Value1Slider.Value));
            // The clamped current slider value is the fallback when nothing is stored, e.g. range
            // 1..50 with value 10 loads 10.
            dValue = MainWindow.Instance.LoadInt(Globals.REG_REMOVESPOT_RADIUS, (int)dValue);
            Value1Slider.Value = dValue;

            // Ersten Wert setzen
            dValue = System.Math.Max(Value1Slider.Minimum, System.Math.Min(Value1Slider.Maximum, Value1Slider.Value));
            // The first radius goes straight to the handler, without waiting for the timer.
            m_LiveCircleToolActionHandler.UpdateRadius(dValue);

            UpdateControls();

            // Create the timer
            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Interval = new System.TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
            // The timer is created stopped; only Slider_ValueChanged starts it.
            m_Timer.Tick += dispatcherTimer_Tick;
            this.Visibility = Visibility.Visible;
            Focusable = true;
            Focus();
            Show();
            return 0;
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each start fire once, so there is one UpdateRadius per pause in
            // slider movement.
            m_Timer.Stop();

            // Wert berechen und setzen
            double dValue = System.Math.Max(Value1Slider.Minimum, System.Math.Min(Value1Slider.Maximum, Value1Slider.Value));

            m_LiveCircleToolActionHandler.UpdateRadius(dValue);
        }

        // Ereignishandler
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes before HandleShowModal creates the timer, such as the default set in
            // InitParams, are ignored.
            if (m_Timer == null)
                return;

            // Restarting resets the full interval: with 250 ms, moves at 0, 100 and 200 ms send
            // one update, at about 450 ms.
            m_Timer.Stop();
            m_Timer.Start();
        }

        private void OnOkButtonClick(object sender, System.EventArgs e)
        {
            // Werte speichern
            int nValue = (int)System.Math.Max(Value1Slider.Minimum, System.Math.Min(Value1Slider.Maximum, Value1Slider.Value));
            // The radius is stored only on OK; Cancel and closing keep the earlier stored value.
            // It is stored before the end, which starts the tool again with the stored radius.
            MainWindow.Instance.StoreInt(Globals.REG_REMOVESPOT_RADIUS, nValue);

            // A radius still waiting for the timer is sent first, so the action ends with the radius shown.
            if (m_Timer.IsEnabled)
                dispatcherTimer_Tick(m_Timer, EventArgs.Empty);

            m_bEndActionSent = true;
            // mit den Werten rechnen
            MainWindow.Instance.onEndRemoveSpotAction(false);
            Close();
        }

        private void OnCancelButtonClick(object sender, System.EventArgs e)
        {
            // Ends with cancel set and stores no radius.
            MainWindow.Instance.onEndRemoveSpotAction(true);
            m_bEndActionSent = true;
            Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // No pending tick may reach the handler once the action has ended.
            if (m_Timer != null)
                m_Timer.Stop();
            // Closing the window by any other way counts as cancel.
            if (!m_bEndActionSent)
                MainWindow.Instance.onEndRemoveSpotAction(true);
        }

        private void ImageButton_Click(object sender, System.EventArgs e)
        {
            MainWindow.Instance.onEndRemoveSpotAction(true);
            m_bEndActionSent = true;
            Close();
        }
        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(Globals.HelpIDRemoveSpot);
        }

        private void OnResetButton(object sender, System.EventArgs e)
        {
            // Through ValueChanged, the default radius is sent after one timer interval.
            Value1Slider.Value = m_nDefaultValue;
        }

        private void OnUndoButton(object sender, System.EventArgs e)
        {
            m_LiveCircleToolActionHandler.Undo();
        }
    }
}
