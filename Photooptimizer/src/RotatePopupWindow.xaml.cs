/*
 * Runs a non-modal free-rotation panel that sends the slider angle, fill mode and background color
 * to an ILiveRotationActionHandler as they change, so the image updates live. HandleShowModal must
 * be called first: it sets the handler, restores mode and color from stored ints, and sends the
 * initial mode, color and a zero angle. The main window can push an angle back through
 * HandleUpdateRotationAngle, and m_bActionBlocked keeps that update from being echoed to the
 * handler. Each close path ends the action through MainWindow.onEndRotateAction, and
 * m_bEndActionSent stops the closed handler from sending it again. Only OK stores the color.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ash_Lang2.Interop;
using Common;
using Photooptimizer.Interop.classes;
using Photooptimizer.classes;
using System.Windows.Media;

namespace Photooptimizer
{
    public partial class RotatePopupWindow : ChromelessWindow, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set by every button that already called onEndRotateAction, so Window_Closed sends a
        /// cancel only for other ways of closing.
        /// </summary>
        bool m_bEndActionSent;
        ILiveRotationActionHandler m_LiveRotationActionHandler;

        double m_fAngleDegrees;
        int m_nMode;
        System.Drawing.Color m_Color;

        /// <summary>
        /// True only while HandleUpdateRotationAngle moves the slider, so Slider_ValueChanged
        /// doesn't send that angle back to the handler.
        /// </summary>
        bool m_bActionBlocked;

        #region Constructors and initialisation
        public RotatePopupWindow()
        {
            this.InitializeComponent();
            this.Owner = MainWindow.Instance;

            this.m_bEndActionSent = false;

            this.Init();
            this.TopMovableArea = 100.0;

            Value1Slider.Visibility = Visibility.Visible;
            Value1Label.Visibility = Visibility.Visible;
            Value1Reset.Visibility = Visibility.Visible;
            Value1Label.Content = Lang._("Photooptimizer.Rotate.Angle", "Rotation Angle");
            // Whole degrees from -180 to 180, snapped to ticks of 1.
            Value1Slider.Minimum = -180.0;
            Value1Slider.Maximum = 180.0;
            Value1Slider.SmallChange = 1.0;
            Value1Slider.LargeChange = 1.0;
            Value1Slider.TickFrequency = 1.0;
            Value1Slider.IsSnapToTickEnabled = true;

            ResizeBorderSize = 17;

            colorPicker.DataContext = this;
            Resizable = false;
        }
        public System.Windows.Media.Color SelectedPickerColor
        {
            get
            {
                System.Windows.Media.Color col = new System.Windows.Media.Color();
                col.A = this.m_Color.A;
                col.R = this.m_Color.R;
                col.G = this.m_Color.G;
                col.B = this.m_Color.B;
                return col;
            }
            set
            {
                m_Color = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
                // The setter calls the handler, so the handler must be assigned before any color
                // is set.
                m_LiveRotationActionHandler.UpdateFreeRotation_ColorAction(m_Color);
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedPickerColor"));
                }
            }
        }
        #endregion

        public int HandleShowModal(ILiveRotationActionHandler liveRotationActionHandler)
        {
            this.m_LiveRotationActionHandler = liveRotationActionHandler;

            this.m_bEndActionSent = false;

            // Shown with Show rather than ShowDialog, so this returns 0 while the panel stays
            // open.
            this.Visibility = System.Windows.Visibility.Visible;
            this.Focusable = true;
            this.Focus();

            DescriptionTextBlock.Text = Lang._("Photooptimizer.Rotate.Description", "To adjust the rotation angle, either drag the slider or use the textfield to manually enter the desired angle in °. Alternatively, drag the black circle in the image.");

            this.m_fAngleDegrees = 0.0;
            
            //load stored values for free rotation
            System.Windows.Media.Color col = new System.Windows.Media.Color();
            // The stored int is ARGB packed one byte each from the high byte down. For example,
            // 0xFF808080 unpacks to A=255, R=G=B=128. The default 0 gives fully transparent black.
            int nColor = MainWindow.Instance.LoadInt(Globals.REG_ROTATE_BGCOLOR, 0);
            col.A = (byte)((nColor >> 24) & 0xff);
            col.R = (byte)((nColor >> 16) & 0xff);
            col.G = (byte)((nColor >> 8) & 0xff);
            col.B = (byte)((nColor >> 0) & 0xff); 
            // Goes through the property setter, so the color is converted, sent to the handler and
            // announced to the bound color picker.
            SelectedPickerColor = col; //will also trigger an update in the image
            // Defaults to mode 2 when nothing is stored.
            m_nMode = MainWindow.Instance.LoadInt(Globals.REG_ROTATE_MODE, 2);

            Value1Slider.Value = 0;

            UpdateMode();
            m_LiveRotationActionHandler.UpdateFreeRotation_ModeAction(m_nMode);
            m_LiveRotationActionHandler.UpdateFreeRotation_ColorAction(m_Color);
            m_LiveRotationActionHandler.UpdateFreeRotation_RotateAction(0.0);
            EnableButtons(true);

            this.Show();
            return 0;
        }

        void UpdateMode()
        {
            tag0.Selected = m_nMode == 0;
            tag1.Selected = m_nMode == 1;
            tag2.Selected = m_nMode == 2;
            tag3.Selected = m_nMode == 3;
            tag4.Selected = m_nMode == 4;

            // The background color can be picked only in modes 0 and 2.
            this.colorPicker.IsEnabled = (m_nMode == 0 || m_nMode == 2);
        }

        void StoreValues()
        {
            // ToArgb packs the bytes in the same layout that HandleShowModal unpacks.
            MainWindow.Instance.StoreInt(Globals.REG_ROTATE_BGCOLOR, m_Color.ToArgb());
            MainWindow.Instance.StoreInt(Globals.REG_ROTATE_MODE, m_nMode);
        }

        #region Interface Action Handling

        public void HandleUpdateRotationAngle(double fAngleDegrees)
        {
            // Wraps into [-180, 180]. For example, 370 becomes 10 and -200 becomes 160.
            while (fAngleDegrees < -180.0)
                fAngleDegrees += 360.0;

            while (fAngleDegrees > 180.0)
                fAngleDegrees -= 360.0;

            m_bActionBlocked = true;
            // The cast truncates toward zero, so 10.7 becomes 10 and -10.7 becomes -10, and the
            // result is then clamped to the slider range.
            Value1Slider.Value = Math.Max(Value1Slider.Minimum, 
                                          Math.Min(Value1Slider.Maximum,
                                                   (int)fAngleDegrees));
            m_bActionBlocked = false;
        }
        #endregion

        #region UI_EventHandlers

        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_bActionBlocked)
                return;

            this.m_fAngleDegrees = Math.Max(Value1Slider.Minimum, Math.Min(Value1Slider.Maximum, Value1Slider.Value));
            m_LiveRotationActionHandler.UpdateFreeRotation_RotateAction(this.m_fAngleDegrees);
        }

        void ButtonReset_Click(object sender, EventArgs e)
        {
            // Goes through Slider_ValueChanged, which sends the zero angle to the handler.
            Value1Slider.Value = 0.0;
        }

        void EnableButtons(bool bEnable)
        {
            this.IsEnabled = bEnable;
        }

        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void OnOkButtonClick(object sender, EventArgs e)
        {
            this.m_bEndActionSent = true;
            // The whole window is disabled while the main window finishes the rotation, then
            // re-enabled before closing.
            EnableButtons(false);
            // false here and true in the cancel paths; only this path stores color and mode.
            MainWindow.Instance.onEndRotateAction(false);
            EnableButtons(true);
            StoreValues();
            Close();
        }

        void OnCancelButtonClick(object sender, EventArgs e)
        {
            this.m_bEndActionSent = true;
            EnableButtons(false);
            MainWindow.Instance.onEndRotateAction(true);
            EnableButtons(true);
            Close();
        }

        void Window_Closed(object sender, EventArgs e)
        {
            if (!this.m_bEndActionSent)
            {
                // Closing by any other route is treated as a cancel.
                MainWindow.Instance.onEndRotateAction(true);
            }
        }

        void ImageButton_Click(object sender, EventArgs e)
        {
            m_bEndActionSent = true;
            EnableButtons(false);
            MainWindow.Instance.onEndRotateAction(true);
            EnableButtons(true);
            this.Close();
        }

        private void RotationSwitch_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RotationSwitch button = sender as RotationSwitch;

            // The mode number comes from the clicked switch's Tag, which must hold an integer.
            m_nMode = int.Parse(button.Tag.ToString());

            UpdateMode();
            // Unlike the color, the mode is stored as soon as it is picked, even if the panel is
            // later cancelled.
            MainWindow.Instance.StoreInt(Globals.REG_ROTATE_MODE, m_nMode);
            m_LiveRotationActionHandler.UpdateFreeRotation_ModeAction(m_nMode);
        }

        void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(Globals.HelpIDRotate);
        }
    }
}
