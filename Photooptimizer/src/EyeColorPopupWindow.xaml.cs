/*
 * Shows a non-modal popup owned by the main window for a live eye color action, with a color
 * picker bound to this window. Setting SelectedPickerColor converts the color, sends it to the
 * handler and raises PropertyChanged for the binding. HandleShowModal attaches the handler, fills
 * in the caption and description for the command, and restores the stored color. Only OK stores
 * the color again. Every exit ends the action through onEndRotateAction.
 */
namespace Photooptimizer
{
 using Ash_Lang2.Interop;
 using Common;
 using Photooptimizer.Interop.classes;
 using System;
 using System.ComponentModel;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Forms;
 using System.Windows.Media;

 /// <summary>
 /// Logische Interaktionslogik für EyeColorPopupWindow.xaml
 /// </summary>
 public partial class EyeColorPopupWindow : ChromelessWindow, INotifyPropertyChanged
 {
  private Photooptimizer.Interop.classes.ILiveEyeColorActionHandler m_LiveEyeColorActionHandler;
  private bool m_bEndActionSent;
  /// <summary>
  /// The color last chosen; it is sent to the handler and stored on OK.
  /// </summary>
  private System.Drawing.Color m_Color;

  public event PropertyChangedEventHandler PropertyChanged;

  public System.Windows.Media.Color SelectedPickerColor
  {
   get
   {
    return new System.Windows.Media.Color() { A = m_Color.A, R = m_Color.R, G = m_Color.G, B = m_Color.B };
   }
   // Calls the handler, so it can only be set after HandleShowModal has attached one.
   set
   {
    m_Color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
    // call action
    m_LiveEyeColorActionHandler.UpdateEyeColor_ColorAction(m_Color);
    // inform about change
    if (PropertyChanged != null)
     PropertyChanged(this, new PropertyChangedEventArgs("SelectedPickerColor"));
   }
  }

  public EyeColorPopupWindow()
  {
   InitializeComponent();
   this.Owner = MainWindow.Instance;
   m_bEndActionSent = false;
   Init();
   TopMovableArea = 50;
   // Makes SelectedPickerColor the picker's binding source, so picker changes reach the handler
   // through the setter.
   colorPicker.DataContext = this;
   ResizeBorderSize = 17;
   Resizable = false;
  }

  /// <summary>
  /// Attaches the handler before anything sets the color, and always returns 0.
  /// </summary>
  public int HandleShowModal(Photooptimizer.Interop.classes.ILiveEyeColorActionHandler liveEyeColorActionHandler, Photooptimizer.classes.MainCommands command)
  {
   m_LiveEyeColorActionHandler = liveEyeColorActionHandler;
   m_bEndActionSent = false;

   Visibility = System.Windows.Visibility.Visible;
   Focusable = true;
   Focus();

   this.DialogCaption.Content = Photooptimizer.classes.Globals.GetCommandTranslation(command);
   this.DescriptionTextBlock.Text = Photooptimizer.classes.Globals.GetCommandShortDescription(command);

   // Init color
   int nColor = MainWindow.Instance.LoadInt(Photooptimizer.classes.Globals.REG_EYECOLOR_COLOR, 0);
   // Unpacks the stored int the same way ToArgb packs it, e.g. 0x80FF0000 gives A 128, R 255, G 0,
   // B 0; with the default 0, every channel, alpha included, is 0.
   System.Windows.Media.Color storedColor = new System.Windows.Media.Color(){
    A = (byte)((nColor >> 24) & 0xFF),
    R = (byte)((nColor >> 16) & 0xFF),
    G = (byte)((nColor >> 8) & 0xFF),
    B = (byte)((nColor >> 0) & 0xFF)
   };
   SelectedPickerColor = storedColor;

   // call action
   m_LiveEyeColorActionHandler.UpdateEyeColor_ColorAction(m_Color);

   Show();

   return 0;
  }

  /// <summary>
  /// Packs the color with ToArgb, in the layout HandleShowModal unpacks.
  /// </summary>
  private void StoreValues()
  {
   MainWindow.Instance.StoreInt(Photooptimizer.classes.Globals.REG_EYECOLOR_COLOR, m_Color.ToArgb());
  }

  private void OnOkButtonClick(object sender, EventArgs e)
  {
   m_bEndActionSent = true;
   MainWindow.Instance.onEndRotateAction(false);
   // Unlike the clone area popup, the value is stored after the end call.
   StoreValues();
   Close();
  }
  
  private void OnCancelButtonClick(object sender, EventArgs e)
  {
   m_bEndActionSent = true;
   MainWindow.Instance.onEndRotateAction(true);
   Close();
  }

  /// <summary>
  /// Sends the cancelling end only when no button has sent one.
  /// </summary>
  private void Window_Closed(object sender, EventArgs e)
  {
   if (!m_bEndActionSent)
    MainWindow.Instance.onEndRotateAction(true);
  }

  /// <summary>
  /// Behaves like Cancel and leaves the stored color unchanged.
  /// </summary>
  private void ImageButton_Click(object sender, EventArgs e)
  {
   m_bEndActionSent = true;
   MainWindow.Instance.onEndRotateAction(true);
   Close();
  }

  private void HelpButton_Click(object sender, EventArgs e)
  {
   MainWindow.Instance.ShowHelp(Photooptimizer.classes.Globals.HelpIDEyeColor);
  }

 }
}
