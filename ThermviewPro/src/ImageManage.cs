using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace ThermviewPro
{
    /// <summary>
    /// A thumbnail in the file and report lists (bound by Ico and FileName).
    /// </summary>
    public class ImageControl
    {
        public ImageSource Ico { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
        public int Index { get; set; }
    }

    /// <summary>
    /// A folder in the file browser's list.
    /// </summary>
    public class IRFold
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// An image of the current folder; Index counts from 1.
    /// </summary>
    public class IRImageFile
    {
        public int Index { get; set; }
        public string Path { get; set; }
        public ImageControl ImgControl { get; set; }
    }

    /// <summary>
    /// The saved folders and the images of the current folder, with the one open in the image page.
    /// </summary>
    public static class ImageManage
    {
        public static int SelectIndex;
        public static List<IRFold> LstFoldList = new List<IRFold>();
        public static List<IRImageFile> FileList = new List<IRImageFile>();

        /// <summary>
        /// The image before the open one; from the first, the last.
        /// </summary>
        public static int GetPreIndex()
        {
            return SelectIndex > 1 ? SelectIndex - 1 : FileList.Count;
        }

        /// <summary>
        /// The image after the open one; from the last, the first.
        /// </summary>
        public static int GetNextIndex()
        {
            return SelectIndex < FileList.Count ? SelectIndex + 1 : 1;
        }
    }

    /// <summary>
    /// The files of a folder, by name.
    /// </summary>
    public class PhotoList : ObservableCollection<ImageFile>
    {
        public PhotoList(string path)
            : base(Directory.GetFiles(path).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => new ImageFile(f)))
        {
        }
    }

    public class ImageFile
    {
        public ImageFile(string path)
        {
            Path = path;
            Uri = new Uri(path);
        }

        public string Path { get; set; }
        public Uri Uri { get; set; }
    }
}
