// Stand-in of Common.ChromelessWindow from the maker's Common library: a window without the system frame,
// moved by dragging its top area and resized at its border.
using System.Windows;
using System.Windows.Input;

namespace Common
{
    public class ChromelessWindow : Window
    {
        /// <summary>Width of the border that resizes the window.</summary>
        public double ResizeBorderSize { get; set; }

        public bool Resizable { get; set; }

        /// <summary>Height of the top area that moves the window.</summary>
        public double TopMovableArea { get; set; } = 30;

        public void Init()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = Resizable ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && e.GetPosition(this).Y <= TopMovableArea)
                DragMove();
        }

        public void CenterOnParent(Window parent)
        {
            if (parent == null)
                return;
            if (parent != this && Owner == null && parent.IsLoaded)
                Owner = parent;
            double dWidth = double.IsNaN(Width) ? ActualWidth : Width;
            double dHeight = double.IsNaN(Height) ? ActualHeight : Height;
            if (dWidth <= 0 || dHeight <= 0)
            {
                // Without a set size the window is measured only when shown; WPF then centres it
                // over its owner.
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                return;
            }
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = parent.Left + (parent.ActualWidth - dWidth) / 2;
            Top = parent.Top + (parent.ActualHeight - dHeight) / 2;
        }
    }
}
