/*
 * Two-choice dialog where Yes sets DialogResult to true, ending ShowDialog with true, and No or
 * the close button close it so ShowDialog returns false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IRImageView;



namespace ThermviewPro
{
    /// <summary>
    /// SaveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaveWindow : Window
    {
        public SaveWindow()
        {
            InitializeComponent();
        }

        private void btnSetClose_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult works only on a window shown with ShowDialog; otherwise WPF
            // throws InvalidOperationException.
            this.DialogResult = true;
        }

        private void No_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
