/*
 * Builds a report from infrared image files. The left list shows thumbnails of the .hir files in
 * the current folder, filled by a background task. The right list holds the report entries, with
 * the cover first. Each entry's page (PageCover or PageRpt2) is built on first selection, cached
 * in PageContentList and shown in the page frame. Export passes the MainWindow to a PDF or Excel
 * writer. The .Rephir save writes the cover as XML and each image file as a marshalled RPControl
 * header followed by its bytes, and OpenRehir rebuilds a fresh PageRptList from such a bundle.
 * Long jobs run on tasks, marshal UI work through the Dispatcher and report to the shared pro
 * window through Progress.
 */
namespace ThermviewPro
{
    using ColorPicker.Models;
    using IRMeterLibrary;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;
    using WPFDesigner;
    using System.Xml.Linq;
    using IRImageView;

    /// <summary>
    /// PageRptList.xaml 的交互逻辑
    /// </summary>
    public partial class PageRptList : Page
    {
        /// <summary>
        /// Binds both lists to their collections before the folder scan starts, so thumbnails that
        /// LoadImg adds later appear as they arrive.
        /// </summary>
        public PageRptList()
        {
            InitializeComponent();
            listImg.ItemsSource = ImgList;
            lstFilePath.ItemsSource = lstImgList;
            LoadCurrentFolder();
        }

        /// <summary>
        /// Lists the images of the folder chosen in the file browser, in the background.
        /// </summary>
        private void LoadCurrentFolder()
        {
            // Nothing is listed while Common.CurrentFilePath is null; otherwise LoadImg runs on a
            // thread-pool task and the caller returns without waiting for it.
            if (Common.CurrentFilePath != null)
            {
                Task.Factory.StartNew(() =>
                {
                    LoadImg(Common.CurrentFilePath);
                });
            }
        }
        /// <summary>
        /// Progress window of the job currently running. Each long operation assigns a new one, and
        /// Progress updates and closes whichever window this field holds at the time of the call.
        /// </summary>
        public ProgressWin pro = null;
        /// <summary>
        /// Cache from a report entry to its page: the cover entry maps to a PageCover and image
        /// entries map to PageRpt2 instances. An image entry added from the thumbnail list gets its
        /// page only when it is first selected.
        /// </summary>
        public Dictionary<ImageControl, Object> PageContentList = new Dictionary<ImageControl, object>();
        /// <summary>
        /// Thumbnails of the current folder, bound to listImg and refilled by LoadImg.
        /// </summary>
        public ObservableCollection<ImageControl> ImgList = new ObservableCollection<ImageControl>();
        /// <summary>
        /// Report entries bound to lstFilePath. Index 0 is the cover and later indices are image
        /// entries; the save loop, the duplicate check and the delete paths depend on that order.
        /// </summary>
        public ObservableCollection<ImageControl> lstImgList = new ObservableCollection<ImageControl>();

        /// <summary>
        /// Shows the page of the selected report entry in the page frame, building and caching a
        /// PageRpt2 the first time an image entry is chosen.
        /// </summary>
        private void lstFilePath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the cover, and its page is looked up directly, so a list whose first
            // entry has no cached page throws KeyNotFoundException here.
            if (lstFilePath.SelectedIndex == 0)
            {
                page.Content = PageContentList[lstFilePath.SelectedItem as ImageControl];
                try
                {
                    // Setting Content adds the previous page to the frame's journal;
                    // RemoveBackEntry drops that entry, and any exception it raises is ignored.
                    page.RemoveBackEntry();
                }
                catch
                {

                }
            }
            else if (lstFilePath.SelectedIndex != -1)
            {
                ImageControl imageControl = lstFilePath.SelectedItem as ImageControl;
                if (PageContentList.ContainsKey(imageControl))
                {
                    // A cached image page is rebuilt from its file on every reselection before it
                    // is shown, with its checkbox states and comment carried over.
                    PageRpt2Refresh(imageControl);
                    page.Content = PageContentList[imageControl];
                    try
                    {
                        page.RemoveBackEntry();
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // The value taken from this.Parent is replaced by walking the visual tree
                    // upward until a MainWindow is found; main is null if the page is not inside
                    // one.
                    MainWindow main = this.Parent as MainWindow;
                    DependencyObject parent = VisualTreeHelper.GetParent(this);
                    while (!(parent is MainWindow) && (parent != null))
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    main = parent as MainWindow;

                    // The 400 by 400 IRPictureBoxLibrary serves only while the page is constructed
                    // and is closed right after. If OpenImage returns false, nothing is cached and
                    // the frame keeps its current page.
                    IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                    irPic.Width = 400;
                    irPic.Height = 400;
                    if (irPic.OpenImage(imageControl.Path))
                    {
                        PageRpt2 page2 = new PageRpt2(imageControl.Path, irPic);
                        page2.Delete += new PageRpt2.DeleteHandler(pageRpt2_Delete);
                        // The page is cached in the MainWindow's current pagelist. That is this
                        // same instance when this list is the one installed there, and later
                        // selections of the entry then take the cached branch above.
                        main.pagelist.PageContentList.Add(imageControl, page2);
                        irPic.CloseImage();
                        page.Content = page2;
                        try
                        {
                            page.RemoveBackEntry();
                        }
                        catch
                        {

                        }
                    }

                }
            }
        }

        /// <summary>
        /// Handler for a PageRpt2's Delete event. The entry removed is the one selected in
        /// lstFilePath; sender is used only for its DeleteEvent call, made when that entry has a
        /// cached page.
        /// </summary>
        public void pageRpt2_Delete(Object sender)
        {
            PageRpt2 reportPage = sender as PageRpt2;
            if (PageContentList.ContainsKey(lstFilePath.SelectedItem as ImageControl))
            {
                reportPage.DeleteEvent();
                PageContentList.Remove(lstFilePath.SelectedItem as ImageControl);
            }
            lstImgList.Remove(lstFilePath.SelectedItem as ImageControl);
            // Selecting index 0 raises SelectionChanged again, which shows the cover page.
            lstFilePath.SelectedIndex = 0;
        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Export_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog();
            sf.Title = "Save as";
            sf.Filter = "*.pdf|*.pdf|*.xlsx|*.xlsx";
            // The dialog opens in the last save folder if it still exists, otherwise in the
            // current image folder, and otherwise in the dialog's own default.
            if (System.IO.Directory.Exists(Common.SavePath))
            {
                sf.InitialDirectory = Common.SavePath;
            }
            else
            {
                if (Common.CurrentFilePath != null)
                {
                    sf.InitialDirectory = Common.CurrentFilePath;
                }
            }
            if (sf.ShowDialog() == true)
            {
                // The chosen folder is remembered in Common.SavePath for the next save or export
                // dialog.
                Common.SavePath = System.IO.Path.GetDirectoryName(sf.FileName);
                MainWindow main = null;
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && (parent != null))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                main = parent as MainWindow;

                // pro must be set before the task starts, because the writers report through
                // Progress, which reads this field.
                pro = new ProgressWin();
                pro.Owner = main;
                pro.ShowInTaskbar = false;
                pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                pro.Show();
                // The writer runs on a thread-pool task and receives the MainWindow, not this
                // page. Its progressDelegate is wired to Progress, which updates and closes pro on
                // the UI thread.
                Task task = new Task(() =>
                {
                    // FilterIndex is 1-based and follows the order of the two filter pairs: 1
                    // writes PDF and 2 writes xlsx.
                    switch (sf.FilterIndex)
                    {
                        case 1:
                            PDFWriter pdf = new PDFWriter();
                            pdf.progressDelegate += Progress;
                            pdf.CreatPDF(main, sf.FileName);
                            break;
                        case 2:
                            ExcelWriter excel = new ExcelWriter();
                            excel.progressDelegate += Progress;
                            excel.CreatExcel(main, sf.FileName);
                            break;
                        default:
                            break;
                    }
                });
                task.Start();
            }
            else
            {

            }
        }

