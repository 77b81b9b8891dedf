/*
 * Keeps the settings in memory as one XmlDocument loaded in the constructor. ReadConfig looks a
 * key up among the root's child elements. WriteConfig changes or adds that element and saves the
 * whole file at once, so each write is on disk before it returns.
 */
using System;
using System.IO;
using System.Xml;

namespace ThermviewPro
{
    /// <summary>
    /// The user's settings, LocalApplicationData\ThermviewPro\Config.xml (beside data.db3), made from the
    /// defaults in Config.xml beside the program when it is missing. One element per key.
    /// </summary>
    public class xmlConfig
    {
        private readonly string fileName;
        private readonly XmlDocument doc = new XmlDocument();

        public xmlConfig()
        {
            // The folder is named after the assembly, so it lies beside the other per-user files
            // the program keeps there.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(xmlConfig).Assembly.GetName().Name);
            fileName = Path.Combine(dir, "Config.xml");
            if (!File.Exists(fileName))
            {
                Directory.CreateDirectory(dir);
                // If the default Config.xml is missing beside the program, File.Copy throws and no
                // settings object is made.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml"), fileName);
            }
            doc.Load(fileName);
        }

        public string ReadConfig(string key)
        {
            // The indexer gives the first child element with that name, or null, which makes
            // ReadConfig return null for an unknown key.
            XmlElement node = doc.DocumentElement[key];
            return node == null ? null : node.InnerText;
        }

        public void WriteConfig(string key, string value)
        {
            XmlElement node = doc.DocumentElement[key];
            if (node == null)
                node = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(key));
            node.InnerText = value;
            // Every call saves the whole document, so a batch of writes costs one save each.
            doc.Save(fileName);
        }
    }
}
