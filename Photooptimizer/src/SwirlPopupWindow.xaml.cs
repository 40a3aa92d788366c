using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Common;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for SwirlPopupWindow.xaml
    /// </summary>
    public partial class SwirlPopupWindow : ChromelessWindow
    {
		/// <summary>
		/// Das Log, in dem die Fehler geschrieben werden.
		/// </summary>
		private ILog log = LogfileManager.Instance.GetCurrentClassLogger();
		/// <summary>
		/// Stays null until HandleShow; before then HandleSendData sends nothing.
		/// </summary>
		private ILiveResizingActionHandler m_LiveResizingActionHandler;
		/// <summary>
		/// Debounce timer restarted on every slider change; a tick sends a single preview and stops
		/// it.
		/// </summary>
		private DispatcherTimer m_Timer;
		private int m_nUpdateIntervall;
		private int m_nDefaultValue;
		private string m_sHelpId;
		/// <summary>
		/// Guards against Window_Closed sending a second end action after a button already sent
		/// one.
		/// </summary>
		private bool m_bEndActionSent;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public SwirlPopupWindow()
		{
			m_sHelpId = "";
			InitializeComponent();
			m_nDefaultValue = 0;
			m_bEndActionSent = false;
			this.Owner = MainWindow.Instance;
			// Fallback interval in milliseconds; InitParams must run before HandleShow to replace
			// it, since the timer reads it there.
			m_nUpdateIntervall = 100;
			TopMovableArea = 30;
			Init();
			ResizeBorderSize = 17;
			this.Resizable = false;
		}
		
		/// <summary>
		/// Den vorgegebenen Wert setzen
		/// </summary>
		/// <param name="ParamInfo">Die dem Fenster zu übergebenden Parameter</param>
		/// <returns>true, wenn die Parameter korrekt in die Steuerelemente übernommen wurden, false sonst.</returns>
		public bool InitParams(PO_CommandParamInfoObject ParamInfo)
		{
			m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();
			// The swirl command must describe exactly one integer value; a non-positive interval
			// is rejected.
			if (m_nUpdateIntervall <=0 || ParamInfo.GetIntValueCount() != 1)
			{
				return false;
			}
			try
			{
				int nActValue = 0;
				int nMaxValue = 0;
				int nMinValue = 0;
				string sLabel = "";
				// If the value cannot be read, the row stays collapsed and the reset default stays
				// 0, yet the method returns true.
				if (ParamInfo.GetIntValue(0, ref sLabel, ref nMinValue, ref nMaxValue, ref nActValue))
				{
					sLabel = Globals.TranslateLiveActionParam(sLabel);
					m_nDefaultValue = nActValue;
					Slider slider = this.Value1Slider;
					Label label = this.Value1Label;
					TextBox textBox = this.Value1TextBox;
					Button button = this.Value1Reset;
					slider.Visibility = Visibility.Visible;
					textBox.Visibility = Visibility.Visible;
					label.Visibility = Visibility.Visible;
					button.Visibility = Visibility.Visible;

					label.Content = sLabel;
					// Range first, then Value, so the start value is coerced into the new range
					// rather than the XAML default range.
					slider.Minimum = nMinValue;
					slider.Maximum = nMaxValue;
					slider.SmallChange = 1;
					slider.LargeChange = 1;
					slider.TickFrequency = 1;
					// Whole-number ticks keep the slider in step with the int sent to the handler.
					slider.IsSnapToTickEnabled = true;
					slider.Value = nActValue;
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
			// An empty description is collapsed so the dialog, sized to its content, leaves no
			// blank row.
			if (String.IsNullOrWhiteSpace(TextBlockDescription.Text))
			{
				TextBlockDescription.Visibility = Visibility.Collapsed;
			}

			// Timer instanzieren
			m_Timer = new DispatcherTimer();
			m_Timer.Interval = new TimeSpan(0,0,0,0,m_nUpdateIntervall);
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
		}

		/// <summary>
		/// Die Aktion, die in regelmäßigen Intervallen aufgerufen werden soll,
		/// soll im GUI-Thread ausgeführt werden und dann den Resizing-Handler informieren.
		/// </summary>
		private void HandleSendData()
		{
			if (m_LiveResizingActionHandler != null)
			{
				// One value, the clamped slider value; the remaining five arguments
				// are always 0.
				m_LiveResizingActionHandler.HandleSendData(1,
					(int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)), 0, 0, 0, 0, 0);
			}
		}
		
		/// <summary>
		/// Timerereignis für regelmäßige SizingHandler-Aufrufe.
		/// </summary>
		/// <param name="sender">Der Std. DotNet-Parameter für das Ereignis</param>
		/// <param name="e">Der Std. DotNet-Parameter für das Ereignis</param>
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: the next preview waits for another change to restart the timer.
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
			// Text edits send at once and cancel any pending delayed update.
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
				m_Timer.Stop();
				// Restarting resets the full interval so only the settled value is sent.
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
			// Marked before Close so Window_Closed does not send a second cancel.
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
			// Every reset button returns the single slider to the value given in InitParams.
			Value1Slider.Value = m_nDefaultValue;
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
			// Any other way of closing ends the live action as cancelled.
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
		private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
		{
			if (m_Timer != null)
			{
				m_Timer.Stop();
				m_Timer.Start();
			}
		}
    }
}
