/*
 * Hosts every page of the app in the TestPanel frame and switches between a file-browsing home
 * page, an image edit page and a report page. Opening a .hir file shows it in a PageImg edit page.
 * Opening a .rephir report unpacks it through ReadImg into a new GUID folder under
 * LocalApplicationData\Temp\<entry assembly name>, builds the cover page from the extracted
 * cover.xml, and then fills in image pages from a background task that does all UI work through
 * Dispatcher.Invoke. IndexPage records which view is active, and UIVisibility turns it into
 * toolbar visibility; pagelist and Common.LastReport hold the current report, and ImageManage
 * holds the image list and the selected index. Window_Loaded must run before the rest: it clears
 * the temp folder, loads the folder list, configuration and language, shows the home page, and
 * only then opens StartupFilePath.
 */
using System;

using System.Linq;

using System.Text;

using System.Collections.Generic;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using System.IO;


using System.Reflection;

using System.Runtime.InteropServices;

using IRImageView;

using System.Threading.Tasks;

using System.Windows.Interop;

namespace ThermviewPro

{
    /// <summary>

    /// MainWindow.xaml 的交互逻辑

    /// </summary>

    public partial class MainWindow : Window

    {

        /// <summary>
        /// Built once in Window_Loaded and reused each time the view returns to the file list
        /// (btnFile_Checked, PageImageClose); its ImageEvent is wired to ImageCallBack, which opens
        /// a clicked image for editing.
        /// </summary>
        private PageMain pageMain;//首页



        #region 全局变量

        /// <summary>
        /// Flipped only by btnMax_Click_1. Maximizing here sets the window bounds to the work area
        /// by hand instead of changing WindowState.
        /// </summary>
        private bool isNormalSize = true;

        /// <summary>
        /// Bounds saved just before btnMax_Click_1 grows the window, and restored on the next
        /// toggle; the value only means something after the first maximize.
        /// </summary>
        private Rect rcnormal;



        /// <summary>

        /// 当前打开的页面类型

        /// </summary>

        public PageTypeEnum IndexPage = PageTypeEnum.File;



        /// <summary>
        /// If set before the window loads, Window_Loaded passes it to OpenFile as its last step;
        /// null means no file is opened at startup.
        /// </summary>
        public string StartupFilePath = null;

        #endregion



        /// <summary>
        /// The report page list currently on display, or null. Each report build disposes the old
        /// instance before replacing it, and Languages_UpdateLangEvent and PageImageClose both use
        /// it after it is built.
        /// </summary>
        public PageRptList pagelist;

        /// <summary>

        /// 调用IRImageView库中改变图片高低温的方法

        /// </summary>

        private IRImageProcess irImageProcess = new IRImageProcess();



        /// <summary>
        /// Builds the XAML tree only; data loading waits for Window_Loaded.
        /// </summary>
        public MainWindow()

        {

            InitializeComponent();

            // The title is the name of the assembly holding this code, followed by one trailing
            // space.
            this.Title = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " ";

        }

        #region 主界面

        /// <summary>
        /// Chooses the action from the lower-cased extension, so "A.HIR" and "a.hir" both match
        /// ".hir". Any extension other than the two handled cases does nothing and shows no
        /// message.
        /// </summary>
        public void OpenFile(string filePath)

        {

            // Path.GetExtension includes the dot, so the case labels below must include it too.
            string extension = Path.GetExtension(filePath).ToLower();

            switch (extension)

            {

                case ".hir":

                    // With the combo reduced to a single entry, the prev/next handlers (which
                    // require more than one item) do nothing while this file is shown. Clearing
                    // the combo drops its selection, and CboIndex_SelectionChanged ignores the
                    // event because SelectedIndex is then -1.
                    CboIndex.Items.Clear();

                    CboIndex.Items.Add(Path.GetFileName(filePath));

                    lblSelectIndex.Content = string.Format("{0}/{1}", 1, 1);

                    // This is set before SelectedItem below. That selection change has no removed
                    // item, so CboIndex_SelectionChanged ignores it and does not load the page a
                    // second time.
                    ImageManage.SelectIndex = 0;

                    CboIndex.SelectedItem = Path.GetFileName(filePath);

                    // Assigning Content navigates the frame to a new edit page for this file.
                    TestPanel.Content = new PageImg(filePath);

                    try

                    {

                        // Removes the newest journal entry so the frame keeps no back history of
                        // earlier pages. Any exception is swallowed so the switch still finishes;
                        // later calls carry the same pattern.
                        TestPanel.RemoveBackEntry();//清除历史记录

                    }

                    catch

                    {

                    }

                    

                    // Edit makes UIVisibility hide the main toolbar and show the edit toolbar.
                    IndexPage = PageTypeEnum.Edit;

                    UIVisibility();

                    break;

                // OpenReport may ask the user first and may leave the current view unchanged.
                case ".rephir":

                    OpenReport(filePath);

                    break;

            }

            

        }



        /// <summary>
        /// Unpacks the report into its own temp folder and builds the cover page on the UI thread.
        /// It then shows the list and starts a worker that adds one PageRpt2 per image entry while
        /// a progress window is shown. The temp folder, cover layout and image files all come from
        /// the report itself, through ReadImg.
        /// </summary>
        private void OpenReport(string path)

        {

            #region 

            // A fresh GUID per call gives each opened report its own folder, e.g.
            // <LocalAppData>\Temp\<name>\<guid>. DelectTemp empties the parent folder at the next
            // startup.
            Guid guid = Guid.NewGuid();

            string localPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string productName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);

            string savePath = localPath + "\\Temp\\" + productName + "\\" + guid;

            List<RPControl> lstRp = null;

            MessageBoxResult result;

            // The first report opened in a session skips the question and clears the flag, so
            // every later report asks Yes/No using the MsgOpenReport resource text.
            if (Common.IsFirstCreatReport)

            {

                result = System.Windows.MessageBoxResult.Yes;

                Common.IsFirstCreatReport = false;

            }

            else

            {

                result =  MessageBox.Show(FindResource("MsgOpenReport") as string, "", MessageBoxButton.YesNo, MessageBoxImage.Question);

            }


            // Answering No leaves the view, pagelist and LastReport untouched, and no folder is
            // created because the creation happens inside this branch.
            if (result == MessageBoxResult.Yes)

