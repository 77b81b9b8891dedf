/*
 * Collects every resource key that the program's source looks up and checks that each language
 * file defines it with a non-blank value. ProgramDir finds the project from the test's output
 * folder. The key scan is a regex over the files in src, minus the keys that App.xaml and
 * MainWindow.xaml define themselves. Failures name each culture and key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests.ThermviewPro
{
    /// <summary>
    /// Languages.UpdateCulture swaps in Lang\&lt;culture&gt;.xaml; FindResource throws on a key
    /// that the dictionary lacks, so each language SetDialog offers must hold every key the program
    /// looks up and that App.xaml or MainWindow.xaml do not define.
    /// </summary>
    public class LanguageDictionaryTests
    {
        /// <summary>
        /// The XAML namespace that holds the x:Key attribute.
        /// </summary>
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string ProgramDir()
        {
            DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs parent folders from the test's base directory until one contains
            // ThermviewPro/ThermviewPro.csproj.
            while (!File.Exists(Path.Combine(d.FullName, "ThermviewPro", "ThermviewPro.csproj")))
                d = d.Parent;
            return Path.Combine(d.FullName, "ThermviewPro");
        }

        private static IEnumerable<string> Keys(string xamlFile)
        {
            return XDocument.Load(xamlFile).Descendants().Select(e => (string)e.Attribute(X + "Key")).Where(k => k != null);
        }

        [Fact]
        public void EveryLanguageHoldsEveryKeyLookedUp()
        {
            string dir = ProgramDir();
            var wanted = new HashSet<string>();
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "src")))
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"(?:FindResource\(""|DynamicResource )(\w+)"))
                    wanted.Add(m.Groups[1].Value);
            wanted.ExceptWith(Keys(Path.Combine(dir, "src", "App.xaml")));
            wanted.ExceptWith(Keys(Path.Combine(dir, "src", "MainWindow.xaml")));
            // Proves the scan found at least one known key, so an empty set cannot pass the test
            // without checking anything.
            Assert.Contains("lblCover", wanted);

            foreach (string culture in new[] { "en-US", "zh-CN", "zh-TW", "de-DE", "es-ES", "fr-FR", "it-IT", "pt-PT" })
            {
                XDocument doc = XDocument.Load(Path.Combine(dir, "Lang", culture + ".xaml"));
                // Only the root's direct children are read, and ToDictionary throws if a language
                // file repeats a key.
                var strings = doc.Root.Elements().ToDictionary(e => (string)e.Attribute(X + "Key"), e => e.Value);
                Assert.Empty(wanted.Where(k => !strings.ContainsKey(k) || strings[k].Trim() == "").Select(k => culture + ": " + k));
            }
        }
    }
}
