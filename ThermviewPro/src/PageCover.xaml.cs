using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFDesigner;

namespace ThermviewPro
{
    /// <summary>
    /// The report cover: text boxes and images on a designer that the user moves and resizes.
    /// The toolbar adds them, deletes the selected one and formats the selected text box; what it
    /// sets is what the cover's XML and the exporters read back from the controls.
    /// </summary>
    public partial class PageCover : Page
    {
        public Designer designer = new Designer();
        // The text box or image last clicked.
        private FrameworkElement selected;
        private bool updating;

        public PageCover()
        {
            InitializeComponent();
            paper.Child = designer;
            cboFont.ItemsSource = Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(s => s).ToList();

            // A new cover starts with a title box; loading a template or report clears it first.
            TextBox title = AddText(40, 60, 515, 60);
            title.FontSize = 28;
            title.FontWeight = FontWeights.Bold;
            title.HorizontalContentAlignment = HorizontalAlignment.Center;
        }

        private TextBox AddText(double left, double top, double width, double height)
        {
            TextBox tb = new TextBox();
            tb.Style = FindResource("ReportTextBoxStyle") as Style;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Width = width;
            tb.Height = height;
            tb.SetValue(Canvas.LeftProperty, left);
            tb.SetValue(Canvas.TopProperty, top);
            tb.PreviewMouseLeftButtonDown += text_PreviewMouseLeftButtonDown;
            AddComponent(tb);
            return tb;
        }

        private void AddComponent(FrameworkElement element)
        {
            DesignerComponent component = new DesignerComponent(element);
            component.CanMove = true;
            component.CanHResize = true;
            component.CanVResize = true;
            designer.Add(component);
        }

        /// <summary>
        /// Selects the text box and shows its format in the toolbar.
        /// </summary>
        public void text_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox tb = sender as TextBox;
            selected = tb;
            updating = true;
            cboFont.SelectedItem = tb.FontFamily.Source;
            cboSize.Text = tb.FontSize.ToString();
            btnBold.IsChecked = tb.FontWeight == FontWeights.Bold;
            btnItalic.IsChecked = tb.FontStyle == FontStyles.Italic;
            btnUnderline.IsChecked = tb.TextDecorations != null && tb.TextDecorations.Any(d => d.Location == TextDecorationLocation.Underline);
            cboAlign.SelectedIndex = (int)tb.HorizontalContentAlignment < 3 ? (int)tb.HorizontalContentAlignment : 0;
            updating = false;
        }

        /// <summary>
        /// Selects the image; a double click puts another picture in its place.
        /// </summary>
        public void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            selected = img;
            img.Focus();
            if (e.ClickCount == 2)
            {
                string file = PickImage();
                if (file != null)
                    img.Source = Common.ByteArrayToBitmapImage(File.ReadAllBytes(file));
            }
        }

        private static string PickImage()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "*.jpg;*.jpeg;*.png;*.bmp|*.jpg;*.jpeg;*.png;*.bmp";
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private void btnAddText_Click(object sender, RoutedEventArgs e)
        {
            AddText(40, 160, 300, 40).FontSize = 16;
        }

        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            string file = PickImage();
            if (file == null)
                return;
            Image img = new Image();
            img.Source = Common.ByteArrayToBitmapImage(File.ReadAllBytes(file));
            img.Focusable = true;
            // At most 200 wide or high, keeping the picture's proportions.
            double scale = 200 / System.Math.Max(img.Source.Width, img.Source.Height);
            img.Width = img.Source.Width * System.Math.Min(1, scale);
            img.Height = img.Source.Height * System.Math.Min(1, scale);
            img.SetValue(Canvas.LeftProperty, 40.0);
            img.SetValue(Canvas.TopProperty, 160.0);
            img.MouseLeftButtonDown += img_MouseLeftButtonDown;
            AddComponent(img);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            IEnumerator<DesignerComponent> items = designer.GetEnumerator();
            while (items.MoveNext())
            {
                if (items.Current.Content == selected)
                {
                    designer.Remove(items.Current);
                    break;
                }
            }
            selected = null;
        }

        /// <summary>
        /// Applies the toolbar's format to the selected text box.
        /// </summary>
        private void Format_Changed(object sender, RoutedEventArgs e)
        {
            TextBox tb = selected as TextBox;
            if (updating || tb == null)
                return;
            if (cboFont.SelectedItem != null)
                tb.FontFamily = new FontFamily((string)cboFont.SelectedItem);
            double size;
            if (double.TryParse(cboSize.Text, out size) && size > 0)
                tb.FontSize = size;
            tb.FontWeight = btnBold.IsChecked == true ? FontWeights.Bold : FontWeights.Normal;
            tb.FontStyle = btnItalic.IsChecked == true ? FontStyles.Italic : FontStyles.Normal;
            tb.TextDecorations = btnUnderline.IsChecked == true ? TextDecorations.Underline : new TextDecorationCollection();
            if (cboAlign.SelectedIndex >= 0)
                tb.HorizontalContentAlignment = (HorizontalAlignment)cboAlign.SelectedIndex;
        }
    }
}
