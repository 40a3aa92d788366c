// Stand-in of the Xceed WPF toolkit's ColorCanvas: picks a colour with red, green and blue sliders.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Three sliders for red, green and blue set SelectedColor, and a new SelectedColor moves the
    /// sliders and raises SelectedColorChanged; unlike the toolkit's ColorCanvas, this stub has no
    /// colour spectrum, hex box or alpha slider, so a colour picked with the sliders is always
    /// opaque.
    /// </summary>
    public class ColorCanvas : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorCanvas),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorCanvas));

        private readonly Slider[] m_Sliders = new Slider[3];
        private bool m_bUpdating;

        public ColorCanvas()
        {
            StackPanel panel = new StackPanel();
            for (int i = 0; i < 3; i++)
            {
                m_Sliders[i] = new Slider { Minimum = 0, Maximum = 255, Margin = new Thickness(2) };
                m_Sliders[i].ValueChanged += (s, e) => OnSliderChanged();
                panel.Children.Add(m_Sliders[i]);
            }
            Content = panel;
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private void OnSliderChanged()
        {
            if (m_bUpdating)
                return;
            SelectedColor = Color.FromRgb((byte)m_Sliders[0].Value, (byte)m_Sliders[1].Value, (byte)m_Sliders[2].Value);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorCanvas canvas = (ColorCanvas)d;
            Color? color = (Color?)e.NewValue;
            if (color.HasValue)
            {
                canvas.m_bUpdating = true;
                canvas.m_Sliders[0].Value = color.Value.R;
                canvas.m_Sliders[1].Value = color.Value.G;
                canvas.m_Sliders[2].Value = color.Value.B;
                canvas.m_bUpdating = false;
            }
            canvas.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, color, SelectedColorChangedEvent));
        }
    }
}
