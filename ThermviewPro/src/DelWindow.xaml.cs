using System.Windows;

namespace ThermviewPro
{
    /// <summary>
    /// Asks before the selected images go to the recycle bin; TipText names them.
    /// </summary>
    public partial class DelWindow : Window
    {
        public DelWindow()
        {
            InitializeComponent();
        }

        public string TipText
        {
            get { return lblTips.Text; }
            set { lblTips.Text = value; }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
