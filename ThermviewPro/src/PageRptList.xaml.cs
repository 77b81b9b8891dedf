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
            if (Common.CurrentFilePath != null)
            {
                Task.Factory.StartNew(() =>
                {
                    LoadImg(Common.CurrentFilePath);
                });
            }
        }
        public ProgressWin pro = null;
        public Dictionary<ImageControl, Object> PageContentList = new Dictionary<ImageControl, object>();
        public ObservableCollection<ImageControl> ImgList = new ObservableCollection<ImageControl>();
        public ObservableCollection<ImageControl> lstImgList = new ObservableCollection<ImageControl>();

        private void lstFilePath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is always the cover page, whose content exists from the moment the report is
            // created, so it is shown without a refresh.
            if (lstFilePath.SelectedIndex == 0)
            {
                page.Content = PageContentList[lstFilePath.SelectedItem as ImageControl];
                try
                {
                    // RemoveBackEntry throws when the frame's back stack is empty. Swallowing that
                    // exception keeps the Frame from keeping a history of replaced pages.
                    page.RemoveBackEntry();
                }
                catch
                {

                }
            }
            else if (lstFilePath.SelectedIndex != -1)
            {
                ImageControl imageControl = lstFilePath.SelectedItem as ImageControl;
                // Image pages are built lazily on first selection and then cached in
                // PageContentList. Selecting a cached page runs PageRpt2Refresh, which rebuilds
                // the page from the file while keeping its check boxes and comment.
                if (PageContentList.ContainsKey(imageControl))
                {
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
                    MainWindow main = this.Parent as MainWindow;
                    DependencyObject parent = VisualTreeHelper.GetParent(this);
                    while (!(parent is MainWindow) && (parent != null))
                    {
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    main = parent as MainWindow;

                    IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                    irPic.Width = 400;
                    irPic.Height = 400;
                    bool bIs = irPic.OpenImage(imageControl.Path);
                    if (bIs)
                    {
                        PageRpt2 page2 = new PageRpt2(imageControl.Path, irPic);
                        page2.Delete += new PageRpt2.DeleteHandler(pageRpt2_Delete);
                        // The new page is stored through main.pagelist rather than this instance,
                        // so the handler assumes this page is the MainWindow's current report
                        // list.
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

        public void pageRpt2_Delete(Object sender)
        {
            PageRpt2 p = sender as PageRpt2;
            // The page is deleted through the list's current selection, not through the sender, so
            // the delete acts on whichever item is selected at the time. Selection then falls back
            // to the cover.
            if (PageContentList.ContainsKey(lstFilePath.SelectedItem as ImageControl))
            {
                p.DeleteEvent();
                PageContentList.Remove(lstFilePath.SelectedItem as ImageControl);
            }
            lstImgList.Remove(lstFilePath.SelectedItem as ImageControl);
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

                pro = new ProgressWin();
                pro.Owner = main;
                pro.ShowInTaskbar = false;
                pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                pro.Show();
                // The writer runs on a worker thread and reports back through Progress, which
                // marshals each update onto the UI thread and closes the progress window at the
                // end. FilterIndex is 1-based: 1 is PDF and 2 is xlsx.
                Task task = new Task(() =>
                {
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
            // A list holding only the cover has no image pages. In that case Save offers to store
            // the cover as the default template instead of asking for a bundle path. Cover.xml is
            // written to the shared temp folder and then packed as a single entry into
            // defaultPath, which is overwritten.
            if (lstImgList.Count == 1)
            {
                string text = this.FindResource("msgSaveRep").ToString();
                MessageBoxResult result = MessageBox.Show(text, "", MessageBoxButton.YesNo, MessageBoxImage.Information
                    );
                if (result == MessageBoxResult.Yes)
                {
                    #region 封面
                    PageCover page = PageContentList[lstImgList[0]] as PageCover;
                    // 创建XML文档开始
                    XmlDocument doc = new XmlDocument();
                    // Declaring the encoding as "Unicode" makes XmlDocument.Save write UTF-16, and
                    // OpenRehir later loads the file back with XmlDocument.Load.
                    XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "Unicode", null);
                    doc.AppendChild(xmldecl);
                    XmlElement root1 = doc.CreateElement("root");
                    doc.AppendChild(root1);
                    // 向文档中添加节点开始
                    IEnumerator items = page.designer.GetEnumerator();
                    while (items.MoveNext())
                    {
                        DesignerComponent design = (DesignerComponent)items.Current;
                        Type type1 = design.Content.GetType();
                        // Only Image and TextBox items on the cover are serialised; any other
                        // designer content is dropped from the saved cover. Each item becomes a
                        // ContentItem element wrapping a single Image or TextBox child, and
                        // OpenRehir reads that child as ChildNodes[0].
                        if (type1 == typeof(System.Windows.Controls.Image))
                        {
                            XmlElement elemento = doc.CreateElement("ContentItem");
                            root1.AppendChild(elemento);
                            System.Windows.Controls.Image img1 = (design.Content as System.Windows.Controls.Image);

                            XmlElement image = doc.CreateElement("Image");
                            // Position and size are truncated to whole numbers, so a value such as
                            // 12.7 is stored as 12. Canvas.GetTop returns NaN when Top was never
                            // set, and the int cast of NaN gives an unspecified value.
                            image.SetAttribute("Top", ((int)Canvas.GetTop(img1)).ToString());
                            image.SetAttribute("Left", ((int)Canvas.GetLeft(img1)).ToString());
                            image.SetAttribute("Height", ((int)img1.Height).ToString());
                            image.SetAttribute("Width", ((int)img1.Width).ToString());
                            // The picture is stored inline as base64 in the element text, so the
                            // cover XML is self-contained and holds no file references.
                            MemoryStream strPhoto = Common.ImageSourceToStream((design.Content as System.Windows.Controls.Image).Source);
                            byte[] b = new byte[strPhoto.Length];
                            strPhoto.Seek(0, SeekOrigin.Begin);
                            strPhoto.Read(b, 0, System.Convert.ToInt32(strPhoto.Length));
                            string base64Str = Convert.ToBase64String(b);
                            image.InnerText = base64Str;
                            elemento.AppendChild(image);
                        }
                        if (type1 == typeof(System.Windows.Controls.TextBox))
                        {
                            XmlElement elemento = doc.CreateElement("ContentItem");
                            root1.AppendChild(elemento);

                            TextBox textBox1 = design.Content as System.Windows.Controls.TextBox;
                            XmlElement textBox = doc.CreateElement("TextBox");
                            textBox.SetAttribute("Top", ((int)Canvas.GetTop(textBox1)).ToString());
                            textBox.SetAttribute("Left", ((int)Canvas.GetLeft(textBox1)).ToString());
                            textBox.SetAttribute("Height", ((int)textBox1.Height).ToString());
                            textBox.SetAttribute("Width", ((int)textBox1.Width).ToString());
                            textBox.SetAttribute("Text", textBox1.Text);
                            textBox.SetAttribute("FontSize", textBox1.FontSize.ToString());
                            textBox.SetAttribute("FontStyle", textBox1.FontStyle.ToString());
                            textBox.SetAttribute("FontWeight", textBox1.FontWeight.ToString());
                            textBox.SetAttribute("FontName", textBox1.FontFamily.ToString());
                            textBox.SetAttribute("Align", textBox1.HorizontalContentAlignment.ToString());
                            string str = "";
                            // Of the text decorations, only Underline is kept. When a TextBox has
                            // several decorations the last underline wins, and every other
                            // decoration kind is lost.
                            foreach (TextDecoration Decoration in textBox1.TextDecorations)
                            {
                                switch (Decoration.Location)
                                {
                                    case TextDecorationLocation.Underline:
                                        str = "Underline";
                                        break;
                                }
                            }
                            textBox.SetAttribute("TextDecorations", str);
                            elemento.AppendChild(textBox);
                        }
                        else
                        {

                        }
                    }
                    // 向文档中添加节点结束
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string file = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
                    string tempPath = path + "\\Temp\\" + file;
                    string defaultPath = path + "\\" + file + "\\defaultTemplate";
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                    doc.Save(tempPath + "\\cover.xml");


                    InsertImg(tempPath + "\\cover.xml", new RPControl(), defaultPath, FileMode.Create); //保存覆盖old img
                    #endregion
                }
                else
                {

                }
            }
            else
            {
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

                    pro = new ProgressWin();
                    pro.Owner = main;
                    pro.ShowInTaskbar = false;
                    pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    pro.Show();

                    Task task;
                    #region 封面
                    {
                        PageCover page = PageContentList[lstImgList[0]] as PageCover;
                        // 创建XML文档开始
                        XmlDocument doc = new XmlDocument();
                        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "Unicode", null);
                        doc.AppendChild(xmldecl);
                        XmlElement root1 = doc.CreateElement("root");
                        doc.AppendChild(root1);
                        // 向文档中添加节点开始
                        IEnumerator items = page.designer.GetEnumerator();
                        while (items.MoveNext())
                        {
                            DesignerComponent design = (DesignerComponent)items.Current;
                            Type type1 = design.Content.GetType();
                            if (type1 == typeof(System.Windows.Controls.Image))
                            {
                                XmlElement elemento = doc.CreateElement("ContentItem");
                                root1.AppendChild(elemento);
                                System.Windows.Controls.Image img1 = (design.Content as System.Windows.Controls.Image);

                                XmlElement image = doc.CreateElement("Image");
                                image.SetAttribute("Top", ((int)Canvas.GetTop(img1)).ToString());
                                image.SetAttribute("Left", ((int)Canvas.GetLeft(img1)).ToString());
                                image.SetAttribute("Height", ((int)img1.Height).ToString());
                                image.SetAttribute("Width", ((int)img1.Width).ToString());
                                MemoryStream strPhoto = Common.ImageSourceToStream((design.Content as System.Windows.Controls.Image).Source);
                                byte[] b = new byte[strPhoto.Length];
                                strPhoto.Seek(0, SeekOrigin.Begin);
                                strPhoto.Read(b, 0, System.Convert.ToInt32(strPhoto.Length));
                                string base64Str = Convert.ToBase64String(b);
                                image.InnerText = base64Str;
                                elemento.AppendChild(image);
                            }
                            if (type1 == typeof(System.Windows.Controls.TextBox))
                            {
                                XmlElement elemento = doc.CreateElement("ContentItem");
                                root1.AppendChild(elemento);

                                TextBox textBox1 = design.Content as System.Windows.Controls.TextBox;
                                XmlElement textBox = doc.CreateElement("TextBox");
                                textBox.SetAttribute("Top", ((int)Canvas.GetTop(textBox1)).ToString());
                                textBox.SetAttribute("Left", ((int)Canvas.GetLeft(textBox1)).ToString());
                                textBox.SetAttribute("Height", ((int)textBox1.Height).ToString());
                                textBox.SetAttribute("Width", ((int)textBox1.Width).ToString());
                                textBox.SetAttribute("Text", textBox1.Text);
                                textBox.SetAttribute("FontSize", textBox1.FontSize.ToString());
                                textBox.SetAttribute("FontStyle", textBox1.FontStyle.ToString());
                                textBox.SetAttribute("FontWeight", textBox1.FontWeight.ToString());
                                textBox.SetAttribute("FontName", textBox1.FontFamily.ToString());
                                textBox.SetAttribute("Align", textBox1.HorizontalContentAlignment.ToString());
                                string str = "";
                                foreach (TextDecoration Decoration in textBox1.TextDecorations)
                                {
                                    switch (Decoration.Location)
                                    {
                                        case TextDecorationLocation.Underline:
                                            str = "Underline";
                                            break;
                                    }
                                }
                                textBox.SetAttribute("TextDecorations", str);
                                elemento.AppendChild(textBox);
                            }
                            else
                            {

                            }
                        }
                        // 向文档中添加节点结束
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        string file = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
                        string tempPath = path + "\\Temp\\" + file;
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }
                        doc.Save(tempPath + "\\cover.xml");//保存覆盖old img

                        InsertImg(tempPath + "\\cover.xml", new RPControl(), sf.FileName, FileMode.Create); 
                    }
                    #endregion

                    #region 报告
                    task = new Task(() =>
                    {
                        // Index 0 of lstImgList is always the cover page, which is written
                        // separately before this task starts. The loop therefore starts at 1, and
                        // the progress maximum is Count - 1, the number of image pages. For
                        // example, a cover plus 3 images reports progress 1/3, 2/3 and 3/3.
                        int j = 1; //lstImgList第一个为封面，从第二个图像开始
                        while (j < lstImgList.Count)
                        {
                            #region 报告文件信息
                            string path = lstImgList[j].Path;
                            RPControl model = new RPControl();
                            model.Length = 0;
                            model.Name = Path.GetFileName(path);

                            #endregion
                            #region 报告文件读取信息
                            // The image's page controls belong to the UI thread, so reading the
                            // check boxes and comment, and appending to the bundle, runs on the
                            // dispatcher. The appends stay in list order because each Invoke
                            // blocks this loop until the append is done.
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                PageRpt2 p = null;
                                // An image that was added but never selected has no page yet. A
                                // temporary PageRpt2 is built just to read its default settings,
                                // and it is not stored in PageContentList. If OpenImage fails,
                                // the image is left out of the bundle.
                                if (PageContentList.ContainsKey(lstImgList[j]))
                                {
                                    p = PageContentList[lstImgList[j]] as PageRpt2;
                                }
                                else
                                {
                                    ImageControl ic = lstImgList[j];
                                    IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                                    irPic.Width = 400;
                                    irPic.Height = 400;
                                    bool bIs = irPic.OpenImage(ic.Path);
                                    if (bIs)
                                    {
                                        p = new PageRpt2(ic.Path, irPic);
                                        irPic.CloseImage();
                                    }
                                }
                                if (p == null)
                                    return;
                                model.IsShowIR = (bool)p.chk_IR.IsChecked;
                                model.IsShowVL = (bool)p.chk_VL.IsChecked;
                                model.IsShowInfo = (bool)p.chk_INF.IsChecked;
                                model.IsShowComment = (bool)p.chk_Comment.IsChecked;
                                model.IsShowData = (bool)p.chk_Data.IsChecked;

                                string str = "";
                                IEnumerator items = p.designer.GetEnumerator();
                                while (items.MoveNext())
                                {
                                    object co = (items.Current as DesignerComponent).Content;
                                    // Only the designer item named PART_COMMENT carries the
                                    // comment text, and the text is trimmed before it is stored in
                                    // the header.
                                    if ((co as FrameworkElement).Name == "PART_COMMENT")
                                    {
                                        CommentControl comment = co as CommentControl;
                                        str += comment.txtComment.Text.Trim();
                                        model.Comment = str;
                                    }
                                    else
                                    {
                                    }
                                }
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
                            Progress(j, lstImgList.Count - 1);
                            Thread.Sleep(10);
                            j++;
                        }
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
            bool isSure = (bool)dialog.ShowDialog();
            if (isSure)
            {
                string tempFilePath = dialog.FileName;
                OpenRehir(tempFilePath);
            }
        }

        private void OpenRehir(string path)
        {
            // Each opened bundle unpacks into its own new GUID folder under the temp directory.
            // This keeps two opened bundles from overwriting each other's cover.xml or .Hir files.
            Guid guid = Guid.NewGuid();
            string lp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string file = Path.GetFileName(Assembly.GetEntryAssembly().GetName().Name);
            string tempPath = lp + "\\Temp\\" + file + "\\" + guid;

            List<RPControl> rpControllist = null;

            MessageBoxResult result;
            // The first New or Open after start-up skips the confirmation. After that, the user
            // must agree before the current report is discarded.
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

                main.btnReport.IsChecked = true;
                main.IndexPage = PageTypeEnum.Report;

                List<string> imgControl = new List<string>();
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                // MainWindow.ReadImg unpacks the bundle into tempPath and returns the stored headers.
                // The .Hir files found in that folder are later paired with those headers by file
                // name.
                rpControllist = MainWindow.ReadImg(path, tempPath);
                DirectoryInfo folder = new DirectoryInfo(tempPath);
                foreach (FileInfo file2 in folder.GetFiles("*.Hir"))
                {
                    imgControl.Add(file2.FullName);
                }
                #region 恢复封面
                // The old report page is replaced by a fresh PageRptList rather than cleared, so
                // none of its PageContentList entries or event hooks carry over into the opened
                // report.
                if (main.pagelist != null)
                {
                    main.pagelist.Dispose();
                    main.pagelist = null;
                }
                main.pagelist = new PageRptList();
                PageCover page = new PageCover();
                page.designer.Clear();
                XmlDocument doc = new XmlDocument();
                // Setting XmlResolver to null stops Load from resolving any external DTDs or
                // entities referenced by cover.xml.
                doc.XmlResolver = null;
                doc.Load(tempPath + "\\cover.xml");
                XmlNode nodeRoot = doc.SelectSingleNode("/root");
                XmlNodeList nodeList = nodeRoot.ChildNodes;
                foreach (XmlNode node1 in nodeList)
                {
                    // Each ContentItem is expected to have exactly one child element. A
                    // ContentItem with no child makes node2 null and throws.
                    XmlNode node2 = node1.ChildNodes[0];
                    switch (node2.Name)
                    {
                        case "TextBox":
                            string Top = node2.Attributes.GetNamedItem("Top").InnerText;
                            string Left = node2.Attributes.GetNamedItem("Left").InnerText;
                            string Width = node2.Attributes.GetNamedItem("Width").InnerText;
                            string Height = node2.Attributes.GetNamedItem("Height").InnerText;
                            string FontName = node2.Attributes.GetNamedItem("FontName").InnerText;
                            string FontSize = node2.Attributes.GetNamedItem("FontSize").InnerText;
                            string FontWeight = node2.Attributes.GetNamedItem("FontWeight").InnerText;
                            string FontStyle = node2.Attributes.GetNamedItem("FontStyle").InnerText;
                            string Align = node2.Attributes.GetNamedItem("Align").InnerText;
                            string Text = node2.Attributes.GetNamedItem("Text").InnerText;
                            string TextDecorations = "";
                            // Older covers may have no TextDecorations attribute; GetNamedItem
                            // then returns null, and the catch turns that into "no decoration".
                            try
                            {
                                TextDecorations = node2.Attributes.GetNamedItem("TextDecorations").InnerText;
                            }
                            catch
                            {
                                TextDecorations = "";
                            }
                            TextBox text2 = new TextBox();
                            switch (TextDecorations)
                            {
                                case "Underline":
                                    text2.TextDecorations = System.Windows.TextDecorations.Underline;
                                    break;
                            }
                            // Width and height fall back to 100 x 50 when the stored text does not
                            // parse as an int. Top, Left and FontSize get no such fallback, so a
                            // bad value there aborts the load.
                            try
                            {
                                text2.Width = System.Convert.ToInt32(Width);
                            }
                            catch
                            {
                                text2.Width = 100;
                            }
                            try
                            {
                                text2.Height = System.Convert.ToInt32(Height);
                            }
                            catch
                            {
                                text2.Height = 50;
                            }
                            text2.Style = this.FindResource("ReportTextBoxStyle") as Style;
                            text2.TextWrapping = TextWrapping.Wrap;
                            text2.SetValue(Canvas.TopProperty, System.Convert.ToDouble(Top));
                            text2.SetValue(Canvas.LeftProperty, System.Convert.ToDouble(Left));
                            text2.FontFamily = new System.Windows.Media.FontFamily(FontName);
                            text2.FontSize = System.Convert.ToDouble(FontSize);
                            // Any weight other than "Bold" is restored as Normal. Styles and
                            // alignments that are not recognised keep the TextBox defaults, or
                            // Left for alignment.
                            switch (FontWeight)
                            {
                                case "Bold":
                                    text2.FontWeight = FontWeights.Bold;
                                    break;
                                default:
                                    text2.FontWeight = FontWeights.Normal;
                                    break;
                            }
                            switch (FontStyle)
                            {
                                case "Italic":
                                    text2.FontStyle = FontStyles.Italic;
                                    break;
                            }
                            switch (Align)
                            {
                                case "Center":
                                    text2.HorizontalContentAlignment = HorizontalAlignment.Center;
                                    break;
                                case "Right":
                                    text2.HorizontalContentAlignment = HorizontalAlignment.Right;
                                    break;
                                default:
                                    text2.HorizontalContentAlignment = HorizontalAlignment.Left;
                                    break;
                            }
                            text2.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(page.text_PreviewMouseLeftButtonDown);
                            text2.Text = Text;
                            DesignerComponent star = new DesignerComponent(text2);
                            star.CanMove = true;
                            star.CanHResize = true;
                            star.CanVResize = true;
                            page.designer.Add(star);
                            break;
                        case "Image":
                            string Top1 = node2.Attributes.GetNamedItem("Top").InnerText;
                            string Left1 = node2.Attributes.GetNamedItem("Left").InnerText;
                            string Width1 = node2.Attributes.GetNamedItem("Width").InnerText;
                            string Height1 = node2.Attributes.GetNamedItem("Height").InnerText;
                            string base64Str = node2.InnerText;
                            byte[] imgBytes = System.Convert.FromBase64String(base64Str);

                            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                            BitmapImage bitmap = Common.ByteArrayToBitmapImage(imgBytes);
                            img.Source = bitmap;
                            img.Focusable = true;
                            try
                            {
                                img.Width = System.Convert.ToDouble(Width1);
                            }
                            catch
                            {
                                img.Width = 100;
                            }
                            try
                            {
                                img.Height = System.Convert.ToDouble(Height1);
                            }
                            catch
                            {
                                img.Height = 50;
                            }
                            img.SetValue(Canvas.TopProperty, System.Convert.ToDouble(Top1));
                            img.SetValue(Canvas.LeftProperty, System.Convert.ToDouble(Left1));
                            img.MouseLeftButtonDown += new MouseButtonEventHandler(page.img_MouseLeftButtonDown);
                            DesignerComponent star1 = new DesignerComponent(img);
                            star1.CanMove = true;
                            star1.CanHResize = true;
                            star1.CanVResize = true;
                            page.designer.Add(star1);
                            break;
                    }
                }
                string str = this.FindResource("lblCover") as string;
                ImageControl model = new ImageControl();
                model.FileName = str;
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

                #endregion
                #region 恢复报告
                main.pagelist.pro = new ProgressWin();
                main.pagelist.pro.Owner = main;
                main.pagelist.pro.ShowInTaskbar = false;
                main.pagelist.pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // count starts at 1 because the cover already occupies the first slot. The final
                // Progress call forces the bar to its maximum so the progress window closes even
                // when some headers found no matching .Hir file.
                int count = 1;
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        main.pagelist.pro.Show();
                    }));

                    foreach (RPControl controlRp in rpControllist)
                    {
                        // Pages are rebuilt in header order, not folder order. A header whose Name
                        // matches no unpacked file is skipped silently, and a file whose OpenImage
                        // fails is skipped as well.
                        foreach (string irPath in imgControl)
                        {
                            if (controlRp.Name == Path.GetFileName(irPath))
                            {
                                IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                                irPic.Width = 400;
                                irPic.Height = 400;
                                bool bIs = irPic.OpenImage(irPath);
                                if (bIs)
                                {
                                    // PageRpt2 is a UI object, so it is built on the dispatcher.
                                    // irPic is closed only after Invoke returns, which means the
                                    // page has already read everything it needs from it.
                                    this.Dispatcher.Invoke((Action)(() =>
                                    {
                                        PageRpt2 page2 = new PageRpt2(irPath, irPic);
                                        page2.Comment = controlRp.Comment;
                                        page2.chk_IR.IsChecked = controlRp.IsShowIR;
                                        page2.chk_VL.IsChecked = controlRp.IsShowVL;
                                        page2.chk_Data.IsChecked = controlRp.IsShowData;
                                        page2.chk_INF.IsChecked = controlRp.IsShowInfo;
                                        page2.chk_Comment.IsChecked = controlRp.IsShowComment;
                                        page2.Delete += new PageRpt2.DeleteHandler(main.pagelist.pageRpt2_Delete);
                                        ImageControl model2 = new ImageControl();
                                        model2.FileName = controlRp.Name;
                                        model2.Path = irPath;
                                        main.pagelist.PageContentList.Add(model2, page2);
                                        main.pagelist.lstImgList.Add(model2);
                                        // The bar maximum is the header count, but count already
                                        // starts at 1. The progress window therefore closes as
                                        // soon as count reaches that maximum, which can happen one
                                        // image before the last one.
                                        main.pagelist.Progress(++count, rpControllist.Count);
                                    }));
                                    irPic.CloseImage();
                                    Thread.Sleep(10);
                                }
                            }
                        }
                    }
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
            MainWindow main = this.Parent as MainWindow;
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (!(parent is MainWindow) && (parent != null))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            main = parent as MainWindow;

            MsgWindow msg = new MsgWindow();
            msg.Owner = main;
            bool bIs = (bool)msg.ShowDialog();
            if (bIs)
            {
                #region 恢复报告
                if (main.pagelist != null)
                {
                    main.pagelist.Dispose();
                    main.pagelist = null;
                }
                main.pagelist = new PageRptList();
                PageCover page = new PageCover();
                string str = this.FindResource("lblCover") as string;
                ImageControl model = new ImageControl();
                model.FileName = str;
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
        /// <param name="file"></param>
        public void InsertImg(string path, RPControl file, string savePath, FileMode mode = FileMode.Append)
        {
            //打开数据据源
            using FileStream infoSource = new FileStream(path, FileMode.Open, FileAccess.Read);
            using System.IO.BinaryReader reader = new System.IO.BinaryReader(infoSource, Encoding.Default);
         
            file.Length = (Int32)reader.BaseStream.Length;
            file.Name = Path.GetFileName(path);
            byte[] m_bt = StructToBytes(file);

            // FileMode.Create truncates the target, so the cover entry must be written this way
            // first and every later image written with FileMode.Append. Swapping the order would
            // leave only the last entry in the bundle.
            using FileStream copyTarget = new FileStream(savePath, mode);
            using System.IO.BinaryWriter write = new System.IO.BinaryWriter(copyTarget,Encoding.Unicode);
            write.Write(m_bt, 0, m_bt.Length);
            m_bt = new byte[reader.BaseStream.Length];
            reader.Read(m_bt, 0, m_bt.Length);
            write.Write(m_bt, 0, m_bt.Length);
            write.Close();
            reader.Close();
            infoSource.Close();
        }

        #region 结构体字节流转换
        public Object ByteToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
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
        /// The bar's maximum is set on every call. When currentPage &gt;= Count, the progress
        /// window is closed, so any call of Progress(0, 0) also closes it.
        /// </summary>
        public void Progress(int currentPage, int Count)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                pro.testPro.Maximum = Count;
                pro.testPro.Value = currentPage;

                if (currentPage >= Count)
                {
                    pro.Close();
                }
            }));
        }

        /// <summary>
        /// Runs on a worker thread, so every change to ImgList goes through the dispatcher. Files
        /// whose extension is not .hir, or that throw on OpenImage, are left out of the list.
        /// </summary>
        private void LoadImg(string path)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                ImgList.Clear();
            }));

            PhotoList FileList = new PhotoList(path);
            List<ImageFile> fileList = FileList.ToList<ImageFile>();
            Base_Irimage_data file1 = new Base_Irimage_data();
            List<ImageFile> fileListCheck = new List<ImageFile>();
            for (int i = 0; i < fileList.Count; i++)
            {

                try
                {
                    string file = fileList[i].Path;
                    string ext = Path.GetExtension(fileList[i].Path).ToLower();
                    if (ext == ".hir")
                    {
                        file1.OpenImage(fileList[i].Path);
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
            ImageManage.FileList.Clear();
            int FileCount = fileListCheck.Count;
            // The loop condition never changes i, so the loop ends only when FileCount reaches 0.
            // Files are therefore added from the last to the first, and Index numbers them in the
            // order they are added. For example, with 3 files, the third file gets Index 1.
            for (int i = 1; i <= FileCount; )
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    ImageControl img = new ImageControl();
                    try
                    {
                        img.Ico = Common.makeSmallImage(fileListCheck[FileCount - 1].Path, 200, 200);
                    }
                    catch (Exception ex)
                    {
                        string text = ex.Message;
                        // When no thumbnail can be made, the placeholder picture from the relative
                        // resource path is shown instead, and the entry is still added.
                        img.Ico = new BitmapImage(new System.Uri(@"Resource\Photo.png", UriKind.Relative));
                    }
                    img.FileName = Path.GetFileName(fileListCheck[FileCount - 1].Path);
                    img.Path = fileListCheck[FileCount - 1].Path;
                    img.Index = ImageManage.FileList.Count + 1;
                    string ext = Path.GetExtension(fileListCheck[FileCount - 1].Path).ToLower();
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

        private void btn_AddImg_Click(object sender, RoutedEventArgs e)
        {
            List<ImageControl> imgControl = new List<ImageControl>();
            bool ReplaceRepeat = false;
            foreach (var item in listImg.SelectedItems)
            {
                ImageControl img = item as ImageControl;
                // Duplicates are found by file name only, starting at 1 to skip the cover. Two
                // different folders holding a file with the same name count as a duplicate, and
                // only the newer one is skipped.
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

            pro = new ProgressWin();
            pro.Owner = main;
            pro.ShowInTaskbar = false;
            pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pro.Show();

            Task.Factory.StartNew(() =>
            {
                int count = 0;
                foreach (ImageControl rf in imgControl)
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        ImageControl model = new ImageControl();
                        model.FileName = Path.GetFileName(rf.Path);
                        model.Path = rf.Path;
                        main.pagelist.lstImgList.Add(model);
                    }));
                    // The final Progress call repeats the end value, so the window also closes
                    // when nothing was selected (0 >= 0).
                    Progress(++count, imgControl.Count);
                    Thread.Sleep(10);
                }
                Progress(count, imgControl.Count);
            });

        }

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

        public void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            // A null sender comes from the Delete key and is treated as the Delete menu item.
            switch (menu != null ? menu.Name : "menuDelete")
            {
                case "menuDelete":
                    List<ImageControl> imgControl = new List<ImageControl>();
                    foreach (ImageControl item in lstFilePath.SelectedItems)
                    {
                        // Only entries whose name ends in .hir are deleted, so the cover can never
                        // be removed.
                        if (Path.GetExtension(item.FileName).ToLower() == ".hir")
                        {
                            imgControl.Add(item);
                        }                        
                    }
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
                    lstFilePath.SelectedIndex = 0;
                    break;
                case "menuOpenFolder":
                    try
                    {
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
                    ImageControl imgCtr2 = lstFilePath.SelectedItem as ImageControl;
                    PageRpt2Refresh(imgCtr2);                   
                    break;
            }
        }

        public void PageRpt2Refresh(ImageControl item)
        {
            // A missing Path marks the cover. For the cover, "refresh" only reapplies the
            // localised cover label.
            if (PageContentList.ContainsKey(item))
            {
                if (item.Path != null)
                {
                    bool chk_IR = true;
                    bool chk_VL = true;
                    bool chk_INF = true;
                    bool chk_Data = true;
                    bool chk_Comment = false;
                    string txt = "";
                    #region 记录版单图信息           
                    // The check boxes and comment are captured before DeleteEvent is called and
                    // then put back on the rebuilt page. If OpenImage fails, the old page stays in
                    // PageContentList even though DeleteEvent has already run on it.
                    PageRpt2 page = PageContentList[item] as PageRpt2;
                    chk_IR = (bool)page.chk_IR.IsChecked;
                    chk_VL = (bool)page.chk_VL.IsChecked;
                    chk_INF = (bool)page.chk_INF.IsChecked;
                    chk_Data = (bool)page.chk_Data.IsChecked;
                    chk_Comment = (bool)page.chk_Comment.IsChecked;
                    IEnumerator<DesignerComponent> items = page.designer.GetEnumerator();
                    while (items.MoveNext())
                    {
                        if ((items.Current.Content as FrameworkElement).Name == "PART_COMMENT")
                        {
                            txt = (items.Current.Content as CommentControl).txtComment.Text;
                        }
                    }
                    #endregion
                    page.DeleteEvent();
                    IRPictureBoxLibrary irPic = new IRPictureBoxLibrary();
                    irPic.Width = 400;
                    irPic.Height = 400;
                    bool bIs = irPic.OpenImage(item.Path);
                    if (bIs)
                    {
                        PageRpt2 page2 = new PageRpt2(item.Path, irPic);
                        page2.Delete += new PageRpt2.DeleteHandler(pageRpt2_Delete);
                        page2.Comment = txt;
                        PageContentList[item] = page2;
                        irPic.CloseImage();
                        #region 还原修改版单图信息
                        page2.chk_IR.IsChecked = chk_IR;
                        page2.chk_VL.IsChecked = chk_VL;
                        page2.chk_INF.IsChecked = chk_INF;
                        page2.chk_Data.IsChecked = chk_Data;
                        page2.chk_Comment.IsChecked = chk_Comment;
                        #endregion
                        // The frame is updated only when this item is still the one on screen.
                        if ((lstFilePath.SelectedItem as ImageControl) == item)
                            this.page.Content = page2;
                    }
                }
                else
                {
                    item.FileName = this.FindResource("lblCover") as string;
                    lstImgList[0].FileName = item.FileName;
                }
            }
        }

        private void lstFilePath_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                menuDelete_Click(null, new RoutedEventArgs());
            }
        }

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
            try
            {
                FrameworkElement menu = sender as FrameworkElement;
                switch (menu.Name)
                {
                    case "menuSaveIR":
                        ImageControl imgSaveIR = menu.DataContext as ImageControl;
                        IRPictureBoxLibrary irPicSaveIR = new IRPictureBoxLibrary();
                        irPicSaveIR.Width = 600;
                        irPicSaveIR.Height = 600;
                        irPicSaveIR.PenLineWidth = 2;
                        irPicSaveIR.OpenImage(imgSaveIR.Path);
                        string pathSaveIR = System.IO.Path.GetDirectoryName(imgSaveIR.Path);
                        string fileNameSaveIR = System.IO.Path.GetFileNameWithoutExtension(imgSaveIR.Path);
                        // The drawn image is cloned before CloseImage, so the bitmap is still
                        // usable after the library releases its image.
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
                        irPicSaveVis.ShowIrObjType = IRObjShowType.Stop;
                        irPicSaveVis.ImageShowType = 0;
                        string pathSaveVis = System.IO.Path.GetDirectoryName(imgSaveVis.Path);
                        string fileNameSaveVis = System.IO.Path.GetFileNameWithoutExtension(imgSaveVis.Path);
                        // Not every image carries a visible picture. When there is none, a message
                        // is shown and no file is written.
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

                        ProgressWin pro = new ProgressWin();
                        pro.Owner = main;
                        pro.ShowInTaskbar = false;
                        pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        pro.Show();

                        #region MyRegion
                        string fileName1 = pathSaveData + "\\" + fileNameSaveData + "_DAT.txt";
                        IrImageLibrary irimage = irPicSaveData.IRImageLibrary;
                        // The grid size is read on the UI thread before the worker starts. Each
                        // cell is written as the converted temperature with one decimal and the
                        // unit suffix, and each grid row becomes one row of the text file.
                        int width = irimage.IrImage.Width;
                        int height = irimage.IrImage.Height;
                        Task.Factory.StartNew(() =>
                        {
                            DataTable t1 = new DataTable("");
                            for (int i = 0; i < width; i++)
                            {
                                t1.Columns.Add(new DataColumn());
                            }
                            for (int j = 0; j < height; j++)
                            {
                                Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    // BeginInvoke captures j by reference, so the value shown may
                                    // already belong to a later row. The percentage runs from 0 up
                                    // to (height - 1) * 100 / height.
                                    pro.testPro.Value = j * 100.0 / height;
                                }));

                                DataRow dr = t1.NewRow();
                                for (int i = 0; i < width; i++)
                                {
                                    float temp = irimage.getPointTemp(i, j);
                                    dr[i] = Common.GetTemp(temp).ToString("F1") + Common.TempUnit;
                                }
                                t1.Rows.Add(dr);
                            }
                            TxtHelper.dt2txt(t1, fileName1, false);
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                irPicSaveData.CloseImage();
                                pro.Close();
                                string msg = this.FindResource("msgSaveOK") as string;
                                MessageBox.Show(msg + "\r\n" + fileName1);
                            }));
                        });
                        #endregion
                        break;
                }
            }
            catch (System.Exception ex)
            {
                string msg = this.FindResource("msgSaveNO") as string;
                MessageBox.Show(msg, "", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void menurefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadCurrentFolder();
        }
    }
}
