using System;
using System.IO;
using System.Windows;

namespace ThermviewPro
{
    public partial class App : Application
    {
        /// <summary>
        /// A file named on the command line (.hir or .rephir) is opened once MainWindow has loaded.
        /// The working folder becomes the program's, where the thumbnails' relative
        /// Resource\Photo.png and Resource\REP.png are read.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MainWindow window = new MainWindow();
            // MainWindow's IRImageProcess field is created first and would otherwise be the MainWindow.
            this.MainWindow = window;
            if (e.Args.Length > 0)
                window.StartupFilePath = Path.GetFullPath(e.Args[0]);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            window.Show();
        }
    }
}
