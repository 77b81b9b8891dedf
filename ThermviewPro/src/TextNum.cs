using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ThermviewPro
{
    /// <summary>
    /// Numeric entry with its unit, to two decimals. A typed value (Enter or leaving the box) is
    /// kept between MinNum and MaxNum; every change of Num, typed or set from code, raises
    /// numChange.
    /// </summary>
    public class TextNum : UserControl
    {
        public delegate void NumChange();
        public event NumChange numChange;

        private readonly TextBox txt = new TextBox();
        private readonly TextBlock lblUnit = new TextBlock();
        private float num;

        public TextNum()
        {
            DockPanel panel = new DockPanel();
            lblUnit.VerticalAlignment = VerticalAlignment.Center;
            lblUnit.Margin = new Thickness(3, 0, 0, 0);
            DockPanel.SetDock(lblUnit, Dock.Right);
            panel.Children.Add(lblUnit);
            panel.Children.Add(txt);
            Content = panel;
            txt.Text = Format(num);
            txt.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
            txt.LostKeyboardFocus += (s, e) => Commit();
        }

        public float Num
        {
            get { return num; }
            set
            {
                // Two decimals also make a value stable when it goes out to another unit and
                // comes back, so boxes fed back from what they set do not change again.
                float v = (float)Math.Round(value, 2);
                txt.Text = Format(v);
                if (v != num)
                {
                    num = v;
                    numChange?.Invoke();
                }
            }
        }

        public float MinNum { get; set; } = float.MinValue;

        public float MaxNum { get; set; } = float.MaxValue;

        public string Unit { get { return lblUnit.Text; } set { lblUnit.Text = value; } }

        private void Commit()
        {
            float v;
            if (TryParse(txt.Text, out v))
                Num = Math.Min(Math.Max(v, MinNum), MaxNum);
            else
                txt.Text = Format(num);
        }

        internal static string Format(float v)
        {
            return v.ToString("0.##", CultureInfo.CurrentCulture);
        }

        internal static bool TryParse(string s, out float v)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out v)
                || float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }
    }
}
