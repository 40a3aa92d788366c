using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using Common;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer
{
	/// <summary>
	/// Interaction logic for ShearPopupWindow.xaml
	/// </summary>
	public partial class ShearPopupWindow : ChromelessWindow
	{
		/// <summary>
		/// Das Log, in dem die Fehler geschrieben werden.
		/// </summary>
		private ILog log = LogfileManager.Instance.GetCurrentClassLogger();
		/// <summary>
		/// Receives every preview update; stays null until HandleShow, so HandleSendData does
		/// nothing before the dialog is shown.
		/// </summary>
		private ILiveResizingActionHandler m_LiveResizingActionHandler;
		/// <summary>
		/// Debounce timer: every slider or colour change restarts it, and only its first tick sends
		/// a preview, so a fast drag yields one update instead of one per step.
		/// </summary>
		private DispatcherTimer m_Timer;
		private int m_nUpdateIntervall;
		private int m_nDefaultXAngle;
		private int m_nDefaultYAngle;
		private string m_sHelpId;
		/// <summary>
		/// Set before any explicit end action so Window_Closed does not report a second cancel for
		/// the same dialog.
		/// </summary>
		private bool m_bEndActionSent;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public ShearPopupWindow()
		{
			m_sHelpId = "";
			InitializeComponent();
			m_nDefaultXAngle = 0;
			m_nDefaultYAngle = 0;
			m_bEndActionSent = false;
			TopMovableArea = 30;
			this.Owner = MainWindow.Instance;
			// Fallback interval in milliseconds; InitParams replaces it and must run before
			// HandleShow, which is where the timer takes its interval.
			m_nUpdateIntervall = 100;
			Init();
			ResizeBorderSize = 17;
			this.Resizable = false;
		}

		/// <summary>
		/// Die vorgegebenen Winkel setzen
		/// </summary>
		/// <param name="ParamInfo">Die dem Fenster zu übergebenden Parameter</param>
		/// <returns>true, wenn die Parameter korrekt in die Steuerelemente übernommen wurden, false sonst.</returns>
		public bool InitParams(PO_CommandParamInfoObject ParamInfo)
		{
			m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();
			// The shear command must describe exactly five integer values, although only the first
			// two become sliders; a non-positive interval is rejected because it would give the
			// timer a useless period.
			if (m_nUpdateIntervall <=0 || ParamInfo.GetIntValueCount() != 5)
			{
				return false;
			}
			int i;
			string sLabel;
			for (i=0; i<2; i++)
			{
				try
				{
					int nActValue = 0;
					int nMaxValue = 0;
					int nMinValue = 0;
					sLabel = "";
					// A value the parameter object does not deliver leaves its row collapsed and
					// its reset default at 0, yet still counts as success.
					if (ParamInfo.GetIntValue(i, ref sLabel, ref nMinValue, ref nMaxValue, ref nActValue))
					{
						sLabel = Globals.TranslateLiveActionParam(sLabel);
						if (i == 0)
						{
							m_nDefaultXAngle = nActValue;
						}
						else
						{
							m_nDefaultYAngle = nActValue;
						}
						Slider slider;
						Label label;
						TextBox textBox;
						Button button;

						// Index 0 falls to the default branch and fills the first row; index 1
						// fills the second row.
						switch (i)
						{
							case 1: 
								slider = this.Value2Slider;
								label = this.Value2Label;
								textBox = this.Value2TextBox;
								button = this.Value2Reset;
								break;
							default:
								slider = this.Value1Slider;
								label = this.Value1Label;
								textBox = this.Value1TextBox;
								button = this.Value1Reset;
								break;
						}
						slider.Visibility = Visibility.Visible;
						textBox.Visibility = Visibility.Visible;
						label.Visibility = Visibility.Visible;
						button.Visibility = Visibility.Visible;

						label.Content = sLabel;
						// Minimum and maximum are set before Value so WPF coerces the start value
						// into the new range rather than the XAML defaults of 0 to 10.
						slider.Minimum = nMinValue;
						slider.Maximum = nMaxValue;
						slider.SmallChange = 1;
						slider.LargeChange = 1;
						slider.TickFrequency = 1;
						// Snapping to whole ticks keeps the slider on integers, matching the int
						// values sent to the handler.
						slider.IsSnapToTickEnabled = true;
						slider.Value = nActValue;
					}
				}
				catch(Exception ex)
				{
					log.Exception(ex);
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Der entsprechende Dialog soll angezeigt werden. Dabei wird ein Handler übergeben, an den die Änderungen zur Vorschau gesendet werden müssen.
		/// </summary>
		/// <param name="command">Das Kommando, für das der Dialog angezeigt werden soll.</param>
		/// <param name="liveResizingActionHandler">Der Handler für die Vorschau der gewählten Parameter.</param>
		/// <returns>true, wenn alles O.K. ist, false sonst.</returns>
		public bool HandleShow(MainCommands command, ILiveResizingActionHandler liveResizingActionHandler)
		{
			// Handler abspeichern
			m_LiveResizingActionHandler = liveResizingActionHandler;
			m_sHelpId = Globals.MainCommandToHelpId(command);

			// Text des Fensters setzen
			DialogCaption.Content = Globals.GetCommandTranslation(command);
			TextBlockDescription.Text = Globals.GetCommandShortDescription(command);

			// Abgespeicherte Hintegrundfarbe wiederherstellen
			int argb = MainWindow.Instance.LoadInt(Globals.REG_SHEAR_BGCOLOR, 0);
			// Each byte is taken with a shift and mask, for example 0xFF336699 gives A=255,
			// R=0x33, G=0x66, B=0x99.
			Color c = new Color();
			c.A = (byte)((argb >> 24) & 0xFF);
			c.R = (byte)((argb >> 16) & 0xFF);
			c.G = (byte)((argb >> 8) & 0xFF);
			c.B = (byte)((argb >> 0) & 0xFF);
			colorPicker.SelectedColor = c;

			// Timer instanzieren
			m_Timer = new DispatcherTimer();
			// The interval comes from InitParams, so calling HandleShow first uses the 100 ms
			// default.
			m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
			m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);

			// Eigenes Fenster anzeigen
			this.Visibility = Visibility.Visible;
			this.Focusable = true;
			this.Focus();
			this.Show();

			// Timer starten
			m_Timer.Start();

			return true;
		}
		
		/// <summary>
		/// Änderungen im letzten Preview-Bild übernehmen.
		/// </summary>
		private void StoreValues()
		{
			Color c = (Color)colorPicker.SelectedColor;
			// Packs the colour back into the same 0xAARRGGBB layout HandleShow unpacks; an alpha
			// of 128 or more makes the int negative, which the unpacking shifts and masks still
			// read back correctly.
			int color = (((((c.A << 8) + c.R) << 8) + c.G) << 8) + c.B;
			MainWindow.Instance.StoreInt(Globals.REG_SHEAR_BGCOLOR, color);
		}

		/// <summary>
		/// Die Aktion, die in regelmäßigen Intervallen aufgerufen werden soll,
		/// soll im GUI-Thread ausgeführt werden und dann den Resizing-Handler informieren.
		/// </summary>
		private void HandleSendData()
		{
			Color c = (Color)colorPicker.SelectedColor;
			if (m_LiveResizingActionHandler != null)
			{
				// Five values: both angles clamped to the slider range and cast
				// down to int, then the colour channels; alpha is not sent.
				m_LiveResizingActionHandler.HandleSendData(5, 
					(int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)), 
					(int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)),
					c.R, c.G, c.B, 0);
			}
		}
		
		/// <summary>
		/// Timerereignis für regelmäßige SizingHandler-Aufrufe.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			// Stopping first makes the timer a one-shot: the next preview waits for another change
			// to restart it.
			m_Timer.Stop();
			HandleSendData();
		}

		/// <summary>
		/// Textboxänderung
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			if (m_Timer != null)
			{
				m_Timer.Stop();
			}
			// Text edits skip the delay and send at once, cancelling any pending timer update so
			// it does not send again.
			HandleSendData();
		}

		/// <summary>
		/// Checkboxen geändert
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void CheckBox_Changed(object sender, RoutedEventArgs e)
		{
			if (m_Timer != null)
			{
				m_Timer.Stop();
			}
			HandleSendData();
		}
		
		/// <summary>
		/// Slider geändert.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (m_Timer != null)
			{
				// Stop then Start resets the full interval, so the preview goes out only after the
				// value has rested for one interval.
				m_Timer.Stop();
				m_Timer.Start();
			}
		}
		
		/// <summary>
		/// Der Cancel-Button wurde gedrückt.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void CancelButton_Click(object sender, EventArgs e)
		{
			// Marks the end action as sent before Close, because Close raises Closed, which would
			// otherwise send a cancel again.
			m_bEndActionSent = true;
			MainWindow.Instance.onResizableLiveActionEndAction(true);
			this.Close();
		}
		
		/// <summary>
		/// Der OK-Button wurde gedrückt.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void OKButton_Click(object sender, EventArgs e)
		{
			m_bEndActionSent = true;
			// The colour is stored only on OK, so Cancel or closing leaves the previously saved
			// colour.
			StoreValues();
			// A change still waiting for the timer is sent first, so OK confirms the values shown.
			if (m_Timer.IsEnabled)
			{
				dispatcherTimer_Tick(m_Timer, EventArgs.Empty);
			}
			MainWindow.Instance.onResizableLiveActionEndAction(false);
			this.Close();
		}

		/// <summary>
		/// Der X-Button rechts oben wurde gedrückt
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void ImageButton_Click(object sender, EventArgs e)
		{
			m_bEndActionSent = true;
			MainWindow.Instance.onResizableLiveActionEndAction(true);
			this.Close();
		}

		/// <summary>
		/// Der Reset-Button wurde gedrück.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void ButtonReset_Click(object sender, EventArgs e)
		{
			Button buttonClicked = sender as Button;
			// The Tag from the XAML, "1" or "2", picks which slider resets; other tags do nothing.
			int buttonID = int.Parse(buttonClicked.Tag.ToString());
			switch (buttonID)
			{
				case 1: 
					Value1Slider.Value = m_nDefaultXAngle;
					break;
				case 2: 
					Value2Slider.Value = m_nDefaultYAngle;
					break;
			}
		}

		/// <summary>
		/// Das Fenster wird geschlossen, ohne dass die entsprechende Aktion beendet wurde.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		void Window_Closed(object sender, EventArgs e)
		{
			// No pending tick may send data once the action has ended.
			if (m_Timer != null)
			{
				m_Timer.Stop();
			}
			// Closing by any other route still ends the live action as cancelled, so the preview
			// is discarded.
			if (!m_bEndActionSent)
			{
				MainWindow.Instance.onResizableLiveActionEndAction(true);
			}
		}

		/// <summary>
		/// Der Hilfe-Button wurde gedrückt
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void HelpButton_Click(object sender, EventArgs e)
		{
			MainWindow.Instance.ShowHelp(m_sHelpId);
		}

		/// <summary>
		/// Die Farbe des "Preview-Bilds" hat sich geändert, über den Timer Updateaufruf senden.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<Color>> e)
		{
			if (m_Timer != null)
			{
				// The colour canvas drives the preview through the same debounce as the sliders.
				m_Timer.Stop();
				m_Timer.Start();
			}
		}
	}
}
