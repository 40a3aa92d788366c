// Stand-in of Common.ImageButton from the maker's Common library: a button that also tells when it is pressed.
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common
{
    public class ImageButton : Button
    {
        public event EventHandler Pressed;

        public ImageButton()
        {
            // without its art the button still has a size to click
            MinWidth = 20;
            MinHeight = 20;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Pressed?.Invoke(this, e);
        }
    }
}
