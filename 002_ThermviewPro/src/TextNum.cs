using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ThermviewPro
{
    /// <summary>
    /// Numeric entry with its unit. Num is kept between MinNum and MaxNum, to two decimals; every
    /// change of Num, typed (Enter or leaving the box) or set from code, raises numChange.
    /// </summary>
    public class TextNum : UserControl
    {
        public delegate void NumChange();
        public event NumChange numChange;

        private readonly TextBox txt = new TextBox();
        private readonly TextBlock lblUnit = new TextBlock();
        private float num, minNum = float.MinValue, maxNum = float.MaxValue;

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
                float v = Math.Min(Math.Max((float)Math.Round(value, 2), minNum), maxNum);
                txt.Text = Format(v);
                if (v != num)
                {
                    num = v;
                    numChange?.Invoke();
                }
            }
        }

        public float MinNum { get { return minNum; } set { minNum = value; Num = num; } }

        public float MaxNum { get { return maxNum; } set { maxNum = value; Num = num; } }

        public string Unit { get { return lblUnit.Text; } set { lblUnit.Text = value; } }

        private void Commit()
        {
            float v;
            if (TryParse(txt.Text, out v))
                Num = v;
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
