using System.Windows;

namespace ThermviewPro
{
    /// <summary>
    /// Asks whether to build a report from the selection without its .rephir files.
    /// </summary>
    public partial class CreatWindow : Window
    {
        public CreatWindow()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