            {


                // The report button and IndexPage are switched before the new content is shown, so
                // the rest of the window treats the report view as active.
                btnReport.IsChecked = true;

                IndexPage = PageTypeEnum.Report;


                // Collects the full paths of the extracted image files; the worker matches them
                // against header names.
                List<string> lstImgPath = new List<string>();

                if (!Directory.Exists(savePath))

                {

                    Directory.CreateDirectory(savePath);//创建文件夹

                }

                // Writes every entry of the report file into savePath (the images and cover.xml)
                // and returns the entry headers in file order.
                lstRp = ReadImg(path, savePath);


                DirectoryInfo dirInfo = new DirectoryInfo(savePath);

                // Only files ending in .Hir become image pages; other extracted entries such as
                // cover.xml are read separately. The Windows file search matches the pattern
                // regardless of case.
                foreach (var file in dirInfo.GetFiles("*.Hir"))

                {

                    lstImgPath.Add(file.FullName);

                }

                #region 页面布局
                // The previous list is disposed and dropped first, so pagelist only ever refers to
                // the report being built.
                if (pagelist != null)

                {

                    pagelist.Dispose();

                    pagelist = null;

                }

                pagelist = new PageRptList();//重新构建

                PageCover cover = new PageCover();

                // Starts the designer empty so only elements from cover.xml appear on the cover.
                cover.designer.Clear();


                //读取封面配置数据

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

                // With no resolver, loading does not fetch any external resource that the XML
                // refers to.
                xmlDoc.XmlResolver = null;

                // cover.xml must be among the extracted entries; OpenDefaultTemplate, by contrast,
                // checks for the file before loading.
                xmlDoc.Load(savePath + "\\cover.xml");

                // Expected layout: a root element whose children each wrap one element in their
                // first child. Only the names TextBox and Image are handled, and any other name is
                // skipped.
                System.Xml.XmlNode root = xmlDoc.SelectSingleNode("/root");

                System.Xml.XmlNodeList nodes = root.ChildNodes;

                foreach (System.Xml.XmlNode node in nodes)

                {

                    // Only the first child of each wrapper node is read; further children are
                    // ignored.
                    System.Xml.XmlNode element = node.ChildNodes[0];

                    switch (element.Name)

                    {

                        case "TextBox":

                            // Each of these attributes must be present, because GetNamedItem
                            // returns null for a missing one. Only TextDecorations, read in the
                            // try below, is optional.
                            string top = element.Attributes.GetNamedItem("Top").InnerText;

                            string left = element.Attributes.GetNamedItem("Left").InnerText;

                            string width = element.Attributes.GetNamedItem("Width").InnerText;

                            string height = element.Attributes.GetNamedItem("Height").InnerText;

                            string fontName = element.Attributes.GetNamedItem("FontName").InnerText;

                            string fontSize = element.Attributes.GetNamedItem("FontSize").InnerText;

                            string fontWeight = element.Attributes.GetNamedItem("FontWeight").InnerText;

                            string fontStyle = element.Attributes.GetNamedItem("FontStyle").InnerText;

                            string align = element.Attributes.GetNamedItem("Align").InnerText;

                            string text = element.Attributes.GetNamedItem("Text").InnerText;

                            string decorations = "";

                            // A missing TextDecorations attribute fails inside the try and leaves
                            // decorations empty, so the text gets no decoration.
                            try

                            {

                                decorations = element.Attributes.GetNamedItem("TextDecorations").InnerText;

                            }

                            catch

                            {

                                decorations = "";

                            }

                            TextBox tb = new TextBox();

                            // "Underline" is the only value applied; any other value leaves the
                            // default decorations.
                            switch (decorations)

                            {

                                case "Underline":

                                    tb.TextDecorations = TextDecorations.Underline;

                                    break;

                            }

                            try

                            {

                                tb.Width = Convert.ToInt32(width);

                            }

                            catch

                            {

                                tb.Width = 100;

                            }

                            try

                            {

                                tb.Height = Convert.ToInt32(height);

                            }

                            catch

                            {

                                tb.Height = 50;

                            }

                            // The style must exist as a resource; FindResource throws if the key
                            // is missing.
                            tb.Style = FindResource("ReportTextBoxStyle") as Style;

                            tb.TextWrapping = TextWrapping.Wrap;

                            // Position values are parsed under the current culture, and a value
                            // that cannot be parsed throws out of the whole method.
                            tb.SetValue(Canvas.TopProperty, Convert.ToDouble(top));

                            tb.SetValue(Canvas.LeftProperty, Convert.ToDouble(left));

                            tb.FontFamily = new System.Windows.Media.FontFamily(fontName);

                            tb.FontSize = Convert.ToDouble(fontSize);

                            // Only the exact text "Bold" gives bold, so "bold" or any other value
                            // gives Normal. Likewise only "Italic" changes the style, and
                            // alignment is Center or Right, with any other value giving Left.
                            switch (fontWeight)

                            {

                                case "Bold":

                                    tb.FontWeight = FontWeights.Bold;

                                    break;

                                default:

                                    tb.FontWeight = FontWeights.Normal;

                                    break;

                            }

                            switch (fontStyle)

                            {

                                case "Italic":

                                    tb.FontStyle = FontStyles.Italic;

                                    break;

                            }

                            switch (align)

                            {

                                case "Center":

                                    tb.HorizontalContentAlignment = HorizontalAlignment.Center;

                                    break;

                                case "Right":

                                    tb.HorizontalContentAlignment = HorizontalAlignment.Right;

                                    break;

                                default:

                                    tb.HorizontalContentAlignment = HorizontalAlignment.Left;

                                    break;

                            }

                            // TextBox handles the bubbling mouse-down itself, so the cover page
                            // listens on the tunneling preview event to see clicks on its text
                            // boxes.
                            tb.PreviewMouseLeftButtonDown += cover.text_PreviewMouseLeftButtonDown;

                            tb.Text = text;

                            // Each element is wrapped in a designer component that can be moved
                            // and resized in both directions, and then added to the cover's
                            // designer surface.
                            var textComponent = new WPFDesigner.DesignerComponent(tb);

                            textComponent.CanMove = true;

                            textComponent.CanHResize = true;

                            textComponent.CanVResize = true;

                            cover.designer.Add(textComponent);

                            break;

                        case "Image":

                            // Image elements carry position and size in attributes and the picture
                            // itself as element text.
                            string top1 = element.Attributes.GetNamedItem("Top").InnerText;

                            string left1 = element.Attributes.GetNamedItem("Left").InnerText;

                            string width1 = element.Attributes.GetNamedItem("Width").InnerText;

                            string height1 = element.Attributes.GetNamedItem("Height").InnerText;

                            string strImgBase64 = element.InnerText;

                            // The element text is Base64 image data; malformed Base64 throws a
                            // FormatException, which is not caught here.
                            byte[] buff = Convert.FromBase64String(strImgBase64);

                            System.Windows.Controls.Image img = new System.Windows.Controls.Image();

                            img.Source = Common.ByteArrayToBitmapImage(buff);

                            // Lets the image take keyboard focus on the cover.
                            img.Focusable = true;

                            try

                            {

                                img.Width = Convert.ToDouble(width1);

                            }

                            catch

                            {

                                img.Width = 100;

                            }

                            try

                            {

                                img.Height = Convert.ToDouble(height1);

                            }

                            catch

                            {

                                img.Height = 50;

                            }

                            img.SetValue(Canvas.TopProperty, Convert.ToDouble(top1));

                            img.SetValue(Canvas.LeftProperty, Convert.ToDouble(left1));

                            // Images use the bubbling mouse-down event, which Image does not
                            // consume.
                            img.MouseLeftButtonDown += cover.img_MouseLeftButtonDown;


                            // Images get the same move and resize permissions as text boxes.
                            var imageComponent = new WPFDesigner.DesignerComponent(img);

                            imageComponent.CanMove = true;

                            imageComponent.CanHResize = true;

                            imageComponent.CanVResize = true;

                            cover.designer.Add(imageComponent);

                            break;

                    }

                }




                //文件名(模拟控件）

                string coverName = this.FindResource("lblCover") as string;

                // The cover gets a list entry of its own, with the localized lblCover text as its
                // name and no file path. PageContentList maps list entries to pages, and the cover
                // is added first.
                ImageControl coverControl = new ImageControl();

                coverControl.FileName = coverName;

                pagelist.PageContentList.Add(coverControl, cover);

                pagelist.lstImgList.Add(coverControl);

                // Selects the first list entry, which at this point is the cover, the only one.
                pagelist.lstFilePath.SelectedIndex = 0;

                #endregion


                // The report is shown before any image pages exist; the worker below appends them.
                TestPanel.Content = pagelist;

                try

                {

                    TestPanel.RemoveBackEntry();//清除历史记录

                }

                catch

                {

                }

                Common.LastReport = null;

                // Kept in Common so btnFile_Checked and PageImageClose can return to this report
                // without rebuilding it.
                Common.LastReport = pagelist;
                #region 线程
                //线程加载图片
                pagelist.pro = new ProgressWin();

                // The progress window is owned by this window, centred on it, and kept off the
                // taskbar.
                pagelist.pro.Owner = this;

                pagelist.pro.ShowInTaskbar = false;

                pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Starts at 1 because the cover already counts as one page, and each added image
                // increments it before reporting. With cover.xml and two images in the report,
                // lstRp.Count is 3 and the images report 2/3 and 3/3.
                int count = 1;

                // The worker keeps the page list it was started for, so a report opened meanwhile
                // does not receive this report's pages.
                PageRptList rptList = pagelist;

                // Runs on a pool thread; every touch of UI objects goes through Dispatcher.Invoke,
                // which waits for the UI thread, so pages are added one at a time in header order.
                Task.Factory.StartNew(() =>

                {

                    // Shows the progress window on the UI thread before the first image is loaded.
                    Dispatcher.Invoke(new Action(() =>

                    {

                        rptList.pro.Show();

                    }));

                    // Pairs every header with the extracted .Hir file of the same name. Headers
                    // without a matching file, such as cover.xml or an entry ReadImg did not
                    // write, add no page.
                    foreach (var item in lstRp)

                    {

                        foreach (var imgPath in lstImgPath)

                        {

                            // The name comparison is ordinal and case-sensitive, so a header name
                            // only matches a file name spelled with the same case.
                            if (item.Name == Path.GetFileName(imgPath))

                            {

                                // Each image is opened into its own 400 by 400 loader object on
                                // the worker thread.
                                IRImageView.IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();

                                irPic.Width = 400;

                                irPic.Height = 400;

                                // An image that fails to open is skipped without a page or a
                                // progress step; the final Progress call below still reports
                                // completion.
                                if (irPic.OpenImage(imgPath))

                                {

                                    Dispatcher.Invoke(new Action(() =>

                                    {

                                        // The page is built on the UI thread from the loaded
                                        // image, and the header's saved comment and display flags
                                        // restore its check boxes.
                                        PageRpt2 page = new PageRpt2(imgPath, irPic);//页面

                                        page.Comment = item.Comment;

                                        page.chk_IR.IsChecked = item.IsShowIR;

                                        page.chk_VL.IsChecked = item.IsShowVL;

                                        page.chk_Data.IsChecked = item.IsShowData;

                                        page.chk_INF.IsChecked = item.IsShowInfo;

                                        page.chk_Comment.IsChecked = item.IsShowComment;

                                        // Deleting a page is handled by the report list the worker
                                        // was started for.
                                        page.Delete += rptList.pageRpt2_Delete;

                                        ImageControl imageControl = new ImageControl();

                                        imageControl.FileName = item.Name;

                                        imageControl.Path = imgPath;

                                        rptList.PageContentList.Add(imageControl, page);

                                        rptList.lstImgList.Add(imageControl);

                                        // The pre-increment runs inside the UI-thread delegate, so
                                        // count is only changed there; it is the position of this
                                        // page, counting the cover as 1.
                                        rptList.Progress(++count, lstRp.Count);

                                    }));


                                    // Invoke has already returned, so the page was constructed
                                    // with irPic before the image is closed here.
                                    irPic.CloseImage();//关闭资源

                                    // Pauses 10 ms after each loaded image; for example, 50 images
                                    // add about half a second.
                                    System.Threading.Thread.Sleep(10);

                                }

                            }

                        }

                    }

                    // Reports count equal to total even when some images failed or were skipped,
                    // so the progress always reaches its end.
                    rptList.Progress(lstRp.Count, lstRp.Count);
                    #endregion
                });
                #endregion

            }

        }



