using System;
using System.IO;

namespace ThermviewPro
{
    /// <summary>
    /// Appends lines to log.txt in the program's LocalApplicationData folder (beside data.db3).
    /// </summary>
    public class logging
    {
        /// <summary>
        /// withTime puts the date and time before the message.
        /// </summary>
        public void WriterLine(string msg, bool withTime)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(logging).Assembly.GetName().Name);
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "log.txt"), (withTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") : "") + msg + Environment.NewLine);
        }
    }
}
