/*
 * Shows a modal dialog for choosing a new pixel size for an image while keeping the aspect ratio
 * of the original size. The width, height and percent text boxes are linked. Each TextChanged
 * handler strips non-digits, parses the text and calls ChangeWidth, ChangeHeight or
 * ChangePercentage, which fill in the other boxes. m_bLock stops the text changes this causes from
 * calculating back again. HandleShowModal fills the longer side with the stored size, blocks in
 * ShowDialog, then stores the larger new side and returns whether OK passed CheckValues;
 * getMaxSize returns that same larger side.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Ash_Lang2.Interop;
using Common;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for ResizePopupWindow.xaml
    /// </summary>
    public partial class ResizePopupWindow : ChromelessWindow
    {
        private double m_fOriginalWidth;
        private double m_fOriginalHeight;
        /// <summary>
        /// Width divided by height, e.g. 4000 x 3000 gives about 1.333.
        /// </summary>
        private double m_fAspectRatio;
        /// <summary>
        /// m_nNewWidth and m_nNewHeight are kept current as the boxes change and are read after the
        /// dialog closes.
        /// </summary>
        private int m_nNewWidth;
        private int m_nNewHeight;
        /// <summary>
        /// Set while one change writes the other boxes, so their TextChanged handlers store values
        /// without recalculating.
        /// </summary>
        private bool m_bLock;
        private bool m_bOk;

        // Constructor
        public ResizePopupWindow(int nWidth, int nHeight)
        {
            InitializeComponent();

            this.Owner = MainWindow.Instance;
            m_fOriginalWidth = nWidth;
            m_fOriginalHeight = nHeight;
            m_fAspectRatio = m_fOriginalWidth / m_fOriginalHeight;
            m_nNewWidth = nWidth;
            m_nNewHeight = nHeight;
            m_bOk = false;
            m_bLock = false;
            this.Init();
            this.ResizeBorderSize = 17;
            this.Resizable = false;
        }

        private void ChangeWidth(int nNewWidth)
        {
            // Stored even while locked: when ChangeHeight writes the width box, this is how the
            // derived width reaches m_nNewWidth.
            m_nNewWidth = nNewWidth;

            if (!m_bLock)
            {
                m_bLock = true;
                // Truncates, e.g. 1024 / 1.333 gives 768; writing the height box stores 768
                // through ChangeHeight, which skips its own recalculation.
                int nValue = (int)(nNewWidth / m_fAspectRatio);
                ValueYTextBox.Text = nValue.ToString();
                // Rounds to the nearest percent of the original width: 100 / 4000 * 1024 = 25.6,
                // plus 0.5 gives 26.
                int nPercent = (int)((100 / m_fOriginalWidth) * nNewWidth + 0.5);
                ValuePercentTextBox.Text = nPercent.ToString();
                m_bLock = false;
            }
        }

        private void ChangeHeight(int nNewHeight)
        {
            m_nNewHeight = nNewHeight;

            if (!m_bLock)
            {
                m_bLock = true;
                int nValue = (int)(nNewHeight * m_fAspectRatio);
                ValueXTextBox.Text = nValue.ToString();
                // The percent comes from the derived width, so it stays relative to the original
                // width.
                int nPercent = (int)((100 / m_fOriginalWidth) * nValue + 0.5);
                ValuePercentTextBox.Text = nPercent.ToString();
                m_bLock = false;
            }
        }

        private void ChangePercentage(int nPercentage)
        {
            if (!m_bLock)
            {
                m_bLock = true;
                // Truncates: 26% of 4000 gives 1040, and 1040 / 1.333 gives a height of 780. The
                // percent box itself is not rewritten.
                m_nNewWidth = (int)((m_fOriginalWidth / 100) * nPercentage);
                m_nNewHeight = (int)(m_nNewWidth / m_fAspectRatio);

                ValueXTextBox.Text = m_nNewWidth.ToString();
                ValueYTextBox.Text = m_nNewHeight.ToString();
                m_bLock = false;
            }
        }

        public bool HandleShowModal()
        {
            // A reused window starts unconfirmed and unlocked.
            m_bOk = false;
            m_bLock = false;
            this.Visibility = Visibility.Visible;
            this.Focusable = true;
            this.Focus();

            DialogCaption.Content = Globals.GetCommandTranslation(MainCommands.resize);
            DescriptionTextBlock.Text = Globals.GetCommandShortDescription(MainCommands.resize);

            // current size
            {
                string strText = Lang._("Photooptimizer.ResizePopupWindow.ImageSize", "Actual image size: %WIDTH% x %HEIGHT% pixel.");
                int nValue = (int)m_fOriginalWidth;
                int nValue2 = (int)m_fOriginalHeight;
                strText = strText.Replace("%WIDTH%", nValue.ToString());
                strText = strText.Replace("%HEIGHT%", nValue2.ToString());
                LabelOriginalSize.Content = strText;
            }

            // 1024 is the fallback when no size is stored.
            int nDefaultSize = MainWindow.Instance.LoadInt(Globals.REG_RESIZE_SIZE, 1024);

            // Setting the text runs the TextChanged chain, which fills the other boxes and the new
            // size; a square or landscape image gets its width set.
            if(m_fOriginalHeight > m_fOriginalWidth)
            {
                ValueYTextBox.Text = nDefaultSize.ToString();
            }
            else
            {
                ValueXTextBox.Text = nDefaultSize.ToString();
            }
            this.ShowDialog();

            // Stored whether the dialog ended with OK or not.
            MainWindow.Instance.StoreInt(Globals.REG_RESIZE_SIZE, Math.Max(m_nNewHeight, m_nNewWidth));

            return m_bOk;
        }

        public int getMaxSize()
        {
            return Math.Max(m_nNewHeight, m_nNewWidth);
        }

        private int CheckValues()
        {
            // The product is taken as long so large sides cannot overflow int; the limit excludes
            // 50,000,000 itself, so 8000 x 6000 passes and 8000 x 6250 fails.
            if (m_nNewHeight <= 0 || m_nNewWidth <= 0 || ((long)m_nNewWidth * m_nNewHeight ) >= 50000000)
            {
                if (m_nNewHeight < 1 || m_nNewWidth < 1)
                {
                    MessageBox.Show(Lang._("Photooptimizer.Resize.ZeroValue.Message", "Please insert non-zero values."), Lang._("Photooptimizer.BatchProcessing.ZeroValue.Caption", "Cannot proceed"), MessageBoxButton.OK);
                    return 0;
                }

                if (((long)m_nNewWidth * m_nNewHeight) >= 50000000)
                {
                    string strMessage = Lang._("Photooptimizer.Resize.MaxValue.Message", "The maximum value for the image width multiplicated with the image height is %MAXVALUE%.");
                    strMessage = strMessage.Replace("%MAXVALUE%", "50000000");
                    MessageBox.Show(strMessage, Lang._("Photooptimizer.BatchProcessing.MaxValue.Caption", "Cannot proceed"), MessageBoxButton.OK);
                    return 0;
                }
            }

            // 1 lets OK close the dialog; 0 keeps it open after the message.
            return 1;
        }

        // Event handler
        private void TextBoxPercentage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Saved because rewriting Text moves the caret.
            int nCaretIndex = ValuePercentTextBox.CaretIndex;

            // Keeps digits only, e.g. "12a3" becomes "123". A changed value raises TextChanged
            // again before this call goes on.
            string sInput = Regex.Replace(ValuePercentTextBox.Text, @"\D", ""); ValuePercentTextBox.Text = sInput;

            // The caret returns to its place, limited to the new length.
            if (sInput.Length > nCaretIndex) ValuePercentTextBox.CaretIndex = nCaretIndex;
            else ValuePercentTextBox.CaretIndex = sInput.Length;

            int nValue = 0;
            // Empty text or a number beyond int range fails to parse and leaves the sizes as they
            // were.
            if (Int32.TryParse(ValuePercentTextBox.Text, out nValue))
                ChangePercentage(nValue);
        }

        private void TextBoxX_TextChanged(object sender, TextChangedEventArgs e)
        {
            int nCaretIndex = ValueXTextBox.CaretIndex;

            string sInput = Regex.Replace(ValueXTextBox.Text, @"\D", ""); ValueXTextBox.Text = sInput;

            if (sInput.Length > nCaretIndex) ValueXTextBox.CaretIndex = nCaretIndex;
            else ValueXTextBox.CaretIndex = sInput.Length;

            int nValue = 0;
            if (Int32.TryParse(ValueXTextBox.Text, out nValue))
                ChangeWidth(nValue);
        }

        private void TextBoxY_TextChanged(object sender, TextChangedEventArgs e)
        {
            int nCaretIndex = ValueYTextBox.CaretIndex;

            string sInput = Regex.Replace(ValueYTextBox.Text, @"\D", ""); ValueYTextBox.Text = sInput;

            if (sInput.Length > nCaretIndex) ValueYTextBox.CaretIndex = nCaretIndex;
            else ValueYTextBox.CaretIndex = sInput.Length;

            int nValue = 0;
            if (Int32.TryParse(ValueYTextBox.Text, out nValue))
                ChangeHeight(nValue);
        }

        /// <summary>
        /// An invalid size shows a message from CheckValues and leaves the dialog open for new
        /// input.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            int nState = CheckValues();
            if (nState > 0)
            {
                // OK gedrueckt
                m_bOk = true;
                Close();
                return;
            }
            else if (nState < 0)
            {
                // Abbruch gedrueckt
                m_bOk = false;
                Close();
            }

            // Auf Eingabe warten...
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // m_bOk stays false, so HandleShowModal returns false.
            Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
        }

        private void ImageButton_Click(object sender, System.EventArgs e)
        {
            // The image button closes like Cancel.
            Close();
        }

        private void HelpButton_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(Globals.HelpIDResize);
        }
    }
}
