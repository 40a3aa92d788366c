/*
 * Shows a non-modal popup owned by the main window for a live cutting action with a selectable
 * aspect ratio. HandleShowModal restores the stored ratio mode into the radio buttons and resets
 * the cut rectangle with it. A radio click stores the new mode and redraws through
 * UpdateCuttingAction. OK applies the cut but keeps the window open for a further cut, while
 * Cancel, the image button or closing end the action as cancelled. There is no delay timer here;
 * each change goes straight to the handler.
 */
namespace Photooptimizer
{
 using Ash_Lang2.Interop;
 using Common;
 using Photooptimizer.Interop.classes;
 using System;
 using System.Windows;
 using System.Windows.Controls;

 /// <summary>
 /// Logische Interaktionslogik für CutPopupWindow.xaml
 /// </summary>
 public partial class CutPopupWindow : ChromelessWindow
 {
  private Photooptimizer.Interop.classes.ILiveCuttingActionHandler m_LiveCuttingActionHandler;
  private bool m_bEndActionSent;
  /// <summary>
  /// Mode number 0 to 6; the switch in HandleShowModal maps each one to its radio button.
  /// </summary>
  private int m_nAspectRatioMode;

  public CutPopupWindow()
  {
   InitializeComponent();
   this.Owner = MainWindow.Instance;
   m_bEndActionSent = false;
   Init();
   ResizeBorderSize = 17;
   m_nAspectRatioMode = 0;
   Resizable = false;
  }

  /// <summary>
  /// Clears the flag, so a window shown again can once more end the action on close; always returns
  /// 0.
  /// </summary>
  public int HandleShowModal(Photooptimizer.Interop.classes.ILiveCuttingActionHandler liveCuttingActionHandler)
  {
   m_LiveCuttingActionHandler = liveCuttingActionHandler;

   m_bEndActionSent = false;

   Visibility = System.Windows.Visibility.Visible;
   Focusable = true;
   Focus();

   TextBlock.Text = Lang.@_("Photooptimizer.CutPopupWindow.Explanation", "Drag the corners to adjust the size of the selection rectangle.");

   // aspect mode
   m_nAspectRatioMode = MainWindow.Instance.LoadInt(Photooptimizer.classes.Globals.REG_CUT_ASPECTRATIOMODE, 0);
   // Stored 3 checks radioButton2_3; an unknown value such as 9 checks radioButtonNone, yet the 9
   // itself still goes to Reset.
   switch (m_nAspectRatioMode)
   {
    case 1:
     radioButtonOriginal.IsChecked = true;
     break;

    case 2:
     radioButton1_1.IsChecked = true;
     break;

    case 3:
     radioButton2_3.IsChecked = true;
     break;

    case 4:
     radioButton4_5.IsChecked = true;
     break;

    case 5:
     radioButton16_9.IsChecked = true;
     break;

    case 6:
     radioButton4_3.IsChecked = true;
     break;

    default:
     radioButtonNone.IsChecked = true;
     break;
   }
   // A tenth of the image is left free on each side, so all corners can be grabbed.
   m_LiveCuttingActionHandler.Reset(m_nAspectRatioMode, 0.1);
   EnableButtons(true);

   Show();

   return 0;
  }

  private void handleUpdateImage()
  {
   m_LiveCuttingActionHandler.UpdateCuttingAction(m_nAspectRatioMode);
  }

  /// <summary>
  /// Each radio button's Tag must hold its mode number as text, as int.Parse reads it.
  /// </summary>
  private void radioButton_Click(object sender, RoutedEventArgs e)
  {
   // Get the index that has been chosen
   RadioButton b = sender as RadioButton;
   m_nAspectRatioMode = int.Parse(b.Tag.ToString());
   // Store it for later use
   MainWindow.Instance.StoreInt(Photooptimizer.classes.Globals.REG_CUT_ASPECTRATIOMODE, m_nAspectRatioMode);

   // Redraw image
   handleUpdateImage();
  }

  /// <summary>
  /// Turns the whole window on or off, not single buttons, so nothing can be clicked while the main
  /// window ends the action.
  /// </summary>
  private void EnableButtons(bool bEnable)
  {
   IsEnabled = bEnable;
  }

  /// <summary>
  /// The cut stays on for the next cut on the changed image, so the window stays open.
  /// </summary>
  private void OnOkButtonClick(object sender, EventArgs e)
  {
   // The flag is not set, so a later close still ends the action as cancelled.
   EnableButtons(false);
   MainWindow.Instance.onEndCutAction(false);
   EnableButtons(true);
  }
  
  private void OnCancelButtonClick(object sender, EventArgs e)
  {
   m_bEndActionSent = true;
   EnableButtons(false);
   MainWindow.Instance.onEndCutAction(true);
   EnableButtons(true);
   Close();
  }

  /// <summary>
  /// Sends the cancelling end only if no button has sent it.
  /// </summary>
  private void Window_Closed(object sender, EventArgs e)
  {
   if (!m_bEndActionSent)
    MainWindow.Instance.onEndCutAction(true);
  }

  private void ImageButton_Click(object sender, EventArgs e)
  {
   m_bEndActionSent = true;
   EnableButtons(false);
   MainWindow.Instance.onEndCutAction(true);
   EnableButtons(true);
   Close();
  }

  private void HelpButton_Click(object sender, EventArgs e)
  {
   MainWindow.Instance.ShowHelp(Photooptimizer.classes.Globals.HelpIDCut);
  }

 }
}
