// Part of the ColorPicker stand-in (see ColorPicker.cs): the colours offered for picking.
using System.Collections.Generic;
using System.Windows.Media;

namespace ColorPicker.Models
{
    public class ColorSwatch
    {
        public string Name { get; }
        public Color Color { get; }

        public ColorSwatch(string name, Color color)
        {
            Name = name;
            Color = color;
        }

        public static readonly IList<ColorSwatch> Standard = new List<ColorSwatch>
        {
            new ColorSwatch("Red", Colors.Red), new ColorSwatch("Orange", Colors.Orange), new ColorSwatch("Yellow", Colors.Yellow),
            new ColorSwatch("Lime", Colors.Lime), new ColorSwatch("Green", Colors.Green), new ColorSwatch("Cyan", Colors.Cyan),
            new ColorSwatch("Blue", Colors.Blue), new ColorSwatch("Navy", Colors.Navy), new ColorSwatch("Magenta", Colors.Magenta),
            new ColorSwatch("Purple", Colors.Purple), new ColorSwatch("Pink", Colors.HotPink), new ColorSwatch("Brown", Colors.Brown),
            new ColorSwatch("White", Colors.White), new ColorSwatch("Silver", Colors.Silver), new ColorSwatch("Gray", Colors.Gray),
            new ColorSwatch("Black", Colors.Black),
        };
    }
}
