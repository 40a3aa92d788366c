/*
 * Runs a small non-modal popup owned by the main window, in which one integer value from a
 * parameter object is set on a slider and sent as a radius to a live circle tool handler.
 * InitParams must run first to set the slider range, start value and timer interval.
 * HandleShowModal then stores the handler, sends the start value and builds a timer that delays
 * updates. While the slider moves, the timer restarts, so UpdateRadius is sent only once the value
 * has rested for one interval. Every way of leaving ends the action exactly once through
 * onEndBleachingAction.
 */
namespace Photooptimizer
{
 using Common;
 using Common.Logging;
 using Common.Logging.Classes;
 using Common.Logging.Interfaces;
 using Photooptimizer.Interop.classes;
 using System;
 using System.Linq;
 using System.Windows;
 using System.Windows.Controls;

 /// <summary>
 /// Logische Interaktionslogik für BleachingPopupWindow.xaml
 /// </summary>
 public partial class BleachingPopupWindow : ChromelessWindow
 {
  /// <summary>
  /// Null until HandleShowModal runs; UpdateControls checks for null, but the tick and undo
  /// handlers rely on it being set.
  /// </summary>
  private Photooptimizer.Interop.classes.ILiveCircleToolActionHandler m_LiveCircleToolActionHandler;
  /// <summary>
  /// Set by the buttons before Close, so Window_Closed sends the cancelling end only when the
  /// window was closed some other way.
  /// </summary>
  private bool m_bEndActionSent;
  private ILog log = LogfileManager.Instance.GetCurrentClassLogger();
  private System.Windows.Threading.DispatcherTimer m_Timer;
  /// <summary>
  /// Milliseconds between the last slider change and the radius update; InitParams replaces the
  /// default, which must happen before HandleShowModal builds the timer.
  /// </summary>
  private int m_nUpdateIntervall = 250;

  public BleachingPopupWindow()
  {
   InitializeComponent();
   this.Owner = MainWindow.Instance;
   m_bEndActionSent = false;
   Init();
   ResizeBorderSize = 17;
   Resizable = false;
  }

  /// <summary>
  /// The interval is taken over even when the method then returns false for a count other than one;
  /// if GetIntValue itself returns false, the controls stay unchanged and true is still returned.
  /// </summary>
  public bool InitParams(PO_CommandParamInfoObject ParamInfo)
  {
   // Use update intervall:
   m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();
   // Init the Params in the dialog:
   if (ParamInfo.GetIntValueCount() != 1)
    return false;
   try
   {
    int nValue = 0;
    int nMax = 0;
    int nMin = 0;
    string strCaption = "";
    if (ParamInfo.GetIntValue(0, ref strCaption, ref nMin, ref nMax, ref nValue))
    {
     Value1Slider.Visibility = System.Windows.Visibility.Visible;
     Value1TextBox.Visibility = System.Windows.Visibility.Visible;
     Value1Label.Visibility = System.Windows.Visibility.Visible;
     strCaption = Photooptimizer.classes.Globals.TranslateLiveActionParam(strCaption);
     Value1Label.Content = strCaption;
     Value1Slider.Minimum = nMin;
     Value1Slider.Maximum = nMax;
     // Steps of 1 with snapping keep the slider on whole numbers, e.g. range 1 to 100 with value
     // 30 moves only to 29 or 31.
     Value1Slider.SmallChange = 1;
     Value1Slider.LargeChange = 1;
     Value1Slider.TickFrequency = 1;
     Value1Slider.IsSnapToTickEnabled = true;
     Value1Slider.Value = nValue;
    }
   }
   catch(Exception ex)
   {
    log.Exception(ex);
    return false;
   }
   return true;
  }

  /// <summary>
  /// Undo is allowed only while a handler is attached and reports at least one undo step.
  /// </summary>
  public void UpdateControls()
  {
   // Disable undo button if no undo steps available
   if (m_LiveCircleToolActionHandler == null)
   {
    undoButton.IsEnabled = false;
    return;
   }
   undoButton.IsEnabled = (m_LiveCircleToolActionHandler.GetUndoCount() > 0);
  }

  /// <summary>
  /// Always returns 0; the window is shown with Show, so the call returns while the popup stays
  /// open.
  /// </summary>
  public int HandleShowModal(Photooptimizer.Interop.classes.ILiveCircleToolActionHandler liveCircleToolActionHandler)
  {
   m_LiveCircleToolActionHandler = liveCircleToolActionHandler;

   // Update values on open
   double dValue = System.Math.Max(Value1Slider.Minimum, System.Math.Min(Value1Slider.Maximum, Value1Slider.Value));
   // The value is clamped to the slider range first, e.g. minimum 5, maximum 50 and value 60 send
   // 50.
   m_LiveCircleToolActionHandler.UpdateRadius(dValue);

   // update controls
   UpdateControls();

   // Create new timer
   m_Timer = new System.Windows.Threading.DispatcherTimer();
   // Interval between checks in milliseconds
   m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
   // Create tick event
   m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);

   // The timer is not started here; the first value change starts it, so no tick happens before
   // the user moves the slider.
   Visibility = System.Windows.Visibility.Visible;
   Focusable = true;
   Focus();
   Show();

   return 0;
  }

  /// <summary>
  /// Stopping makes each pause give one update: with 250 ms and changes at 0, 100 and 200 ms, a
  /// single UpdateRadius follows at 450 ms.
  /// </summary>
  private void dispatcherTimer_Tick(object sender, EventArgs e)
  {
   // Stop timer
   m_Timer.Stop();

   // Update values after change
   double dValue = System.Math.Max(Value1Slider.Minimum, System.Math.Min(Value1Slider.Maximum, Value1Slider.Value));
   m_LiveCircleToolActionHandler.UpdateRadius(dValue);
  }

  /// <summary>
  /// While InitParams sets the value the timer is still null, so those changes start nothing.
  /// </summary>
  private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
  {
   // Restart action timer
   if (m_Timer != null)
   {
    m_Timer.Stop();
    m_Timer.Start();
   }
  }

  private void OnOkButtonClick(object sender, EventArgs e)
  {
   // Passes false, whereas Cancel, the image button and an unflagged close pass true.
   MainWindow.Instance.onEndBleachingAction(false);
   m_bEndActionSent = true;
   Close();
  }
  
  private void OnCancelButtonClick(object sender, EventArgs e)
  {
   MainWindow.Instance.onEndBleachingAction(true);
   m_bEndActionSent = true;
   Close();
  }

  private void Window_Closed(object sender, EventArgs e)
  {
   // No pending tick may reach the handler once the action has ended.
   if (m_Timer != null)
    m_Timer.Stop();
   if (!m_bEndActionSent)
    MainWindow.Instance.onEndBleachingAction(true);
  }

  /// <summary>
  /// Behaves like Cancel.
  /// </summary>
  private void ImageButton_Click(object sender, EventArgs e)
  {
   MainWindow.Instance.onEndBleachingAction(true);
   m_bEndActionSent = true;
   Close();
  }

  /// <summary>
  /// Needs the handler set by HandleShowModal.
  /// </summary>
  private void OnUndoButton(object sender, EventArgs e)
  {
   m_LiveCircleToolActionHandler.Undo();
  }

  private void HelpButton_Click(object sender, EventArgs e)
  {
   MainWindow.Instance.ShowHelp(Photooptimizer.classes.Globals.HelpIDBleaching);
  }

 }
}