        /// <summary>
        /// 保存为Rehir
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_rephir_Click(object sender, RoutedEventArgs e)
        {
            // With only the cover in the list, a Yes answer saves the cover alone as the default
            // template. Otherwise the user picks a .Rephir file, and the cover plus each readable
            // image entry is written into it.
            if (lstImgList.Count == 1)
            {
                string text = this.FindResource("msgSaveRep").ToString();
                MessageBoxResult result = MessageBox.Show(text, "", MessageBoxButton.YesNo, MessageBoxImage.Information
                    );
                if (result == MessageBoxResult.Yes)
                {
                    #region 封面
                    // lstImgList[0] must be the cover and its cached page a PageCover; if the cast
                    // gives null, reading page.designer throws.
                    PageCover page = PageContentList[lstImgList[0]] as PageCover;
                    // 创建XML文档开始
                    XmlDocument doc = new XmlDocument();
                    // XmlDocument.Save to a path takes its output encoding from the encoding
                    // attribute of this declaration.
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "Unicode", null);
                    doc.AppendChild(xmldecl);
                    XmlElement root = doc.CreateElement("root");
                    doc.AppendChild(root);
                    // 向文档中添加节点开始
                    IEnumerator items = page.designer.GetEnumerator();
                    // Components are written in the designer's enumeration order. Each Image or
                    // TextBox gets one ContentItem wrapping exactly one child element, which is
                    // the shape OpenRehir reads back through ChildNodes[0].
                    while (items.MoveNext())
                    {
                        DesignerComponent component = (DesignerComponent)items.Current;
                        Type contentType = component.Content.GetType();
                        // The test compares exact runtime types, so a control derived from Image
                        // or TextBox is not written, and any other content type produces no
                        // ContentItem.
                        if (contentType == typeof(System.Windows.Controls.Image))
                        {
                            XmlElement contentItem = doc.CreateElement("ContentItem");
                            root.AppendChild(contentItem);
                            System.Windows.Controls.Image img = (component.Content as System.Windows.Controls.Image);

                            XmlElement imageElement = doc.CreateElement("Image");
                            // Position and size are truncated to whole numbers: a Top of 12.7 is
                            // stored as "12" and a Width of 99.9 as "99".
                            imageElement.SetAttribute("Top", ((int)Canvas.GetTop(img)).ToString());
                            imageElement.SetAttribute("Left", ((int)Canvas.GetLeft(img)).ToString());
                            imageElement.SetAttribute("Height", ((int)img.Height).ToString());
                            imageElement.SetAttribute("Width", ((int)img.Width).ToString());
                            // The displayed ImageSource is turned into a stream whose whole
                            // content, read from position 0, becomes the element's base64 text.
                            // Convert.ToInt32 on the length throws OverflowException beyond
                            // int.MaxValue bytes.
                            MemoryStream photoStream = Common.ImageSourceToStream((component.Content as System.Windows.Controls.Image).Source);
                            byte[] photoBytes = new byte[photoStream.Length];
                            photoStream.Seek(0, SeekOrigin.Begin);
                            photoStream.Read(photoBytes, 0, System.Convert.ToInt32(photoStream.Length));
                            string base64Str = Convert.ToBase64String(photoBytes);
                            imageElement.InnerText = base64Str;
                            contentItem.AppendChild(imageElement);
                        }
                        if (contentType == typeof(System.Windows.Controls.TextBox))
                        {
                            XmlElement contentItem = doc.CreateElement("ContentItem");
                            root.AppendChild(contentItem);

                            TextBox textBox = component.Content as System.Windows.Controls.TextBox;
                            XmlElement textBoxElement = doc.CreateElement("TextBox");
                            textBoxElement.SetAttribute("Top", ((int)Canvas.GetTop(textBox)).ToString());
                            textBoxElement.SetAttribute("Left", ((int)Canvas.GetLeft(textBox)).ToString());
                            textBoxElement.SetAttribute("Height", ((int)textBox.Height).ToString());
                            textBoxElement.SetAttribute("Width", ((int)textBox.Width).ToString());
                            textBoxElement.SetAttribute("Text", textBox.Text);
                            // Font size, style, weight, family and alignment are stored as their
                            // ToString forms, such as "Bold", "Italic" or "Center", which are the
                            // strings OpenRehir's switches test for.
                            textBoxElement.SetAttribute("FontSize", textBox.FontSize.ToString());
                            textBoxElement.SetAttribute("FontStyle", textBox.FontStyle.ToString());
                            textBoxElement.SetAttribute("FontWeight", textBox.FontWeight.ToString());
                            textBoxElement.SetAttribute("FontName", textBox.FontFamily.ToString());
                            textBoxElement.SetAttribute("Align", textBox.HorizontalContentAlignment.ToString());
                            // Only underline is kept: any underline decoration sets the value to
                            // "Underline", other decoration kinds are ignored, and no decoration
                            // leaves an empty string.
                            string textDecorations = "";
                            foreach (TextDecoration Decoration in textBox.TextDecorations)
                            {
                                switch (Decoration.Location)
                                {
                                    case TextDecorationLocation.Underline:
                                        textDecorations = "Underline";
                                        break;
                                }
                            }
                            textBoxElement.SetAttribute("TextDecorations", textDecorations);
                            contentItem.AppendChild(textBoxElement);
                        }
                        else
                        {

                        }
                    }
                    // 向文档中添加节点结束
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string appName = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
                    // tempPath holds the intermediate cover.xml, and its folder is created when
                    // missing.
                    string tempPath = path + "\\Temp\\" + appName;
                    // defaultPath is the template file itself under LocalApplicationData. Its
                    // folder is not created here, so it must already exist for the FileStream
                    // opened in InsertImg.
                    string defaultPath = path + "\\" + appName + "\\defaultTemplate";
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    // Saving replaces any cover.xml left in the temp folder by an earlier save.
                    doc.Save(tempPath + "\\cover.xml");


                    // FileMode.Create truncates the template, so it ends up holding a single
                    // record: the cover.xml header followed by the XML bytes. The new RPControl
                    // keeps its default display flags, because InsertImg fills only Length and
                    // Name.
                    InsertImg(tempPath + "\\cover.xml", new RPControl(), defaultPath, FileMode.Create); //保存覆盖old img
                    #endregion
                }
                else
                {

                }
            }
            else
            {
                // Path for a report with images: the bundle is created with the cover record
                // first, and a background task then appends one record per image entry.
                Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog();
                sf.Title = "Save as";
                sf.Filter =  "*.Rephir|*.Rephir"; 
                if (System.IO.Directory.Exists(Common.SavePath))
                {
                    sf.InitialDirectory = Common.SavePath;
                }
                else
                {
                    if (Common.CurrentFilePath != null)
                    {
                        sf.InitialDirectory = Common.CurrentFilePath;
                    }
                }
                if (sf.ShowDialog() == true)
                {
                    Common.SavePath = System.IO.Path.GetDirectoryName(sf.FileName);
                    MainWindow main = null;
                    DependencyObject parent = VisualTreeHelper.GetParent(this);
                    while (!(parent is MainWindow) && (parent != null))
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    main = parent as MainWindow;

                    // As in export, pro is assigned before any work starts, because the save loop
                    // reports through Progress.
                    pro = new ProgressWin();
                    pro.Owner = main;
                    pro.ShowInTaskbar = false;
                    pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    pro.Show();

                    Task task;
                    #region 封面
                    {
                        // The cover is serialized as in the single-cover branch, but synchronously
                        // on the UI thread before the task starts, so the bundle already exists
                        // when the appends begin.
                        PageCover page = PageContentList[lstImgList[0]] as PageCover;
                        // 创建XML文档开始
                        XmlDocument doc = new XmlDocument();
                        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "Unicode", null);
                        doc.AppendChild(xmldecl);
                        XmlElement root = doc.CreateElement("root");
                        doc.AppendChild(root);
                        // 向文档中添加节点开始
                        IEnumerator items = page.designer.GetEnumerator();
                        while (items.MoveNext())
                        {
                            DesignerComponent component = (DesignerComponent)items.Current;
                            Type contentType = component.Content.GetType();
                            if (contentType == typeof(System.Windows.Controls.Image))
                            {
                                XmlElement contentItem = doc.CreateElement("ContentItem");
                                root.AppendChild(contentItem);
                                System.Windows.Controls.Image img = (component.Content as System.Windows.Controls.Image);

                                XmlElement imageElement = doc.CreateElement("Image");
                                imageElement.SetAttribute("Top", ((int)Canvas.GetTop(img)).ToString());
                                imageElement.SetAttribute("Left", ((int)Canvas.GetLeft(img)).ToString());
                                imageElement.SetAttribute("Height", ((int)img.Height).ToString());
                                imageElement.SetAttribute("Width", ((int)img.Width).ToString());
                                MemoryStream photoStream = Common.ImageSourceToStream((component.Content as System.Windows.Controls.Image).Source);
                                byte[] photoBytes = new byte[photoStream.Length];
                                photoStream.Seek(0, SeekOrigin.Begin);
                                photoStream.Read(photoBytes, 0, System.Convert.ToInt32(photoStream.Length));
                                string base64Str = Convert.ToBase64String(photoBytes);
                                imageElement.InnerText = base64Str;
                                contentItem.AppendChild(imageElement);
                            }
                            if (contentType == typeof(System.Windows.Controls.TextBox))
                            {
                                XmlElement contentItem = doc.CreateElement("ContentItem");
                                root.AppendChild(contentItem);

                                TextBox textBox = component.Content as System.Windows.Controls.TextBox;
                                XmlElement textBoxElement = doc.CreateElement("TextBox");
                                textBoxElement.SetAttribute("Top", ((int)Canvas.GetTop(textBox)).ToString());
                                textBoxElement.SetAttribute("Left", ((int)Canvas.GetLeft(textBox)).ToString());
                                textBoxElement.SetAttribute("Height", ((int)textBox.Height).ToString());
                                textBoxElement.SetAttribute("Width", ((int)textBox.Width).ToString());
                                textBoxElement.SetAttribute("Text", textBox.Text);
                                textBoxElement.SetAttribute("FontSize", textBox.FontSize.ToString());
                                textBoxElement.SetAttribute("FontStyle", textBox.FontStyle.ToString());
                                textBoxElement.SetAttribute("FontWeight", textBox.FontWeight.ToString());
                                textBoxElement.SetAttribute("FontName", textBox.FontFamily.ToString());
                                textBoxElement.SetAttribute("Align", textBox.HorizontalContentAlignment.ToString());
                                string textDecorations = "";
                                foreach (TextDecoration Decoration in textBox.TextDecorations)
                                {
                                    switch (Decoration.Location)
                                    {
                                        case TextDecorationLocation.Underline:
                                            textDecorations = "Underline";
                                            break;
                                    }
                                }
                                textBoxElement.SetAttribute("TextDecorations", textDecorations);
                                contentItem.AppendChild(textBoxElement);
                            }
                            else
                            {

                            }
                        }
                        // 向文档中添加节点结束
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        string appName = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
                        string tempPath = path + "\\Temp\\" + appName;
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }
                        doc.Save(tempPath + "\\cover.xml");//保存覆盖old img

                        // FileMode.Create empties any file already at the chosen path; every later
                        // record is appended after this one.
                        InsertImg(tempPath + "\\cover.xml", new RPControl(), sf.FileName, FileMode.Create); 
                    }
                    #endregion

