using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using System.Windows.Media.Imaging;
using Photooptimizer.classes.utils;
using Photooptimizer.Interop.classes;
using Photooptimizer.ToolMenuPanels;

namespace Photooptimizer
{
    public partial class menuItemSub
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(object), typeof (menuItemSub), 
            new PropertyMetadata(null, OnTextPropertyChanged));

        public static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as menuItemSub).label.Content = e.NewValue;
        }

        /// <summary>
        /// Click handler is attached before InitIcon, unlike menuItemSmall.
        /// </summary>
        public menuItemSub()
        {
            InitializeComponent();
            this.MouseDown += this.userControl_MouseDown;
            InitIcon();
		}

        /// <summary>
        /// With bEnableEvents false clicks are not forwarded, but the enabled binding is still
        /// applied in InitIcon.
        /// </summary>
        public menuItemSub(bool bEnableEvents)
        {
            InitializeComponent();
            if (bEnableEvents) this.MouseDown += this.userControl_MouseDown;            
            InitIcon();
        }
        
        private MainCommands m_MainCommand;
        public MainCommands MainCommand
        {
            get
            {
                return m_MainCommand;
            }
            set
            {
                m_MainCommand = value;
                // Reloads icons and enabled binding for the new command; unlike menuItemSmall, no
                // tooltip is set.
                InitIcon();
            }
        }
		
        public object Text
        {
            get { return this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        #region Private Methods
        /// <summary>
        /// Icon names derive from the command name, e.g. "menu_" + name + ".png" and "menu_" + name
        /// + "_hover.png", resolved per screen DPI.
        /// </summary>
        private void InitIcon()
        {            
            if (!(MainCommands.none).Equals(m_MainCommand))
            {
                String resourceUri = common.getResourceUriDpiDependent("menu_" + m_MainCommand.ToString() + ".png", this);
                icon.Source = new BitmapImage(new Uri(resourceUri, UriKind.Relative));

                resourceUri = common.getResourceUriDpiDependent("menu_" + m_MainCommand.ToString() + "_hover.png", this);
                hovericon.Source = new BitmapImage(new Uri(resourceUri, UriKind.Relative));	
                Text = Globals.GetCommandTranslation(m_MainCommand);
                
                if (!DesignerProperties.GetIsInDesignMode(this)) this.SetBinding(UserControl.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(m_MainCommand));
            }                
            else
            {
                // Without a command no icon is shown and no command's enabled state is followed.
                icon.Source = null;
                hovericon.Source = null;
                System.Windows.Data.BindingOperations.ClearBinding(this, UserControl.IsEnabledProperty);
            }
        }
        #endregion
        #region Tool panel
        /// <summary>
        /// The window of the tool this entry runs: a popup window, or the window that holds a
        /// panel. Null while none runs.
        /// </summary>
        private Window m_ActionWindow;
        /// <summary>
        /// The tool's own UI: the popup window itself, or the panel held by m_ActionWindow.
        /// </summary>
        private object m_SubMenuPanel;

        public bool getState()
        {
            return m_ActionWindow != null;
        }

        /// <summary>
        /// Opening brings the running tool's window to the front; closing ends the tool.
        /// </summary>
        public void openSubMenu(bool bOpen)
        {
            if (!bOpen)
                closeAction(true);
            else if (m_ActionWindow != null)
                m_ActionWindow.Activate();
        }

        public object getSubMenuPanel()
        {
            return m_SubMenuPanel;
        }

        /// <summary>
        /// Closes the tool's window. A popup ends its action as cancelled when it closes; a panel
        /// is cancelled here.
        /// </summary>
        public void closeAction(bool bUpdateImages)
        {
            Window window = m_ActionWindow;
            ICancelAction panel = (window != m_SubMenuPanel) ? m_SubMenuPanel as ICancelAction : null;
            m_ActionWindow = null;
            m_SubMenuPanel = null;
            if (panel != null)
                panel.cancelAction(true, bUpdateImages);
            if (window != null)
                window.Close();
        }

        /// <summary>
        /// A tool without a window of its own (perspective): closing the tools cancels it.
        /// </summary>
        internal void setCancelAction(ICancelAction action)
        {
            m_SubMenuPanel = action;
        }

        /// <summary>
        /// Keeps the window of the started tool; closing it by its own buttons forgets it again.
        /// A panel's window closed by its title bar cancels the panel. The main window hands in
        /// the popups of the tools it opens itself (rotate, cut, red eye...), so closing the tools
        /// ends them as well.
        /// </summary>
        public void setActionWindow(Window window, object panel)
        {
            m_ActionWindow = window;
            m_SubMenuPanel = panel;
            window.Closed += (s, e) =>
            {
                if (m_ActionWindow != window)
                    return;
                m_ActionWindow = null;
                m_SubMenuPanel = null;
                if (panel is ICancelAction && panel != window)
                    ((ICancelAction)panel).cancelAction(true, true);
            };
        }

        /// <summary>
        /// Shows a panel in a small window over the main window. A panel opened again (the effects
        /// after each batch) replaces the finished one.
        /// </summary>
        private void showPanel(UIElement panel)
        {
            Window oldWindow = m_ActionWindow;
            m_ActionWindow = null;
            if (oldWindow != null)
                oldWindow.Close();
            Window window = new Window();
            window.Owner = MainWindow.Instance;
            window.Title = Globals.GetCommandTranslation(m_MainCommand);
            window.Content = panel;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStyle = WindowStyle.ToolWindow;
            window.ShowInTaskbar = false;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            setActionWindow(window, panel);
            window.Show();
        }

        /// <summary>
        /// Slider tools: the value sliders of the live action.
        /// </summary>
        public void startPanelHandler(MainCommands command, PO_CommandParamInfoObject param)
        {
            ValueSliderWindow window = new ValueSliderWindow();
            window.InitParams(param);
            setActionWindow(window, window);
            window.HandleShow(command);
        }

        /// <summary>
        /// Light curves have no window of their own; their values are set with the sliders.
        /// </summary>
        public void startPanelHandler_LightCurves(MainCommands command, PO_CommandParamInfoObject param)
        {
            startPanelHandler(command, param);
        }

        /// <summary>
        /// Circle tools: teeth bleaching, remove spot and clone area. Their panel opens the tool's
        /// popup, which is then the newest window of the main window.
        /// </summary>
        public void startPanelHandler(MainCommands command, PO_CommandParamInfoObject param, ILiveCircleToolActionHandler liveCircleToolActionHandler)
        {
            CircleActionPanel panel = new CircleActionPanel();
            panel.startPanelHandler(command, param, liveCircleToolActionHandler);
            WindowCollection windows = MainWindow.Instance.OwnedWindows;
            setActionWindow(windows[windows.Count - 1], panel);
        }

        /// <summary>
        /// Distort tools: swirl, implode, wave and shear.
        /// </summary>
        public void startPanelHandler(MainCommands command, PO_CommandParamInfoObject param, ILiveResizingActionHandler liveResizingActionHandler)
        {
            if (command == MainCommands.swirl)
            {
                SwirlPopupWindow window = new SwirlPopupWindow();
                window.InitParams(param);
                setActionWindow(window, window);
                window.HandleShow(command, liveResizingActionHandler);
            }
            else if (command == MainCommands.implode)
            {
                ImplodePopupWindow window = new ImplodePopupWindow();
                window.InitParams(param);
                setActionWindow(window, window);
                window.HandleShow(command, liveResizingActionHandler);
            }
            else if (command == MainCommands.wave)
            {
                WavePopupWindow window = new WavePopupWindow();
                window.InitParams(param);
                setActionWindow(window, window);
                window.HandleShow(command, liveResizingActionHandler);
            }
            else if (command == MainCommands.shear)
            {
                ShearPopupWindow window = new ShearPopupWindow();
                window.InitParams(param);
                setActionWindow(window, window);
                window.HandleShow(command, liveResizingActionHandler);
            }
        }

        public void startPanelHandler(PO_CommandParamInfoObject param, ILiveImageAgeActionHandler liveImageAgeActionHandler, Peru.Uri pictureUri)
        {
            ImageAgePopupWindow window = new ImageAgePopupWindow();
            window.InitParams(param);
            setActionWindow(window, window);
            window.HandleShow(liveImageAgeActionHandler, pictureUri);
        }

        public void startPanelHandler(MainCommands command, PO_CommandParamInfoObject param, ILiveImageFrameActionHandler liveImageFrameActionHandler, Peru.Uri pictureUri)
        {
            ImageFramePopupWindow window = new ImageFramePopupWindow();
            window.InitParams(param);
            setActionWindow(window, window);
            window.HandleShow(liveImageFrameActionHandler, pictureUri);
        }

        public void startPanelHandler(MainCommands command, PO_CommandParamInfoObject param, ILiveImageOverlayActionHandler liveImageOverlayActionHandler, Peru.Uri pictureUri)
        {
            ImageOverlayPopupWindow window = new ImageOverlayPopupWindow();
            window.InitParams(param);
            setActionWindow(window, window);
            window.HandleShow(liveImageOverlayActionHandler, pictureUri);
        }

        /// <summary>
        /// Image effects on the current image or, with bMultiplePicturesSelected, on all selected
        /// images. The panel lists the effect files of the command, so it needs no picture.
        /// </summary>
        public void startPanelHandler(MainCommands command, ILiveImageEffectsActionHandler liveImageEffectsActionHandler, Peru.Uri pictureUri, bool bMultiplePicturesSelected)
        {
            EffectsPanel panel = new EffectsPanel();
            panel.setActionHandler(command, liveImageEffectsActionHandler, bMultiplePicturesSelected);
            showPanel(panel);
        }

        public void setWatermarkActionHandler(ILiveWatermarkActionHandler liveWatermarkActionHandler)
        {
            OverlayPanel panel = new OverlayPanel();
            panel.setActionHandler((ILiveOverlayActionHandler)liveWatermarkActionHandler);
            showPanel(panel);
        }

        public void setTextActionHandler(ILiveTextActionHandler liveTextActionHandler)
        {
            OverlayPanel panel = new OverlayPanel();
            panel.setTextActionHandler(liveTextActionHandler);
            showPanel(panel);
        }

        /// <summary>
        /// Mix panels: up to four one-click commands as buttons; MainCommands.none leaves a button
        /// out.
        /// </summary>
        public void setActionButtonValues(MainCommands command1, MainCommands command2, MainCommands command3, MainCommands command4)
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;
            foreach (MainCommands command in new MainCommands[] { command1, command2, command3, command4 })
            {
                if (command != MainCommands.none)
                {
                    menuItemSmall button = new menuItemSmall();
                    button.MainCommand = command;
                    panel.Children.Add(button);
                }
            }
            showPanel(panel);
        }

        /// <summary>
        /// Resize: asks for the new size and hands it to the main window.
        /// </summary>
        public void setResizeHandler()
        {
            Size size = MainWindow.Instance.GetRealImageSize();
            ResizePopupWindow window = new ResizePopupWindow((int)size.Width, (int)size.Height);
            bool bOk = window.HandleShowModal();
            MainWindow.Instance.onEndResizeAction(!bOk, window.getMaxSize());
        }
        #endregion

        #region Event Handlers
        private void userControl_MouseDown(object sender, EventArgs e)
        {
            MainWindow.Instance.HandleMainCommands(m_MainCommand);
        }

        private void UserControl_MouseEnter(object sender, EventArgs e)
        {        
            // Disabled entries skip the hover animation.
            if(this.IsEnabled==false) return;//Wenn erst in OnInitialized aktiv wird beim Preview kein Mousleave            
            this.BeginStoryboard((Storyboard)this.Resources["MouseEnterStoryboard"]);
        }

        private void UserControl_MouseLeave(object sender, EventArgs e)
        {
            // Runs even when disabled, resetting any hover state left from before.
            this.BeginStoryboard((Storyboard)this.Resources["MouseLeaveStoryboard"]);
        }
        #endregion
    }
}
