using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ThermviewPro
{
    /// <summary>
    /// Editable number in a mark list cell. Num is bound to the row; a typed change (Enter or
    /// leaving the box) is written to the row first and then raises numChange with this cell,
    /// whose DataContext is the row. Changes that come from the row raise nothing.
    /// </summary>
    public class LsvTextNum : UserControl
    {
        public delegate void NumChange(object sender);
        public event NumChange numChange;

        public static readonly DependencyProperty NumProperty = DependencyProperty.Register("Num", typeof(float), typeof(LsvTextNum),
            new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((LsvTextNum)d).txt.Text = TextNum.Format((float)e.NewValue)));

        public float Num
        {
            get { return (float)GetValue(NumProperty); }
            set { SetValue(NumProperty, value); }
        }

        private readonly TextBox txt = new TextBox();

        public LsvTextNum()
        {
            MinWidth = 40;
            Content = txt;
            txt.Text = TextNum.Format(0f);
            txt.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
            txt.LostKeyboardFocus += (s, e) => Commit();
        }

        private void Commit()
        {
            float v;
            if (txt.Text != TextNum.Format(Num) && TextNum.TryParse(txt.Text, out v))
            {
                Num = (float)System.Math.Round(v, 2);
                numChange?.Invoke(this);
            }
            txt.Text = TextNum.Format(Num);
        }
    }
}
