/*
 * Points LocalApplicationData at a temporary folder through XDG_DATA_HOME, so xmlConfig creates
 * its settings file there from the defaults. The test reads every key that start-up reads, parses
 * each one as start-up does, writes two keys, and reads them back through a new instance. The
 * environment variable is saved and restored in Dispose, so later tests see the original value.
 */
using System;
using System.IO;
using ThermviewPro;
using Xunit;

namespace Tests.ThermviewPro
{
    /// <summary>
    /// xmlConfig over the settings file made from the shipped defaults, read as MainWindow reads it
    /// at start and written as SetDialog writes it.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tvp-cfg-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can put back the value this process had before the test.
        /// </summary>
        private readonly string oldXdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public SettingsTests()
        {
            // LocalApplicationData is XDG_DATA_HOME under Mono.
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldXdg);
            try { Directory.Delete(dir, true); } catch { }
        }

        [Fact]
        public void StartReadsEveryKeyFromDefaultsAndDialogChangesAreKept()
        {
            xmlConfig config = new xmlConfig();
            // Constructing xmlConfig alone must create Config.xml under the Tests folder of the
            // redirected data directory.
            Assert.True(File.Exists(Path.Combine(dir, "Tests", "Config.xml")));

            // MainWindow.Window_Loaded: every key read with .ToString(), then parsed
            foreach (string key in new[] { "Language", "TempUnit", "LengthUnit", "BrushWidth", "BorderColor", "SelectColor", "UnSelColor", "MaxTempColor", "MinTempColor", "Lock", "ShowTemp", "ShowMaxTemp", "ShowMinTemp", "SavePath" })
                Assert.NotNull(config.ReadConfig(key));
            foreach (string key in new[] { "BorderColor", "SelectColor", "UnSelColor", "MaxTempColor", "MinTempColor" })
                System.Drawing.ColorTranslator.FromHtml(config.ReadConfig(key));
            foreach (string key in new[] { "ShowTemp", "ShowMaxTemp", "ShowMinTemp", "Lock" })
                Convert.ToBoolean(config.ReadConfig(key));
            int.Parse(config.ReadConfig("BrushWidth"));
            Assert.Contains(config.ReadConfig("TempUnit"), new[] { "°C", "°F", "K" });
            Assert.Contains(config.ReadConfig("LengthUnit"), new[] { "m", "ft" });
            Assert.Contains(config.ReadConfig("Language"), new[] { "en-US", "zh-CN", "zh-TW", "de-DE", "es-ES", "fr-FR", "it-IT", "pt-PT" });

            // SetDialog.btnOK_Click, then the next start
            config.WriteConfig("TempUnit", "°F");
            config.WriteConfig("Language", "zh-TW");
            // A new instance reads the file again, so it sees the written values. LengthUnit,
            // never written, keeps its default.
            xmlConfig next = new xmlConfig();
            Assert.Equal("°F", next.ReadConfig("TempUnit"));
            Assert.Equal("zh-TW", next.ReadConfig("Language"));
            Assert.Equal("m", next.ReadConfig("LengthUnit"));
        }
    }
}