                    #region 报告
                    // The task reads lstImgList from a thread-pool thread, while each page read
                    // runs inside Dispatcher.Invoke, because the pages' controls belong to the UI
                    // thread.
                    task = new Task(() =>
                    {
                        int j = 1; //lstImgList第一个为封面，从第二个图像开始
                        while (j < lstImgList.Count)
                        {
                            #region 报告文件信息
                            string path = lstImgList[j].Path;
                            RPControl model = new RPControl();
                            // Length and Name are placeholders; InsertImg overwrites both from the
                            // source file.
                            model.Length = 0;
                            model.Name = Path.GetFileName(path);

                            #endregion
                            #region 报告文件读取信息
                            // Invoke blocks the task until the lambda returns, so the record for j
                            // is fully appended before j advances. The lambda reads the loop
                            // variable j, which holds the right value only because of this wait.
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                PageRpt2 reportPage = null;
                                // An image that was added but never selected has no page yet. A
                                // temporary PageRpt2 is built just to read its default settings,
                                // and it is not stored in PageContentList. If OpenImage fails,
                                // the image is left out of the bundle.
                                if (PageContentList.ContainsKey(lstImgList[j]))
                                {
                                    reportPage = PageContentList[lstImgList[j]] as PageRpt2;
                                }
                                else
                                {
                                    ImageControl ic = lstImgList[j];
                                    IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                                    irPic.Width = 400;
                                    irPic.Height = 400;
                                    if (irPic.OpenImage(ic.Path))
                                    {
                                        reportPage = new PageRpt2(ic.Path, irPic);
                                        irPic.CloseImage();
                                    }
                                }
                                if (reportPage == null)
                                    return;
                                // These (bool) casts throw InvalidOperationException if any of the
                                // checkboxes is in its indeterminate null state.
                                model.IsShowIR = (bool)reportPage.chk_IR.IsChecked;
                                model.IsShowVL = (bool)reportPage.chk_VL.IsChecked;
                                model.IsShowInfo = (bool)reportPage.chk_INF.IsChecked;
                                model.IsShowComment = (bool)reportPage.chk_Comment.IsChecked;
                                model.IsShowData = (bool)reportPage.chk_Data.IsChecked;

                                // The trimmed text of each PART_COMMENT component is concatenated
                                // with no separator. With no such component, model.Comment keeps
                                // the value RPControl starts with.
                                string commentText = "";
                                IEnumerator items = reportPage.designer.GetEnumerator();
                                while (items.MoveNext())
                                {
                                    object content = (items.Current as DesignerComponent).Content;
                                    // The cast to FrameworkElement gives null for content that is
                                    // not one, and reading Name then throws
                                    // NullReferenceException.
                                    if ((content as FrameworkElement).Name == "PART_COMMENT")
                                    {
                                        CommentControl comment = content as CommentControl;
                                        commentText += comment.txtComment.Text.Trim();
                                        model.Comment = commentText;
                                    }
                                    else
                                    {
                                    }
                                }
                                // Both paths append, because the cover record already created the
                                // file in Create mode.
                                if (j > 1)
                                {
                                    InsertImg(path, model, sf.FileName, FileMode.Append);
                                }
                                else
                                {
                                    InsertImg(path, model, sf.FileName, FileMode.Append);
                                }
                            }));
                            #endregion
                            // Progress counts images only. With the cover plus two images, Count -
                            // 1 is 2, so the bar reads 1/2 and then 2/2, and reaching the maximum
                            // closes pro. An image skipped above still advances the bar.
                            Progress(j, lstImgList.Count - 1);
                            Thread.Sleep(10);
                            j++;
                        }
                        // The closing call sets the bar to 0 of 0, which also meets the close test
                        // inside Progress.
                        Progress(0, 0);
                    });
                    #endregion
                    task.Start();
                }
            }
        }
        /// <summary>
        /// 打开rehir
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_OpenRehir_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "*.rephir|*.rephir";
            dialog.Multiselect = false;
            // A cancelled dialog returns false and nothing is opened.
            if ((bool)dialog.ShowDialog())
            {
                OpenRehir(dialog.FileName);
            }
        }

        /// <summary>
        /// Rebuilds a report from a .Rephir bundle. The bundle is unpacked into a new temp folder,
        /// a new PageRptList replaces the MainWindow's report list, and the cover is restored
        /// synchronously from cover.xml. The image pages are then rebuilt on a background task that
        /// matches the stored headers to the extracted .Hir files.
        /// </summary>
        private void OpenRehir(string path)
        {
            // A new GUID for each open gives each bundle its own extraction folder, so files from
            // an earlier open are not mixed with this one.
            Guid guid = Guid.NewGuid();
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string appName = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
            string tempPath = localAppData + "\\Temp\\" + appName + "\\" + guid;

            List<RPControl> rpControllist = null;

            MessageBoxResult result;
            // Common.IsFirstCreatReport is shared with btn_NewReport_Click: whichever of the two
            // runs first skips the confirmation and clears the flag, and later calls ask the user.
            if (Common.IsFirstCreatReport)
            {
                result = MessageBoxResult.Yes;
                Common.IsFirstCreatReport = false;
            }
            else
            {
                string text = this.FindResource("MsgOpenReport") as string;
                result = MessageBox.Show(text, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            if (result == MessageBoxResult.Yes)
            {
                MainWindow main = null;
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && (parent != null))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                main = parent as MainWindow;

                // The parent walk above leaves main null when the page is not hosted in a
                // MainWindow, and this line then throws NullReferenceException.
                main.btnReport.IsChecked = true;
                main.IndexPage = PageTypeEnum.Report;

                List<string> hirPaths = new List<string>();
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                // MainWindow.ReadImg unpacks the bundle into tempPath and returns the stored headers.
                // The .Hir files found in that folder are later paired with those headers by file
                // name.
                rpControllist = MainWindow.ReadImg(path, tempPath);
                DirectoryInfo folder = new DirectoryInfo(tempPath);
                foreach (FileInfo hirFile in folder.GetFiles("*.Hir"))
                {
                    hirPaths.Add(hirFile.FullName);
                }
                #region 恢复封面
                // The previous list is disposed, which only clears its page cache. The new
                // PageRptList's constructor also starts its own background folder scan.
                if (main.pagelist != null)
                {
                    main.pagelist.Dispose();
                    main.pagelist = null;
                }
                main.pagelist = new PageRptList();
                PageCover page = new PageCover();
                page.designer.Clear();
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external DTDs or entities
                // referenced by the file.
                doc.XmlResolver = null;
                doc.Load(tempPath + "\\cover.xml");
                // A cover.xml without a root element makes SelectSingleNode return null, and the
                // next line throws.
                XmlNode nodeRoot = doc.SelectSingleNode("/root");
                XmlNodeList nodeList = nodeRoot.ChildNodes;
                foreach (XmlNode contentItem in nodeList)
                {
                    // Each ContentItem is expected to have exactly one child element. A
                    // ContentItem with no child makes itemNode null and throws.
                    XmlNode itemNode = contentItem.ChildNodes[0];
                    // Items whose element name is neither TextBox nor Image are passed over by the
                    // switch.
                    switch (itemNode.Name)
                    {
                        case "TextBox":
                            // GetNamedItem returns null for a missing attribute, so each of these
                            // attributes is required; a missing one throws NullReferenceException,
                            // which is not caught here.
                            string Top = itemNode.Attributes.GetNamedItem("Top").InnerText;
                            string Left = itemNode.Attributes.GetNamedItem("Left").InnerText;
                            string Width = itemNode.Attributes.GetNamedItem("Width").InnerText;
                            string Height = itemNode.Attributes.GetNamedItem("Height").InnerText;
                            string FontName = itemNode.Attributes.GetNamedItem("FontName").InnerText;
                            string FontSize = itemNode.Attributes.GetNamedItem("FontSize").InnerText;
                            string FontWeight = itemNode.Attributes.GetNamedItem("FontWeight").InnerText;
                            string FontStyle = itemNode.Attributes.GetNamedItem("FontStyle").InnerText;
                            string Align = itemNode.Attributes.GetNamedItem("Align").InnerText;
                            string Text = itemNode.Attributes.GetNamedItem("Text").InnerText;
                            string TextDecorations = "";
                            // TextDecorations is the one optional attribute: a missing attribute
                            // lands in the catch and means no decoration.
                            try
                            {
                                TextDecorations = itemNode.Attributes.GetNamedItem("TextDecorations").InnerText;
                            }
                            catch
                            {
                                TextDecorations = "";
                            }
                            TextBox textBox = new TextBox();
                            switch (TextDecorations)
                            {
                                case "Underline":
                                    textBox.TextDecorations = System.Windows.TextDecorations.Underline;
                                    break;
                            }
                            // Sizes fall back when parsing fails, so a Width of "abc" becomes 100
                            // and a Height of "abc" becomes 50. ToInt32 also rejects a decimal
                            // string such as "12.5", which falls back the same way. The save side
                            // writes whole numbers.
                            try
                            {
                                textBox.Width = System.Convert.ToInt32(Width);
                            }
                            catch
                            {
                                textBox.Width = 100;
                            }
                            try
                            {
                                textBox.Height = System.Convert.ToInt32(Height);
                            }
                            catch
                            {
                                textBox.Height = 50;
                            }
                            textBox.Style = this.FindResource("ReportTextBoxStyle") as Style;
                            textBox.TextWrapping = TextWrapping.Wrap;
                            // Top, Left and FontSize are parsed with the current culture, the same
                            // culture the save side used for its ToString calls; an unparsable
                            // value throws.
                            textBox.SetValue(Canvas.TopProperty, System.Convert.ToDouble(Top));
                            textBox.SetValue(Canvas.LeftProperty, System.Convert.ToDouble(Left));
                            textBox.FontFamily = new System.Windows.Media.FontFamily(FontName);
                            textBox.FontSize = System.Convert.ToDouble(FontSize);
                            // Only the exact ToString forms are recognised: "Bold" gives bold,
                            // while any other weight, such as "SemiBold", comes back as Normal.
                            switch (FontWeight)
                            {
                                case "Bold":
                                    textBox.FontWeight = FontWeights.Bold;
                                    break;
                                default:
                                    textBox.FontWeight = FontWeights.Normal;
                                    break;
                            }
                            // Only "Italic" is applied; any other stored style leaves the
                            // TextBox's default style.
                            switch (FontStyle)
                            {
                                case "Italic":
                                    textBox.FontStyle = FontStyles.Italic;
                                    break;
                            }
                            // Center and Right are mapped; anything else, including "Stretch",
                            // becomes Left.
                            switch (Align)
                            {
                                case "Center":
                                    textBox.HorizontalContentAlignment = HorizontalAlignment.Center;
                                    break;
                                case "Right":
                                    textBox.HorizontalContentAlignment = HorizontalAlignment.Right;
                                    break;
                                default:
                                    textBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                                    break;
                            }
                            // The restored controls are hooked to the cover page's own click
                            // handlers and wrapped in DesignerComponents that can be moved and
                            // resized in both directions, for text and images alike.
                            textBox.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(page.text_PreviewMouseLeftButtonDown);
                            textBox.Text = Text;
                            DesignerComponent textComponent = new DesignerComponent(textBox);
                            textComponent.CanMove = true;
                            textComponent.CanHResize = true;
                            textComponent.CanVResize = true;
                            page.designer.Add(textComponent);
                            break;
                        case "Image":
                            string imgTop = itemNode.Attributes.GetNamedItem("Top").InnerText;
                            string imgLeft = itemNode.Attributes.GetNamedItem("Left").InnerText;
                            string imgWidth = itemNode.Attributes.GetNamedItem("Width").InnerText;
                            string imgHeight = itemNode.Attributes.GetNamedItem("Height").InnerText;
                            string base64Str = itemNode.InnerText;
                            // FromBase64String throws FormatException on malformed text, which
                            // stops the whole restore.
                            byte[] imgBytes = System.Convert.FromBase64String(base64Str);

                            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                            BitmapImage bitmap = Common.ByteArrayToBitmapImage(imgBytes);
                            img.Source = bitmap;
                            img.Focusable = true;
                            try
                            {
                                img.Width = System.Convert.ToDouble(imgWidth);
                            }
                            catch
                            {
                                img.Width = 100;
                            }
                            try
                            {
                                img.Height = System.Convert.ToDouble(imgHeight);
                            }
                            catch
                            {
                                img.Height = 50;
                            }
                            img.SetValue(Canvas.TopProperty, System.Convert.ToDouble(imgTop));
                            img.SetValue(Canvas.LeftProperty, System.Convert.ToDouble(imgLeft));
                            img.MouseLeftButtonDown += new MouseButtonEventHandler(page.img_MouseLeftButtonDown);
                            DesignerComponent imageComponent = new DesignerComponent(img);
                            imageComponent.CanMove = true;
                            imageComponent.CanHResize = true;
                            imageComponent.CanVResize = true;
                            page.designer.Add(imageComponent);
                            break;
                    }
                }
                // The cover entry has a FileName from the lblCover resource and no Path.
                // PageRpt2Refresh and the open-folder menu use the missing Path to tell it apart
                // from image entries.
                string coverLabel = this.FindResource("lblCover") as string;
                ImageControl model = new ImageControl();
                model.FileName = coverLabel;
                main.pagelist.PageContentList.Add(model, page);
                main.pagelist.lstImgList.Add(model);
                // The cover is added first so that it sits at index 0; selecting it makes the new
                // list show the cover page.
                main.pagelist.lstFilePath.SelectedIndex = 0;
                main.TestPanel.Content = main.pagelist;
                try
                {
                    main.TestPanel.RemoveBackEntry();
                }
                catch
                {

                }
                Common.LastReport = null;
                Common.LastReport = main.pagelist;

                #endregion
                #region 恢复报告
                // The progress window is created here but shown from the task through the
                // Dispatcher; Progress on main.pagelist reads this pro field.
                main.pagelist.pro = new ProgressWin();
                main.pagelist.pro.Owner = main;
                main.pagelist.pro.ShowInTaskbar = false;
                main.pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // count starts at 1 and is incremented before each report. For example, with
                // headers for cover.xml and two images, rpControllist.Count is 3 and the bar goes
                // to 2/3 and then 3/3, closing pro on the last page.
                int count = 1;
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        main.pagelist.pro.Show();
                    }));

                    // Each stored header is compared by exact file name with every extracted .Hir
                    // file. A header with no matching file, such as one named cover.xml, produces
                    // no page.
                    foreach (RPControl controlRp in rpControllist)
                    {
                        foreach (string irPath in hirPaths)
                        {
                            if (controlRp.Name == Path.GetFileName(irPath))
                            {
                                IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                                irPic.Width = 400;
                                irPic.Height = 400;
                                // OpenImage runs on the task's thread; only building the PageRpt2
                                // and changing the lists happen on the UI thread.
                                if (irPic.OpenImage(irPath))
                                {
                                    this.Dispatcher.Invoke((Action)(() =>
                                    {
                                        PageRpt2 page2 = new PageRpt2(irPath, irPic);
                                        // Settings stored in the header are pushed into the new
                                        // page: the comment text and the five display checkboxes.
                                        page2.Comment = controlRp.Comment;
                                        page2.chk_IR.IsChecked = controlRp.IsShowIR;
                                        page2.chk_VL.IsChecked = controlRp.IsShowVL;
                                        page2.chk_Data.IsChecked = controlRp.IsShowData;
                                        page2.chk_INF.IsChecked = controlRp.IsShowInfo;
                                        page2.chk_Comment.IsChecked = controlRp.IsShowComment;
                                        // The Delete handler is wired to main.pagelist, the new
                                        // list, because this method can be running on the
                                        // PageRptList that was just replaced.
                                        page2.Delete += new PageRpt2.DeleteHandler(main.pagelist.pageRpt2_Delete);
                                        ImageControl model2 = new ImageControl();
                                        model2.FileName = controlRp.Name;
                                        model2.Path = irPath;
                                        main.pagelist.PageContentList.Add(model2, page2);
                                        main.pagelist.lstImgList.Add(model2);
                                        main.pagelist.Progress(++count, rpControllist.Count);
                                    }));
                                    // Invoke waits until the page is built, so closing irPic
                                    // afterwards happens only after the PageRpt2 constructor has
                                    // finished.
                                    irPic.CloseImage();
                                    Thread.Sleep(10);
                                }
                            }
                        }
                    }
                    // This final call reaches the close test even when some headers matched no
                    // file and ++count never got to the total.
                    main.pagelist.Progress(rpControllist.Count, rpControllist.Count);
                });
                #endregion
            }
            else
            {

            }
        }
        /// <summary>
        /// 关闭报告
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_CloseReport_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation with MsgWindow. On confirmation the current report is replaced
            // by a new list that holds only an empty cover, and btnFile is checked in the
            // MainWindow.
            MainWindow main = this.Parent as MainWindow;
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (!(parent is MainWindow) && (parent != null))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            main = parent as MainWindow;

            MsgWindow msg = new MsgWindow();
            msg.Owner = main;
            // A false dialog result keeps the current report unchanged.
            if ((bool)msg.ShowDialog())
            {
                #region 恢复报告
                if (main.pagelist != null)
                {
                    main.pagelist.Dispose();
                    main.pagelist = null;
                }
                main.pagelist = new PageRptList();
                PageCover page = new PageCover();
                string coverLabel = this.FindResource("lblCover") as string;
                ImageControl model = new ImageControl();
                model.FileName = coverLabel;
                main.pagelist.PageContentList.Add(model, page);
                main.pagelist.lstImgList.Add(model);
                main.pagelist.lstFilePath.SelectedIndex = 0;
                main.TestPanel.Content = main.pagelist;
                try
                {
                    main.TestPanel.RemoveBackEntry();
                }
                catch
                {

                }
                Common.LastReport = null;
                Common.LastReport = main.pagelist;
                main.btnFile.IsChecked = true;
                #endregion
            }
        }
        /// <summary>
        /// 新建报告
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_NewReport_Click(object sender, RoutedEventArgs e)
        {
            // Asks before replacing the current report, except while Common.IsFirstCreatReport is
            // still set, and then hands over to MainWindow.OpenDefaultTemplate.
            MessageBoxResult result;
            if (Common.IsFirstCreatReport)
            {
                result = MessageBoxResult.Yes;
                Common.IsFirstCreatReport = false;
            }
            else
            {
                string text = this.FindResource("MsgNewReport") as string;
                result = MessageBox.Show(text, "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            if (result == MessageBoxResult.Yes)
            {
                MainWindow main = this.Parent as MainWindow;
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (!(parent is MainWindow) && (parent != null))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                main = parent as MainWindow;

                main.OpenDefaultTemplate();
            }
        }

        /// <summary>
        /// 存为报告文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="header"></param>
        public void InsertImg(string path, RPControl header, string savePath, FileMode mode = FileMode.Append)
        {
            //打开数据据源
            using FileStream infoSource = new FileStream(path, FileMode.Open, FileAccess.Read);
            using System.IO.BinaryReader reader = new System.IO.BinaryReader(infoSource, Encoding.Default);
         
            // A record is the marshalled header followed by the raw bytes of the source file. For
            // a 5,000-byte cover.xml, the header holds Length 5000 and Name "cover.xml", and
            // exactly 5,000 bytes follow. Length is an Int32, so a file over int.MaxValue bytes
            // does not fit.
            header.Length = (Int32)reader.BaseStream.Length;
            header.Name = Path.GetFileName(path);
            // StructToBytes produces Marshal.SizeOf(header) bytes, so every record header has the
            // same fixed size, set by RPControl's marshalled layout.
            byte[] buffer = StructToBytes(header);

            using FileStream copyTarget = new FileStream(savePath, mode);
            using System.IO.BinaryWriter write = new System.IO.BinaryWriter(copyTarget,Encoding.Unicode);
            // With FileMode.Create the target is truncated first. With Append the header is
            // written at the current end of the file, and the file is created if it is missing.
            write.Write(buffer, 0, buffer.Length);
            buffer = new byte[reader.BaseStream.Length];
            // The whole source is read into one buffer. The encodings given to the reader and
            // writer have no effect here, because only byte arrays are read and written.
            reader.Read(buffer, 0, buffer.Length);
            write.Write(buffer, 0, buffer.Length);
            write.Close();
            reader.Close();
            infoSource.Close();
        }

        #region 结构体字节流转换
        /// <summary>
        /// Inverse of StructToBytes: copies the first Marshal.SizeOf(type) bytes into unmanaged
        /// memory and marshals them into a new object of that type. Bytes beyond that size are
        /// ignored.
        /// </summary>
        public Object ByteToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            // A buffer shorter than the structure returns null instead of reading past its end.
            if (size > bytes.Length)
                return null;
            //分配结构体内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);

            //将byte数组拷到分配好的内存空间
            Marshal.Copy(bytes, 0, structPtr, size);

            //将内存空间转换为目标结构体
            object obj = Marshal.PtrToStructure(structPtr, type);

            //释放内存空间
            Marshal.FreeHGlobal(structPtr);

            return obj;
        }

        /// <summary>
        /// Marshals structObj into a temporary unmanaged block and copies that block out as a byte
        /// array; the finally frees the block even when marshalling throws.
        /// </summary>
        public byte[] StructToBytes(Object structObj)
        {
            int size = Marshal.SizeOf(structObj);
            IntPtr buffer = Marshal.AllocHGlobal(size);

            try
            {
                //将结构体上所有信息封送到内存空间缓冲区 
                Marshal.StructureToPtr(structObj, buffer, false);

                //创建Byte数组
                byte[] bytes = new byte[size];

                //复制缓冲区数据到Byte数组
                Marshal.Copy(buffer, bytes, 0, size);

                return bytes;
            }
            finally
            {
                // 释放内存空间
                Marshal.FreeHGlobal(buffer);
            }
        }
        #endregion

        private void uiUpdata(Object obj)
        {
        }

        /// <summary>
        /// Shared progress sink for the export writers, the .Rephir save loop, the add-images task
        /// and the bundle restore. Invoke blocks the calling thread until the UI has applied the
        /// values, and it acts on whatever window the pro field holds at that moment.
        /// </summary>
        public void Progress(int currentPage, int Count)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                // Count becomes the bar's maximum on every call, so successive callers can use
                // different totals.
                pro.testPro.Maximum = Count;
                pro.testPro.Value = currentPage;

                // Reaching or passing the maximum closes pro, so a call with 0 and 0 closes it at
                // once.
                if (currentPage >= Count)
                {
                    pro.Close();
                }
            }));
        }

        /// <summary>
        /// Runs on a thread-pool task. It clears the thumbnail list and keeps only files with a
        /// .hir extension that Base_Irimage_data.OpenImage opens without throwing. It then rebuilds
        /// ImgList and ImageManage.FileList one file at a time on the UI thread.
        /// </summary>
        private void LoadImg(string path)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                ImgList.Clear();
            }));

            PhotoList photoList = new PhotoList(path);
            List<ImageFile> fileList = photoList.ToList<ImageFile>();
            Base_Irimage_data irImageData = new Base_Irimage_data();
            List<ImageFile> fileListCheck = new List<ImageFile>();
            for (int i = 0; i < fileList.Count; i++)
            {

                try
                {
                    // The extension match is case-insensitive through ToLower, so "A.HIR" passes;
                    // any exception during the check silently drops that file.
                    string ext = Path.GetExtension(fileList[i].Path).ToLower();
                    if (ext == ".hir")
                    {
                        irImageData.OpenImage(fileList[i].Path);
                        fileListCheck.Add(fileList[i]);
                    }
                    else
                    {
                    }
                }
                catch
                {
                }
            }
            // ImageManage.FileList is rebuilt in step with ImgList, and each IRImageFile points
            // back at its thumbnail through ImgControl.
            ImageManage.FileList.Clear();
            int FileCount = fileListCheck.Count;
            // The loop counts FileCount down and never changes i. With three files it uses indices
            // 2, 1 and 0 and stops when FileCount reaches 0, so thumbnails are added last file
            // first.
            for (int i = 1; i <= FileCount; )
            {
                // Invoke is synchronous, so the lambda reads FileCount before the decrement below,
                // and every use of it inside the lambda refers to the same file.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    ImageControl img = new ImageControl();
                    try
                    {
                        // A thumbnail that cannot be made falls back to the packaged
                        // Resource\Photo.png image.
                        img.Ico = Common.makeSmallImage(fileListCheck[FileCount - 1].Path, 200, 200);
                    }
                    catch (Exception)
                    {
                        img.Ico = new BitmapImage(new System.Uri(@"Resource\Photo.png", UriKind.Relative));
                    }
                    img.FileName = Path.GetFileName(fileListCheck[FileCount - 1].Path);
                    img.Path = fileListCheck[FileCount - 1].Path;
                    // Index is 1-based in insertion order, so the last file of the folder listing
                    // gets Index 1.
                    img.Index = ImageManage.FileList.Count + 1;
                    string ext = Path.GetExtension(fileListCheck[FileCount - 1].Path).ToLower();
                    // fileListCheck holds only .hir files, so this test passes for each of them.
                    if (ext == ".hir")
                    {
                        IRImageFile irImg1 = new IRImageFile();
                        irImg1.Path = fileListCheck[FileCount - 1].Path;
                        irImg1.Index = ImageManage.FileList.Count + 1;
                        irImg1.ImgControl = img;
                        ImgList.Add(img);
                        ImageManage.FileList.Add(irImg1);
                    }
                }));
                Thread.Sleep(10);
                FileCount--;
            }
        }

        /// <summary>
        /// Adds the thumbnails selected in listImg to the report list as new entries that carry
        /// only FileName and Path; their PageRpt2 pages are built later, when each entry is first
        /// selected.
        /// </summary>
        private void btn_AddImg_Click(object sender, RoutedEventArgs e)
        {
            List<ImageControl> imgControl = new List<ImageControl>();
            bool ReplaceRepeat = false;
            foreach (var item in listImg.SelectedItems)
            {
                ImageControl img = item as ImageControl;
                // The search starts at 1 to skip the cover. A thumbnail whose FileName is already
                // in the report is left out, and ReplaceRepeat is reset at each comparison, so
                // only a match ends the loop with true.
                for (int i = 1; i < lstImgList.Count; i++)
                {
                    ReplaceRepeat = false;
                    if (lstImgList[i].FileName == img.FileName)
                    {
                        ReplaceRepeat = true;
                        break;
                    }
                }
                if (!ReplaceRepeat)
                    imgControl.Add(img);
            }

            MainWindow main = null;
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (!(parent is MainWindow) && (parent != null))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            main = parent as MainWindow;

            // pro is replaced before the task starts, because the task reports through Progress.
            pro = new ProgressWin();
            pro.Owner = main;
            pro.ShowInTaskbar = false;
            pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pro.Show();

            Task.Factory.StartNew(() =>
            {
                int count = 0;
                foreach (ImageControl selectedImg in imgControl)
                {
                    // New entries go into main.pagelist, the list installed in the MainWindow,
                    // through Invoke, because lstImgList is bound to lstFilePath.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        ImageControl model = new ImageControl();
                        model.FileName = Path.GetFileName(selectedImg.Path);
                        model.Path = selectedImg.Path;
                        main.pagelist.lstImgList.Add(model);
                    }));
                    Progress(++count, imgControl.Count);
                    Thread.Sleep(10);
                }
                // The closing call repeats the last value, so an empty selection still reaches
                // Progress(0, 0), which closes the window.
                Progress(count, imgControl.Count);
            });

        }

        /// <summary>
        /// Toggles the thumbnail list and sets the button caption from the btn_Show or btn_Hide
        /// resource, matching the action the next click performs.
        /// </summary>
        private void btn_Hide_Click(object sender, RoutedEventArgs e)
        {
            if (listImg.Visibility == Visibility.Visible)
            {
                listImg.Visibility = Visibility.Collapsed;
                btn_Hide.Content = this.FindResource("btn_Show") as string;
            }
            else
            {
                listImg.Visibility = Visibility.Visible;
                btn_Hide.Content = this.FindResource("btn_Hide") as string;
            }
        }

        /// <summary>
        /// Handles the report list's context menu by MenuItem name. The Delete key calls it with a
        /// null sender, which is treated as menuDelete.
        /// </summary>
        public void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            switch (menu != null ? menu.Name : "menuDelete")
            {
                case "menuDelete":
                    List<ImageControl> imgControl = new List<ImageControl>();
                    foreach (ImageControl item in lstFilePath.SelectedItems)
                    {
                        // Only entries whose FileName ends in .hir are removed, which keeps the
                        // cover entry out of a multi-selection delete.
                        if (Path.GetExtension(item.FileName).ToLower() == ".hir")
                        {
                            imgControl.Add(item);
                        }                        
                    }
                    // Removal happens in a second pass, because removing from lstImgList while
                    // enumerating lstFilePath.SelectedItems would change the collection being
                    // enumerated.
                    for (int i = 0; i < imgControl.Count; i++)
                    {
                        if (PageContentList.ContainsKey(imgControl[i]))
                        {
                            PageRpt2 page = PageContentList[imgControl[i]] as PageRpt2;
                            page.DeleteEvent();
                            PageContentList.Remove(imgControl[i]);
                        }
                        lstImgList.Remove(imgControl[i]);
                    }
                    // Afterwards the cover is selected, which shows its page.
                    lstFilePath.SelectedIndex = 0;
                    break;
                case "menuOpenFolder":
                    try
                    {
                        // The cover has no Path and is skipped. A null selection throws inside the
                        // outer try and is ignored. Explorer's /select switch opens the containing
                        // folder with the file highlighted.
                        ImageControl imgCtr = lstFilePath.SelectedItem as ImageControl;                       
                        if (imgCtr.Path != null)
                        {
                            try
                            {
                                System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,\"{0}\"", imgCtr.Path));
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }                            
                        }
                    }catch{}                    
                    break;
                case "menuRefresh":
                    // Rebuilds the selected entry's page from its file, keeping its checkboxes and
                    // comment.
                    PageRpt2Refresh(lstFilePath.SelectedItem as ImageControl);                   
                    break;
            }
        }

        /// <summary>
        /// Replaces a cached image page with a PageRpt2 freshly built from the same file, carrying
        /// over the five checkbox states and the comment text. Entries that are not in the cache
        /// are ignored, and the cover, which has no Path, only has its label reloaded.
        /// </summary>
        public void PageRpt2Refresh(ImageControl item)
        {
            if (PageContentList.ContainsKey(item))
            {
                if (item.Path != null)
                {
                    // These defaults are overwritten from the old page below; the (bool) casts
                    // there throw if any checkbox is indeterminate.
                    bool isShowIR = true;
                    bool isShowVL = true;
                    bool isShowInfo = true;
                    bool isShowData = true;
                    bool isShowComment = false;
                    string txt = "";
                    #region 记录版单图信息           
                    PageRpt2 page = PageContentList[item] as PageRpt2;
                    isShowIR = (bool)page.chk_IR.IsChecked;
                    isShowVL = (bool)page.chk_VL.IsChecked;
                    isShowInfo = (bool)page.chk_INF.IsChecked;
                    isShowData = (bool)page.chk_Data.IsChecked;
                    isShowComment = (bool)page.chk_Comment.IsChecked;
                    IEnumerator<DesignerComponent> items = page.designer.GetEnumerator();
                    while (items.MoveNext())
                    {
                        // If several PART_COMMENT components exist, the text of the last one wins,
                        // and unlike the save loop the text is not trimmed.
                        if ((items.Current.Content as FrameworkElement).Name == "PART_COMMENT")
                        {
                            txt = (items.Current.Content as CommentControl).txtComment.Text;
                        }
                    }
                    #endregion
                    // DeleteEvent runs on the old page before the file is reopened. If OpenImage
                    // then returns false, the cache still holds that old page.
                    page.DeleteEvent();
                    IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                    irPic.Width = 400;
                    irPic.Height = 400;
                    if (irPic.OpenImage(item.Path))
                    {
                        PageRpt2 page2 = new PageRpt2(item.Path, irPic);
                        page2.Delete += new PageRpt2.DeleteHandler(pageRpt2_Delete);
                        page2.Comment = txt;
                        // The dictionary entry is replaced under the same key, so the order of the
                        // report list is unchanged.
                        PageContentList[item] = page2;
                        irPic.CloseImage();
                        #region 还原修改版单图信息
                        page2.chk_IR.IsChecked = isShowIR;
                        page2.chk_VL.IsChecked = isShowVL;
                        page2.chk_INF.IsChecked = isShowInfo;
                        page2.chk_Data.IsChecked = isShowData;
                        page2.chk_Comment.IsChecked = isShowComment;
                        #endregion
                        // The frame switches only when the refreshed entry is the current
                        // selection; otherwise the new page is shown on its next selection.
                        if ((lstFilePath.SelectedItem as ImageControl) == item)
                            this.page.Content = page2;
                    }
                }
                else
                {
                    // The cover's label is reloaded from the lblCover resource and written to the
                    // entry at index 0.
                    item.FileName = this.FindResource("lblCover") as string;
                    lstImgList[0].FileName = item.FileName;
                }
            }
        }

        /// <summary>
        /// Pressing Delete in the report list runs the delete branch for the current selection.
        /// </summary>
        private void lstFilePath_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                menuDelete_Click(null, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Only empties the page cache; DeleteEvent is not called on the cached pages, unlike the
        /// removal paths.
        /// </summary>
        public void Dispose()
        {
            PageContentList.Clear();
        }
        /// <summary>
        /// 文件菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuFile_Click(object sender, RoutedEventArgs e)
        {
            // Writes one image's data next to its source file, chosen by the menu item's name,
            // with the ImageControl taken from the item's DataContext. Any synchronous exception
            // shows the msgSaveNO message.
            try
            {
                FrameworkElement menu = sender as FrameworkElement;
                switch (menu.Name)
                {
                    // GetIRDrawImage renders the IR image at 600 by 600 with line width 2. A clone
                    // of it is saved as <name>_IR.jpg in the image's folder and then disposed.
                    case "menuSaveIR":
                        ImageControl imgSaveIR = menu.DataContext as ImageControl;
                        IRPictureBoxLibrary irPicSaveIR = new IRPictureBoxLibrary();
                        irPicSaveIR.Width = 600;
                        irPicSaveIR.Height = 600;
                        irPicSaveIR.PenLineWidth = 2;
                        irPicSaveIR.OpenImage(imgSaveIR.Path);
                        string pathSaveIR = System.IO.Path.GetDirectoryName(imgSaveIR.Path);
                        string fileNameSaveIR = System.IO.Path.GetFileNameWithoutExtension(imgSaveIR.Path);
                        Bitmap bitSaveIR = (Bitmap)irPicSaveIR.GetIRDrawImage().Clone();
                        string fileSaveIR = pathSaveIR + "\\" + fileNameSaveIR + "_IR.jpg";
                        bitSaveIR.Save(fileSaveIR);
                        bitSaveIR.Dispose();
                        irPicSaveIR.CloseImage();
                        string msgSaveIR = this.FindResource("msgSaveOK") as string;
                        MessageBox.Show(msgSaveIR + "\r\n" + fileSaveIR);
                        break;
                    case "menuSaveVis":
                        ImageControl imgSaveVis = menu.DataContext as ImageControl;
                        IRPictureBoxLibrary irPicSaveVis = new IRPictureBoxLibrary();
                        irPicSaveVis.Width = 600;
                        irPicSaveVis.Height = 600;
                        irPicSaveVis.PenLineWidth = 2;
                        irPicSaveVis.OpenImage(imgSaveVis.Path);
                        // ShowIrObjType and ImageShowType are set before VisibleImage is read; a
                        // clone of that image is saved as <name>_DIG.jpg.
                        irPicSaveVis.ShowIrObjType = IRObjShowType.Stop;
                        irPicSaveVis.ImageShowType = 0;
                        string pathSaveVis = System.IO.Path.GetDirectoryName(imgSaveVis.Path);
                        string fileNameSaveVis = System.IO.Path.GetFileNameWithoutExtension(imgSaveVis.Path);
                        // A file without a VisibleImage gets the msgNoExist message and no output
                        // file.
                        if (irPicSaveVis.VisibleImage != null)
                        {
                            Bitmap bitSaveVis = (Bitmap)irPicSaveVis.VisibleImage.Clone();
                            string fileSaveVis = pathSaveVis + "\\" + fileNameSaveVis + "_DIG.jpg";
                            bitSaveVis.Save(fileSaveVis);
                            bitSaveVis.Dispose();
                            irPicSaveVis.CloseImage();
                            string msgSaveDIG = this.FindResource("msgSaveOK") as string;
                            MessageBox.Show(msgSaveDIG + "\r\n" + fileSaveVis);
                        }
                        else
                        {
                            irPicSaveVis.CloseImage();
                            string msgSaveDIG = this.FindResource("msgNoExist") as string;
                            MessageBox.Show(msgSaveDIG);

                        }
                        break;
                    // Writes the temperature of every pixel of the IR image to <name>_DAT.txt on a
                    // background task.
                    case "menuSaveData":
                        ImageControl imgSaveData = menu.DataContext as ImageControl;
                        IRPictureBoxLibrary irPicSaveData = new IRPictureBoxLibrary();
                        irPicSaveData.Width = 600;
                        irPicSaveData.Height = 600;
                        irPicSaveData.PenLineWidth = 2;
                        irPicSaveData.OpenImage(imgSaveData.Path);
                        irPicSaveData.ShowIrObjType = IRObjShowType.Stop;
                        irPicSaveData.ImageShowType = 0;
                        string pathSaveData = System.IO.Path.GetDirectoryName(imgSaveData.Path);
                        string fileNameSaveData = System.IO.Path.GetFileNameWithoutExtension(imgSaveData.Path);
                        MainWindow main = null;
                        DependencyObject parent = VisualTreeHelper.GetParent(this);
                        while (!(parent is MainWindow) && (parent != null))
                        {
                            parent = VisualTreeHelper.GetParent(parent);
                        }
                        main = parent as MainWindow;

                        // This local pro hides the field, so the job does not go through Progress;
                        // the task closes this window directly once the text file is written.
                        ProgressWin pro = new ProgressWin();
                        pro.Owner = main;
                        pro.ShowInTaskbar = false;
                        pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        pro.Show();

                        #region MyRegion
                        string fileSaveData = pathSaveData + "\\" + fileNameSaveData + "_DAT.txt";
                        IrImageLibrary irimage = irPicSaveData.IRImageLibrary;
                        int width = irimage.IrImage.Width;
                        int height = irimage.IrImage.Height;
                        Task.Factory.StartNew(() =>
                        {
                            DataTable table = new DataTable("");
                            // One table column per pixel column and one row per pixel row, so a 4
                            // by 3 image gives 4 columns, 3 rows and 12 cells.
                            for (int i = 0; i < width; i++)
                            {
                                table.Columns.Add(new DataColumn());
                            }
                            for (int j = 0; j < height; j++)
                            {
                                Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    // The bar value is the percentage of rows started, so row 30
                                    // of 120 gives 25.
                                    pro.testPro.Value = j * 100.0 / height;
                                }));

                                DataRow dr = table.NewRow();
                                for (int i = 0; i < width; i++)
                                {
                                    float temp = irimage.getPointTemp(i, j);
                                    // Each cell is the value from Common.GetTemp formatted with
                                    // one decimal place and followed by Common.TempUnit.
                                    dr[i] = Common.GetTemp(temp).ToString("F1") + Common.TempUnit;
                                }
                                table.Rows.Add(dr);
                            }
                            // TxtHelper.dt2txt writes the table to fileSaveData once every row has
                            // been built.
                            TxtHelper.dt2txt(table, fileSaveData, false);
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // The image is closed and the window shut on the UI thread only
                                // after the text file has been written.
                                irPicSaveData.CloseImage();
                                pro.Close();
                                string msg = this.FindResource("msgSaveOK") as string;
                                MessageBox.Show(msg + "\r\n" + fileSaveData);
                            }));
                        });
                        #endregion
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions raised inside the menuSaveData task are outside this try and do not
                // reach this handler.
                string msg = this.FindResource("msgSaveNO") as string;
                MessageBox.Show(msg, "", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Lists the current folder again; nothing happens while Common.CurrentFilePath is null.
        /// </summary>
        private void menurefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadCurrentFolder();
        }
    }
}
