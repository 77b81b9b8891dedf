using System.Windows;
using System.Windows.Controls;

namespace ThermviewPro
{
    /// <summary>
    /// ProgressWin.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWin : Window
    {
        /// <summary>
        /// Only an indeterminate bar; no progress value is ever set.
        /// </summary>
        public ProgressWin()
        {
            InitializeComponent();
        }
    }
}
