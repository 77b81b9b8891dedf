/*
 * Two-choice confirmation dialog: Yes sets DialogResult to true, which closes a window opened with
 * ShowDialog and makes that call return true, while No and the close button only close it, so
 * ShowDialog returns false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IRImageView;



namespace ThermviewPro
{
    /// <summary>
    /// QuitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QuitWindow : Window
    {
        public QuitWindow()
        {
            InitializeComponent();
        }

        private void btnSetClose_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = true;
        }

        private void No_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void lblTile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button held down, which this handler ensures, so the
            // title label can move the window.
            this.DragMove();
        }
    }
}
