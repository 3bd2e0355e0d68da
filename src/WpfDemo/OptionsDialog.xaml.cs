/*
 * Edits five viewer settings in a modal dialog. The caller sets the properties, Window_Loaded
 * copies them into the controls, and OkClick copies the controls back and sets a true dialog
 * result. Closing any other way leaves the properties as they were set.
 */
using System.Windows;

namespace WpfDemo
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml. The values are set before ShowDialog and changed
    /// only by OK.
    /// </summary>
    public partial class OptionsDialog : Window
    {
        public bool DisplayOnEnter { get; set; }
        public bool DisplayOnExit { get; set; }
        public bool BackgroundDark { get; set; }
        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int BackgroundOpacity { get; set; }
        public bool DisplayBalloons { get; set; }

        public OptionsDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cbDisplayOnEnter.IsChecked = DisplayOnEnter;
            cbDisplayOnExit.IsChecked = DisplayOnExit;
            cbBackgroundDark.IsChecked = BackgroundDark;
            slOpacity.Value = BackgroundOpacity;
            cbDisplayBalloons.IsChecked = DisplayBalloons;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true turns an unset box into false.
            DisplayOnEnter = cbDisplayOnEnter.IsChecked == true;
            DisplayOnExit = cbDisplayOnExit.IsChecked == true;
            BackgroundDark = cbBackgroundDark.IsChecked == true;
            // The cast truncates, so a slider value of 57.8 becomes 57.
            BackgroundOpacity = (int)slOpacity.Value;
            DisplayBalloons = cbDisplayBalloons.IsChecked == true;
            this.DialogResult = true;
        }
    }
}