        /// <summary>
        /// Builds a report view from the fixed file defaultTemplate under
        /// LocalApplicationData\&lt;entry assembly name&gt;, without asking the user and without
        /// loading any image pages. When that file is missing, or holds no cover.xml, the result is
        /// an empty cover page. The headers ReadImg returns are not used here; only cover.xml is
        /// read back.
        /// </summary>
        public void OpenDefaultTemplate()

        {

            #region 

            // Extraction goes into a fresh GUID folder, as in OpenReport, so the template file
            // itself is never opened for writing.
            Guid guid = Guid.NewGuid();

            string localPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string productName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);

            string savePath = localPath + "\\Temp\\" + productName + "\\" + guid;

            // The template lives outside the Temp folder, so DelectTemp at startup does not remove
            // it.
            string path = localPath + "\\" + productName + "\\defaultTemplate";


            btnReport.IsChecked = true;

            IndexPage = PageTypeEnum.Report;

            if (!Directory.Exists(savePath))

            {

                Directory.CreateDirectory(savePath);//创建文件夹

            }

            // Without the template file nothing is extracted, and the cover.xml check below fails,
            // leaving a blank cover.
            if (File.Exists(path))

            {

                ReadImg(path, savePath);

            }
            #region 页面布局
            if (pagelist != null)

            {

                pagelist.Dispose();

                pagelist = null;

            }

            // Same replacement order as in OpenReport: dispose the old list, then build the new
            // one.
            pagelist = new PageRptList();//重新构建

            PageCover cover = new PageCover();

            // Parsing is skipped when the template had no cover.xml entry, so the cover keeps
            // whatever content PageCover starts with.
            if (File.Exists(savePath + "\\cover.xml"))

