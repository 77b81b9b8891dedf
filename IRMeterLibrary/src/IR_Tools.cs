/*
 * Converts Celsius readings to Fahrenheit or Kelvin and back, and formats a Celsius value as a
 * one-decimal string in a chosen unit.
 */
using System;

namespace IRMeterLibrary
{
    public class IR_Tools
    {
        public static String TempToString(float temp, int type)
        {
            string res = "";
            // Type 1 gives Fahrenheit, type 2 gives Kelvin, and any other value, 0 included, keeps
            // Celsius. For example, 25 with type 1 becomes 32 + 25 × 1.8 = 77, shown as "77.0°F".
            switch (type)
            {
                case 1:
                    res = $"{CentigradeToFahrenheit(temp).ToString("F1")}°F";
                    break;
                case 2:
                    res = $"{CentigradeToKelvin(temp).ToString("F1")}K";
                    break;
                default:
                    res = $"{temp.ToString("F1")}°C";
                    break;
            }
            return res;
        }
        /// <summary>
        /// 摄氏度转华氏度
        /// </summary>
        public static float CentigradeToFahrenheit(float temp)
        {
            return (float)(32 + temp * 1.8);
        }
        /// <summary>
        /// 摄氏度转开尔文
        /// </summary>
        public static float CentigradeToKelvin(float temp)
        {
            return (float)(temp + 273.15);
        }
        /// <summary>
        /// 开尔文转摄氏度
        /// </summary>
        public static float KelvinToCentigrade(float temp)
        {
            return (float)(temp - 273.15);
        }
        /// <summary>
        /// 华氏度转摄氏度
        /// </summary>
        public static float FahrenheitToCentigrade(float temp)
        {
            // Inverse of the Fahrenheit conversion: 77 gives (77 - 32) / 1.8 = 25.
            return (float)((temp - 32) / 1.8);
        }

    }
}
