/*
 * Builds one report page for a thermal image. The constructor takes thumbnails of the IR and
 * visible images, a read-only table of measurement objects and an image-info panel from an
 * IRPictureBoxLibrary, then puts a Designer on the canvas to hold the report sections. RPT_Checked
 * and RPT_Unchecked add or remove the DesignerComponent that wraps each section and find sections
 * by the Name of the wrapped element ("PART_IR", "PART_INF" and so on). DynamicLayout stacks the
 * info, comment and data sections down from a top of 320, based on which checkboxes are ticked.
 * The delete button raises Delete so the owner can act, and DeleteEvent empties the designer and
 * drops the page's image and section references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Diagnostics;
using IRImageView;
using WPFDesigner;
using System.Drawing.Printing;
using System.Windows.Threading;

namespace ThermviewPro
{
    public partial class PageRpt2 : Page
    {
        /// <summary>
        /// Raised by btn_delete_Click with this page as the sender, so a subscriber can tell which
        /// report page asked to be deleted.
        /// </summary>
        public delegate void DeleteHandler(object sender);
        public event DeleteHandler Delete;
        /// <summary>
        /// Holds every section shown on the page; the constructor adds it to the canvas, and all
        /// add, remove and layout code goes through its enumerator.
        /// </summary>
        public Designer designer = new Designer();
        public string ImgPath = null;
        /// <summary>
        /// Copy of the IR picture scaled by makeSmallBitmap with 200 by 200 as the bounds;
        /// RPT_Checked builds the PART_IR image from it.
        /// </summary>
        public System.Drawing.Bitmap IRImage;
        /// <summary>
        /// Stays null when the source has no visible-light image, and chk_VL then adds nothing.
        /// </summary>
        public System.Drawing.Bitmap VisibleImage;
        /// <summary>
        /// Built once per page and reused by each chk_Data toggle, so its rows reflect the
        /// measurements at construction time.
        /// </summary>
        public System.Windows.Controls.ListView IRObjData;
        public IrImageInfo IRInfo;
        /// <summary>
        /// Every new instance starts with this set to true, so the default checkbox block in the
        /// constructor runs exactly once per page.
        /// </summary>
        private bool IsFirstOpen = true;
        public List<object> contentList = new List<object>();
        public string Comment = "";
        /// <summary>
        /// InitIRComponent runs before any checkbox is set, so IRInfo, IRObjData and the thumbnails
        /// already exist when a section is added to the designer.
        /// </summary>
        public PageRpt2(string path, IRPictureBoxLibrary irPic)
        {
            InitializeComponent();
            ImgPath = path;
            InitIRComponent(irPic);
            canvas.Children.Add(designer);

            // Defaults are every section except the comment.
            if (IsFirstOpen)
            {
                chk_IR.IsChecked = true;
                chk_VL.IsChecked = true;
                chk_INF.IsChecked = true;
                chk_Data.IsChecked = true;
                chk_Comment.IsChecked = false;

                IsFirstOpen = false;
            }
        }

        /// <summary>
        /// Captures everything the report needs from irPic up front, so later toggles do not read
        /// the picture box again.
        /// </summary>
        public void InitIRComponent(IRPictureBoxLibrary irPic)
        {
            // These display settings are changed on the shared irPic before its image is taken,
            // and nothing here sets them back after the page is built.
            irPic.ShowIrObjType = IRObjShowType.ShowNameValue;
            irPic.ImageShowType = 0;
            // The drawn image is cloned before scaling, so the bitmap passed to makeSmallBitmap is
            // a copy rather than the library's own object.
            IRImage = Common.makeSmallBitmap((System.Drawing.Bitmap)irPic.GetIRDrawImage().Clone(), 200, 200);

            // The visible image is optional, and VisibleImage keeps its null value when the source
            // has none.
            if (irPic.VisibleImage != null)
            {
                VisibleImage = Common.makeSmallBitmap((System.Drawing.Bitmap)irPic.VisibleImage.Clone(), 200, 200);
            }

            InitIRObjData(irPic);
            InitIRInfo(irPic);
        }

        /// <summary>
        /// Builds a disabled ListView with eight columns and one row per measurement object. Rows
        /// come from points, lines, point-to-point items and rectangles, in that order, and their
        /// names use the prefixes P, L, D and R.
        /// </summary>
        public void InitIRObjData(IRPictureBoxLibrary irPic)
        {
            // PART_Data
            IRObjData = new System.Windows.Controls.ListView();
            // Styles and header texts come from resources, so FindResource throws if a key is
            // missing from the application's resources.
            IRObjData.Style = FindResource("ReportListView") as Style;
            IRObjData.ItemContainerStyle = FindResource("ReportDataListViewItem") as Style;
            IRObjData.Name = "PART_Data";

            System.Windows.Controls.GridView gridView = new System.Windows.Controls.GridView();
            gridView.ColumnHeaderContainerStyle = FindResource("ReportGridViewColumnHeader") as Style;
            System.Windows.Controls.GridViewColumn gvcNo = new System.Windows.Controls.GridViewColumn();
            // Despite the header key, this column shows the Name values built below, such as "P3".
            gvcNo.Header = FindResource("rpt_No").ToString();
            gvcNo.Width = 36;
            gvcNo.DisplayMemberBinding = new System.Windows.Data.Binding("Name");

            System.Windows.Controls.GridViewColumn gvcMaxTemp = new System.Windows.Controls.GridViewColumn();
            gvcMaxTemp.Header = FindResource("rpt_MaxTemp").ToString();
            gvcMaxTemp.Width = 65;
            gvcMaxTemp.DisplayMemberBinding = new Binding("MaxTemp");

            System.Windows.Controls.GridViewColumn gvcMinTemp = new System.Windows.Controls.GridViewColumn();
            gvcMinTemp.Header = FindResource("rpt_MinTemp").ToString();
            gvcMinTemp.Width = 65;
            gvcMinTemp.DisplayMemberBinding = new Binding("MinTemp");

            System.Windows.Controls.GridViewColumn gvcAvgTemp = new System.Windows.Controls.GridViewColumn();
            gvcAvgTemp.Header = FindResource("rpt_AvgTemp").ToString();
            gvcAvgTemp.Width = 65;
            gvcAvgTemp.DisplayMemberBinding = new Binding("AvgTemp");

            System.Windows.Controls.GridViewColumn gvcEmiss = new System.Windows.Controls.GridViewColumn();
            gvcEmiss.Header = FindResource("rpt_Emiss").ToString();
            gvcEmiss.Width = 65;
            gvcEmiss.DisplayMemberBinding = new Binding("Emis");

            System.Windows.Controls.GridViewColumn gvcRefTemp = new System.Windows.Controls.GridViewColumn();
            gvcRefTemp.Header = FindResource("rpt_RefTemp").ToString();
            gvcRefTemp.Width = 65;
            gvcRefTemp.DisplayMemberBinding = new Binding("Show_RefTemp");

            System.Windows.Controls.GridViewColumn gvcDistance = new System.Windows.Controls.GridViewColumn();
            gvcDistance.Header = FindResource("rpt_Distance").ToString();
            gvcDistance.Width = 80;
            gvcDistance.DisplayMemberBinding = new Binding("Distance");

            System.Windows.Controls.GridViewColumn gvcHum = new System.Windows.Controls.GridViewColumn();
            gvcHum.Header = FindResource("rpt_Hum").ToString();
            gvcHum.Width = 65;
            gvcHum.DisplayMemberBinding = new Binding("Hum");


            // Columns are added in a different order from the one they were created in: humidity
            // comes before distance.
            gridView.Columns.Add(gvcNo);
            gridView.Columns.Add(gvcMaxTemp);
            gridView.Columns.Add(gvcMinTemp);
            gridView.Columns.Add(gvcAvgTemp);
            gridView.Columns.Add(gvcEmiss);
            gridView.Columns.Add(gvcRefTemp);           
            gridView.Columns.Add(gvcHum);
            gridView.Columns.Add(gvcDistance);

            IRObjData.View = gridView;

            // Each of the four loops below applies the same mapping. Only the name prefix and the
            // source list differ, so a change to one loop usually needs the same change in the
            // other three.
            System.Collections.ObjectModel.ObservableCollection<ListViewData> listViewDatas = new System.Collections.ObjectModel.ObservableCollection<ListViewData>();
            foreach (var point in irPic.ListPoint)
            {
                ListViewData listViewData = new ListViewData();
                // The displayed label joins the prefix and the object's Index, for example "P" and
                // 3 give "P3". Key is kept separately in the Index property.
                listViewData.Name = "P" + point.Index.ToString();
                listViewData.Index = point.Key;
                // Temperatures are converted by Common.GetTemp, formatted with one decimal and
                // suffixed with the current unit, for example 36.25 becomes "36.3" followed by the
                // unit text.
                listViewData.AvgTemp = Common.GetTemp(point.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MaxTemp = Common.GetTemp(point.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MinTemp = Common.GetTemp(point.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                // RefTemp and its unit are kept apart as well as joined into Show_RefTemp, which
                // is the only one of the three bound to a column.
                listViewData.RefTemp = Common.GetTemp(point.Tempobj.Reflec);
                listViewData.RefTempUnit = Common.TempUnit;
                listViewData.Show_RefTemp = listViewData.RefTemp.ToString("0.0") + listViewData.RefTempUnit;
                // "F0" rounds humidity to a whole number, so 45.6 is shown as "46%".
                listViewData.Hum = point.Tempobj.Humid.ToString("F0") + "%";
                listViewData.Distance = Common.GetLength(point.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;
                listViewData.Type = (int)point.Type;
                // Emissivity is stored as it is, with no conversion, and the Emis column binds to
                // it directly.
                listViewData.Emis = point.Tempobj.Eess;
                listViewDatas.Add(listViewData);
            }
            foreach (var line in irPic.ListLine)
            {
                ListViewData listViewData = new ListViewData();
                listViewData.Name = "L" + line.Index.ToString();
                listViewData.Index = line.Key;
                listViewData.AvgTemp = Common.GetTemp(line.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MaxTemp = Common.GetTemp(line.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MinTemp = Common.GetTemp(line.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                listViewData.RefTemp = Common.GetTemp(line.Tempobj.Reflec);
                listViewData.RefTempUnit = Common.TempUnit;
                listViewData.Show_RefTemp = listViewData.RefTemp.ToString("0.0") + listViewData.RefTempUnit;
                listViewData.Hum = line.Tempobj.Humid.ToString("F0") + "%";
                listViewData.Distance = Common.GetLength(line.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;
                listViewData.Type = (int)line.Type;
                listViewData.Emis = line.Tempobj.Eess;
                listViewDatas.Add(listViewData);
            }
            foreach (var pointToPoint in irPic.ListPointToPoint)
            {
                ListViewData listViewData = new ListViewData();
                listViewData.Name = "D" + pointToPoint.Index.ToString();
                listViewData.Index = pointToPoint.Key;
                listViewData.AvgTemp = Common.GetTemp(pointToPoint.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MaxTemp = Common.GetTemp(pointToPoint.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MinTemp = Common.GetTemp(pointToPoint.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                listViewData.RefTemp = Common.GetTemp(pointToPoint.Tempobj.Reflec);
                listViewData.RefTempUnit = Common.TempUnit;
                listViewData.Show_RefTemp = listViewData.RefTemp.ToString("0.0") + listViewData.RefTempUnit;
                listViewData.Hum = pointToPoint.Tempobj.Humid.ToString("F0") + "%";
                listViewData.Distance = Common.GetLength(pointToPoint.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;
                listViewData.Type = (int)pointToPoint.Type;
                listViewData.Emis = pointToPoint.Tempobj.Eess;
                listViewDatas.Add(listViewData);
            }
            foreach (var rect in irPic.ListRect)
            {
                ListViewData listViewData = new ListViewData();
                listViewData.Name = "R" + rect.Index.ToString();
                listViewData.Index = rect.Key;
                listViewData.AvgTemp = Common.GetTemp(rect.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MaxTemp = Common.GetTemp(rect.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                listViewData.MinTemp = Common.GetTemp(rect.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                listViewData.RefTemp = Common.GetTemp(rect.Tempobj.Reflec);
                listViewData.RefTempUnit = Common.TempUnit;
                listViewData.Show_RefTemp = listViewData.RefTemp.ToString("0.0") + listViewData.RefTempUnit;
                listViewData.Hum = rect.Tempobj.Humid.ToString("F0") + "%";
                listViewData.Distance = Common.GetLength(rect.Tempobj.Dist).ToString("0.0") + Common.LengthUnit;
                listViewData.Type = (int)rect.Type;
                listViewData.Emis = rect.Tempobj.Eess;
                listViewDatas.Add(listViewData);
            }
            IRObjData.ItemsSource = listViewDatas;

            // Height is 40 per row across all four lists. For example, two points and one
            // rectangle give 3 rows and a height of 120, and a picture with no measurement objects
            // gives a height of 0.
            IRObjData.Height = (irPic.ListPoint.Count + irPic.ListLine.Count + irPic.ListPointToPoint.Count + irPic.ListRect.Count) * 40;
            IRObjData.Width = 510;
            // Disabling the list keeps it a static table inside the report, so its rows cannot be
            // selected.
            IRObjData.IsEnabled = false;

            // Canvas.Top is set here on the list itself. DynamicLayout later sets Canvas.Top on
            // the DesignerComponent that wraps it, not on the list.
            IRObjData.SetValue(Canvas.TopProperty, 480.0);
            IRObjData.SetValue(Canvas.LeftProperty, 40.0);
        }

        /// <summary>
        /// Fills the IrImageInfo panel with the file name, save time, temperature range and the
        /// measurement settings from the image header.
        /// </summary>
        public void InitIRInfo(IRPictureBoxLibrary irPic)
        {
            IRInfo = new IrImageInfo();

            IRInfo.Name = "PART_INF";

            IRInfo.Width = 510;
            IRInfo.Height = 140;

            // The three structures are read once from the library and feed the labels below.
            IRMeterLibrary.IR160struct._IR_Para_Setup irPara = irPic.IRImageLibrary.IrParaSetupAll();
            IRMeterLibrary.IR160struct.IR_Header_t irHeader = irPic.IRImageLibrary.IRHeader;
            IRMeterLibrary.IR160struct.File_Para_t filePara = irPic.IRImageLibrary.FilePara;

            // Only the file name is shown, not the full path kept in ImgPath.
            IRInfo.lblFileName.Content = System.IO.Path.GetFileName(ImgPath);
            // The formatted time is split on its first space into a date part and a time part.
            string time = Common.GetTime(filePara.Save_Time);
            // If the text has no space, index [1] is out of range. Any exception here sets both
            // labels to "---" instead of stopping the page from being built.
            try
            {
                IRInfo.lblDataSaveTime.Content = time.Split(' ')[0];
                IRInfo.lblHourSaveTime.Content = time.Split(' ')[1];
            }
            catch
            {
                IRInfo.lblDataSaveTime.Content = "---";
                IRInfo.lblHourSaveTime.Content = "---";
            }

            IRInfo.lblMaxTemp.Content = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp).ToString("F1") + Common.TempUnit;
            IRInfo.lblMinTemp.Content = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp).ToString("F1") + Common.TempUnit;
            // Emissivity is stored in hundredths, so a header value of 95 is shown as 0.95.
            IRInfo.lblEmiss.Content = (float)irHeader.Emiss / 100;
            // Ambient and reflected temperatures are cast to int before conversion, so any
            // fractional part is dropped before GetTemp runs.
            IRInfo.lblAmbient.Content = Common.GetTemp((int)irHeader.Env).ToString("0.0") + Common.TempUnit;
            IRInfo.lblHum.Content = irHeader.Humid + "%";
            IRInfo.lblReflect.Content = Common.GetTemp((int)irHeader.Ref_Temp).ToString("0.0") + Common.TempUnit;
            IRInfo.lblDistance.Content = Common.GetLength(irPara.Dist).ToString("F1") + Common.LengthUnit;

            // 320 is the shared top of the stacked sections and matches the value DynamicLayout
            // gives PART_INF.
            IRInfo.SetValue(Canvas.TopProperty, 320.0);
            IRInfo.SetValue(Canvas.LeftProperty, 40.0);
        }

        /// <summary>
        /// Handles a ticked checkbox by the checkbox's Name. Each section is wrapped in a
        /// DesignerComponent with moving and both kinds of resizing turned off, so its position
        /// comes only from the code.
        /// </summary>
        private void RPT_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox senderObj = sender as System.Windows.Controls.CheckBox;

            switch (senderObj.Name)
            {
                case "chk_IR":
                    // A new Image is built on each check and IRImage is converted again. The
                    // matching uncheck removes it by its name, PART_IR.
                    System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                    img.Name = "PART_IR";
                    img.Source = Common.makeSmallImage(IRImage, 200, 200);

                    img.Width = 200;
                    img.Height = 200;
                    img.SetValue(Canvas.TopProperty, 80.0);
                    img.SetValue(Canvas.LeftProperty, 70.0);

                    DesignerComponent imgComponent = new DesignerComponent(img);
                    imgComponent.CanMove = false;
                    imgComponent.CanHResize = false;
                    imgComponent.CanVResize = false;
                    // Only the IR thumbnail gets the double-click handler; the visible image does
                    // not respond to clicks.
                    img.MouseLeftButtonDown += Img_MouseLeftButtonDown;

                    this.designer.Add(imgComponent);

                    break;
                case "chk_VL":
                    System.Windows.Controls.Image vlImg = new System.Windows.Controls.Image();
                    vlImg.Name = "PART_VL";
                    // With no visible image, nothing is added, so the later uncheck finds no
                    // PART_VL and removes nothing.
                    if (VisibleImage != null)
                    {
                        vlImg.Source = Common.makeSmallImage(VisibleImage, 200, 200);
                        vlImg.Width = 200;
                        vlImg.Height = 200;
                        vlImg.SetValue(Canvas.TopProperty, 80.0);
                        vlImg.SetValue(Canvas.LeftProperty, 320.0);

                        DesignerComponent vlComponent = new DesignerComponent(vlImg);

                        vlComponent.CanMove = false;
                        vlComponent.CanHResize = false;
                        vlComponent.CanVResize = false;

                        this.designer.Add(vlComponent);
                    }

                    break;
                case "chk_INF":
                    // The same IRInfo instance is wrapped again on each check, unlike the images,
                    // which are rebuilt every time.
                    DesignerComponent infComponent = new DesignerComponent(IRInfo);
                    infComponent.CanMove = false;
                    infComponent.CanHResize = false;
                    infComponent.CanVResize = false;

                    this.designer.Add(infComponent);
                    // Relayout after adding, so the new section and the sections below it move to
                    // their stacked positions.
                    DynamicLayout();
                    break;
                case "chk_Data":

                    DesignerComponent dataComponent = new DesignerComponent(IRObjData);
                    dataComponent.CanMove = false;
                    dataComponent.CanHResize = false;
                    dataComponent.CanVResize = false;

                    this.designer.Add(dataComponent);
                    DynamicLayout();
                    break;
                // Ticking or clearing chk_ImgT has no effect.
                case "chk_ImgT":
                    break;
                // The ItemT image shares the top of 320 with the other stacked sections, and
                // DynamicLayout does not move it.
                case "chk_ItemT":
                    System.Windows.Controls.Image itemTitleImg = new System.Windows.Controls.Image();
                    itemTitleImg.Name = "PART_ItemT";
                    // Loaded from the application's embedded resources through a pack URI, so the
                    // image must be built into the assembly at that path.
                    BitmapImage bitmap = new BitmapImage(new Uri(@"pack://application:,,,/Resource/ItemT.png"));
                    itemTitleImg.Source = bitmap;

                    itemTitleImg.Width = 500;
                    itemTitleImg.Height = 120;
                    itemTitleImg.SetValue(Canvas.TopProperty, 320.0);
                    itemTitleImg.SetValue(Canvas.LeftProperty, 40.0);

                    DesignerComponent itemTitleComponent = new DesignerComponent(itemTitleImg);
                    itemTitleComponent.CanMove = false;
                    itemTitleComponent.CanHResize = false;
                    itemTitleComponent.CanVResize = false;

                    this.designer.Add(itemTitleComponent);

                    break;
                case "chk_Comment":
                    // A new comment control is made on each check and filled from the Comment
                    // field. Its edited text is not copied back to Comment in this file.
                    CommentControl commentControl = new CommentControl();
                    commentControl.Name = "PART_COMMENT";

                    commentControl.Width = 510;
                    commentControl.Height = 150;

                    commentControl.SetValue(Canvas.TopProperty, 320.0);
                    commentControl.SetValue(Canvas.LeftProperty, 40.0);
                    commentControl.txtComment.Text = Comment;

                    DesignerComponent commentComponent = new DesignerComponent(commentControl);
                    commentComponent.CanMove = false;
                    commentComponent.CanHResize = false;
                    commentComponent.CanVResize = false;
                    this.designer.Add(commentComponent);
                    DynamicLayout();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A double click on the IR thumbnail opens this page's source image in the main window.
        /// Single clicks do nothing.
        /// </summary>
        private void Img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {

                MainWindow mainWindow = null;
                // Walks up the visual tree from this page until it reaches a MainWindow or runs
                // out of parents.
                DependencyObject parent = VisualTreeHelper.GetParent(this);

                while (!(parent is MainWindow) && parent != null)
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
                mainWindow = parent as MainWindow;
                mainWindow.OpenFile(this.ImgPath);
                System.Diagnostics.Debug.WriteLine("Img_MouseLeftButtonDown");
            }
        }

        /// <summary>
        /// Stacks sections in a fixed order: info at 320, comment below it, data below both, with
        /// each slot 160 tall. Positions follow the checkbox states, not the components that are
        /// actually present. For example, with info and comment ticked the comment goes to 480 and
        /// the data to 640, and with only comment ticked they go to 320 and 480.
        /// </summary>
        public void DynamicLayout()
        {
            IEnumerator<DesignerComponent> enumerator = designer.GetEnumerator();

            // The 160-unit slots are taller than the 140 and 150 heights set on the info and
            // comment controls, which leaves a small gap between sections.
            double heightINF = 160;
            double heightCOMMENT = 160;

            while (enumerator.MoveNext())
            {
                // Sections are matched by the Name of the wrapped element, so these strings must
                // match the names given when the sections were created.
                if ((enumerator.Current.Content as FrameworkElement).Name == "PART_INF")
                {
                    // Top is set on the DesignerComponent wrapper, which is the element placed in
                    // the designer.
                    enumerator.Current.SetValue(Canvas.TopProperty, (double)320);
                }
                if ((enumerator.Current.Content as FrameworkElement).Name == "PART_COMMENT")
                {
                    if (chk_INF.IsChecked == true)
                    {
                        enumerator.Current.SetValue(Canvas.TopProperty, 320 + heightINF);
                    }
                    else
                    {
                        enumerator.Current.SetValue(Canvas.TopProperty, (double)320);
                    }
                }
                if ((enumerator.Current.Content as FrameworkElement).Name == "PART_Data")
                {
                    if (chk_INF.IsChecked == true)
                    {
                        if (chk_Comment.IsChecked == true)
                        {
                            enumerator.Current.SetValue(Canvas.TopProperty, 320 + heightINF + heightCOMMENT);
                        }
                        else
                        {
                            enumerator.Current.SetValue(Canvas.TopProperty, 320 + heightINF);
                        }
                    }
                    else
                    {
                        if (chk_Comment.IsChecked == true)
                        {
                            enumerator.Current.SetValue(Canvas.TopProperty, 320 + heightCOMMENT);
                        }
                        else
                        {
                            enumerator.Current.SetValue(Canvas.TopProperty, (double)320);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the section that belongs to the cleared checkbox, finding it by the wrapped
        /// element's Name and removing only the first match.
        /// </summary>
        private void RPT_Unchecked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox senderObj = sender as System.Windows.Controls.CheckBox;

            switch (senderObj.Name)
            {
                case "chk_IR":
                    IEnumerator<DesignerComponent> enumerator = designer.GetEnumerator();

                    while (enumerator.MoveNext())
                    {
                        if ((enumerator.Current.Content as FrameworkElement).Name == "PART_IR")
                        {
                            // The loop breaks right after Remove, so the enumerator is not
                            // advanced after the collection has changed.
                            bool isSuccess = this.designer.Remove(enumerator.Current);
                            // The result of Remove goes to the console output only and does not
                            // affect control flow.
                            Console.WriteLine(isSuccess);
                            break;
                        }
                    }
                    break;
                case "chk_VL":
                    IEnumerator<DesignerComponent> vlEnumerator = designer.GetEnumerator();

                    while (vlEnumerator.MoveNext())
                    {
                        if ((vlEnumerator.Current.Content as FrameworkElement).Name == "PART_VL")
                        {
                            this.designer.Remove(vlEnumerator.Current);
                            break;
                        }
                    }
                    break;
                case "chk_INF":

                    IEnumerator<DesignerComponent> infEnumerator = designer.GetEnumerator();

                    while (infEnumerator.MoveNext())
                    {
                        if ((infEnumerator.Current.Content as FrameworkElement).Name == "PART_INF")
                        {
                            this.designer.Remove(infEnumerator.Current);
                            break;
                        }
                    }
                    // Removing the info section moves the comment and data sections up, so the
                    // layout is recalculated.
                    DynamicLayout();
                    break;
                case "chk_Data":

                    IEnumerator<DesignerComponent> dataEnumerator = designer.GetEnumerator();

                    while (dataEnumerator.MoveNext())
                    {
                        if ((dataEnumerator.Current.Content as FrameworkElement).Name == "PART_Data")
                        {
                            this.designer.Remove(dataEnumerator.Current);
                            break;
                        }
                    }
                    // Data is last in the stack, so removing it leaves the other sections where
                    // they are and no relayout is needed.
                    break;
                case "chk_Comment":

                    IEnumerator<DesignerComponent> commentEnumerator = designer.GetEnumerator();

                    while (commentEnumerator.MoveNext())
                    {
                        if ((commentEnumerator.Current.Content as FrameworkElement).Name == "PART_COMMENT")
                        {
                            this.designer.Remove(commentEnumerator.Current);
                            break;
                        }
                    }
                    DynamicLayout();
                    break;
                case "chk_ImgT":
                    break;
                // The ItemT image is not placed by DynamicLayout, so removing it does not move any
                // other section.
                case "chk_ItemT":

                    IEnumerator<DesignerComponent> itemTitleEnumerator = designer.GetEnumerator();

                    while (itemTitleEnumerator.MoveNext())
                    {
                        if ((itemTitleEnumerator.Current.Content as FrameworkElement).Name == "PART_ItemT")
                        {
                            this.designer.Remove(itemTitleEnumerator.Current);
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. Any cleanup is left to the subscriber, which
        /// can call DeleteEvent.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            if (Delete != null)
                Delete(this);
        }

        /// <summary>
        /// Empties the designer by getting a new enumerator on each pass and removing its first
        /// item. No enumerator is used after the collection changes, and the loop ends when the
        /// designer is empty.
        /// </summary>
        public void DeleteEvent()
        {
            bool clear = true;
            while (clear)
            {
                IEnumerator<DesignerComponent> enumerator = designer.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    this.designer.Remove(enumerator.Current);
                }
                else
                {
                    clear = false;
                }
            }
            // After the sections are removed, the page drops its references to the thumbnails, the
            // info panel and the data table.
            this.IRImage = null;
            this.VisibleImage = null;
            this.IRInfo = null;
            this.IRObjData = null;
            System.Diagnostics.Debug.WriteLine("DeleteEvent");
        }
    }
}
