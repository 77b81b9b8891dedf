using System.Windows.Controls;

namespace ThermviewPro
{
    /// <summary>
    /// The comment block of a report page; txtComment is saved into the page's RPControl
    /// (MaxLength keeps it within RPControl.Comment) and exported.
    /// </summary>
    public partial class CommentControl : UserControl
    {
        public CommentControl()
        {
            InitializeComponent();
        }
    }
}
