// Stand-in for the third-party WPF colour picker control (assembly ColorPicker) that the program's
// XAML uses; the original can't be had. Only what the program uses is here: SelectedColor, picked
// by the user from a grid of swatches or typed as #RRGGBB / a colour name and Enter.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ColorPicker.Models;

namespace ColorPicker
{
    public class ColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).txt.Text = e.NewValue.ToString()));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private readonly TextBox txt = new TextBox { Margin = new Thickness(2) };

        public ColorPicker()
        {
            UniformGrid grid = new UniformGrid { Columns = 8 };
            foreach (ColorSwatch sw in ColorSwatch.Standard)
            {
                Button b = new Button { Width = 20, Height = 20, Margin = new Thickness(1), ToolTip = sw.Name, Background = new SolidColorBrush(sw.Color) };
                Color c = sw.Color;
                b.Click += (s, e) => SelectedColor = c;
                grid.Children.Add(b);
            }
            txt.Text = SelectedColor.ToString();
            txt.KeyDown += (s, e) =>
            {
                if (e.Key != Key.Enter)
                    return;
                try { SelectedColor = (Color)ColorConverter.ConvertFromString(txt.Text); }
                catch (FormatException) { txt.Text = SelectedColor.ToString(); }
            };
            StackPanel panel = new StackPanel { Background = Brushes.White };
            panel.Children.Add(grid);
            panel.Children.Add(txt);
            Content = panel;
        }
    }
}
