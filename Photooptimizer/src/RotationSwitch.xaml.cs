/*
 * Provides a selectable icon switch that shows a bitmap and exposes its selection state to
 * bindings as both a bool and an opacity. The rotate panel sets Selected on each switch and reads
 * the switch's Tag as the mode number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace Photooptimizer
{
    public partial class RotationSwitch : UserControl, INotifyPropertyChanged
    {
        protected bool m_bSelected;

        /// <summary>
        /// The property is typed BitmapSource, so the new value is either a bitmap or null, and it
        /// is copied straight to iconImage.
        /// </summary>
        public static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RotationSwitch)d).iconImage.Source = e.NewValue as BitmapSource;
        }
        /// <summary>
        /// Registered as "ImageSource"; a new value set through this property, or through the CLR
        /// ImageSource property, goes straight to iconImage.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "ImageSource",
            typeof(BitmapSource),
            typeof(RotationSwitch),
            new PropertyMetadata(null, OnImageSourceChanged)
            );
        protected BitmapSource m_ImageObject;

        public RotationSwitch()
        {
            m_bSelected = false;
            this.InitializeComponent();
            // Makes the control its own binding source, so its XAML can bind to Selected and
            // SelectedOpacity.
            this.DataContext = this;
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fully visible when selected and hidden otherwise.
        /// </summary>
        public double SelectedOpacity { get { return m_bSelected ? 1.0 : 0.0; } }
        public bool Selected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                this.m_bSelected = value;
                if (this.PropertyChanged != null)
                {
                    // Both names are raised because SelectedOpacity derives from the same field
                    // and has no setter of its own to announce it.
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedOpacity"));
                }
            }
        }
        public BitmapSource ImageSource
        {
            get
            {
                return m_ImageObject;
            }
            set
            {
                m_ImageObject = value;
                // Setting the dependency property triggers OnImageSourceChanged, which updates the
                // displayed icon.
                SetValue(SourceProperty, value);
            }
        }

        void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover animation is skipped while disabled, but the leave animation always runs,
            // so a hover effect can still be cleared.
            if (!this.IsEnabled)
                return;
            this.BeginStoryboard((Storyboard)this.Resources["MouseEnterStoryboard"]);
        }
        void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.BeginStoryboard((Storyboard)this.Resources["MouseLeaveStoryboard"]);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
