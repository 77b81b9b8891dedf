/*
 * Lists the saved image folders, and for the selected one loads .Hir images (making a .Hir copy of
 * any .jpg that has none) and .rephir reports into the thumbnail list bound to ImgListView. The
 * load runs on a background task that the next folder selection or refresh cancels and restarts
 * through the shared tokenSource, token and LoadImgTask fields. After a selection-driven load the
 * FileSystemWatcher is pointed at that folder, and its events feed back into the same refresh
 * path. Adding or removing a folder updates ImageManage.LstFoldList, the list box and the Path
 * table in SQLite, where removal only flips Type from 0 to 1. From the thumbnail list the user can
 * send images to the recycle bin, build a new report from the selected .Hir images, or open a
 * .rephir by extracting it to a temporary folder and rebuilding its cover and image pages in the
 * main window's report list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DBUtility;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;
using IRImageView;
using ThermviewPro;
using System.Data.SQLite;
using System.Xml;
using System.Reflection;

namespace ThermviewPro
{
    /// <summary>
    /// PageMain.xaml 的交互逻辑
    /// </summary>
    public partial class PageMain : Page
    {
        #region 事件定义
        /// <summary>
        /// 影像双击代理
        /// </summary>
        /// <param name="o"></param>
        public delegate void ImageClick(object o);
        /// <summary>
        /// Subscribers receive the item to open from img1_MouseDoubleClick; with no subscriber
        /// attached, a double-click opens nothing.
        /// </summary>
        public ImageClick ImageEvent;
        public delegate void ReportClick(object o);
        /// <summary>
        /// Raised by a right-click with a List&lt;ImageControl&gt; of every selected item, .rephir
        /// ones included; with no subscriber nothing happens.
        /// </summary>
        public ReportClick ReportEvent;

        #endregion


        #region 属性，事件

        public Grid grid;

        /// <summary>
        /// 图片列表
        /// </summary>
        public ObservableCollection<ImageControl> ImgList = new ObservableCollection<ImageControl>();

        #endregion 


        #region 构造
        /// <summary>
        /// ImageManage.LstFoldList must already be filled. Its IRFold objects go into the list box
        /// as they are, so both hold the same objects, which menuDelete_Click relies on when it
        /// removes a folder from both.
        /// </summary>
        public PageMain()
        {
            InitializeComponent();

            foreach (IRFold item in ImageManage.LstFoldList)
            {
                this.lstFilePath.Items.Add(item);
            }

            // Because the view is bound to ImgList, LoadImg only edits the collection on the UI
            // thread and the view follows.
            ImgListView.ItemsSource = ImgList;
            // Create a new FileSystemWatcher and set its properties.
            watcher = new FileSystemWatcher();
            watcher.Path = "";
            /* Watch for changes in LastAccess and LastWrite times, and 
               the renaming of files or directories. */
            watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
               | NotifyFilters.FileName | NotifyFilters.DirectoryName;
            // Every name raises events; OnChanged reloads only for .Hir and .rephir files, so a
            // deleted report leaves the list too.
            watcher.Filter = "*.*";

            // Add event handlers.
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.Created += new FileSystemEventHandler(OnChanged);
            watcher.Deleted += new FileSystemEventHandler(OnChanged);
            watcher.Renamed += new RenamedEventHandler(OnChanged);

            // Events stay off until a selection-driven load finishes and sets watcher.Path; a
            // refresh alone never turns them on.
            watcher.EnableRaisingEvents = false;

            // This comes after the watcher is built because selecting a folder starts a load task
            // that sets watcher.Path when it finishes; selecting first could reach a null watcher.
            if (this.lstFilePath.Items.Count > 0)
            {
                this.lstFilePath.SelectedIndex = 0;
            }

        }
        #endregion

        /// <summary>
        /// Start of the 2-second quiet window in OnChanged. It is set to construction time, so file
        /// events in the first 2 seconds after the page is created are dropped.
        /// </summary>
        DateTime LastUpdateTime = DateTime.Now;

        /// <summary>
        /// Runs on a watcher thread for each change in the watched folder, and the window test
        /// comes first. With a Changed at 0 s, a Changed at 1.5 s is dropped, a Deleted at 2.5 s
        /// reloads without moving the window, and a Changed at 3 s reloads and restarts the window
        /// at 3 s.
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Specify what is done when a file is changed, created, or deleted.
            if (now <= LastUpdateTime.AddMilliseconds(2000))
            {
                return;
            }

            // For a rename FullPath is the new name, so renaming a.txt to a.Hir reloads and
            // renaming a.Hir to a.txt does not; lower-casing makes .Hir and .HIR both match.
            string fileExtension = Path.GetExtension(e.FullPath).ToLower();
            switch (fileExtension)
            {
                case ".hir":
                    break;

                case ".rephir":
                    break;
                default:
                    return;
                 
            }

            // Only Changed events restart the window; created, deleted and renamed files pass the
            // test whenever no Changed was recorded in the last 2 seconds.
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                Console.WriteLine( DateTime.Now.ToString() + e.FullPath);

                LastUpdateTime = now;
            }

            // Reloads the selected folder, not the folder in the event path, on the UI thread
            // through the same cancel, wait and restart sequence as Refresh, so it never runs
            // beside another load.
            this.Dispatcher.Invoke(new Action(() => menurefresh_Click(null, null)));
          

        }
        #region 加载影像

        /// <summary>
        /// 加载影像
        /// </summary>
        /// <param name="path">要读取影像的文件夹路径</param>
        public void LoadImg(string path)
        {
            // The load keeps the token it started with, so cancelling it still reaches it after
            // a later load has put a fresh token in the field.
            CancellationToken token = this.token;
            try
            {

                // Phase one runs on the task thread and builds fileListCheck from the ImageFile
                // entries PhotoList gives for path, keeping only files that pass the checks below.
                // ImgList is left untouched, so the previous folder stays on screen until the scan
                // ends.
                PhotoList photos = new PhotoList(path);
                List<ImageFile> fileList = photos.ToList();

                // One instance opens every candidate in turn and nothing is read back from it. A
                // .jpg or .hir counts as usable when OpenImage returns without throwing, since a
                // throw lands in the catch below and skips the add.
                IRMeterLibrary.Base_Irimage_data irImage = new IRMeterLibrary.Base_Irimage_data();

                List<ImageFile> fileListCheck = new List<ImageFile>();
                for (int i = 0; i < fileList.Count; i++)
                {
                    // A cancelled load returns here without clearing ImgList, so the old list
                    // stays as it was.
                    if (token.IsCancellationRequested) return;
                    try
                    {
                        string fileExtension = Path.GetExtension(fileList[i].Path).ToLower();
                        switch (fileExtension)
                        {
                            case ".jpg":
                                irImage.OpenImage(fileList[i].Path);
                                string hirPath = Path.GetDirectoryName(fileList[i].Path);
                                string fileName = Path.GetFileNameWithoutExtension(fileList[i].Path) + ".Hir";

                                // Same folder and base name with a .Hir extension:
                                // D:\Scan\IR_0001.jpg gives D:\Scan\IR_0001.Hir.
                                hirPath = hirPath + "\\" + fileName;

                                // A .jpg is listed only when no .Hir sits beside it, and only
                                // after it has been copied; the entry is then rewritten in place
                                // to point at the copy. When the .Hir already exists, this .jpg
                                // adds nothing.
                                if (!File.Exists(hirPath))
                                {
                                    File.Copy(fileList[i].Path, hirPath);
                                    fileList[i].Path = hirPath;
                                    fileList[i].Uri = new Uri(hirPath);
                                    fileListCheck.Add(fileList[i]);
                                }
                                break;
                            case ".hir":
                                irImage.OpenImage(fileList[i].Path);
                                fileListCheck.Add(fileList[i]);
                                break;
                            case ".rephir":
                                // Report files are listed without being opened.
                                fileListCheck.Add(fileList[i]);
                                break;
                            default:
                                break;
                        }
                    }

                    catch (Exception ex)
                    {
                        // A failing file is logged to the debug output and skipped, and the scan
                        // goes on with the next one.
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                }

                int checkListCount = fileListCheck.Count;

                // Clearing waits until the whole folder has been scanned. Invoke waits for the UI
                // thread, so the adds below start on an empty list.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ImgList.Clear();
                }));

                // FileList is rebuilt alongside ImgList but holds only .hir items, each linked
                // back to its control through ImgControl.
                ImageManage.FileList.Clear();

                // x walks fileListCheck backwards, so the view shows the scan in reverse: files
                // scanned as a, b, c appear as c, b, a. Invoke is synchronous, so each lambda
                // reads x before the x-- further down; a non-waiting dispatch would read a later
                // value.
                int x = checkListCount;
                for (int i = 1; i <= checkListCount; i++)
                {

                    // Stopping here leaves a partly rebuilt list; the load that replaced this one
                    // clears it again before adding.
                    if (token.IsCancellationRequested) return;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ImageControl ctrl = new ImageControl();

                        string fileExtension = Path.GetExtension(fileListCheck[x - 1].Path).ToLower();
                        switch (fileExtension)
                        {
                            case ".hir":
                                try
                                {
                                    // Thumbnails are decoded at 200 by 200. Any failure falls back
                                    // to the stock photo icon, so the file is still listed.
                                    ctrl.Ico = Common.makeSmallImage(fileListCheck[x - 1].Path, 200, 200);
                                }
                                catch
                                {
                                    ctrl.Ico = new BitmapImage(new Uri("Resource\\Photo.png", UriKind.Relative));
                                }
                                break;
                            case ".rephir":

                                ctrl.Ico = new BitmapImage(new Uri("Resource\\REP.png", UriKind.Relative));
                                break;
                            default:
                                break;
                        }

                        ctrl.FileName = Path.GetFileName(fileListCheck[x - 1].Path);
                        ctrl.Path = fileListCheck[x - 1].Path;
                        // Index counts .hir items only, since FileList grows only for them: shown
                        // as c.rephir, b.Hir, a.Hir, the three controls get 1, 1 and 2.
                        ctrl.Index = ImageManage.FileList.Count + 1;

                        if (fileExtension == ".hir")
                        {
                            IRImageFile fileItem = new IRImageFile();
                            fileItem.Path = fileListCheck[x - 1].Path;
                            fileItem.Index = ImageManage.FileList.Count + 1;
                            fileItem.ImgControl = ctrl;
                            ImageManage.FileList.Add(fileItem);
                        }

                        ImgList.Add(ctrl);


                    }
                    ));
                    // There is a 10 ms pause after each item, so a folder of 300 files takes at
                    // least 3 seconds to list.
                    Thread.Sleep(10);
                    x--;
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-file catch is shown in a message box and ends the
                // load.
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// Collects the whole selection and hands it to ReportEvent subscribers, without filtering
        /// by extension.
        /// </summary>
        private void img1_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            List<ImageControl> imgControl = new List<ImageControl>();
            foreach (var item in this.ImgListView.SelectedItems)
            {
                imgControl.Add(item as ImageControl);
            }

            if (this.ReportEvent != null)
            {
                this.ReportEvent(imgControl);
            }

        }

        /// <summary>
        /// Forwards the sender unchanged to ImageEvent; from ImgListView_MouseDoubleClick and
        /// menuFile_Click, that sender is the selected ImageControl.
        /// </summary>
        private void img1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.ImageEvent != null)
            {
                this.ImageEvent(sender);
            }
        }

        /// <summary>
        /// On each Loaded event, selects the first folder if there are folders but none is
        /// selected, which starts a load through lstFilePath_SelectionChanged.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.lstFilePath.Items.Count != 0 && this.lstFilePath.SelectedIndex == -1)
            {
                this.lstFilePath.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: D:\Site's scans
        /// becomes D:\Site''s scans. Null stays null, which string.Format writes as an empty
        /// string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Adds a folder chosen in the dialog, allowing up to 10 folders; when 10 are already
        /// listed, the lstPathMax message is shown instead.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            if (this.lstFilePath.Items.Count < 10)
            {
                string path = SelectPath();
                // An empty string means the dialog was cancelled.
                if (path != "")
                {
                    IRFold item = new IRFold();
                    // The display name is the last path segment, so D:\Scans\Site1 is shown as
                    // Site1.
                    item.Name = Path.GetFileName(path);
                    item.Path = path;

                    // 添加时检测个是否已经存在

                    bool exists = false;
                    // Duplicates are found by plain string equality on Path, so the same folder
                    // spelled with different letter case counts as new.
                    for (int i = 0; i < ImageManage.LstFoldList.Count; i++)
                    {
                        if (ImageManage.LstFoldList[i].Path == item.Path)
                        {
                            exists = true;
                            break;
                        }

                    }

                    if (!exists)
                    {
                        // Setting SelectedItem raises SelectionChanged, which loads the new folder
                        // at once.
                        ImageManage.LstFoldList.Add(item);
                        this.lstFilePath.Items.Add(item);
                        this.lstFilePath.SelectedItem = item;

                        // Type 0 marks a listed folder; removing the folder in menuDelete_Click
                        // sets it to 1 instead of deleting the row.
                        string sql = string.Format("insert into Path (Name,Path,Type) values ('{0}','{1}',{2})", SqlEscape(item.Name), SqlEscape(item.Path), 0);
                        DbHelperSQLite.ExecuteSql(sql);
                    }


                }
            }
            else
            {
                string msg =this.FindResource("lstPathMax") as string;
                MessageBox.Show(msg, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Returns the dialog's SelectedPath when the user confirmed, and "" when the dialog was
        /// cancelled. A confirmed folder is also remembered as the starting point for the next dialog.
        /// </summary>
        private string SelectPath()
        {
            System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
            if (Common.LastTimeFilePath != null) ofd.SelectedPath = Common.LastTimeFilePath;
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return "";
            if (ofd.SelectedPath != null) Common.LastTimeFilePath = ofd.SelectedPath;
            return ofd.SelectedPath;
        }

        private FileSystemWatcher watcher;
        /// <summary>
        /// Starts a background load of the newly selected folder. After LoadImg returns, whether
        /// finished or cancelled, the same task points the watcher at that folder and turns its
        /// events on; with nothing added (the selection was cleared), it turns them off.
        /// </summary>
        private void lstFilePath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // LoadImgTask is only ever assigned, never cleared, so this branch runs just for the
            // first load. Every later load takes the cancel path even when the previous task has
            // ended, and cancelling a finished load's source has no effect.
            if (LoadImgTask == null)
            {
                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;
                // Because token is passed here, a load cancelled before its task begins never runs
                // at all.
                LoadImgTask = Task.Factory.StartNew(() =>
                {
                    if (e.AddedItems.Count > 0)
                    {
                        IRFold item = e.AddedItems[0] as IRFold;
                        // Common.CurrentFilePath is set before LoadImg starts, so it already names
                        // the folder being loaded.
                        Common.CurrentFilePath = item.Path;
                        LoadImg(item.Path);
                        watcher.Path = item.Path;
                        watcher.EnableRaisingEvents = true;
                    }
                    else
                    {
                        watcher.EnableRaisingEvents = false;
                    }

                }, token);
            }
            else
            {
                // Cancel only raises the flag; the old load stops at its next
                // IsCancellationRequested check in LoadImg. The 100 ms pause runs on the UI
                // thread, so an old load waiting inside a Dispatcher.Invoke stays blocked until
                // the pause ends.
                tokenSource.Cancel();
                Thread.Sleep(100);
                // A fresh source is needed because a cancelled one stays cancelled; the old load
                // keeps its own token, so this does not revive it.
                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;
                LoadImgTask = Task.Factory.StartNew(() =>
                {
                    if (e.AddedItems.Count > 0)
                    {
                        IRFold item = e.AddedItems[0] as IRFold;
                        Common.CurrentFilePath = item.Path;
                        LoadImg(item.Path);
                        watcher.Path = item.Path;
                        watcher.EnableRaisingEvents = true;
                    }
                    else
                    {
                        watcher.EnableRaisingEvents = false;
                    }
                }, token);
            }
        }
        #endregion
        /// <summary>
        /// These fields are shared by the selection, refresh and watcher paths. tokenSource cancels
        /// the running load, token is the value LoadImg copies when it starts, and LoadImgTask
        /// records that a load has been started.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private System.Threading.Tasks.Task LoadImgTask;
        private System.Threading.CancellationToken token;

        /// <summary>
        /// Greport is visible only while the pointer is over the button.
        /// </summary>
        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            Greport.Visibility = System.Windows.Visibility.Visible;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Greport.Visibility = System.Windows.Visibility.Hidden;

        }

        /// <summary>
        /// Builds a new report from the selected .hir images. Selected .rephir files are not added;
        /// when any is selected, CreatWindow is shown first and its dialog result decides whether
        /// to go on.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool isRepHir = false;       //选中的是否包含rephir
            bool isNext = false;
            List<ImageControl> imgControl = new List<ImageControl>();
            foreach (var item in ImgListView.SelectedItems)
            {
                string fileExtension = System.IO.Path.GetExtension((item as ImageControl).Path).ToLower();

                if (fileExtension == ".hir")
                {
                    imgControl.Add(item as ImageControl);
                }

                else if (fileExtension == ".rephir")
                {
                    isRepHir = true;
                }
            }

            if (isRepHir)
            {
                MainWindow irWin = this.Parent as MainWindow;
                // Climbs the visual tree from the page until it meets a MainWindow; if no
                // MainWindow is above the page, the walk ends at null.
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }


              
                    irWin = parent as MainWindow;

                    CreatWindow createWin = new CreatWindow();
                    createWin.Owner = irWin;
                    createWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isNext = (bool)createWin.ShowDialog();

               
            }
            else
            {
                isNext = true;
            }

            if (isNext)
            {

                MessageBoxResult result;
                // 如果是第一次创建报告就直接生成。
                if (Common.IsFirstCreatReport)
                {
                    result = MessageBoxResult.Yes;
                    Common.IsFirstCreatReport = false;
                }
                else
                {

                    string msg = this.FindResource("MsgNewReport") as string;

                    result = MessageBox.Show(msg, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                }

                if (result == MessageBoxResult.Yes)
                {
                    MainWindow irWin = this.Parent as MainWindow;
                    DependencyObject parent = VisualTreeHelper.GetParent(this);
                    while (!(parent is MainWindow) && parent != null)
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    irWin = parent as MainWindow;
                    // 释放报告。
                    if (irWin.pagelist != null)
                    {
                        irWin.pagelist.Dispose();
                        irWin.pagelist = null;
                    }

                    // The lines below need OpenDefaultTemplate to leave a new pagelist on irWin,
                    // since it was set to null just above.
                    irWin.OpenDefaultTemplate();
              

                    irWin.pagelist.pro = new ProgressWin();
                    irWin.pagelist.pro.Owner = irWin;
                    irWin.pagelist.pro.ShowInTaskbar = false;
                    irWin.pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    // Switches the main window to its report page before the images are added.
                    irWin.btnReport.IsChecked = true;
                    irWin.IndexPage = PageTypeEnum.Report;

                    int i = 0;

                    // Adds the images on a worker task with one Invoke per image, so each appears
                    // as it is added, and reports progress after each one. With 4 images that is 1
                    // of 4 through 4 of 4, then 4 of 4 again from the final call.
                    Task.Factory.StartNew(() =>
                     {
                         this.Dispatcher.Invoke(new Action(() =>
                         {
                             irWin.pagelist.pro.Show();
                         }));

                         foreach (var item in imgControl)
                         {

                             this.Dispatcher.Invoke(new Action(() =>
                             {
                                 // Each report entry is a fresh control that carries only the file
                                 // name and path; the thumbnail controls in ImgList are not
                                 // reused.
                                 ImageControl ctrl = new ImageControl();

                                 ctrl.FileName = System.IO.Path.GetFileName(item.Path);
                                 ctrl.Path = item.Path;
                                 irWin.pagelist.lstImgList.Add(ctrl);

                             }));
                             i++;
                             irWin.pagelist.Progress(i, imgControl.Count);
                         }

                         irWin.pagelist.Progress(i, imgControl.Count);
                     });
                }
            }
        }

        /// <summary>
        /// Only a left-button double-click with a selected item does anything: a .hir opens through
        /// ImageEvent, a .rephir through the Open menu path, and other extensions are ignored.
        /// </summary>
        private void ImgListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ListView list = sender as ListView;
                if (list.SelectedItem != null)
                {
                    object selectedItem = list.SelectedItem;
                    string fileExtension = System.IO.Path.GetExtension((selectedItem as ImageControl).FileName).ToLower();

                    switch (fileExtension)
                    {
                        case ".hir":
                            img1_MouseDoubleClick(selectedItem, null);
                            break;

                        case ".rephir":
                            // new RoutedEventArgs() has no OriginalSource, so menuFile_Click falls
                            // back to this sender, and its Name selects the open branch.
                            MenuItem item = new MenuItem();
                            item.Name = "menuOpen";
                            menuFile_Click(item, new RoutedEventArgs());
                            break;

                    }


                }
            }
        }

        /// <summary>
        /// Clears the selection on each left-button press that reaches the list itself.
        /// </summary>
        private void ImgListView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListView list = sender as ListView;

            list.SelectedItems.Clear();

        }

        /// <summary>
        /// Handles the folder list's menu: opening the folder in Explorer, removing it from the
        /// list, or reloading it.
        /// </summary>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            // From the item containers' EventSetter the sender is the list item; the MenuItem is the source.
            MenuItem item = e.OriginalSource as MenuItem ?? sender as MenuItem;

            bool isDelete = false;
            IRFold fold = this.lstFilePath.SelectedItem as IRFold;
            switch (item.Name)
            {
                case "menuOpenFolder":
                    {
                        try
                        {
                            // /root makes Explorer open with this folder at the top of its tree.
                            System.Diagnostics.Process.Start("explorer.exe", string.Format("/root,\"{0}\"", fold.Path));
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        
                    }
                    break;
                case "menuDelete":
                    {
                        // With no folder selected there is nothing to remove.
                        if (fold == null) break;
                        // The folder is removed only if a listed (Type 0) row exists for it; the
                        // loop just checks that at least one row came back.
                        string sql = string.Format("select * from Path where Path = '{0}' and Type = 0", SqlEscape(fold.Path));
                        SQLiteDataReader read = DbHelperSQLite.ExecuteReader(sql);
                        while (read.Read())
                        {
                            isDelete = true;
                            break;
                        }
                        read.Close();

                        if (isDelete)
                        {
                            // The row is kept with Type 1, so it no longer counts as listed; every
                            // row with this path is updated.
                            string sqlUpdate = string.Format("UPDATE Path SET Type = 1 WHERE Path = '{0}'", SqlEscape(fold.Path));
                                DbHelperSQLite.ExecuteSql(sqlUpdate);
                              // Removing the selected item clears the selection, and the resulting
                              // SelectionChanged, with nothing added, turns the watcher off.
                              // LstFoldList holds the same IRFold object, so it is removed from
                              // there too.
                              this.lstFilePath.Items.Remove(this.lstFilePath.SelectedItem);
                              ImageManage.LstFoldList.Remove(fold);

                            // Selecting the first remaining folder starts its load. With no
                            // folders left no load runs, so ImgList is cleared here instead.
                            if (this.lstFilePath.Items.Count != 0)
                            {
                                this.lstFilePath.SelectedIndex = 0;
                            }
                            else
                            {
                                ImgList.Clear();
                            }
                        }

                    }
                    break;
                case "menuRefresh":
                    {
                        // Uses the same cancel-and-restart sequence as menurefresh_Click and
                        // leaves the watcher as it is.
                        if (this.lstFilePath.SelectedIndex != -1)
                        {

                            if (LoadImgTask == null)
                            {
                                tokenSource = new CancellationTokenSource();
                                token = tokenSource.Token;
                                LoadImgTask = Task.Factory.StartNew(() =>
                                {
                                    Common.CurrentFilePath = fold.Path;
                                    LoadImg(fold.Path);
                                }, token);
                            }
                            else
                            {
                                tokenSource.Cancel();
                                Thread.Sleep(100);
                                tokenSource = new CancellationTokenSource();
                                token = tokenSource.Token;
                                LoadImgTask = Task.Factory.StartNew(() =>
                                {
                                    Common.CurrentFilePath = fold.Path;
                                    LoadImg(fold.Path);
                                }, token);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The report button is enabled when at least one selected item is a .hir; a selection of
        /// only .rephir files, or no selection, disables it.
        /// </summary>
        private void ImgListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ImgListView.SelectedIndex == -1)
            {
                btnCreateRpt.IsEnabled = false;
            }
            else
            {
                foreach (var item in ImgListView.SelectedItems)
                {
                    ImageControl img = item as ImageControl;

                    string fileExtension = System.IO.Path.GetExtension(img.Path).ToLower();

                    if (fileExtension == ".hir")
                    {
                        btnCreateRpt.IsEnabled = true;
                        return;
                    }

                }

                btnCreateRpt.IsEnabled = false;
            }
        }

        private void ImgListView_KeyDown(object sender, KeyEventArgs e)
        {
            System.Console.WriteLine("ImgListView_KeyDown");
            // Delete in the image list removes files, while Delete in the folder list
            // (lstFilePath_KeyDown) only unlists the folder.
            if (e.Key == Key.Delete)
            {
                DeleteIRImage();
            }
        }

        /// <summary>
        /// Sends the selected files to the recycle bin after a DelWindow confirmation. Nothing here
        /// edits ImgList; the items leave the view only through a reload, such as the one OnChanged
        /// starts for a deleted .Hir or .rephir.
        /// </summary>
        void DeleteIRImage()
        {
            List<ImageControl> imgControl = new List<ImageControl>();
            if (ImgListView.SelectedItems.Count > 0)
            {
                foreach (var item in ImgListView.SelectedItems)
                {
                    imgControl.Add(item as ImageControl);
                }

                MainWindow irWin = this.Parent as MainWindow;
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }


                irWin = parent as MainWindow;

                DelWindow delWin = new DelWindow();
                delWin.Owner = irWin;
                delWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // For several items the tip gives the count, e.g. 3 followed by MsgDel3; for one
                // item it gives the file name followed by MsgDel2.
                if (this.ImgListView.SelectedItems.Count > 1)
                {
                    delWin.TipText = this.ImgListView.SelectedItems.Count + " " + this.FindResource("MsgDel3").ToString();

                }
                else
                {
                    delWin.TipText = Path.GetFileName((ImgListView.SelectedItem as ImageControl).Path) + " " + this.FindResource("MsgDel2").ToString();
                }

                bool isNext = (bool)delWin.ShowDialog();

                if (isNext)
                {
                    foreach (var item in imgControl)
                    {
                        string path = item.Path;

                        // The .jpg beside the file goes too: D:\Scan\IR_0001.Hir also removes
                        // D:\Scan\IR_0001.jpg, the file LoadImg may have copied it from. A .rephir
                        // takes a same-named .jpg with it as well.
                        string jpgPath = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path) + ".jpg";
                        if (File.Exists(jpgPath))
                        {
                            // Files go to the recycle bin, and a dialog appears only if the delete
                            // fails.
                            Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(jpgPath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                            Console.WriteLine("删除文件完成" + jpgPath);
                        }
                        if (File.Exists(path))
                        {
                            Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                            Console.WriteLine("删除文件完成" + path);
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Delete here goes through menuDelete_Click's removal branch, which needs a selected
        /// folder and a Type 0 row.
        /// </summary>
        private void lstFilePath_KeyDown(object sender, KeyEventArgs e)
        {
            System.Console.WriteLine("lstFilePath_KeyDown");
            if (e.Key == Key.Delete)
            {
                MenuItem item = new MenuItem();
                item.Name = "menuDelete";
                // With no OriginalSource in the args, the handler uses this menu item's Name.
                menuDelete_Click(item, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Handles the image list's menu: open, show in Explorer, or delete. Opening a .rephir asks
        /// for confirmation unless it is the first report, extracts the file into a new temporary
        /// folder, rebuilds the cover page from cover.xml on the UI thread, and then adds one image
        /// page per entry on a worker task.
        /// </summary>
        private void menuFile_Click(object sender, RoutedEventArgs e)
        {
            // From the item containers' EventSetter the sender is the list item; the MenuItem is the source.
            MenuItem item = e.OriginalSource as MenuItem ?? sender as MenuItem;
            IRFold fold = this.lstFilePath.SelectedItem as IRFold;
            object selectedItem = this.ImgListView.SelectedItem;
            switch (item.Name)
            {
                case "menuOpen":
                    {
                        string fileExtension = System.IO.Path.GetExtension((selectedItem as ImageControl).FileName).ToLower();

                        switch (fileExtension)
                        {
                            case ".hir":
                                img1_MouseDoubleClick(selectedItem, null);
                                break;

                            case ".rephir":
                                {
                                    Guid guid = Guid.NewGuid();
                                    //获取LocalAppData文件夹路径
                                    string cachePathFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                                    // The cache folder is unique per open,
                                    // LocalAppData\Temp\<entry assembly name>\<new GUID>, so two
                                    // opens do not share extracted files.
                                    string productName = Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().GetName().Name);
                                    string cachePath = cachePathFolder + @"\Temp\" + productName + "\\"+guid;

                                    // Filled by ReadImg below; it stays null when the user answers
                                    // No.
                                    List<RPControl> entries = null;
                                    MessageBoxResult result;
                                    // 如果是第一次创建报告就直接生成。
                                    if (Common.IsFirstCreatReport)
                                    {
                                        result = MessageBoxResult.Yes;
                                        Common.IsFirstCreatReport = false;
                                    }
                                    else
                                    {

                                        string msg = this.FindResource("MsgOpenReport") as string;

                                        result = MessageBox.Show(msg, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    }

                                 

                                    if (result == MessageBoxResult.Yes)
                                    {
                                        MainWindow irWin = null;
                                        DependencyObject parent = VisualTreeHelper.GetParent(this);
                                        while (!(parent is MainWindow) && parent != null)
                                        {
                                            parent = VisualTreeHelper.GetParent(parent);
                                        }
                                        irWin = parent as MainWindow;

                                        // The main window switches to its report page before
                                        // extraction, so that page is shown while the files are
                                        // read.
                                        irWin.btnReport.IsChecked = true;
                                        irWin.IndexPage = PageTypeEnum.Report;

                                        List<string> hirPaths = new List<string>();

                                        if (!Directory.Exists(cachePath))
                                        {
                                            Directory.CreateDirectory(cachePath);
                                        }

                                        // The code after this expects ReadImg to have written
                                        // cover.xml and the .Hir images into cachePath. The
                                        // entries it returns give each page's file name, comment
                                        // and display options.
                                        entries = MainWindow.ReadImg((selectedItem as ImageControl).Path, cachePath);
                                        DirectoryInfo root = new DirectoryInfo(cachePath);
                                        // On Windows the *.Hir pattern matches regardless of case,
                                        // so .hir and .HIR files are collected as well.
                                        foreach (FileInfo f in root.GetFiles("*.Hir"))
                                        {
                                            hirPaths.Add(f.FullName);
                                        }

                                        if (irWin.pagelist != null)
                                        {
                                            irWin.pagelist.Dispose();
                                            irWin.pagelist = null;
                                        }

                                        // A fresh report list replaces the old one, which was
                                        // disposed just above.
                                        irWin.pagelist = new PageRptList();

                                        PageCover coverPage = new PageCover();

                                        coverPage.designer.Clear();
                                        XmlDocument xmldoc = new XmlDocument();
                                        // With no resolver, loading does not fetch external DTDs
                                        // or entities that the file refers to.
                                        xmldoc.XmlResolver = null;

                                        xmldoc.Load(cachePath + "\\cover.xml");

                                        XmlNode rootNode = xmldoc.SelectSingleNode("/root");

                                        XmlNodeList rootChildren = rootNode.ChildNodes;
                                        // Each child of /root wraps one element, and its first
                                        // child names the kind: TextBox or Image. Other kinds are
                                        // ignored. A wrapper with no children makes elementNode null and
                                        // aborts the open.
                                        foreach (XmlNode element in rootChildren)
                                        {
                                            XmlNode elementNode = element.ChildNodes[0];
                                            switch (elementNode.Name)
                                            {
                                                case "TextBox":
                                                    {
                                                        // These attributes are required: if one is missing,
                                                        // GetNamedItem returns null and the read throws.
                                                        // Only TextDecorations has a fallback, to an empty
                                                        // string.
                                                        string Top = elementNode.Attributes.GetNamedItem("Top").InnerText;
                                                        string Left = elementNode.Attributes.GetNamedItem("Left").InnerText;

                                                        string Width = elementNode.Attributes.GetNamedItem("Width").InnerText;
                                                        string Height = elementNode.Attributes.GetNamedItem("Height").InnerText;
                                                        string FontName = elementNode.Attributes.GetNamedItem("FontName").InnerText;
                                                        string FontSize = elementNode.Attributes.GetNamedItem("FontSize").InnerText;
                                                        string FontWeight = elementNode.Attributes.GetNamedItem("FontWeight").InnerText;
                                                        string FontStyle = elementNode.Attributes.GetNamedItem("FontStyle").InnerText;
                                                        string Align = elementNode.Attributes.GetNamedItem("Align").InnerText;
                                                        string Text = elementNode.Attributes.GetNamedItem("Text").InnerText;

                                                        string TextDecorations = "";
                                                        try
                                                        {
                                                            TextDecorations = elementNode.Attributes.GetNamedItem("TextDecorations").InnerText;
                                                        }
                                                        catch 
                                                        {
                                                            TextDecorations = "";
                                                        }

                                                     

                                                        TextBox textBox = new TextBox();

                                                        // Only Underline is applied; any other value leaves
                                                        // the box undecorated.
                                                        switch (TextDecorations)
                                                        {
                                                            case "Underline":
                                                                textBox.TextDecorations = System.Windows.TextDecorations.Underline;
                                                                break;
                                                            default:
                                                                break;
                                                        }
 
                                                        // Width and Height must parse as whole numbers: 120
                                                        // gives 120, while 120.5 or an empty value falls
                                                        // back to 100 wide and 50 high.
                                                        try
                                                        {
                                                            textBox.Width = Convert.ToInt32(Width);
                                                        }
                                                        catch
                                                        {
                                                            textBox.Width = 100;
                                                        }
                                                        try
                                                        {
                                                            textBox.Height = Convert.ToInt32(Height);
                                                        }
                                                        catch
                                                        {
                                                            textBox.Height = 50;
                                                        }

                                                        textBox.Style = FindResource("ReportTextBoxStyle") as Style;
                                                        textBox.TextWrapping = TextWrapping.Wrap;
                                                        // Top, Left and FontSize have no fallback; a value
                                                        // that does not parse as a number throws out of this
                                                        // handler.
                                                        textBox.SetValue(Canvas.TopProperty, Convert.ToDouble(Top));
                                                        textBox.SetValue(Canvas.LeftProperty, Convert.ToDouble(Left));
                                                        textBox.FontFamily = new FontFamily(FontName);
                                                        textBox.FontSize = Convert.ToDouble(FontSize);
                                                        // Bold and Italic are the only styles recognised;
                                                        // other values give normal weight and the default
                                                        // style.
                                                        switch (FontWeight)
                                                        {
                                                            case "Bold":
                                                                textBox.FontWeight = FontWeights.Bold;
                                                                break;
                                                            default:
                                                                textBox.FontWeight = FontWeights.Normal;
                                                                break;
                                                        }
                                                        switch (FontStyle)
                                                        {
                                                            case "Italic":
                                                                textBox.FontStyle = FontStyles.Italic;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                        // Center and Right are recognised; anything else
                                                        // aligns left.
                                                        switch (Align)
                                                        {
                                                            case "Center":
                                                                textBox.HorizontalContentAlignment = HorizontalAlignment.Center; break;
                                                            case "Right":
                                                                textBox.HorizontalContentAlignment = HorizontalAlignment.Right; break;
                                                            default:
                                                                textBox.HorizontalContentAlignment = HorizontalAlignment.Left; break;
                                                        }
                                                        // The rebuilt box uses coverPage's own click
                                                        // handler, and the designer wrapper lets it be moved
                                                        // and resized in both directions.
                                                        textBox.PreviewMouseLeftButtonDown += coverPage.text_PreviewMouseLeftButtonDown;
                                                        textBox.Text = Text;
                                                        WPFDesigner.DesignerComponent component = new WPFDesigner.DesignerComponent(textBox);
                                                        component.CanMove = true; component.CanHResize = true; component.CanVResize = true;
                                                        coverPage.designer.Add(component);
                                                    }
                                                    break;
                                                case "Image":
                                                    {
                                                        string Top = elementNode.Attributes.GetNamedItem("Top").InnerText;
                                                        string Left = elementNode.Attributes.GetNamedItem("Left").InnerText;
                                                        string Logowidth = elementNode.Attributes.GetNamedItem("Width").InnerText;
                                                        string Logoheight = elementNode.Attributes.GetNamedItem("Height").InnerText;
                                                        // The element's text is the image as base64; text
                                                        // that is not valid base64 makes FromBase64String
                                                        // throw.
                                                        string Logo = elementNode.InnerText;
                                                        byte[] imageData = Convert.FromBase64String(Logo);
                                                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                                                        img.Source = Common.ByteArrayToBitmapImage(imageData);
                                                        img.Focusable = true;
                                                        try{
                                                            // Unlike the TextBox sizes, these parse as decimals,
                                                            // so 120.5 is kept; only a value that fails to parse
                                                            // falls back to 100 by 50.
                                                            img.Width = Convert.ToDouble(Logowidth);
                                                        }catch{
                                                            img.Width = 100;
                                                        }
                                                        try{
                                                            img.Height = Convert.ToDouble(Logoheight);
                                                        }catch(Exception ex1){
                                                             img.Height = 50;
                                                        }
                                                        img.SetValue(Canvas.TopProperty, Convert.ToDouble(Top));
                                                        img.SetValue(Canvas.LeftProperty, Convert.ToDouble(Left));
                                                        img.MouseLeftButtonDown += coverPage.img_MouseLeftButtonDown;
                                                        WPFDesigner.DesignerComponent component = new WPFDesigner.DesignerComponent(img);
                                                        component.CanMove = true; component.CanHResize = true; component.CanVResize = true;
                                                        coverPage.designer.Add(component);
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                        // The cover goes first in both the page map and the list,
                                        // and selecting index 0 shows it.
                                        string lblCover = this.FindResource("lblCover") as string;
                                        ImageControl coverItem = new ImageControl();
                                        coverItem.FileName = lblCover;
                                        irWin.pagelist.PageContentList.Add(coverItem, coverPage);
                                        irWin.pagelist.lstImgList.Add(coverItem);
                                        irWin.pagelist.lstFilePath.SelectedIndex = 0;
                                        // The report list becomes the panel's content; any
                                        // exception from RemoveBackEntry is ignored and the open
                                        // continues.
                                        irWin.TestPanel.Content = irWin.pagelist;
                                        try
                                        {
                                            irWin.TestPanel.RemoveBackEntry();
                                        }
                                        catch
                                        { 
                                        
                                        }
                                        // LastReport now points at the report list just built.
                                        Common.LastReport = null;
                                        Common.LastReport = irWin.pagelist;

                                        irWin.pagelist.pro = new ProgressWin();
                                        irWin.pagelist.pro.Owner = irWin;
                                        irWin.pagelist.pro.ShowInTaskbar = false;
                                        irWin.pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;


                                        // i starts at 1 to count the cover page.
                                        int i = 1;

                                        Task.Factory.StartNew(() =>
                                        {
                                            this.Dispatcher.Invoke(new Action(() =>
                                            {
                                                irWin.pagelist.pro.Show();
                                            }));


                                            // Pages follow the order of entries. Each entry
                                            // is matched to an extracted .Hir by exact file name.
                                            // Entries with no matching file, or whose file fails
                                            // to open, are left out without a message.
                                            foreach (var entry in entries)
                                            {
                                                foreach (var hirPath in hirPaths)
                                                {

                                                    if (entry.Name == Path.GetFileName(hirPath))
                                                    {
                                                        // Each matched file is opened into its own 400 by
                                                        // 400 viewer on the worker thread; a file that fails
                                                        // to open is skipped.
                                                        IRImageView.IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                                                        irPic.Width = 400;
                                                        irPic.Height = 400;
                                                        if (irPic.OpenImage(hirPath))
                                                        {
                                                            this.Dispatcher.Invoke(new Action(() =>
                                                            {
                                                                // The page takes the entry's comment and the states
                                                                // of its chk_IR, chk_VL, chk_Data, chk_INF and
                                                                // chk_Comment boxes, and its Delete event is handled
                                                                // by the report list.
                                                                PageRpt2 imagePage = new PageRpt2(hirPath, irPic);
                                                                imagePage.Comment = entry.Comment;
                                                                imagePage.chk_IR.IsChecked = entry.IsShowIR;
                                                                imagePage.chk_VL.IsChecked = entry.IsShowVL;
                                                                imagePage.chk_Data.IsChecked = entry.IsShowData;
                                                                imagePage.chk_INF.IsChecked = entry.IsShowInfo;
                                                                imagePage.chk_Comment.IsChecked = entry.IsShowComment;
                                                                imagePage.Delete += irWin.pagelist.pageRpt2_Delete;

                                                                ImageControl pageItem = new ImageControl();
                                                                pageItem.FileName = entry.Name;
                                                                pageItem.Path = hirPath;
                                                                irWin.pagelist.PageContentList.Add(pageItem, imagePage);
                                                                irWin.pagelist.lstImgList.Add(pageItem);
                                                                i++;
                                                                // i already counts the cover, so the first image
                                                                // page reports 2. Progress may go past entries.Count;
                                                                // the final call below resets it to exactly Count of
                                                                // Count.
                                                                irWin.pagelist.Progress(i, entries.Count);
                                                            }));

                                                            // Invoke waits for the UI thread, so the page has
                                                            // been built from irPic before CloseImage runs; a
                                                            // non-waiting dispatch would close it first.
                                                            irPic.CloseImage();
                                                            // There is a 10 ms pause between pages.
                                                            Thread.Sleep(10);
                                                        }
                                                    }
                                                }
                                            }

                                            irWin.pagelist.Progress(entries.Count, entries.Count);
                                        });


                                    }
                                }
                                break;
                            default:
                                break;
                        }

                    }

                    break;

                case "menuOpenFolder2":
                    {
                        // /select opens the containing folder with this file highlighted.
                        string selectedPath = (selectedItem as ImageControl).Path;
                        try
                        {
                            System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,\"{0}\"", selectedPath));
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    break;
                case "menuDelete":
                    // The menu's Delete and the Delete key share the same confirmation and
                    // recycle-bin path.
                    DeleteIRImage();
                    break;
                default:
                    break;

            }

        }

        /// <summary>
        /// Reloads the selected folder with the same cancel-and-restart sequence as a folder
        /// selection, but leaves the watcher as it is. The captured item keeps the task on this
        /// folder even if the selection changes before the task runs.
        /// </summary>
        private void menurefresh_Click(object sender, RoutedEventArgs e)
        {
            // With no folder selected, nothing is reloaded.
            if (this.lstFilePath.SelectedIndex != -1)
            {
                IRFold item = this.lstFilePath.SelectedItem as IRFold;

                if (LoadImgTask == null)
                {
                    tokenSource = new CancellationTokenSource();
                    token = tokenSource.Token;
                    LoadImgTask = Task.Factory.StartNew(() =>
                    {
                        Common.CurrentFilePath = item.Path;
                        LoadImg(item.Path);
                    }, token);
                }
                else
                {
                    tokenSource.Cancel();
                    Thread.Sleep(100);
                    tokenSource = new CancellationTokenSource();
                    token = tokenSource.Token;
                    LoadImgTask = Task.Factory.StartNew(() =>
                    {
                        Common.CurrentFilePath = item.Path;
                        LoadImg(item.Path);
                    }, token);
                }
            }
        }
    }
}
