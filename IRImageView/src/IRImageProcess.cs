using System.Windows;

namespace IRImageView
{
    /// <summary>
    /// Image processing window owned by the main window.
    /// </summary>
    public class IRImageProcess : Window
    {
    }
}
