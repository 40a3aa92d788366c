using System;
using System.Text.RegularExpressions;
using System.Windows;    // Native WPF
using System.Windows.Input;
using System.Windows.Data;  // Needed for binding
using System.Windows.Controls;
using System.Windows.Annotations;
namespace Photooptimizer { 
    /// <summary>
    /// An enhanced TextBox that supports functions normally not available 
    /// in the basic WPF TextBox implementation. Those functions include
    /// - A numeric keyboard only input mode. Mode
    ///  
    /// </summary>
    public class NumericTextBox : System.Windows.Controls.TextBox
    {
        public enum Modes { Integer, Float }

        /// <summary>
        /// Gets or sets the mode enum of the TextBox.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the mode enum of the TextBox.")]
        [System.ComponentModel.Category("Layout")]
        public Modes Mode { get; set; }

        public NumericTextBox()
        {
            this.Mode = Modes.Integer;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is blocked here because it does not reliably reach the PreviewTextInput filter
            // below.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // The pattern matches any run of disallowed characters, so one bad character rejects
            // the whole input. Only the character set is checked. Where a sign or point goes is
            // not.
            String pattern = "[^\\+\\-0-9]+"; //Only numbers and (+-)
            if (Mode == Modes.Float)
            {
                pattern = "[^\\+\\-0-9\\.]+"; //Only numbers and point or (+-)
            }

            Regex regex = new Regex(pattern);
            // Setting Handled to true drops the typed text. Allowed text goes on to the base
            // TextBox.
            e.Handled = regex.IsMatch(e.Text);
            if (!(e.Handled))
            {
                base.OnPreviewTextInput(e);
            }
        }
    }
}
