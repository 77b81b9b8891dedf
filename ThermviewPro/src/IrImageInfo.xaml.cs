using System.Windows.Controls;

namespace ThermviewPro
{
    /// <summary>
    /// The image-information block of a report page; PageRpt2.InitIRInfo fills the labels.
    /// </summary>
    public partial class IrImageInfo : UserControl
    {
        public IrImageInfo()
        {
            InitializeComponent();
        }
    }
}
