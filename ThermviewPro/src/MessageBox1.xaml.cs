using System.Windows;

namespace ThermviewPro
{
    /// <summary>
    /// A confirmation with OK and Cancel over the main window; the title is also shown as its
    /// first line, as callers put the question there.
    /// </summary>
    public partial class MessageBox1 : Window
    {
        public MessageBox1()
        {
            InitializeComponent();
        }

        public static bool? Show(string msg, string title)
        {
            MessageBox1 box = new MessageBox1();
            box.Title = title;
            box.txtTitle.Text = title;
            box.txtMsg.Text = msg;
            box.Owner = Application.Current.MainWindow;
            return box.ShowDialog();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