            {

                cover.designer.Clear();


                //读取配置数据

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

                // The cover.xml parsing below is the same as in OpenReport; a change to the cover
                // format has to be made in both places.
                xmlDoc.XmlResolver = null;

                xmlDoc.Load(savePath + "\\cover.xml");

                // The same root and first-child layout as in OpenReport is expected.
                System.Xml.XmlNode root = xmlDoc.SelectSingleNode("/root");

                System.Xml.XmlNodeList nodes = root.ChildNodes;

                foreach (System.Xml.XmlNode node in nodes)

                {

                    System.Xml.XmlNode element = node.ChildNodes[0];

                    switch (element.Name)

                    {

                        case "TextBox":

                            string top = element.Attributes.GetNamedItem("Top").InnerText;

                            string left = element.Attributes.GetNamedItem("Left").InnerText;

                            string width = element.Attributes.GetNamedItem("Width").InnerText;

                            string height = element.Attributes.GetNamedItem("Height").InnerText;

                            string fontName = element.Attributes.GetNamedItem("FontName").InnerText;

                            string fontSize = element.Attributes.GetNamedItem("FontSize").InnerText;

                            string fontWeight = element.Attributes.GetNamedItem("FontWeight").InnerText;

                            string fontStyle = element.Attributes.GetNamedItem("FontStyle").InnerText;

                            string align = element.Attributes.GetNamedItem("Align").InnerText;

                            string text = element.Attributes.GetNamedItem("Text").InnerText;

                            string decorations ="";

                            try

                            {

                                decorations= element.Attributes.GetNamedItem("TextDecorations").InnerText;

                            }

                            catch

                            {

                                decorations = "";

                            }

                            TextBox tb = new TextBox();

                            switch(decorations)

                            {

                                case "Underline":

                                    tb.TextDecorations = TextDecorations.Underline;

                                    break;

                            }

                            // Same size fallbacks as in OpenReport: an integer parse failure gives
                            // 100 wide or 50 high.
                            try

                            {

                                tb.Width = Convert.ToInt32(width);

                            }

                            catch

                            {

                                tb.Width = 100;

                            }

                            try

                            {

                                tb.Height = Convert.ToInt32(height);

                            }

                            catch

                            {

                                tb.Height = 50;

                            }

                            tb.Style = FindResource("ReportTextBoxStyle") as Style;

                            tb.TextWrapping = TextWrapping.Wrap;

                            tb.SetValue(Canvas.TopProperty, Convert.ToDouble(top));

                            tb.SetValue(Canvas.LeftProperty, Convert.ToDouble(left));

                            tb.FontFamily = new System.Windows.Media.FontFamily(fontName);

                            tb.FontSize = Convert.ToDouble(fontSize);

                            switch (fontWeight)

                            {

                                case "Bold":

                                    tb.FontWeight = FontWeights.Bold;

                                    break;

                                default:

                                    tb.FontWeight = FontWeights.Normal;

                                    break;

                            }

                            switch (fontStyle)

                            {

                                case "Italic":

                                    tb.FontStyle = FontStyles.Italic;

                                    break;

                            }

                            switch (align)

                            {

                                case "Center":

                                    tb.HorizontalContentAlignment = HorizontalAlignment.Center;

                                    break;

                                case "Right":

                                    tb.HorizontalContentAlignment = HorizontalAlignment.Right;

                                    break;

                                default:

                                    tb.HorizontalContentAlignment = HorizontalAlignment.Left;

                                    break;

                            }

                            tb.PreviewMouseLeftButtonDown += cover.text_PreviewMouseLeftButtonDown;

                            tb.Text = text;

                            var textComponent = new WPFDesigner.DesignerComponent(tb);

                            textComponent.CanMove = true;

                            textComponent.CanHResize = true;

                            textComponent.CanVResize = true;

                            cover.designer.Add(textComponent);

                            break;

                        case "Image":

                            string top1 = element.Attributes.GetNamedItem("Top").InnerText;

                            string left1 = element.Attributes.GetNamedItem("Left").InnerText;

                            string width1 = element.Attributes.GetNamedItem("Width").InnerText;

                            string height1 = element.Attributes.GetNamedItem("Height").InnerText;

                            string strImgBase64 = element.InnerText;

                            byte[] buff = Convert.FromBase64String(strImgBase64);

                            System.Windows.Controls.Image img = new System.Windows.Controls.Image();

                            img.Source = Common.ByteArrayToBitmapImage(buff);

                            img.Focusable = true;

                            try

                            {

                                img.Width = Convert.ToDouble(width1);

                            }

                            catch

                            {

                                img.Width = 100;

                            }

                            try

                            {

                                img.Height = Convert.ToDouble(height1);

                            }

                            catch

                            {

                                img.Height = 50;

                            }

                            img.SetValue(Canvas.TopProperty, Convert.ToDouble(top1));

                            img.SetValue(Canvas.LeftProperty, Convert.ToDouble(left1));

                            img.MouseLeftButtonDown += cover.img_MouseLeftButtonDown;


                            var imageComponent = new WPFDesigner.DesignerComponent(img);

                            imageComponent.CanMove = true;

                            imageComponent.CanHResize = true;

                            imageComponent.CanVResize = true;

                            cover.designer.Add(imageComponent);

                            break;

                    }

                }

            }

            


            //文件名(模拟控件）

            string coverName = this.FindResource("lblCover") as string;

            // The cover entry is still added when no template exists, so the list always holds at
            // least the cover.
            ImageControl coverControl = new ImageControl();

            coverControl.FileName = coverName;

            pagelist.PageContentList.Add(coverControl, cover);

            pagelist.lstImgList.Add(coverControl);

            pagelist.lstFilePath.SelectedIndex = 0;
            #endregion

            // Only the cover page is shown; no progress window or worker is started.
            TestPanel.Content = pagelist;

            try

            {

                TestPanel.RemoveBackEntry();//清除历史记录

            }

            catch

            {

            }

            // Stored like an opened report, so switching views returns to this template.
            Common.LastReport = null;

            Common.LastReport = pagelist;




