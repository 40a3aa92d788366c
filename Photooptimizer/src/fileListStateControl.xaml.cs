/*
 * Lets the user switch the file list between two layouts with a pair of radio buttons, and
 * persists the choice as an integer setting. Init must run before any radio event fires, since the
 * handlers call into the list box it stores.
 */
using System.Windows.Controls;
using Photooptimizer.classes;

namespace Photooptimizer
{
    public partial class fileListStateControl : UserControl
    {
        private IFileListBox m_FilesListBox;
        private int m_nState;

        public fileListStateControl()
        {
            InitializeComponent();
            m_nState = 0;
        }

        public void Init(IFileListBox filesListBox)
        {
            m_FilesListBox = filesListBox;
            // When no value is stored the state defaults to 1.
            m_nState = MainWindow.Instance.LoadInt(Globals.REG_FILELISTSTATE, 1);

            UpdateVisualState();
        }

        private void UpdateVisualState()
        {
            // The radio for the active layout is disabled: state 1 disables UpDownRadio and
            // enables LeftRightRadio.
            bool lr = m_nState != 0;
            this.LeftRightRadio.IsEnabled = lr;
            this.UpDownRadio.IsEnabled = !lr;

            m_FilesListBox.ChangeVisualMode(m_nState);
        }

        private void RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // A false or null IsChecked maps to state 0.
            m_nState = this.UpDownRadio.IsChecked == true ? 1 : 0;
            MainWindow.Instance.StoreInt(Globals.REG_FILELISTSTATE, m_nState);
            UpdateVisualState();
        }

        private void Slider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
        }

        public void SelectButtonsIsEnabled(bool isEnabled)
        {
            this.selectallButton.IsEnabled = isEnabled;
            this.unselectButton.IsEnabled = isEnabled;
        }

    }
}
