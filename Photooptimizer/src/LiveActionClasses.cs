/*
 * Three popup windows that let the user tune a live image action and report each change to a
 * handler as it happens. The frame and overlay windows are modal: HandleShow fills a list with one
 * placeholder item per mode in an inclusive range, starts a background thread that renders a
 * preview and one effect image into each item, and calls ShowDialog; selecting an item sends its
 * mode to the handler at once, and only an OK result stores the mode through MainWindow. The
 * implode window is modeless: slider changes restart a DispatcherTimer, and each tick sends the
 * clamped slider value once. In each window the action is ended through MainWindow once: the
 * buttons set a flag first, so Window_Closed ends it as a cancel only when the window was closed
 * some other way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Photooptimizer.Interop.classes;
using Photooptimizer.classes;
using Photooptimizer.classes.utils;

namespace Photooptimizer
{
	// ImageFramePopupWindow.xaml.cs ---------------------
	#region ImageFramePopupWindow
	public partial class ImageFramePopupWindow : Common.ChromelessWindow, System.ComponentModel.INotifyPropertyChanged
	{
		private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();

		/// <summary>
		/// Set by HandleShow; HandleSendData uses it without a null check, so SelectedFrame must
		/// not be set before HandleShow has run.
		/// </summary>
		private ILiveImageFrameActionHandler m_LiveImageFrameActionHandler = null;
		/// <summary>
		/// True only after OK; HandleShow returns it once ShowDialog comes back, and only then is
		/// the mode stored.
		/// </summary>
		private bool m_bResult = false;
		/// <summary>
		/// Set by every button before Close, so Window_Closed does not call onEndImageFrameAction a
		/// second time.
		/// </summary>
		private bool m_bCloseHandled = false;

		private int m_nDefaultValue = 0;
		private int m_nUpdateIntervall = 250;
		/// <summary>
		/// Inclusive range of frame modes listed; InitParams sets the maximum and HandleShow fixes
		/// the minimum at -1.
		/// </summary>
		private int m_nButtonMaxValue = 0;
		private int m_nButtonMinValue = 0;
		/// <summary>
		/// Mode currently shown on the image: starts from InitParams, is replaced by the stored
		/// value in HandleShow, then follows the selected list item.
		/// </summary>
		private int m_nActualButtonMode = 0;

        /// <summary>
        /// Shared with the resolver thread: the UI thread adds the placeholder items, the worker
        /// only fills their images.
        /// </summary>
        private ObservableCollection<classes.ImageAgeListBoxItem> m_aItems = new ObservableCollection<classes.ImageAgeListBoxItem>();

		private classes.ImageAgeListBoxItem m_selectedFrame;
		/// <summary>
		/// Each new selection raises PropertyChanged with a null sender, takes the item's
		/// EffectMode and pushes it to the handler straight away, so the image updates before OK.
		/// </summary>
		public classes.ImageAgeListBoxItem SelectedFrame
		{
			get { return m_selectedFrame; }
			set
			{
				m_selectedFrame = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs("SelectedFrame"));
				}
				m_nActualButtonMode = m_selectedFrame.EffectMode;
				
				// Send Data
				HandleSendData(false, true, true);
			}
		}

		/// <summary>
		/// Binds frameListBox to this window and to m_aItems, which stays the same collection
		/// object for the window's lifetime.
		/// </summary>
		public ImageFramePopupWindow()
		{
			this.Owner = MainWindow.Instance;
			m_bResult = false;
			m_bCloseHandled = false;
			InitializeComponent();
			Init();
			this.ResizeBorderSize = 17;
			this.TopMovableArea = 50;
			frameListBox.DataContext = this;
			frameListBox.ItemsSource = m_aItems;
			// resizing seems not to work with custom images/grips
			this.Resizable = false;
		}

		/// <summary>
		/// Hands the shared collection and the range to a resolver object and runs its doWork on a
		/// new below-normal, MTA thread; the items must already be in m_aItems, because the worker
		/// only walks the existing entries.
		/// </summary>
		private void startImageResolver(Peru.Uri pictureURI)
		{
			ResolverThreadObject resolver = new ResolverThreadObject();
			resolver.m_aItems = m_aItems;
			resolver.m_pictureURI = pictureURI;
			resolver.m_nButtonMinValue = m_nButtonMinValue;
			resolver.m_nButtonMaxValue = m_nButtonMaxValue;
			Thread thread = new Thread(resolver.doWork);
			thread.Priority = ThreadPriority.BelowNormal;
			thread.SetApartmentState(ApartmentState.MTA);
			thread.Start();
		}

		// Init Params from External Interface
		public bool InitParams(PO_CommandParamInfoObject ParamInfo)
		{
			// The update interval is taken even when the value count check below fails.
			m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();

			// Exactly one int parameter is expected; otherwise nothing else changes and false is
			// returned.
			if (ParamInfo.GetIntValueCount() != 1)
			{
				return false;
			}

			try
			{
				int nCurVal = 0;
				int nMax = 0;
				int nMin = 0;
				string sText = "";

				// Only the maximum is used here; if GetIntValue returns false the fields stay as
				// they were and the method still returns true. Example: nMax 5 later yields modes
				// -1..5, seven list entries.
				if (ParamInfo.GetIntValue(0, ref sText, ref nMin, ref nMax, ref nCurVal))
				{
					// all same values (min and max are with translation)
					m_nDefaultValue = nCurVal;
					m_nButtonMaxValue = nMax;
					m_nActualButtonMode = nCurVal;
				}
			}
			catch (Exception e)
			{
				log.Exception(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sends the starting mode before the window is shown, builds the list, starts the resolver
		/// and blocks in ShowDialog until the window closes.
		/// </summary>
		public bool HandleShow(Photooptimizer.Interop.classes.ILiveImageFrameActionHandler liveImageFrameActionHandler, Peru.Uri pictureURI)
		{
			m_LiveImageFrameActionHandler = liveImageFrameActionHandler;
			m_nButtonMinValue = -1; // to add "None" entry in list

            // The mode stored after a previous confirmed dialog is read under
            // REG_IMAGEFRAME_FRAME, with the current mode passed as the second argument.
            m_nActualButtonMode = MainWindow.Instance.LoadInt(Globals.REG_IMAGEFRAME_FRAME, m_nActualButtonMode);

			HandleSendData(true, true, true);
			m_bResult = false;
			m_bCloseHandled = false;
			this.Visibility = Visibility.Visible;
			this.Focusable = true;
			Focus();

			// Clear items of the list
			m_aItems.Clear();

			// Add one element for each frame in the list before actually getting the real frames
			// so the UI can load faster and the real frames can be loaded in background               
			for (int nFrameMode = m_nButtonMinValue; nFrameMode <= m_nButtonMaxValue; nFrameMode++)
			{
				// Placeholder item with only its mode set; its images are assigned later by the
				// resolver thread.
				classes.ImageAgeListBoxItem item = new classes.ImageAgeListBoxItem();
				item.EffectMode = nFrameMode;
				m_aItems.Add(item);
			}
			
            // load frames async in background
            startImageResolver(pictureURI);

			// Re-enables the window in case an earlier close left it disabled; ShowDialog then
			// blocks until Close.
			EnableButtons(true);
			ShowDialog();

			// Cancel, the image button and a plain close all leave m_bResult false, so only OK
			// persists the mode.
			if (m_bResult)
			{
                MainWindow.Instance.StoreInt(Globals.REG_IMAGEFRAME_FRAME, m_nActualButtonMode);
			}
			return m_bResult;
		}

		/// <summary>
		/// bSliderUpdate is not passed on; the overlay and invalidate flags go to the handler
		/// together with the current mode.
		/// </summary>
		private void HandleSendData(bool bSliderUpdate, bool bOverlayUpdate, bool bInvalidateVisual)
		{
			m_LiveImageFrameActionHandler.UpdateImageFrameAction(bOverlayUpdate, bInvalidateVisual, m_nActualButtonMode);
		}

		/// <summary>
		/// Toggles IsEnabled on the whole window, so every control in it is affected, not only the
		/// buttons.
		/// </summary>
		private void EnableButtons(bool bEnable)
		{
			IsEnabled = bEnable;
		}

		// Handlers
		private void CancelButton_Click(object sender, EventArgs e)
		{
			// Cancel-type exits pass true to onEndImageFrameAction; only OK passes false.
			m_bResult = false;
			m_bCloseHandled = true;
			EnableButtons(false);
			MainWindow.Instance.onEndImageFrameAction(true);
			EnableButtons(true);
			this.Close();
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			m_bResult = true;
			m_bCloseHandled = true;
			EnableButtons(false);
			MainWindow.Instance.onEndImageFrameAction(false);
			EnableButtons(true);
			this.Close();
		}

		/// <summary>
		/// Runs on every close, including after the buttons; a close by any other route is treated
		/// as cancel.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			if (!m_bCloseHandled)
			{
				m_bResult = false;
				MainWindow.Instance.onEndImageFrameAction(true);
			}
		}

		private void HelpButton_Click(object sender, EventArgs e)
		{
			MainWindow.Instance.ShowHelp(Globals.HelpIDImageFrame);
		}

		/// <summary>
		/// Behaves exactly like Cancel.
		/// </summary>
		private void ImageButton_Click(object sender, EventArgs e)
		{
            m_bResult = false;
			m_bCloseHandled = true;
			EnableButtons(false);
			MainWindow.Instance.onEndImageFrameAction(true);
			EnableButtons(true);
			this.Close();
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		// resolves the list of avialable images for the given picture in the backgroud and
		// updates the items in the frameList when thhe resolving is complete
        private class ResolverThreadObject
        {
            public Peru.Uri m_pictureURI;
            public int m_nButtonMinValue;
            public int m_nButtonMaxValue;
			public ObservableCollection<classes.ImageAgeListBoxItem> m_aItems;

			public void doWork()
			{
                // The preview is loaded on this worker thread; every bitmap is copied inside the
                // using block, because the processor is disposed when the block ends.
                using (PO_ImageProcessorObject imageProcessor = PoApp.Instance.POSAPP_LoadEditImagePreview(m_pictureURI, 160, true))
                {
                    // Copy image, just to be safe
                    BitmapSource resultImagePreview = classes.utils.common.copyImage(new classes.ImageProcessorBitmapSource(imageProcessor, (int)PoRawImage.ImageType.imageScaled, imageProcessor.GetWidth(), imageProcessor.GetHeight()));

                    // One scaled preview copy is shared by all items, while each item gets its own
                    // effect image of type 1100 plus its mode, e.g. mode -1 requests 1099 and mode
                    // 3 requests 1103.
                    foreach (classes.ImageAgeListBoxItem item in m_aItems)
                    {
                        classes.ImageProcessorBitmapSource effectImage = new classes.ImageProcessorBitmapSource(imageProcessor, 1100 + item.EffectMode, imageProcessor.GetWidth(), imageProcessor.GetHeight());
                        BitmapSource resultEffectImage = classes.utils.common.copyImage(effectImage);
                        item.PreviewImage = resultImagePreview;
                        item.EffectImage = resultEffectImage;
                    }
                } 
                // Collect garbage to make sure that the comobject of the imageProcessor, which was created in this thread, is released
                GC.Collect();
                // Waits for the finalizers queued by the collection above before the thread ends.
                GC.WaitForPendingFinalizers();

			}
		}
    }
	#endregion
	
	#region ImageOverlayPopupWindow
	// ImageOverlayPopupWindow.xaml.cs ---------------------

	public partial class ImageOverlayPopupWindow : Common.ChromelessWindow, System.ComponentModel.INotifyPropertyChanged
	{
		private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();

		private ILiveImageOverlayActionHandler m_LiveImageOverlayActionHandler = null;
		private bool m_bResult = false;
		private bool m_bCloseHandled = false;

		private int m_nDefaultValue = 0;
		private int m_nUpdateIntervall = 250;
		private int m_nButtonMaxValue = 0;
		private int m_nButtonMinValue = 0;
		private int m_nActualButtonMode = 0;
		/// <summary>
		/// Kept so HandleShow can pass it on to the resolver.
		/// </summary>
		private Peru.Uri m_pictureURI;
        private ObservableCollection<classes.ImageAgeListBoxItem> m_aItems = new ObservableCollection<classes.ImageAgeListBoxItem>();

		private classes.ImageAgeListBoxItem m_selectedFrame;
		/// <summary>
		/// Unlike the frame window, only the invalidate flag (true) is sent with the new mode.
		/// </summary>
		public classes.ImageAgeListBoxItem SelectedFrame
		{
			get { return m_selectedFrame; }
			set
			{
				m_selectedFrame = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(null, new System.ComponentModel.PropertyChangedEventArgs("SelectedFrame"));
				}
				m_nActualButtonMode = m_selectedFrame.EffectMode;

				// Send Data
				HandleSendData(true);
			}
		}

		public ImageOverlayPopupWindow()
		{
			this.Owner = MainWindow.Instance;
			m_bResult = false;
			m_bCloseHandled = false;
			InitializeComponent();
			Init();
			this.ResizeBorderSize = 17;
			borderListBox.DataContext = this;
			borderListBox.ItemsSource = m_aItems;
			// resizing seems not to work with custom images/grips
			this.Resizable = false;
		}

		private void startImageResolver(Peru.Uri pictureURI)
		{
			ResolverThreadObject resolver = new ResolverThreadObject();
			resolver.m_aItems = m_aItems;
			resolver.m_pictureURI = pictureURI;
			resolver.m_nButtonMinValue = m_nButtonMinValue;
			resolver.m_nButtonMaxValue = m_nButtonMaxValue;
			Thread thread = new Thread(resolver.doWork);
			thread.Priority = ThreadPriority.BelowNormal;
			thread.SetApartmentState(ApartmentState.MTA);
			thread.Start();
		}

		// Init Params from External Interface
		public bool InitParams(PO_CommandParamInfoObject ParamInfo)
		{
			m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();

			if (ParamInfo.GetIntValueCount() != 1)
			{
				return false;
			}

			try
			{
				int nCurVal = 0;
				int nMax = 0;
				int nMin = 0;
				string sText = "";

				// Both ends of the range come from the parameter here, so no extra entry is added
				// below nMin.
				if (ParamInfo.GetIntValue(0, ref sText, ref nMin, ref nMax, ref nCurVal))
				{
					// all same values (min and max are with translation)
					m_nDefaultValue = nCurVal;
					m_nButtonMaxValue = nMax;
					m_nButtonMinValue = nMin;
					m_nActualButtonMode = nCurVal;
				}
			}
			catch (Exception e)
			{
				log.Exception(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Same sequence as the frame window, but the mode is loaded and stored under
		/// REG_IMAGEOVERLAY_OVERLAY.
		/// </summary>
		public bool HandleShow(Photooptimizer.Interop.classes.ILiveImageOverlayActionHandler liveImageOverlayActionHandler, Peru.Uri pictureURI)
		{
			m_LiveImageOverlayActionHandler = liveImageOverlayActionHandler;
			m_pictureURI = pictureURI;

            m_nActualButtonMode = MainWindow.Instance.LoadInt(Globals.REG_IMAGEOVERLAY_OVERLAY, m_nActualButtonMode);
			HandleSendData(true);
			m_bResult = false;
			m_bCloseHandled = false;
			Visibility = Visibility.Visible;
			Focusable = true;
			Focus();

			// Clear items of the list
			m_aItems.Clear();

			// Add one element for each frame in the list before actually getting the real frames
			// so the UI can load faster and the real frames can be loaded in background               
			for (int nOverlayMode = m_nButtonMinValue; nOverlayMode <= m_nButtonMaxValue; nOverlayMode++)
			{
				// Example: nMin 0 and nMax 3 give four placeholder items with modes 0, 1, 2 and 3.
				classes.ImageAgeListBoxItem item = new classes.ImageAgeListBoxItem();
				item.EffectMode = nOverlayMode;
				m_aItems.Add(item);
			}

			// load pictureagelist async in background
			startImageResolver(m_pictureURI);

			EnableButtons(true);
			ShowDialog();

			if (m_bResult)
			{
                MainWindow.Instance.StoreInt(Globals.REG_IMAGEOVERLAY_OVERLAY, m_nActualButtonMode);
			}
			return m_bResult;
		}

		/// <summary>
		/// Forwards the invalidate flag and the current mode; the handler must already be set by
		/// HandleShow.
		/// </summary>
		private void HandleSendData(bool bInvalidateVisual)
		{
			m_LiveImageOverlayActionHandler.UpdateImageOverlayAction(bInvalidateVisual, m_nActualButtonMode);
		}

		private void EnableButtons(bool bEnable)
		{
			IsEnabled = bEnable;
		}

		// Handlers
		private void CancelButton_Click(object sender, EventArgs e)
		{
			m_bResult = false;
			m_bCloseHandled = true;
			EnableButtons(false);
			// Cancel-type exits pass true to onEndImageOverlayAction; only OK passes false.
			MainWindow.Instance.onEndImageOverlayAction(true);
			EnableButtons(true);
			this.Close();
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			m_bResult = true;
			m_bCloseHandled = true;
			EnableButtons(false);
			MainWindow.Instance.onEndImageOverlayAction(false);
			EnableButtons(true);
			this.Close();
		}

		/// <summary>
		/// Catches closes not made by a button and ends the action as a cancel.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			if (!m_bCloseHandled)
			{
				m_bResult = false;
				MainWindow.Instance.onEndImageOverlayAction(true);
			}
		}

		private void HelpButton_Click(object sender, EventArgs e)
		{
			MainWindow.Instance.ShowHelp(Globals.HelpIDImageOverlay);
		}

		private void ImageButton_Click(object sender, EventArgs e)
		{
			m_bResult = false;
			m_bCloseHandled = true;
			EnableButtons(false);
			MainWindow.Instance.onEndImageOverlayAction(true);
			EnableButtons(true);
			this.Close();
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		// resolves the list of avialable images for the given picture in the backgroud and
		// updates the items in the borderListBox when thhe resolving is complete
        private class ResolverThreadObject
        {
            public Peru.Uri m_pictureURI;
            public int m_nButtonMinValue;
            public int m_nButtonMaxValue;
            public ObservableCollection<classes.ImageAgeListBoxItem> m_aItems;

            public void doWork()
            {
                using (PO_ImageProcessorObject imageProcessor = PoApp.Instance.POSAPP_LoadEditImagePreview(m_pictureURI, 160, true))
                {
                    // Copy image, just to be safe
                    BitmapSource resultImagePreview = classes.utils.common.copyImage(new classes.ImageProcessorBitmapSource(imageProcessor, (int)PoRawImage.ImageType.imageScaled, imageProcessor.GetWidth(), imageProcessor.GetHeight()));

                    foreach (classes.ImageAgeListBoxItem item in m_aItems)
                    {
                        // The requested image type is PO_OVERLAY_IMAGE's value plus the item's
                        // mode, so each list entry renders its own overlay.
                        classes.ImageProcessorBitmapSource effectImage = new classes.ImageProcessorBitmapSource(imageProcessor, (int)Common.Enum_ImageView.PO_OVERLAY_IMAGE + item.EffectMode, imageProcessor.GetWidth(), imageProcessor.GetHeight());
                        BitmapSource resultEffectImage = classes.utils.common.copyImage(effectImage);
                        item.PreviewImage = resultImagePreview;
                        item.EffectImage = resultEffectImage;
                    }
                }
                // Collect garbage to make sure that the comobject of the imageProcessor, which was created in this thread, is released
                GC.Collect();
                GC.WaitForPendingFinalizers();

            }
        }

	}
	#endregion

	#region ImplodePopupWindow
	// ImplodePopupWindow.xaml.cs
	public partial class ImplodePopupWindow : Common.ChromelessWindow
	{
		private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// May stay null; HandleSendData checks it before use.
        /// </summary>
        ILiveResizingActionHandler m_LiveResizingActionHandler = null;
		/// <summary>
		/// Created only in HandleShow, so slider changes made before that, for example by
		/// InitParams setting Value, start no timer.
		/// </summary>
		System.Windows.Threading.DispatcherTimer m_Timer;
		/// <summary>
		/// Debounce delay in milliseconds; 100 until InitParams replaces it, and InitParams rejects
		/// values of zero or less.
		/// </summary>
		private int m_nUpdateIntervall = 0;
		private int m_nDefaultValue = 0;
		private string m_sHelpId = "";
        /// <summary>
        /// Set by every button before Close so Window_Closed does not end the action a second time.
        /// </summary>
        private bool m_bEndActionSent;

		public ImplodePopupWindow()
		{
			m_sHelpId = "";
            InitializeComponent();  
			m_nDefaultValue = 0;
            m_bEndActionSent = false;
			this.Owner = MainWindow.Instance;

			m_nUpdateIntervall = 100;
			this.TopMovableArea = 30;
			Init();
			this.ResizeBorderSize = 17;
            this.Resizable = false;
		}

		/// <summary>
		/// Fails if the interval is not positive or there is not exactly one int parameter; on
		/// success the single slider row is shown with the translated label.
		/// </summary>
		public bool InitParams(PO_CommandParamInfoObject ParamInfo)
		{
			m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();
			if (m_nUpdateIntervall <= 0 || ParamInfo.GetIntValueCount() != 1)
			{
				return false;
			}

			try
			{
				int nCurVal = 0;
				int nMax = 0;
				int nMin = 0;
				string sText = "";

				if (ParamInfo.GetIntValue(0, ref sText, ref nMin, ref nMax, ref nCurVal))
				{
					sText = Globals.TranslateLiveActionParam(sText);

					m_nDefaultValue = nCurVal;

					Value1Slider.Visibility = Visibility.Visible;
					Value1TextBox.Visibility = Visibility.Visible;
					Value1Label.Visibility = Visibility.Visible;
					Value1Reset.Visibility = Visibility.Visible;

					Value1Label.Content = sText;

					// Integer steps with snapping, so the slider only takes whole values between
					// nMin and nMax; example: min 0, max 100, current 50 opens at 50.
					Value1Slider.Minimum = nMin;
					Value1Slider.Maximum = nMax;
					Value1Slider.SmallChange = 1.0;
					Value1Slider.LargeChange = 1.0;
					Value1Slider.TickFrequency = 1.0;
					Value1Slider.IsSnapToTickEnabled = true;
					Value1Slider.Value = nCurVal;
				}
			}
			catch (Exception e)
			{
				log.Exception(e);
				return false;
			}

			return true;
		}
        
		/// <summary>
		/// Shows the window modelessly and always returns true; the timer starts after Show, so the
		/// initial slider value is sent one interval later.
		/// </summary>
		public bool HandleShow(classes.MainCommands command, ILiveResizingActionHandler liveResizingActionHandler)
		{
			m_LiveResizingActionHandler = liveResizingActionHandler;

			m_sHelpId = Globals.MainCommandToHelpId(command);

			DialogCaption.Content = Globals.GetCommandTranslation(command);
			TextBlockDescription.Text = Globals.GetCommandShortDescription(command);
			if (string.IsNullOrWhiteSpace(TextBlockDescription.Text))
			{
				TextBlockDescription.Visibility = Visibility.Hidden;
			}

			m_Timer = new System.Windows.Threading.DispatcherTimer();
			// Days, hours, minutes, seconds, then the interval as milliseconds.
			m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
			m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);

			Visibility = Visibility.Visible;
			Focusable = true;
			Focus();

			this.Show();

			m_Timer.Start();
			return true;
		}

        	private void StoreValues()
		{

		}

		// Handlers
		private void HandleSendData()
		{
			if (m_LiveResizingActionHandler != null)
			{
                // Clamps the slider value into its own range and truncates to int, e.g. 12.0 with
                // range 0..10 sends 10; the value goes in the second argument with 1 before it and
                // zeros after it.
                m_LiveResizingActionHandler.HandleSendData(1, (int)(Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value))), 0, 0, 0, 0, 0);
			}

		}
		/// <summary>
		/// Stopping first makes each tick send once: with a 100 ms interval, a drag raising changes
		/// every 30 ms keeps restarting the timer, and one send follows 100 ms after the last
		/// change.
		/// </summary>
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			m_Timer.Stop();
			HandleSendData();
		}

		/// <summary>
		/// Restarting pushes the pending send back a full interval from this change.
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
		/// Cancel and the image button pass true to onResizableLiveActionEndAction; only OK passes
		/// false.
		/// </summary>
		private void CancelButton_Click(object sender, EventArgs e)
		{
            m_bEndActionSent = true;
            MainWindow.Instance.onResizableLiveActionEndAction(true);
			this.Close();
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
            m_bEndActionSent = true;
			StoreValues();
			// A slider change still waiting for the timer is sent first, so OK confirms the value shown.
			if (m_Timer.IsEnabled)
			{
				dispatcherTimer_Tick(m_Timer, EventArgs.Empty);
			}
            MainWindow.Instance.onResizableLiveActionEndAction(false);
			this.Close();
		}

		private void ImageButton_Click(object sender, EventArgs e)
		{
            m_bEndActionSent = true;
            MainWindow.Instance.onResizableLiveActionEndAction(true);
			this.Close();
		}

		/// <summary>
		/// Sends nothing itself; the default reaches the handler only through the slider's change
		/// event and the timer.
		/// </summary>
		private void ButtonReset_Click(object sender, EventArgs e)
		{
			Value1Slider.Value = m_nDefaultValue;
		}


		private void Window_Closed(object sender, EventArgs e)
		{
			// No pending tick may send data once the action has ended.
			if (m_Timer != null)
			{
				m_Timer.Stop();
			}
			// A close not made by a button ends the action as a cancel.
			if (!m_bEndActionSent)
			{
                MainWindow.Instance.onResizableLiveActionEndAction(true);
			}
		}

		/// <summary>
		/// The help id is set from the command in HandleShow; before that it is empty.
		/// </summary>
		private void HelpButton_Click(object sender, EventArgs e)
		{
			MainWindow.Instance.ShowHelp(m_sHelpId);
		}


    }
    #endregion
}
