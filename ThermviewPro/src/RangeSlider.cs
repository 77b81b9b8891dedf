/*
 * Keeps a lower and an upper value on two 0..100 sliders, shown upper above lower. Each slider's
 * ValueChanged handler clamps the other slider and then raises ValueRouted. A clamp that moves the
 * other slider fires that slider's handler as well, so one change can raise the event twice. For
 * example, with the upper value at 50, dragging the lower one to 60 first sets the upper to 60,
 * which raises the event, and then the lower handler raises it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ThermviewPro
{
    /// <summary>
    /// Two sliders over 0..100 for the lower and upper end of a range; the lower one never passes
    /// the upper one. Every change raises the routed event ValueRouted.
    /// </summary>
    public class RangeSlider : UserControl
    {
        /// <summary>
        /// Bubbling, so handlers on any element that contains the control also receive ValueRouted.
        /// </summary>
        public static readonly RoutedEvent ValueRoutedEvent = EventManager.RegisterRoutedEvent(
            "ValueRouted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RangeSlider));

        public event RoutedEventHandler ValueRouted
        {
            add { AddHandler(ValueRoutedEvent, value); }
            remove { RemoveHandler(ValueRoutedEvent, value); }
        }

        /// <summary>
        /// Both ranges are fixed at 0..100; a value set from outside them is coerced by Slider.
        /// </summary>
        public Slider LowerSlider { get; } = new Slider { Minimum = 0, Maximum = 100, Value = 0 };
        public Slider UpperSlider { get; } = new Slider { Minimum = 0, Maximum = 100, Value = 100 };

        public double LowerValue { get { return LowerSlider.Value; } set { LowerSlider.Value = value; } }
        public double UpperValue { get { return UpperSlider.Value; } set { UpperSlider.Value = value; } }

        public RangeSlider()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(UpperSlider);
            panel.Children.Add(LowerSlider);
            Content = panel;
            LowerSlider.ValueChanged += (s, e) =>
            {
                // Moving the lower value past the upper one pushes the upper one along with it
                // rather than stopping the lower one.
                UpperSlider.Value = Math.Max(UpperSlider.Value, LowerSlider.Value);
                RaiseEvent(new RoutedEventArgs(ValueRoutedEvent, this));
            };
            UpperSlider.ValueChanged += (s, e) =>
            {
                // Moving the upper value below the lower one pulls the lower one down to it.
                LowerSlider.Value = Math.Min(UpperSlider.Value, LowerSlider.Value);
                RaiseEvent(new RoutedEventArgs(ValueRoutedEvent, this));
            };
        }
    }
}
