using System.Windows.Controls;

namespace IRColorView
{
    public class IRColorView : UserControl
    {
    }
}
