/*
 * Shows the main window's title and this assembly's version, and closes on request.
 */
using System.Reflection;
using System.Windows;

namespace WpfDemo
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            tbTitle.Text = Application.Current.MainWindow.Title;
            // The executing assembly is the one containing this window.
            tbVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
