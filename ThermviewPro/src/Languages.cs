using System;
using System.Windows;

namespace ThermviewPro
{
    /// <summary>
    /// The UI language: one string dictionary per culture (Lang\&lt;culture&gt;.xaml) merged into
    /// the application resources, where every FindResource of a page finds it.
    /// </summary>
    public static class Languages
    {
        public static string Type;

        public static event Action UpdateLangEvent;

        private static ResourceDictionary current;

        public static void UpdateCulture(string culture)
        {
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri(string.Format("/Lang/{0}.xaml", culture), UriKind.Relative);
            if (current != null)
                Application.Current.Resources.MergedDictionaries.Remove(current);
            Application.Current.Resources.MergedDictionaries.Add(dict);
            current = dict;
            if (UpdateLangEvent != null)
                UpdateLangEvent();
        }
    }
}
