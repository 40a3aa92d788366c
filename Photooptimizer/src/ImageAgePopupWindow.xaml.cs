/*
 * Shows a modal dialog for an image-aging effect: two integer sliders and two cycling modes
 * (colour and overlay) are sent to an ILiveImageAgeActionHandler whenever they change. InitParams
 * is expected to run first, because it sets the slider ranges, the mode maxima and the timer
 * interval that HandleShow reads. HandleShow loads the stored values, sends them, fills two list
 * boxes, starts a background thread that renders their previews, selects the stored items and then
 * blocks in ShowDialog, storing the values only when OK closed the window. The worker thread and
 * the UI thread share the two image lists and the list items, and they take turns through locks on
 * those two lists. Slider changes are delayed by a one-shot DispatcherTimer, so only the last one
 * in a burst is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Photooptimizer.Interop;
using Photooptimizer.Interop.classes;

using System.Runtime.InteropServices;

using System.Threading;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for ImageAgePopupWindow.xaml
    /// </summary>
    public partial class ImageAgePopupWindow :  Common.ChromelessWindow, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Receives every update from HandleSendData; HandleShow sets it before the first send.
        /// </summary>
        private Photooptimizer.Interop.classes.ILiveImageAgeActionHandler m_LiveImageAgeActionHandler;
        /// <summary>
        /// Created in HandleShow, so it is null before then; each slider change restarts it and its
        /// tick sends the slider values.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_Timer;
        /// <summary>
        /// True only after OK; HandleShow stores the values only in that case.
        /// </summary>
        private bool m_bResult;
        /// <summary>
        /// Set by the buttons that have already reported the end, so Window_Closed does not report
        /// it again.
        /// </summary>
        private bool m_bCloseHandled;
        /// <summary>
        /// Timer delay in milliseconds; InitParams replaces this default.
        /// </summary>
        private int m_nUpdateIntervall = 250; 
        /// <summary>
        /// Entries 0 and 1 are the slider defaults used by the reset buttons; entries 2 and 3 are
        /// the mode defaults.
        /// </summary>
        private int[] m_aDefaultValues = new int[4];        
        /// <summary>
        /// Inclusive upper bounds of the colour mode (index 0) and the overlay mode (index 1),
        /// taken from InitParams entries 2 and 3.
        /// </summary>
        private int[] m_aButtonMaxValues = new int[2];
        /// <summary>
        /// Set in HandleShow: 0 for colour and -1 for overlay.
        /// </summary>
        private int[] m_aButtonMinValues = new int[2];
        /// <summary>
        /// Current colour (0) and overlay (1) modes, sent to the handler and counted in the button
        /// captions.
        /// </summary>
        private int[] m_aActualButtonModes = new int[2];                
        private ObservableCollection<classes.ImageAgeListBoxItem> m_aColorEffectListBoxItems = new ObservableCollection<classes.ImageAgeListBoxItem>();
        private ObservableCollection<classes.ImageAgeListBoxItem> m_aBorderEffectListBoxItems = new ObservableCollection<classes.ImageAgeListBoxItem>();
        /// <summary>
        /// The worker appends one preview per colour mode, starting at 0, so the index equals the
        /// colour mode; the list is locked on itself.
        /// </summary>
        private List<BitmapSource> m_aColorModeImages = new List<BitmapSource>();
        /// <summary>
        /// Overlay images indexed by overlay mode; a null entry means that mode is not rendered
        /// yet.
        /// </summary>
        private List<BitmapSource> m_aEffectImages = new List<BitmapSource>();

        private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
  
        private Photooptimizer.classes.ImageAgeListBoxItem m_selectedColorItem;
        private Photooptimizer.classes.ImageAgeListBoxItem m_selectedOverlayItem;

        public ImageAgePopupWindow()
        {
            Owner = MainWindow.Instance;
            m_bResult = false;
            m_bCloseHandled = false;            
            InitializeComponent();
            m_aDefaultValues.Initialize();
            Init();
            ResizeBorderSize = 17;
            this.colorListBox.ItemsSource      = m_aColorEffectListBoxItems;
            this.colorListBox.DataContext      = this;
            this.overlayListBox.ItemsSource = m_aBorderEffectListBoxItems;
            this.overlayListBox.DataContext = this;            
            Resizable = false;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Selecting a colour gives every overlay item that colour's preview, so the overlay list
        /// shows each overlay on the chosen colour.
        /// </summary>
        public Photooptimizer.classes.ImageAgeListBoxItem SelectedColorItem { 

            get { 
                return m_selectedColorItem;
            } 
            set {
                m_selectedColorItem = value; 
                firePropertyChanged("SelectedColorItem");

                foreach (Photooptimizer.classes.ImageAgeListBoxItem item in m_aBorderEffectListBoxItems)
                {
                    lock (m_aColorModeImages)
                    {
                        // Set under the lock, so the resolver never sets the preview of the
                        // colour this replaces.
                        item.ColorMode = m_selectedColorItem.ColorMode;
                        // If the worker has not rendered this colour yet, the item keeps its
                        // preview; the worker later reads the new ColorMode when it sets the
                        // preview.
                        if (item.ColorMode < m_aColorModeImages.Count)
                        {
                            item.PreviewImage = m_aColorModeImages[item.ColorMode];
                        }
                    }
                }              

                m_aActualButtonModes[0] = m_selectedColorItem.ColorMode;
                // The colour mode goes with the slider flag, as it does when the colour button
                // sends through the timer tick.
                this.HandleSendData(true, false, true);             
            } 
        }

        /// <summary>
        /// Selecting an overlay gives every colour item that overlay, so the colour list shows each
        /// colour with the chosen overlay.
        /// </summary>
        public Photooptimizer.classes.ImageAgeListBoxItem SelectedOverlayItem { 
            
            get {
                return m_selectedOverlayItem;
            } 

            set {
                m_selectedOverlayItem = value;
                firePropertyChanged("SelectedOverlayItem");     

                foreach (Photooptimizer.classes.ImageAgeListBoxItem item in m_aColorEffectListBoxItems)
                {
                    lock (m_aEffectImages)
                    {
                        // The mode is set under the lock, so the resolver reads it either before
                        // or after this change, never in between.
                        item.EffectMode = m_selectedOverlayItem.EffectMode;
                        // Only items that already have a preview take the overlay here. The
                        // resolver sets PreviewImage last, so items it has not reached get their
                        // overlay from the resolver. A mode not rendered yet shows no overlay
                        // until the resolver renders it.
                        if (item.PreviewImage != null)
                        {
                            // Mode -1 and modes not rendered yet give null, so those items show no
                            // overlay.
                            item.EffectImage = (item.EffectMode >= 0 && item.EffectMode < m_aEffectImages.Count) ? m_aEffectImages[item.EffectMode] : null;
                        }
                    }
                }

                m_aActualButtonModes[1] = m_selectedOverlayItem.EffectMode;
                // Overlay changes are sent at once with the overlay flag, with no timer.
                this.HandleSendData(false, true, true);

            } 
        }

        private void firePropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }        
        }

        /// <summary>
        /// Returns false if the count is not four or if any entry throws; an entry for which
        /// GetIntValue returns false is skipped and keeps its zero defaults.
        /// </summary>
        public bool InitParams(PO_CommandParamInfoObject ParamInfo)
        {
            // Read before the count check, so the interval takes effect even when the method
            // returns false.
            m_nUpdateIntervall = ParamInfo.GetUpdateIntervall();
            if (ParamInfo.GetIntValueCount() != 4)                          
            {
                return false;
            }
            for (int a = 0; a < ParamInfo.GetIntValueCount(); a++)
            {
                try
                {
                    int nDefault = 0;
                    int nMin = 0;
                    int nMax = 0;
                    string szText = "";

                    if (ParamInfo.GetIntValue(a, ref szText, ref nMin, ref nMax, ref nDefault))
                    {
                        m_aDefaultValues[a] = nDefault;
                        if (a < 2)
                        {
                            Slider slider;
                            Label label;
                            TextBox textBox;
                            Button button;
                            // Entry 0 configures Value1 and entry 1 configures Value2.
                            switch (a)
                            {
                                case 1:
                                    slider = Value2Slider;
                                    label = Value2Label;
                                    textBox = Value2TextBox;
                                    button = Value2Reset;
                                    break;

                                default:
                                    slider = Value1Slider;
                                    label = Value1Label;
                                    textBox = Value1TextBox;
                                    button = Value1Reset;
                                    break;
                            }
                            slider.Visibility = Visibility.Visible;
                            textBox.Visibility = Visibility.Visible;
                            label.Visibility = Visibility.Visible;
                            button.Visibility = Visibility.Visible;
                            szText = classes.Globals.TranslateLiveActionParam(szText);
                            label.Content = szText;
                            slider.Minimum = nMin;
                            slider.Maximum = nMax;
                            // Steps of 1 and tick snapping keep the slider value whole, matching
                            // the int casts wherever it is sent or stored.
                            slider.SmallChange = 1;
                            slider.LargeChange = 1;
                            slider.TickFrequency = 1;
                            slider.IsSnapToTickEnabled = true;
                            // This raises ValueChanged, but the timer does not exist before
                            // HandleShow, so nothing is sent here.
                            slider.Value = nDefault;
                        }
                        else
                        {
                            m_aDefaultValues[a] = nDefault;
                            // a - 2 maps entry 2 to colour and entry 3 to overlay; nMin is not
                            // used, because the minima come from HandleShow.
                            m_aButtonMaxValues[a - 2] = nMax;                            
                            // Used as the fallback that HandleShow passes to LoadInt.
                            m_aActualButtonModes[a-2] = nDefault;                         
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    log.Exception(ex); 
                    return false;
                }                
            }
            return true;
        }

        /// <summary>
        /// Orders by colour mode, then by overlay mode, so (1,-1) comes before (1,0), which comes
        /// before (2,-1).
        /// </summary>
        int sortByColor(classes.ImageAgeListBoxItem a, classes.ImageAgeListBoxItem b)
        {
            if(a.ColorMode - b.ColorMode == 0){
                return a.EffectMode - b.EffectMode;
            }
            return a.ColorMode - b.ColorMode; 
        }

        /// <summary>
        /// With colour 0..3 and overlay -1..2, this builds four colour items at overlay -1 and four
        /// overlay items at colour 0, all without previews until the worker fills them.
        /// </summary>
        void updateImageList(Peru.Uri pictureURI)
        {   
            m_aColorEffectListBoxItems.Clear();
            m_aBorderEffectListBoxItems.Clear();

            for (int r = m_aButtonMinValues[0]; r <= m_aButtonMaxValues[0]; r++)
            {    
                classes.ImageAgeListBoxItem item = new classes.ImageAgeListBoxItem();
                item.ColorMode = r;
                item.EffectMode = m_aButtonMinValues[1];
                m_aColorEffectListBoxItems.Add(item);
            }   

            for (int i = m_aButtonMinValues[1]; i <= m_aButtonMaxValues[1]; i++)
            {
                classes.ImageAgeListBoxItem item = new classes.ImageAgeListBoxItem();
                item.ColorMode = m_aButtonMinValues[0];
                item.EffectMode = i;
                m_aBorderEffectListBoxItems.Add(item);
            }        
            
            startImageResolver(pictureURI);
        }

        private void startImageResolver(Peru.Uri pictureURI)
        {
            ResolverThreadObject resolver = new ResolverThreadObject();

            // The worker walks its own collection, not the bound ones; only the items themselves
            // are shared.
            ObservableCollection<classes.ImageAgeListBoxItem> merge = new ObservableCollection<classes.ImageAgeListBoxItem>();

            foreach (classes.ImageAgeListBoxItem item in m_aColorEffectListBoxItems)
            {
                merge.Add(item);
            }

            foreach (classes.ImageAgeListBoxItem item in m_aBorderEffectListBoxItems)
            {
                merge.Add(item);
            }

            // The lists and arrays are passed by reference, so the worker and the selection
            // setters see the same objects.
            resolver.m_aColorModeImages = m_aColorModeImages;
            resolver.m_aEffectImages = m_aEffectImages;
            resolver.m_aItems = merge;
            resolver.m_pictureURI = pictureURI;
            resolver.m_aButtonMinValues = m_aButtonMinValues;
            resolver.m_aButtonMaxValues = m_aButtonMaxValues;

            Thread t = new Thread(resolver.doWork);
            t.Priority = ThreadPriority.BelowNormal;
            t.SetApartmentState(ApartmentState.MTA);
            t.Start();
        }

        /// <summary>
        /// Renders all previews off the UI thread from a 160-pixel preview of the picture, which is
        /// released when the using block ends.
        /// </summary>
        private class ResolverThreadObject
        {    
            public ObservableCollection<classes.ImageAgeListBoxItem> m_aItems;
            public Peru.Uri m_pictureURI;
            public List<BitmapSource> m_aColorModeImages;
            public List<BitmapSource> m_aEffectImages;
            public int[] m_aButtonMinValues = new int[2];
            public int[] m_aButtonMaxValues = new int[2];
            
            public void doWork()
            {                          
                using (PO_ImageProcessorObject imageProcessor = PoApp.Instance.POSAPP_LoadEditImagePreview(m_pictureURI, 160, true))
                {
                    // First phase: one preview per colour mode, appended in ascending order.
                    for (int r = m_aButtonMinValues[0]; r <= m_aButtonMaxValues[0]; r++)
                    {    
                        imageProcessor.DoCommand_5i((uint)Commands.Enum_ImageProcessor_UserDefined.PO_UD_PREVIEW_CHROMIUM_COLOR, 4, 0, 0, r, -1, 0);                     
                        classes.ImageProcessorBitmapSource ipbs = new classes.ImageProcessorBitmapSource(imageProcessor, (int)Common.Enum_ImageView.PO_FILTERED_IMAGE, imageProcessor.GetWidth(), imageProcessor.GetHeight());
                        lock (m_aColorModeImages)
                        {
                            // Added under the lock because the colour setter reads the count and
                            // the entries from the UI thread.
                            m_aColorModeImages.Add(classes.utils.common.copyImage(ipbs));
                        }                        
                        // Resets the processor with the unfiltered-image command before the next
                        // colour is applied.
                        imageProcessor.DoCommand((int)Commands.Enum_ImageProcessor_Commands.PO_UNFILTERED_IMAGE_GETWHOLE);
                    }                
                 
                    // Second phase: each overlay mode is rendered the first time an item needs it,
                    // and later items reuse it.
                    foreach (classes.ImageAgeListBoxItem item in m_aItems)
                    { 
                        // Read once: the overlay selection changes the mode from the UI thread.
                        int nEffectMode;
              
                        lock (m_aEffectImages)
                        {
                            nEffectMode = item.EffectMode;
                            // Pads with nulls so the index is valid; for example, with Count 0 and
                            // mode 2 this adds three entries.
                            while (nEffectMode >= m_aEffectImages.Count)
                            {
                                m_aEffectImages.Add(null);
                            }
                        }

                        // Mode -1 renders nothing.
                        if (nEffectMode >= 0 && m_aEffectImages[nEffectMode] == null)
                        {
                            // The overlay view for a mode is PO_OVERLAY_IMAGE plus that mode.
                            classes.ImageProcessorBitmapSource ipbs = new classes.ImageProcessorBitmapSource(imageProcessor, (int)Common.Enum_ImageView.PO_OVERLAY_IMAGE + nEffectMode, imageProcessor.GetWidth(), imageProcessor.GetHeight());
                            BitmapSource bitmap = classes.utils.common.copyImage(ipbs); 
                            lock (m_aEffectImages)
                            {
                                m_aEffectImages[nEffectMode] = bitmap;
                                // Items the selection moved to this mode before it was rendered
                                // take it now.
                                foreach (classes.ImageAgeListBoxItem other in m_aItems)
                                {
                                    // Items without a preview are skipped; they get their overlay
                                    // in the step after this one.
                                    if (other.EffectMode == nEffectMode && other.PreviewImage != null)
                                    {
                                        other.EffectImage = bitmap;
                                    }
                                }
                            }   
                        }

                        lock (m_aEffectImages)
                        {
                            // The selection may have changed the mode since it was read; the item
                            // takes the overlay of its mode now, none while that one is not rendered.
                            nEffectMode = item.EffectMode;
                            item.EffectImage = (nEffectMode >= 0 && nEffectMode < m_aEffectImages.Count) ? m_aEffectImages[nEffectMode] : null;

                            // Set after EffectImage, because the overlay setter treats a non-null
                            // preview as proof that the resolver is done with the item. The colour
                            // selection sets the mode under this lock.
                            lock (m_aColorModeImages)
                            {
                                // ColorMode stays within 0..max, and all of those previews were
                                // added in the first phase.
                                item.PreviewImage = m_aColorModeImages[item.ColorMode];
                            }
                        }

                    }
                }

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }            
        }

        public bool HandleShow(Photooptimizer.Interop.classes.ILiveImageAgeActionHandler liveImageAgeActionHandler, Peru.Uri pictureURI)
        {            
            m_LiveImageAgeActionHandler = liveImageAgeActionHandler;         
            // Overlay mode -1 is the entry with no overlay image, so the overlay cycle has one
            // more entry than its maximum.
            m_aButtonMinValues[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_COLOR] = 0;
            m_aButtonMinValues[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_EFFECT] = -1;    
                     
            // The default from InitParams is the fallback for a missing stored value.
            m_aActualButtonModes[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_COLOR] = MainWindow.Instance.LoadInt(classes.Globals.REG_IMAGEAGE_COLORMODE, m_aActualButtonModes[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_COLOR]);
            m_aActualButtonModes[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_EFFECT] = MainWindow.Instance.LoadInt(classes.Globals.REG_IMAGEAGE_BACKGROUND, m_aActualButtonModes[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_EFFECT]);
            
            // On the first show the timer does not exist yet, so these assignments send nothing;
            // the explicit send below covers them.
            Value1Slider.Value = MainWindow.Instance.LoadInt(classes.Globals.REG_IMAGEAGE_BRIGHTNESS, (int)Value1Slider.Value);
            Value2Slider.Value = MainWindow.Instance.LoadInt(classes.Globals.REG_IMAGEAGE_CONTRAST, (int)Value2Slider.Value);

            // Sends everything once, so the live action starts from the stored values.
            HandleSendData(true, true, true);

            m_bResult = false;
            m_bCloseHandled = false;             
            m_Timer = new System.Windows.Threading.DispatcherTimer();            
            // Uses the interval that InitParams set.
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_nUpdateIntervall);
            m_Timer.Tick += new EventHandler(dispatcherTimer_Tick);
            Visibility = Visibility.Visible;
            Focusable = true;
            Focus();

            updateImageList(pictureURI);            

            // The stored modes are matched through ImageAgeListBoxItem.Equals; if no item matches,
            // the corresponding setter is not called.
            classes.ImageAgeListBoxItem selectionItem = new classes.ImageAgeListBoxItem();
            selectionItem.ColorMode = m_aActualButtonModes[0];
            selectionItem.EffectMode = m_aActualButtonModes[1];

            foreach ( classes.ImageAgeListBoxItem item in m_aColorEffectListBoxItems)
            {
                if (item.Equals(selectionItem))
                {
                    // Assigning the property runs the setter, which spreads the previews and sends
                    // the data.
                    SelectedColorItem = item;
                    break;
                }
            }

            foreach (classes.ImageAgeListBoxItem item in m_aBorderEffectListBoxItems)
            { 
                if (item.Equals(selectionItem))
                {
                    SelectedOverlayItem = item;
                    break;
                }
            }

            EnableButtons(true);
            // Blocks until the window closes; the handler that closed it decides m_bResult.
            ShowDialog();
            if (m_bResult)
            {
                MainWindow.Instance.StoreInt(classes.Globals.REG_IMAGEAGE_COLORMODE, m_aActualButtonModes[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_COLOR]);
                MainWindow.Instance.StoreInt(classes.Globals.REG_IMAGEAGE_BACKGROUND, m_aActualButtonModes[(int)Photooptimizer.Interop.classes.Enum_PO_ImageAge_ButtonModes.BUTTON_EFFECT]);
                // Clamped the same way as in HandleSendData.
                MainWindow.Instance.StoreInt(classes.Globals.REG_IMAGEAGE_BRIGHTNESS, (int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)));
                MainWindow.Instance.StoreInt(classes.Globals.REG_IMAGEAGE_CONTRAST, (int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)));   
            }
            return m_bResult;
        }

        private void HandleSendData(bool bSliderUpdate, bool bOverlayUpdate, bool bInvalidateVisual)
        {
            // Slider values are clamped to their range and cast to int; for example, 7.0 with a
            // maximum of 5 is sent as 5.
            m_LiveImageAgeActionHandler.UpdateImageAgeAction(bSliderUpdate ,bOverlayUpdate, bInvalidateVisual, (int)Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value)),
                                                             (int)Math.Max(Value2Slider.Minimum, Math.Min(Value2Slider.Maximum, Value2Slider.Value)), m_aActualButtonModes[0], m_aActualButtonModes[1]);
            UpdateButtonCaptions();                                   
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping makes the timer one-shot: with 250 ms and changes every 100 ms, one send
            // follows 250 ms after the last change.
            m_Timer.Stop();
            HandleSendData(true, false, false);
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer.Start();
            }
        }

        private void ButtonReset_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;

            // The Tag 1 or 2 picks the slider; other numbers do nothing, and the new value is sent
            // through the timer.
            switch (Int32.Parse(button.Tag.ToString())) { 

                case 1:
                    Value1Slider.Value = m_aDefaultValues[0];
                    break;
                case 2:
                    Value2Slider.Value = m_aDefaultValues[1];
                    break;  
            }
        }

        private void UpdateButtonCaptions()
        {
            string szText = Ash_Lang2.Interop.Lang._("Photooptimizer.ImageAge.ColorButton.Text", "Color (%ACTUALCOUNT%/%TOTALCOUNT%)");
            // With overlay -1..2 and mode 0, the caption reads "Aging (2/4)".
            szText = szText.Replace("%ACTUALCOUNT%", (m_aActualButtonModes[0] - m_aButtonMinValues[0] + 1).ToString());
            szText = szText.Replace("%TOTALCOUNT%", (m_aButtonMaxValues[0] - m_aButtonMinValues[0] + 1).ToString());
            btnColor.Content = szText;

            szText = Ash_Lang2.Interop.Lang._("Photooptimizer.ImageAge.EffectButton.Text", "Aging (%ACTUALCOUNT%/%TOTALCOUNT%)");
            szText = szText.Replace("%ACTUALCOUNT%", (m_aActualButtonModes[1] - m_aButtonMinValues[1] + 1).ToString());
            szText = szText.Replace("%TOTALCOUNT%", (m_aButtonMaxValues[1] - m_aButtonMinValues[1] + 1).ToString());
            btnEffect.Content = szText;
        }

        private void incrementButtonState(int nId)
        {            
            // Wraps around, so overlay mode 2 with a maximum of 2 goes to -1; the list selection
            // is left unchanged.
            m_aActualButtonModes[nId]++;
            if (m_aActualButtonModes[nId] > m_aButtonMaxValues[nId])
            {
                m_aActualButtonModes[nId] = m_aButtonMinValues[nId];
            }
            // Overlay changes are sent at once; colour changes go through the timer, whose tick
            // sends them with the slider flag.
            if (nId > 0)
            {
                this.HandleSendData(false, true, true);
            }
            else
            {
                if (m_Timer != null)
                {
                    m_Timer.Stop();
                    m_Timer.Start();
                }
            }
            UpdateButtonCaptions();
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            incrementButtonState(0);
        }

        private void btnEffect_Click(object sender, EventArgs e)
        {
            incrementButtonState(1);
        }

        private void EnableButtons(bool bEnable)
        {            
            IsEnabled = bEnable;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            m_bResult = false;
            // Set before Close so that Window_Closed does not report the end again.
            m_bCloseHandled = true;
            // The window stays disabled while the main window handles the end, which blocks
            // further clicks.
            EnableButtons(false);
            MainWindow.Instance.onEndImageAgeAction(true);
            EnableButtons(true);
            Close();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            m_bResult = true;
            m_bCloseHandled = true;
            EnableButtons(false);
            // A change still waiting for the timer is sent first, so OK applies the values it stores.
            if (m_Timer.IsEnabled)
            {
                dispatcherTimer_Tick(m_Timer, EventArgs.Empty);
            }
            MainWindow.Instance.onEndImageAgeAction(false);
            EnableButtons(true);
            Close();
        }

        private void ImageButton_Click(object sender, EventArgs e)
        {
            m_bResult = false;
            m_bCloseHandled = true;
            EnableButtons(false);
            MainWindow.Instance.onEndImageAgeAction(true);
            EnableButtons(true);
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // No pending tick may send data once the action has ended.
            if (m_Timer != null)
            {
                m_Timer.Stop();
            }
            // Any other way of closing counts as cancel.
            if (!m_bCloseHandled)
            {
                m_bResult = false;
                MainWindow.Instance.onEndImageAgeAction(true);
            }
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(classes.Globals.HelpIDImageAge);
        }         
    }
}
