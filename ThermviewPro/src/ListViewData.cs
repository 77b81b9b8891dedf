/*
 * Holds one mark's values for a mark list row and tells bound controls about every value that
 * actually changes. Each property keeps its value in a private field, and its setter passes
 * through Set. Set writes the field and raises PropertyChanged with that property's name, but only
 * when the new value differs from the old one. Reading a property never raises anything.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ThermviewPro
{
    /// <summary>
    /// One row of a mark list (the image page and the report page): the mark and its values.
    /// Rows are changed after they are bound, so every change is announced.
    /// </summary>
    public class ListViewData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the calling property, so the Name setter raises "Name"
        /// and each setter needs no string of its own.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // Equals compares boxed values, so assigning the value a field already holds raises no
            // event. This stops a two-way binding from echoing a change back and forth.
            if (!Equals(field, value))
            {
                field = value;
                // The event is raised only after the field is written, so a handler that reads the
                // property sees the new value. With no handler attached, nothing is raised.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        private object irDrawObj;
        private string name, avgTemp, maxTemp, minTemp, refTempUnit, distNumUnit, show_RefTemp, hum, distance;
        private int index, humNum, type;
        private float refTemp, emis, distNum;

        /// <summary>
        /// IrDrawObj is compared through object.Equals, which is by reference unless the assigned
        /// type overrides Equals.
        /// </summary>
        public object IrDrawObj { get { return irDrawObj; } set { Set(ref irDrawObj, value); } }
        public string Name { get { return name; } set { Set(ref name, value); } }
        public int Index { get { return index; } set { Set(ref index, value); } }
        public string AvgTemp { get { return avgTemp; } set { Set(ref avgTemp, value); } }
        public string MaxTemp { get { return maxTemp; } set { Set(ref maxTemp, value); } }
        public string MinTemp { get { return minTemp; } set { Set(ref minTemp, value); } }
        public float RefTemp { get { return refTemp; } set { Set(ref refTemp, value); } }
        public string RefTempUnit { get { return refTempUnit; } set { Set(ref refTempUnit, value); } }
        public int HumNum { get { return humNum; } set { Set(ref humNum, value); } }
        public int Type { get { return type; } set { Set(ref type, value); } }
        public float Emis { get { return emis; } set { Set(ref emis, value); } }
        public float DistNum { get { return distNum; } set { Set(ref distNum, value); } }
        public string DistNumUnit { get { return distNumUnit; } set { Set(ref distNumUnit, value); } }
        public string Show_RefTemp { get { return show_RefTemp; } set { Set(ref show_RefTemp, value); } }
        public string Hum { get { return hum; } set { Set(ref hum, value); } }
        public string Distance { get { return distance; } set { Set(ref distance, value); } }
    }
}
