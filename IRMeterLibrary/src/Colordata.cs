namespace IRMeterLibrary
{
    /// <summary>
    /// 色板: the 256 x 3 RGB tables of the palettes, built by linear interpolation between each
    /// palette's colour stops. 0 Iron, 1 Rainbow, 2 Grey, 3 Grey inverted, 4 Sepia, 5 Blue-Red,
    /// 6 Hot-Cold, 7 Feather; any other index gives Iron.
    /// </summary>
    public static class Colordata
    {
        private static readonly int[][,] stops =
        {
            new int[,] { { 0, 0, 0 }, { 32, 0, 140 }, { 204, 0, 119 }, { 255, 165, 0 }, { 255, 255, 255 } },
            new int[,] { { 0, 0, 128 }, { 0, 0, 255 }, { 0, 255, 255 }, { 0, 255, 0 }, { 255, 255, 0 }, { 255, 0, 0 } },
            new int[,] { { 0, 0, 0 }, { 255, 255, 255 } },
            new int[,] { { 255, 255, 255 }, { 0, 0, 0 } },
            new int[,] { { 0, 0, 0 }, { 112, 66, 20 }, { 255, 240, 200 } },
            new int[,] { { 0, 0, 255 }, { 255, 255, 255 }, { 255, 0, 0 } },
            new int[,] { { 0, 255, 255 }, { 0, 0, 255 }, { 0, 0, 0 }, { 255, 0, 0 }, { 255, 255, 0 } },
            new int[,] { { 0, 0, 64 }, { 0, 128, 128 }, { 128, 255, 128 }, { 255, 255, 160 }, { 255, 128, 255 } },
        };

        public static int[,] getColorData(int colorType)
        {
            int[,] s = stops[colorType >= 0 && colorType < stops.Length ? colorType : 0];
            int segments = s.GetLength(0) - 1;
            int[,] table = new int[256, 3];
            for (int i = 0; i < 256; i++)
            {
                double pos = i * segments / 255.0;
                int k = pos >= segments ? segments - 1 : (int)pos;
                double f = pos - k;
                for (int c = 0; c < 3; c++)
                    table[i, c] = (int)(s[k, c] + (s[k + 1, c] - s[k, c]) * f + 0.5);
            }
            return table;
        }
    }
}