            #endregion

        }



        /// <summary>
        /// Empties LocalApplicationData\Temp\&lt;entry assembly name&gt; but keeps that folder
        /// itself. Files are deleted and folders removed recursively, one entry at a time. A
        /// failure on one entry (for example a file still in use) is ignored and the loop goes on.
        /// The outer catch covers the case where the folder does not exist, since enumerating a
        /// missing folder throws.
        /// </summary>
        public void DelectTemp()

        {

            try

            {

                string localPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                string productName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);



                // The trailing separator makes this the parent of every GUID folder that
                // OpenReport and OpenDefaultTemplate create.
                string savePath = localPath + "\\Temp\\" + productName + "\\";



                DirectoryInfo dirInfo = new DirectoryInfo(savePath);

                // Covers both loose files and the per-report GUID folders.
                foreach (FileSystemInfo info in dirInfo.GetFileSystemInfos())

                {

                    try

                    {

                        // Directories are deleted with their contents (recursive true); files are
                        // deleted directly.
                        if (info is FileInfo)

                            info.Delete();

                        else

                            ((DirectoryInfo)info).Delete(true);

                    }

                    catch

                    {

                    }

                }

            }

            catch

            { }

        }

        #endregion



        #region 窗体事件



        /// <summary>
        /// Startup runs in this order: remove earlier extractions, select the file view, load the
        /// folder list and settings, apply the language, show the home page, keep the window inside
        /// the work area, and finally open any startup file.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)

        {
            // Lets windows opened by the image-processing helper be owned by the main window.
            irImageProcess.Owner = this;

            // Runs before any report can be opened, so the folder removed here holds only
            // extractions left by earlier runs.
            DelectTemp();

            btnFile.IsChecked = true;

            //载入配置文件

            //重组文件夹列表

            SQLiteOpenHelper helper = new SQLiteOpenHelper();

            // Rows of type 0 in the Path table make up the folder list, each with a display name
            // and a path.
            string sql = "select * from Path where Type = 0";

            System.Data.SQLite.SQLiteDataReader sdr = DBUtility.DbHelperSQLite.ExecuteReader(sql);

            while (sdr.Read())

            {

                IRFold fold = new IRFold();

                fold.Name = sdr["Name"].ToString();

                fold.Path = sdr["Path"].ToString();

                // Folders that no longer exist on disk are left out of the list without removing
                // their rows.
                if (Directory.Exists(fold.Path))

                {

                    ImageManage.LstFoldList.Add(fold);

                }

            }

            // The reader is closed once every row has been read.
            sdr.Close();



            // Copies stored display settings into the static Common fields that the other pages
            // read.
            xmlConfig config = new xmlConfig();

            Common.BorderColor = config.ReadConfig("BorderColor").ToString();

            Common.SelectColor = config.ReadConfig("SelectColor").ToString();

            Common.UnSelColor = config.ReadConfig("UnSelColor").ToString();

            Common.MaxTempColor = config.ReadConfig("MaxTempColor").ToString();

            Common.MinTempColor = config.ReadConfig("MinTempColor").ToString();

            // These values must be text that Convert.ToBoolean accepts, such as "True" or "False",
            // otherwise startup throws.
            Common.ShowTemp = Convert.ToBoolean(config.ReadConfig("ShowTemp"));

            Common.ShowMaxTemp = Convert.ToBoolean(config.ReadConfig("ShowMaxTemp").ToString());

            Common.ShowMinTemp = Convert.ToBoolean(config.ReadConfig("ShowMinTemp").ToString());

            Common.LengthUnit = config.ReadConfig("LengthUnit").ToString();

            Common.TempUnit = config.ReadConfig("TempUnit").ToString();

            // BrushWidth must parse as an integer; int.Parse throws on anything else, e.g. "2.5".
            Common.BrushWidth = int.Parse(config.ReadConfig("BrushWidth").ToString());

            //获取上一次保存地址

            Common.SavePath = config.ReadConfig("SavePath").ToString();

            // The handler is attached before UpdateCulture is called, so an update raised by that
            // call already reaches it and fills in the writer captions.
            Languages.Type = config.ReadConfig("Language");

            Languages.UpdateLangEvent += Languages_UpdateLangEvent;

            Languages.UpdateCulture(Languages.Type);

            // The home page is created after the language is applied.
            pageMain = new PageMain();

            pageMain.ImageEvent += ImageCallBack;

            TestPanel.Content = pageMain;

            try

            {

                TestPanel.RemoveBackEntry();//清除历史记录

            }

            catch

            {

            }

            // Pulls a window that starts off-screen back to 20 pixels from the top-left edge.
            if (Left < 0) Left = 20;

            if (Top < 0) Top = 20;



            // A window larger than the work area is shrunk to the work area minus 40; for example,
            // with a 1920-wide work area a width of 2000 becomes 1880.
            if (this.Width > System.Windows.SystemParameters.WorkArea.Width)

                this.Width = System.Windows.SystemParameters.WorkArea.Width - 40;



            if (this.Height > System.Windows.SystemParameters.WorkArea.Height)

                this.Height = System.Windows.SystemParameters.WorkArea.Height - 40;

            // The startup file is opened last, after configuration, language and the home page are
            // in place.
            if (StartupFilePath != null)

            {

                OpenFile(StartupFilePath);

            }


        }
        /// <summary>
        /// Refreshes each report page for the new language, then copies localized captions from the
        /// window's resources into static fields of the PDF, Excel and Word writers. Exports made
        /// afterwards use the current language, and every resource key read here must exist,
        /// because FindResource throws on a missing key.
        /// </summary>
        private void Languages_UpdateLangEvent()

        {

            // No report has been built yet when pagelist is null, so only the writer captions are
            // updated.
            if (pagelist != null)

            {

                foreach (var imageControl in pagelist.lstImgList)

                {

                    pagelist.PageRpt2Refresh(imageControl);

                }

            }

            #region PDFWriter

            // Each caption is shared by all three writers, so they always show the same labels.
            string caption = this.FindResource("rpt_FileName").ToString();

            PDFWriter.strFileName = caption;

            ExcelWriter.strFileName = caption;

            WordWriter.strFileName = caption;



            caption = this.FindResource("rpt_SaveDate").ToString();

            PDFWriter.strSaveDate = caption;

            ExcelWriter.strSaveDate = caption;

            WordWriter.strSaveDate = caption;



            caption = this.FindResource("rpt_SaveHour").ToString();

            PDFWriter.strSaveHour = caption;

            ExcelWriter.strSaveHour = caption;

            WordWriter.strSaveHour = caption;



            caption = this.FindResource("rpt_MaxTemp").ToString();

            PDFWriter.strMaxTemp = caption;

            ExcelWriter.strMaxTemp = caption;

            WordWriter.strMaxTemp = caption;



            caption = this.FindResource("rpt_MinTemp").ToString();

            PDFWriter.strMinTemp = caption;

            ExcelWriter.strMinTemp = caption;

            WordWriter.strMinTemp = caption;



            caption = this.FindResource("rpt_Emiss").ToString();

            PDFWriter.strEmis = caption;

            ExcelWriter.strEmis = caption;

            WordWriter.strEmis = caption;



            caption = this.FindResource("rpt_Ambient").ToString();

            PDFWriter.strAmbient = caption;

            ExcelWriter.strAmbient = caption;

            WordWriter.strAmbient = caption;



            caption = this.FindResource("rpt_RefTemp").ToString();

            PDFWriter.strRefTemp = caption;

            ExcelWriter.strRefTemp = caption;

            WordWriter.strRefTemp = caption;



            caption = this.FindResource("rpt_Hum").ToString();

            PDFWriter.strHum = caption;

            ExcelWriter.strHum = caption;

            WordWriter.strHum = caption;



            caption = this.FindResource("rpt_Distance").ToString();

            PDFWriter.strDistance = caption;

            ExcelWriter.strDistance = caption;

            WordWriter.strDistance = caption;



            caption = this.FindResource("rpt_No").ToString();

            PDFWriter.strNo = caption;

            ExcelWriter.strNo = caption;

            WordWriter.strNo = caption;



            caption = this.FindResource("rpt_AvgTemp").ToString();

            PDFWriter.strAvgTemp = caption;

            ExcelWriter.strAvgTemp = caption;

            WordWriter.strAvgTemp = caption;

            caption = this.FindResource("rpt_Comment").ToString();

            PDFWriter.strComment = caption;

            ExcelWriter.strComment = caption;

            WordWriter.strComment = caption;

            #endregion

            // The cover caption is set only for the Excel writer.
            ExcelWriter.strCover = this.FindResource("lblCover").ToString();

        }

        #endregion



        #region 界面事件控制


        /// <summary>

        /// 界面显示/隐藏控制

        /// </summary>

        public void UIVisibility()

        {

            // File and Report show the main toolbar and hide the edit toolbar, while Edit and
            // EditOne do the opposite. Any other value leaves both toolbars as they are.
            switch (IndexPage)

            {

                case PageTypeEnum.File:

                    MainToolPanel.Visibility = Visibility.Visible;

                    EditToolPanel.Visibility = Visibility.Collapsed;


                    break;

                case PageTypeEnum.Edit:

                case PageTypeEnum.EditOne:


                    MainToolPanel.Visibility = Visibility.Collapsed;

                    EditToolPanel.Visibility = Visibility.Visible;


                    break;

                // The report view uses the same toolbar layout as the file view.
                case PageTypeEnum.Report:

                    MainToolPanel.Visibility = Visibility.Visible;

                    EditToolPanel.Visibility = Visibility.Collapsed;


                    break;

            }

        }



        /// <summary>
        /// Moves to the previous image. The new index, label, SelectIndex and combo item are
        /// updated first; the page still shown is then offered for saving, and only after that is
        /// the new page loaded.
        /// </summary>
        private void btnLeft_Click(object sender, RoutedEventArgs e)

        {

            // Needs more than one combo entry, so a single file opened through OpenFile cannot be
            // stepped through.
            if (CboIndex.Items.Count > 1)

            {

                //保存当前图片

                int index = ImageManage.GetPreIndex();

                // The file is looked up by its stored Index, not by list position; the label shows
                // that Index over the total number of files.
                IRImageFile file = ImageManage.FileList.Find(o => o.Index == index);

                lblSelectIndex.Content = string.Format("{0}/{1}", index, ImageManage.FileList.Count);

                // SelectIndex is set before SelectedItem, so CboIndex_SelectionChanged returns
                // early when the combo position plus one matches it, instead of loading the page
                // again.
                ImageManage.SelectIndex = index;

                CboIndex.SelectedItem = Path.GetFileName(file.Path);

                PageImg page = TestPanel.Content as PageImg;

                // The current content is expected to be a PageImg. If the user declines to save,
                // the edits are dropped when the page is replaced.
                if (!page.IsSaved)

                {

                    SaveWindow sw = new SaveWindow();

                    sw.ShowInTaskbar = false;

                    sw.Owner = this;

                    sw.ShowDialog();

                    // Save errors are only written to the log; the switch to the next image
                    // continues in either case.
                    if (sw.DialogResult == true)

                    {

                        try

                        {

                            page.irPic.SaveImage();

                            page.irPic.CloseImage();//释放资源

                        }

                        catch (Exception ex)

                        {

                            logging log = new logging();

                            log.WriterLine(ex.Message, true);

                        }

                    }

                }

                // A new edit page is built for the target file.
                TestPanel.Content = new PageImg(file.Path);

                try

                {

                    TestPanel.RemoveBackEntry();//清除历史记录

                }

                catch

                {

                }

                IndexPage = PageTypeEnum.Edit;

                UIVisibility();

            }



        }



        /// <summary>
        /// The same steps as btnLeft_Click, stepping forward with GetNextIndex.
        /// </summary>
        private void btnRight_Click(object sender, RoutedEventArgs e)

        {

            if (CboIndex.Items.Count > 1)

            {

                // The index comes from ImageManage, which holds the stepping rule.
                int index = ImageManage.GetNextIndex();

                IRImageFile file = ImageManage.FileList.Find(o => o.Index == index);

                lblSelectIndex.Content = string.Format("{0}/{1}", index, ImageManage.FileList.Count);

                ImageManage.SelectIndex = index;

                CboIndex.SelectedItem = Path.GetFileName(file.Path);

                PageImg page = TestPanel.Content as PageImg;

                if (!page.IsSaved)

                {

                    SaveWindow sw = new SaveWindow();

                    sw.ShowInTaskbar = false;

                    sw.Owner = this;

                    sw.ShowDialog();

                    if (sw.DialogResult == true)

                    {

                        try

                        {

                            page.irPic.SaveImage();

                            page.irPic.CloseImage();//释放资源

                        }

                        catch (Exception ex)

                        {

                            logging log = new logging();

                            log.WriterLine(ex.Message, true);

                        }

                    }

                }

                TestPanel.Content = new PageImg(file.Path);

                try

                {

                    TestPanel.RemoveBackEntry();//清除历史记录

                }

                catch

                {

                }

                IndexPage = PageTypeEnum.Edit;

                UIVisibility();

            }

        }



        /// <summary>
        /// Reacts only when a selection existed before and a new item is selected, so the selection
        /// events caused by clearing or first filling the combo do nothing here.
        /// </summary>
        private void CboIndex_SelectionChanged(object sender, SelectionChangedEventArgs e)

        {

            // A change with no removed item is the first selection after the combo was filled,
            // which the code that filled it has already handled.
            if (e.RemovedItems.Count > 0)

            {

                if (CboIndex.SelectedIndex != -1)

                {

                    // The combo position plus one is used as the file Index; for example,
                    // selecting the third item looks up Index 3.
                    int index = CboIndex.SelectedIndex + 1;

                    // Returns when the file is already shown. This also stops the SelectedItem
                    // assignment below, and those in the prev/next handlers, from loading the page
                    // twice.
                    if (index == ImageManage.SelectIndex)

                        return;

                    //保存当前图片

                    PageImg page = TestPanel.Content as PageImg;

                    // The page being left is offered for saving before it is replaced.
                    if (!page.IsSaved)

                    {

                        SaveWindow sw = new SaveWindow();

                        sw.ShowInTaskbar = false;

                        sw.Owner = this;

                        sw.ShowDialog();

                        if (sw.DialogResult == true)

                        {

                            try

                            {

                                page.irPic.SaveImage();

                                page.irPic.CloseImage();//释放资源

                            }

                            catch (Exception ex)

                            {

                                logging log = new logging();

                                log.WriterLine(ex.Message, true);

                            }

                        }

                    }

                    // The file is found by Index, and the label and combo are updated to match it.
                    IRImageFile file = ImageManage.FileList.Find(o => o.Index == index);

                    lblSelectIndex.Content = string.Format("{0}/{1}", index, ImageManage.FileList.Count);

                    ImageManage.SelectIndex = index;

                    // The item is already selected here, so this assignment raises no further
                    // selection change.
                    CboIndex.SelectedItem = Path.GetFileName(file.Path);

                    TestPanel.Content = new PageImg(file.Path);

                    try

                    {

                        TestPanel.RemoveBackEntry();//清除历史记录

                    }

                    catch

                    {

                    }

                    IndexPage = PageTypeEnum.Edit;

                    UIVisibility();

                }

            }

        }



        /// <summary>

        /// 文件视图/报告视图状态切换

        /// </summary>

        /// <param name="sender"></param>

        /// <param name="e"></param>

        private void btnFile_Checked(object sender, RoutedEventArgs e)

        {

            // One handler serves both view radio buttons and tells them apart by control name; a
            // button with any other name only refreshes the toolbars.
            RadioButton rb = sender as RadioButton;

            switch (rb.Name)

            {

                // The file view always shows the single pageMain instance.
                case "btnFile":

                    IndexPage = PageTypeEnum.File;

                    TestPanel.Content = pageMain;

                    try

                    {

                        TestPanel.RemoveBackEntry();//清除历史记录

                    }

                    catch

                    {

                    }

                    break;

                // The report view reuses the last built report, or else builds an empty one
                // holding only a cover.
                case "btnReport":

                    IndexPage = PageTypeEnum.Report;

                    // Returning to an existing report keeps its pages and any edits made to them.
                    if (Common.LastReport != null)

                    {

                        TestPanel.Content = Common.LastReport;

                        try

                        {

                            TestPanel.RemoveBackEntry();//清除历史记录

                        }

                        catch

                        {

                        }

                    }

                    else

                    {

                        btnReport.IsChecked = true;

                        IndexPage = PageTypeEnum.Report;

                        // Replaces pagelist in the same dispose-then-rebuild order as OpenReport.
                        if (pagelist != null)

                        {

                            pagelist.Dispose();

                            pagelist = null;

                        }

                        pagelist = new PageRptList();//重新构建

                        PageCover cover = new PageCover();

                        //文件名(模拟控件）

                        string coverName = this.FindResource("lblCover") as string;

                        ImageControl coverControl = new ImageControl();

                        coverControl.FileName = coverName;

                        // The list holds just the cover entry, under the localized cover name,
                        // with no file path.
                        pagelist.PageContentList.Add(coverControl, cover);

                        pagelist.lstImgList.Add(coverControl);




                        pagelist.lstFilePath.SelectedIndex = 0;

                        TestPanel.Content = pagelist;

                        try

                        {

                            TestPanel.RemoveBackEntry();//清除历史记录

                        }

                        catch

                        {

                        }

                        Common.LastReport = null;

                        Common.LastReport = pagelist;

                    }


                    break;

            }

            UIVisibility();

        }



        /// <summary>
        /// Lets the user drag the window by this label.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            this.DragMove();

        }



        /// <summary>
        /// Handles the close button. Each of the four listed views does the same thing: it stores
        /// the current SavePath, asks through QuitWindow, and ends the process with code 0 on
        /// confirmation. Environment.Exit ends the process at once, without closing the window
        /// normally; any other IndexPage value does nothing.
        /// </summary>
        private void btnClose_Click_1(object sender, RoutedEventArgs e)

        {

            //判断是否未保存

            switch (IndexPage)

            {

                case PageTypeEnum.File:

                case PageTypeEnum.Edit:

                case PageTypeEnum.EditOne:

                case PageTypeEnum.Report:

                    ////弹出对话框)

                    xmlConfig config = new xmlConfig();

                    // SavePath is written before the dialog is shown, so it is stored even when
                    // the user cancels the quit.
                    config.WriteConfig("SavePath", Common.SavePath);



                    QuitWindow qw = new QuitWindow();

                    qw.Owner = this;

                    qw.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                    qw.ShowInTaskbar = false;

                    // Quitting happens only when the dialog returns true.
                    if (qw.ShowDialog().Value)

                    {

                        System.Environment.Exit(0);

                    }

                    break;

            }

        }

        #endregion



        /// <summary>

        /// 图片编辑界面的关闭。发生的条件有：1、直接在编辑界面关闭。2、从报告界面源图片制作标签时关闭

        /// </summary>

        public void PageImageClose()

        {

            // Acts only in the edit views. It offers to save the open image, then returns to the
            // report view if its button is checked, or otherwise to the home page. If a report
            // list exists, it is then refreshed.
            switch (IndexPage)

            {

                case PageTypeEnum.Edit:

                case PageTypeEnum.EditOne:

                    PageImg page = TestPanel.Content as PageImg;

                    // Declining the save drops the edits; save errors are logged and closing
                    // continues.
                    if (!page.IsSaved)

                    {

                        SaveWindow sw = new SaveWindow();

                        sw.ShowInTaskbar = false;

                        sw.Owner = this;

                        sw.ShowDialog();

                        if (sw.DialogResult == true)

                        {

                            try

                            {

                                page.irPic.SaveImage();

                                page.irPic.CloseImage();//释放资源

                            }

                            catch (Exception ex)

                            {

                                logging log = new logging();

                                log.WriterLine(ex.Message, true);

                            }

                        }

                    }
                    // The report button shows which view to go back to; without a stored report
                    // the edit page stays in the frame while IndexPage becomes Report.
                    if (btnReport.IsChecked == true)

                    {

                        if (Common.LastReport != null)

                        {

                            TestPanel.Content = Common.LastReport;

                        }

                        IndexPage = PageTypeEnum.Report;

                        UIVisibility();

                    }

                    else

                    {

                        TestPanel.Content = pageMain;

                        try

                        {

                            TestPanel.RemoveBackEntry();//清除历史记录

                        }

                        catch

                        {

                        }

                        IndexPage = PageTypeEnum.File;

                        UIVisibility();

                    }
                    // Calls the report list's menu handler with a new MenuItem named menuRefresh
                    // as sender, so the handler sees a sender with that name.
                    if (pagelist != null)

                    {

                        pagelist.menuDelete_Click(new MenuItem() { Name = "menuRefresh" }, new RoutedEventArgs());

                    }

                    break;

            }

        }





        /// <summary>
        /// Toggles between a work-area-sized window and the bounds saved in rcnormal; a left
        /// double-click on the title label also calls it.
        /// </summary>
        private void btnMax_Click_1(object sender, RoutedEventArgs e)

        {

            // isNormalSize is true while the window is at its normal size.
            if (isNormalSize)

            {

                // The bounds are saved before they are overwritten, so the next click can restore
                // them.
                rcnormal = new Rect(this.Left, this.Top, this.Width, this.Height);

                this.Top = 0;

                this.Left = 0;

                this.Width = SystemParameters.WorkArea.Width;

                this.Height = SystemParameters.WorkArea.Height;

                // Swaps the button style through a resource reference, so the button's look
                // matches the current state.
                btnMax.SetResourceReference(Button.StyleProperty, "maxButton");

                isNormalSize = false;

            }

            else

            {

                this.Left = rcnormal.Left;

                this.Top = rcnormal.Top;

                this.Width = rcnormal.Width;

                this.Height = rcnormal.Height;

                btnMax.SetResourceReference(Button.StyleProperty, "normalButton");

                isNormalSize = true;

            }

        }



        /// <summary>
        /// Minimizing uses WindowState, unlike maximizing.
        /// </summary>
        private void btnMin_Click_1(object sender, RoutedEventArgs e)

        {

            this.WindowState = System.Windows.WindowState.Minimized;

        }



        /// <summary>
        /// Called when the home page raises ImageEvent with the clicked ImageControl. It rebuilds
        /// the combo from the .hir files in ImageManage.FileList, then opens the clicked image in a
        /// new edit page.
        /// </summary>
        public void ImageCallBack(object sender)

        {

            ImageControl img = sender as ImageControl;

            //更新下拉菜单中的文件列表

            CboIndex.Items.Clear();

            // Only .hir files go into the combo, while the label below counts every file in
            // FileList. For example, with 5 files of which 4 are .hir and clicked Index 2, the
            // label reads 2/5.
            foreach (IRImageFile file in ImageManage.FileList)

            {

                var fileExtension = Path.GetExtension(file.Path).ToLower();

                if (fileExtension == ".hir")

                {

                    string fileName = Path.GetFileName(file.Path);

                    CboIndex.Items.Add(fileName);

                }

            }


            // The clicked control's Index becomes the selected index.
            lblSelectIndex.Content = string.Format("{0}/{1}", img.Index, ImageManage.FileList.Count);

            ImageManage.SelectIndex = img.Index;

            // The combo was just rebuilt with no selection, so this first selection has no removed
            // item and CboIndex_SelectionChanged ignores it.
            CboIndex.SelectedItem = Path.GetFileName(img.Path);

            TestPanel.Content = new PageImg(img.Path);

            try

            {

                TestPanel.RemoveBackEntry();//清除历史记录

            }

            catch

            {

            }

            IndexPage = PageTypeEnum.Edit;

            UIVisibility();

        }


        #region 设置对话框

        /// <summary>
        /// Shows the settings dialog modally. Afterwards only the Edit view pushes the new settings
        /// into the open image page; the EditOne view is not updated here.
        /// </summary>
        private void menuSetting_Click(object sender, RoutedEventArgs e)

        {

            SetDialog set = new SetDialog();

            set.Owner = this;

            set.ShowInTaskbar = false;

            set.ShowDialog();

            // The frame content is expected to be a PageImg whenever IndexPage is Edit.
            if (IndexPage == PageTypeEnum.Edit)

            {

                PageImg pageImg = TestPanel.Content as PageImg;

                pageImg.SyncSetting();

            }

        }
        #endregion
        #region 帮助
        /// <summary>
        /// Opens help.pdf from the help folder next to the executable. One specific entry assembly
        /// name uses a folder named after the current language, and every other name uses en-US. If
        /// the chosen file is missing, the en-US file is opened instead, when it exists.
        /// </summary>
        private void menuHelp_Click(object sender, RoutedEventArgs e)

        {

            #region  分产品版本路径

            // Both paths start from the folder of the running executable.
            string path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            string defaultHelpPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName)+ "\\help\\en-US\\help.pdf";

            string productName = Assembly.GetEntryAssembly().GetName().Name;

            // For example, with Languages.Type "zh-CN" the language path is
            // <exeDir>\help\zh-CN\help.pdf.
            switch (productName)

            {

                case "IxdaDor":
                    path += string.Format("\\help\\{0}\\help.pdf", Languages.Type);
                    break;

                default:
                    path = defaultHelpPath;
                    break;

            }

            // If neither file exists, nothing happens and no message is shown.
            if (File.Exists(path))

            {

                System.Diagnostics.Process.Start(path);

            }
            else if(File.Exists(defaultHelpPath))
            {
                System.Diagnostics.Process.Start(defaultHelpPath);
            }
            #endregion
        }
        #endregion

        #region 关于
        /// <summary>
        /// The About window is shown modelessly; any exception during its creation is shown to the
        /// user in a message box.
        /// </summary>
        private void menuAbout_Click(object sender, RoutedEventArgs e)

        {

            try

            {

                About about = new About();

                about.Owner = this;

                about.ShowInTaskbar = false;

                about.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // Show returns at once, so the main window stays usable while About is open.
                about.Show();

            }

            catch (Exception ex)

            {

                MessageBox.Show(ex.ToString());

            }

        }

        #endregion


        #region 功能事件

        #region 帮助管理

        /// <summary>
        /// A double-click on the title label toggles the size the same way as the maximize button.
        /// </summary>
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)

        {

            // Only a double-click with the left button toggles the size.
            if (e.LeftButton == MouseButtonState.Pressed)

            {

                btnMax_Click_1(null, new RoutedEventArgs());

            }

        }

        private void btnHelp2_Click_1(object sender, RoutedEventArgs e)
        {
            // The help context menu comes from resources and opens directly below the clicked
            // button.
            ContextMenu cm = this.FindResource("cmButton") as ContextMenu;
            cm.PlacementTarget = sender as RadioButton;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

            // Closing the menu unchecks the help radio button, so it acts like a push button.
            // The handler is removed first so repeated clicks keep only one subscription.
            cm.Closed -= new RoutedEventHandler(cm_Closed);
            cm.Closed += new RoutedEventHandler(cm_Closed);
            cm.IsOpen = true;
        }

        /// <summary>
        /// Unchecks the help button when its menu closes.
        /// </summary>
        private void cm_Closed(object sender, RoutedEventArgs e)
        {
            btnHelp.IsChecked = false;
        }
        #endregion

        #region 主面板的功能布局

        /// <summary>
        /// Forwards to the settings menu handler; the null sender is never read there.
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)

        {

            menuSetting_Click(null, new RoutedEventArgs());

        }



        /// <summary>
        /// Forwards to the help menu handler, which does not use its arguments.
        /// </summary>
        private void btnHelp2_Click(object sender, RoutedEventArgs e)

        {

            menuHelp_Click(null, new RoutedEventArgs());

        }



        /// <summary>
        /// Forwards to the about handler with a null sender, which it does not use.
        /// </summary>
        private void btnAbout2_Click(object sender, RoutedEventArgs e)

        {

            menuAbout_Click(null, new RoutedEventArgs());

        }

        #endregion





        /// <summary>

        /// 读取图片

        /// </summary>

        /// <param name="path">.RepHir报告文件路径</param>

        /// <param name="savePath">临时文件存放路径</param>

        public static List<RPControl> ReadImg(string path, string savePath)

        {

            // Reads a report file made of back-to-back records. Each record is a fixed-size
            // RPControl header, laid out as Marshal.SizeOf reports, followed by rp.Length payload
            // bytes that are saved as a file named rp.Name under savePath. Every header is
            // returned in file order, including those whose payload was not written.
            List<RPControl> lstRp = new List<RPControl>();

            using FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);

            using BinaryReader br = new BinaryReader(fs, Encoding.Unicode);

            // The stream length is counted down by the bytes actually read; the loop ends once it
            // is no longer positive.
            Int32 length = (Int32)br.BaseStream.Length;



            // For a header of H bytes and a payload of L bytes, each pass lowers length by H + L.
            while (length > 0)

            {

                RPControl rp = new RPControl();

                // The header size comes from the marshalled layout of RPControl, so the file
                // layout must match that struct exactly.
                byte[] bytes = br.ReadBytes(Marshal.SizeOf(rp));

                length -= bytes.Length;

                // ByteToStruct copies the header bytes into a new RPControl value.
                rp = (RPControl)ByteToStruct(bytes, typeof(RPControl));

                lstRp.Add(rp);

                // The payload length comes from the header just read; near the end of the stream
                // ReadBytes may return fewer bytes than asked for.
                bytes = br.ReadBytes(rp.Length);

                length -= bytes.Length;

                // The entry name from the file is joined directly onto the extraction folder.
                string entryPath = savePath + "\\" + rp.Name;

                // Names that would resolve outside savePath are not written. For example, savePath
                // C:\t\g with name ..\a.hir resolves to C:\t\a.hir and is skipped, but its header
                // is still returned.
                if (IsInsideFolder(savePath, entryPath))

                {

                    SaveImg(bytes, entryPath, FileMode.Create);

                }

            }

            fs.Close();

            br.Close();

            return lstRp;

        }



        /// <summary>
        /// Returns true only when filePath resolves to something strictly inside folder, compared
        /// after full-path normalization and ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)

        {

            // The trailing separator stops a sibling such as C:\t\g2\x from counting as inside
            // C:\t\g.
            string basePath = Path.GetFullPath(folder + "\\");

            string fullPath = Path.GetFullPath(filePath);

            // Requiring a longer path rejects the folder itself, which is what an empty entry name
            // resolves to.
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);

        }



        /// <summary>
        /// Writes the whole buffer to savePath; with the default FileMode.Create an existing file
        /// is overwritten, so if two entries share a name, the last one wins.
        /// </summary>
        private static void SaveImg(byte[] buff, string savePath, FileMode mode = FileMode.Create)

        {

            // The file is created, or truncated, as soon as the stream opens.
            FileStream fs = new FileStream(savePath, mode);

            BinaryWriter bw = new BinaryWriter(fs, Encoding.Unicode);

            bw.Write(buff, 0, buff.Length);

            fs.Close();

            bw.Close();



        }



        /// <summary>

        /// 将byte[]数组转化为结构体对象

        /// </summary>

        /// <param name="bytes"></param>

        /// <param name="type"></param>

        /// <returns></returns>

        public static object ByteToStruct(byte[] bytes, Type type)

        {

            // Returns null when bytes is shorter than the marshalled size of type. Otherwise the
            // first size bytes are copied into unmanaged memory and read back as a boxed struct;
            // any extra bytes are ignored.
            int size = Marshal.SizeOf(type);

            // Marshal.SizeOf gives the unmanaged layout size, which is the number of bytes the
            // copy below needs.
            if (size > bytes.Length)

            {

                return null;

            }

            //分配结构体大小的内存空间

            IntPtr structPtr = Marshal.AllocHGlobal(size);

            //将byte数组拷贝到分配好的内存空间

            Marshal.Copy(bytes, 0, structPtr, size);

            //将内存空间转换为目标结构体

            object structObj = Marshal.PtrToStructure(structPtr, type);

            // The unmanaged buffer is released once PtrToStructure has built the managed copy.
            Marshal.FreeHGlobal(structPtr);

            return structObj;

        }



        #region 结构体转换为byte[]数组

        /// <summary>

        /// 结构体转换为二进制数组

        /// </summary>

        /// <param name="structObj">要转换的结构体</param>

        /// <returns>转换后的二进制数组</returns>

        public byte[] StructToBytes(Object structObj)

        {

            //得到结构体的大小

            int size = Marshal.SizeOf(structObj);

            //分配结构体大小的内存空间

            IntPtr structPtr = Marshal.AllocHGlobal(size);

            // Produces bytes in the same marshalled layout that ByteToStruct reads back. The
            // finally block releases the unmanaged buffer even if a copy throws, and
            // StructureToPtr gets fDeleteOld false because the buffer is freshly allocated and
            // holds no earlier structure.
            try

            {

                //将结构体拷贝到分配好的内存空间

                Marshal.StructureToPtr(structObj, structPtr, false);

                //创建byte数组

                byte[] bytes = new byte[size];

                //从内存空间拷贝到byte数组

                Marshal.Copy(structPtr, bytes, 0, size);

                return bytes;

            }

            finally

            {

                //释放内存空间

                Marshal.FreeHGlobal(structPtr);

            }

        }

        #endregion

        #endregion

    }

}
