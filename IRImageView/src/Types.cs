using IRMeterLibrary;

namespace IRImageView
{
    /// <summary>
    /// Which marks are shown and how their text reads.
    /// </summary>
    public enum IRObjShowType { All, Off, Point, Line, Diff, RectAngle, OnlyShowTemp, ShowNameValue, Stop }

    /// <summary>
    /// Temperature unit of the written temperatures: Celsius, Kelvin, Fahrenheit.
    /// </summary>
    public enum TempType { Value_T, Value_K, Value_F }

    /// <summary>
    /// The picture box's opened image: the library's Irimage_data.
    /// </summary>
    public class IrImageLibrary : Irimage_data { }
}
