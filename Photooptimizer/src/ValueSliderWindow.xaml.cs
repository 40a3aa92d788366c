/*
 * Runs a small non-modal dialog where the user tunes up to five integer values, one flag and one
 * text value of a live action while the main window previews the result. InitParams reads the
 * parameter description and shows, labels and ranges the matching rows. HandleShow then builds the
 * timer from the interval InitParams stored, so InitParams has to run first. Slider moves restart
 * the timer and the values are sent when it fires, while text and checkbox edits send at once;
 * every send pushes the values to MainWindow and redraws the modified image. OK, Cancel, the image
 * button or closing the window ends the action, and m_bEndActionSent keeps Window_Closed from
 * ending it a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Photooptimizer.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for ValueSliderWindow.xaml
    /// </summary>
    public partial class ValueSliderWindow : Common.ChromelessWindow
    {
        private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// Stays null until HandleShow, which is why the change handlers test it before stopping or
        /// restarting it.
        /// </summary>
        private DispatcherTimer m_Timer;
        private bool m_bResult;
        /// <summary>
        /// Debounce delay in milliseconds: 100 unless InitParams receives a positive interval from
        /// the parameter info.
        /// </summary>
        private int m_nUpdateIntervall;
        private bool m_DefaultBoolValue;
        /// <summary>
        /// Default of each integer parameter, by parameter index (0 belongs to Value1Slider, 4 to
        /// Value5Slider), restored by the reset buttons.
        /// </summary>
        private int[] m_aDefaultIntValues = new int[5];
        private string m_DefaultStringValue;
        private int m_nRowCount;
        private int m_nParamIntCount;
        private int m_nParamBoolCount;
        private int m_nParamStringCount;
        private string m_sHelpId;
        /// <summary>
        /// Set by the buttons before they close the window, so Window_Closed knows the end action
        /// has already been reported.
        /// </summary>
        private bool m_bEndActionSent;

        /// <summary>
        /// Starts with only the first slider row visible; rows 2 to 5, the text row and the
        /// checkbox stay hidden unless InitParams finds a parameter for them.
        /// </summary>
        public ValueSliderWindow()
        {
            m_bResult = false;
            m_sHelpId = "";
            InitializeComponent();
            m_nParamIntCount = 0;
            m_bEndActionSent = false;
            this.Owner = MainWindow.Instance;
            m_nUpdateIntervall = 100;
            m_aDefaultIntValues.Initialize();
            m_DefaultBoolValue = false;
            m_DefaultStringValue = "";
            this.Value2Slider.Visibility = System.Windows.Visibility.Hidden;
            this.Value3Slider.Visibility = System.Windows.Visibility.Hidden;
            this.Value4Slider.Visibility = System.Windows.Visibility.Hidden;
            this.Value5Slider.Visibility = System.Windows.Visibility.Hidden;
            this.Value2TextBox.Visibility = System.Windows.Visibility.Hidden;
            this.Value3TextBox.Visibility = System.Windows.Visibility.Hidden;
            this.Value4TextBox.Visibility = System.Windows.Visibility.Hidden;
            this.Value5TextBox.Visibility = System.Windows.Visibility.Hidden;
            this.Value2Label.Visibility = System.Windows.Visibility.Hidden;
            this.Value3Label.Visibility = System.Windows.Visibility.Hidden;
            this.Value4Label.Visibility = System.Windows.Visibility.Hidden;
            this.Value5Label.Visibility = System.Windows.Visibility.Hidden;
            this.Value2Reset.Visibility = System.Windows.Visibility.Hidden;
            this.Value3Reset.Visibility = System.Windows.Visibility.Hidden;
            this.Value4Reset.Visibility = System.Windows.Visibility.Hidden;
            this.Value5Reset.Visibility = System.Windows.Visibility.Hidden;
            this.Value6Label.Visibility = System.Windows.Visibility.Hidden;
            this.Value6TextBox.Visibility = System.Windows.Visibility.Hidden;
            this.Value7CheckBox.Visibility = System.Windows.Visibility.Hidden;
            m_nRowCount = 1;
            m_nParamIntCount = 0;
            m_nParamBoolCount = 0;
            m_nParamStringCount = 0;
            base.Init();
            this.ResizeBorderSize = 17.0;
            this.Resizable = false;
            
        }

        /// <summary>
        /// Returns false when the update interval is not positive, when no parameter of any kind
        /// exists, or when reading any parameter throws (the exception is logged). Otherwise it
        /// returns true, even if some GetIntValue calls returned false and left their rows hidden.
        /// </summary>
        public bool InitParams(Photooptimizer.Interop.classes.PO_CommandParamInfoObject ParamInfo)
        {
            int nUpdateIntervall;

            nUpdateIntervall = ParamInfo.GetUpdateIntervall();
            m_nParamIntCount = ParamInfo.GetIntValueCount();
            m_nParamBoolCount = ParamInfo.GetBoolValueCount();
            m_nParamStringCount = ParamInfo.GetStringValueCount();
            // Both conditions must hold, so with an interval of 0 the window keeps the 100 ms
            // default and shows only its empty first row.
            if (nUpdateIntervall>0 && (m_nParamIntCount > 0 || m_nParamStringCount > 0 || m_nParamBoolCount > 0))
            {
                m_nUpdateIntervall = nUpdateIntervall;
                m_nRowCount = m_nParamIntCount + m_nParamBoolCount + m_nParamStringCount;
                for (int i = 0; i < m_nParamIntCount; i++)
                {
                    try
                    {
                        int nDefaultValue, nMin, nMax;
                        string valueName;
                        Slider sliderControl;
                        Label labelControl;
                        TextBox textBoxControl;
                        Button buttonControl;

                        nDefaultValue = 0;
                        nMin = 0;
                        nMax = 0;
                        valueName = "";
                        
                        // When this returns false the row for index i stays hidden and its default
                        // stays 0.
                        if (ParamInfo.GetIntValue(i, ref valueName, ref nMin, ref nMax, ref nDefaultValue))
                        {
                            valueName = Globals.TranslateLiveActionParam(valueName);

                            // The array has five slots, so an index of 5 or more throws here,
                            // before the switch, and the catch turns it into a false result; in
                            // practice the default case serves only index 0.
                            m_aDefaultIntValues[i] = nDefaultValue;

                            // Index 0 maps to row 1, and indices 1 to 4 map to rows 2 to 5.
                            switch (i)
                            {
                                case 1:
                                    sliderControl = this.Value2Slider;
                                    labelControl = this.Value2Label;
                                    textBoxControl = this.Value2TextBox;
                                    buttonControl = this.Value2Reset;
                                    break;
                                case 2:
                                    sliderControl = this.Value3Slider;
                                    labelControl = this.Value3Label;
                                    textBoxControl = this.Value3TextBox;
                                    buttonControl = this.Value3Reset;
                                    break;
                                case 3:
                                    sliderControl = this.Value4Slider;
                                    labelControl = this.Value4Label;
                                    textBoxControl = this.Value4TextBox;
                                    buttonControl = this.Value4Reset;
                                    break;
                                case 4:
                                    sliderControl = this.Value5Slider;
                                    labelControl = this.Value5Label;
                                    textBoxControl = this.Value5TextBox;
                                    buttonControl = this.Value5Reset;
                                    break;
                                default:
                                    sliderControl = this.Value1Slider;
                                    labelControl = this.Value1Label;
                                    textBoxControl = this.Value1TextBox;
                                    buttonControl = this.Value1Reset;
                                    break;
                            }
                            sliderControl.Visibility = System.Windows.Visibility.Visible;
                            textBoxControl.Visibility = System.Windows.Visibility.Visible;
                            labelControl.Visibility = System.Windows.Visibility.Visible;
                            buttonControl.Visibility = System.Windows.Visibility.Visible;

                            labelControl.Content = valueName;

                            // The tick settings keep the slider on whole numbers, so a range of 0
                            // to 10 offers exactly the eleven values 0, 1, ..., 10.
                            sliderControl.Minimum = nMin;
                            sliderControl.Maximum = nMax;
                            sliderControl.SmallChange = 1;
                            sliderControl.LargeChange = 1;
                            sliderControl.TickFrequency = 1;
                            sliderControl.IsSnapToTickEnabled = true;
                            // If the timer does not exist yet, the ValueChanged handler that this
                            // assignment raises sends nothing.
                            sliderControl.Value = nDefaultValue;
                        }
                    }
                    catch  (Exception ex)
                    {
                        log.Exception(ex);
                        return false;
                    }
                }
                if (m_nParamBoolCount > 0)
                {
                    try
                    {
                        bool bDefaultValue;
                        string valueName;

                        bDefaultValue = false;
                        valueName = "";
                        
                        // Only the flag at index 0 is read, even if the count is larger, because
                        // the window has a single checkbox.
                        if (ParamInfo.GetBoolValue(0, ref valueName, ref bDefaultValue))
                        {
                            m_DefaultBoolValue = bDefaultValue;
                            Value7CheckBox.Visibility = System.Windows.Visibility.Visible;
                            Value7CheckBox.Content = Globals.TranslateLiveActionParam(valueName);
                            Value7CheckBox.IsChecked = bDefaultValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Exception(ex);
                        return false;
                    }
                }
                // As with the flag, only the string at index 0 is used, since there is one text
                // row.
                if (m_nParamStringCount > 0)
                {
                    try
                    {
                        string valueName;

                        valueName = ParamInfo.GetStringValueName(0);
                        valueName = Globals.TranslateLiveActionParam(valueName);
                        m_DefaultStringValue = ParamInfo.GetStringValueDefault(0);

                        Value6Label.Visibility = System.Windows.Visibility.Visible;
                        Value6TextBox.Visibility = System.Windows.Visibility.Visible;
                        Value6Label.Content = valueName;
                        Value6TextBox.Text = m_DefaultStringValue;

                    }
                    catch (Exception ex)
                    {
                        log.Exception(ex);
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the result, sets caption, description and help id for the command, creates the
        /// debounce timer and shows the window. Show returns without waiting for the window to
        /// close, so the returned flag is the one reset at the top.
        /// </summary>
        public bool HandleShow(Photooptimizer.classes.MainCommands command)
        {
            m_bResult = false;
            m_sHelpId = Globals.MainCommandToHelpId(command);
            this.DialogCaption.Content = Globals.GetCommandTranslation(command);
            string sShortDesc = Globals.GetCommandShortDescription(command);
            if (String.IsNullOrWhiteSpace(sShortDesc))
            {
                // The description block is hidden rather than left empty when the command has no
                // short description.
                this.TextBlockDescription.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.TextBlockDescription.Text = sShortDesc;
            }
            m_Timer = new DispatcherTimer();
            // With the default of 100 the interval is 0.1 seconds. The timer is created stopped
            // and only starts on a slider change.
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall); // Calls event on so many Milliseconds
            m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);
            this.Visibility = System.Windows.Visibility.Visible;
            this.Focusable = true;
            this.Focus();
            EnableButtons(true);
            this.Show();
            return m_bResult;
        }

        /// <summary>
        /// Chooses the MainWindow update by parameter mix: with a flag, two integers plus the flag
        /// when the integer count is 2, otherwise three integers plus the flag. With a text value
        /// it sends slider 1 and the text, and otherwise it sends all five sliders along with the
        /// integer count. Hidden sliders still contribute their current values.
        /// </summary>
        private void HandleSendData()
        {
            if (m_nParamBoolCount > 0)
            {
                if (m_nParamIntCount == 2)
                {
                    // Each slider value is clamped to its own range before the cast. For example,
                    // with a range of 0 to 10, a value of 12.0 becomes 10 and -3.0 becomes 0.
                    MainWindow.Instance.UpdateLiveAction_2i_1b(m_nParamIntCount,
                        (int)Math.Max(Value1Slider.Minimum,Math.Min(Value1Slider.Maximum,Value1Slider.Value)),
                        (int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)),
                        Value7CheckBox.IsChecked.GetValueOrDefault() && Value7CheckBox.IsChecked.HasValue);
                }
                else
                {
                    // The checkbox expression yields false for an unchecked or indeterminate box
                    // and true only when it is checked.
                    MainWindow.Instance.UpdateLiveAction_3i_1b(m_nParamIntCount,
                        (int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)), 
                        (int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)), 
                        (int)Math.Max(Value3Slider.Minimum, Math.Min(Value3Slider.Maximum, Value3Slider.Value)),
                        Value7CheckBox.IsChecked.GetValueOrDefault() && Value7CheckBox.IsChecked.HasValue);
                }
            }
            else if (m_nParamStringCount > 0)
            {
                // This branch is used only when there is no flag, because the flag test above
                // takes precedence.
                MainWindow.Instance.UpdateLiveAction_1i_1s((int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)), Value6TextBox.Text);
            }
            else
            {
                MainWindow.Instance.UpdateLiveAction_5i(m_nParamIntCount,
                    (int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)),
                    (int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)),
                    (int)Math.Max(Value3Slider.Minimum, Math.Min(Value3Slider.Maximum, Value3Slider.Value)),
                    (int)Math.Max(Value4Slider.Minimum, Math.Min(Value4Slider.Maximum, Value4Slider.Value)),
                    (int)Math.Max(Value5Slider.Minimum, Math.Min(Value5Slider.Maximum, Value5Slider.Value)));
            }
            // Show the live result, as the editors redraw after their updates.
            MainWindow.Instance.mainView.updateModifiedImage(false, true);
        }

        /// <summary>
        /// Stopping first makes the timer fire once per burst of slider moves instead of repeating
        /// every interval.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            m_Timer.Stop();
            HandleSendData();
        }

        /// <summary>
        /// Text edits skip the delay: any pending slider send is cancelled and the current values,
        /// including the text, go out at once.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                
            }
            HandleSendData();
        }


        /// <summary>
        /// Same as for text: a checkbox toggle sends immediately and replaces any pending timed
        /// send.
        /// </summary>
        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
            }
            HandleSendData();
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown, so with 100 ms and moves at 0, 50 and 120
        /// ms only one send happens, at about 220 ms.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer.Start();
                
            }
        }


        /// <summary>
        /// Ends the action with true and closes. The whole window is disabled during the MainWindow
        /// call so that nothing else can be clicked meanwhile.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            this.EnableButtons(false);
            MainWindow.Instance.onResizableLiveActionEndAction(true);
            this.EnableButtons(true);
            this.Close();
        }

        /// <summary>
        /// Marks the result, sends any pending slider values, ends the action with false and
        /// closes. It relies on HandleShow having created the timer, because m_Timer is read
        /// without a null check.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            this.EnableButtons(false);
            m_bResult = true;
            // A slider change still waiting for the timer is sent first, so OK confirms the values shown.
            if (m_Timer.IsEnabled)
            {
                dispatcherTimer_Tick(m_Timer, EventArgs.Empty);
            }
            MainWindow.Instance.onResizableLiveActionEndAction(false);
            this.EnableButtons(true);
            this.Close();
        }

        /// <summary>
        /// Behaves exactly like Cancel, ending the action with true.
        /// </summary>
        private void ImageButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            this.EnableButtons(false);
            MainWindow.Instance.onResizableLiveActionEndAction(true);
            this.EnableButtons(true);
            this.Close();
        }

        /// <summary>
        /// The button's Tag must parse as an integer, and tags 1 to 5 restore the matching slider
        /// from slot Tag minus 1 (tag 3 sets Value3Slider to m_aDefaultIntValues[2]). Other numbers
        /// do nothing. The assignment raises ValueChanged, so the restored value is sent after the
        /// usual timer delay.
        /// </summary>
        private void ButtonReset_Click(object sender, EventArgs e)
        {
            Button b = sender as Button;
            switch (int.Parse(b.Tag.ToString()))
            {
                case 1:
                    Value1Slider.Value = m_aDefaultIntValues[0];
                    break;
                case 2:
                    Value2Slider.Value = m_aDefaultIntValues[1];
                    break;
                case 3:
                    Value3Slider.Value = m_aDefaultIntValues[2];
                    break;
                case 4:
                    Value4Slider.Value = m_aDefaultIntValues[3];
                    break;
                case 5:
                    Value5Slider.Value = m_aDefaultIntValues[4];
                    break;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // No pending tick may send data once the action has ended.
            if (m_Timer != null)
            {
                m_Timer.Stop();
            }
            // Covers closing by any way other than the three buttons, which report the end with
            // true, the same as Cancel.
            if (!m_bEndActionSent)
            {
                MainWindow.Instance.onResizableLiveActionEndAction(true);
            }
        }

        /// <summary>
        /// Uses the help id that HandleShow derived from the command, which is empty before
        /// HandleShow runs.
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(m_sHelpId);
        }


        /// <summary>
        /// Turns the whole window on or off, not only the buttons.
        /// </summary>
        private void EnableButtons(bool bEnable)
        {
            this.IsEnabled = bEnable;
        }

    }
}
