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
        /// The owner sets testPro's Maximum and Value as work goes on (PageRptList.Progress) and closes it at the end.
        /// </summary>
        public ProgressWin()
        {
            InitializeComponent();
        }
    }
}
