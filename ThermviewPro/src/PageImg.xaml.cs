/*
 * Shows one radiometric image file in a hosted WinForms picture control (irPic) and keeps the
 * page's parameter boxes, measurement list, statistics chart, palette bar and isotherm controls in
 * step with it. The constructor opens the file and wires irPic's draw, move, delete and click
 * events. Page_Loaded then takes the Back_IRPara snapshot and fills the parameter boxes before
 * attaching their change handler, and SyncSetting re-applies the global Common settings later.
 * Draw events add, refresh or remove rows of the ObservableCollection bound to listView1, and a
 * change of the selected row runs UpdataZedGraph, which reads the selected object's pixels and
 * draws a profile or a histogram. Temperatures move between stored values and display units
 * through Common.GetTemp and Common.SetTemp; IsSaved is cleared by edits and set again only by a
 * successful save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using Point = System.Windows.Point;
using Bitmap = System.Drawing.Bitmap;
using System.Media;
using IRMeterLibrary;
using IRImageView;
using IRImageView.DrawIRObj;
using System.Xml.Serialization;
using WpfApplication1;
using System.Windows.Forms;
using ZedGraph;
using ThermviewPro;
using System.Threading.Tasks;

namespace ThermviewPro
{
    /// <summary>
    /// PageImg.xaml 的交互逻辑
    /// </summary>
    public partial class PageImg : Page
    {
        /// <summary>
        /// Set to false by object edits, display-mode and palette changes, parameter edits and
        /// clearing. It is set back to true only after irPic.SaveImage returns without throwing in
        /// btnSave_Click.
        /// </summary>
        public bool IsSaved = true;
        /// <summary>
        /// The WinForms picture control hosted in wifIR. Several handlers cast wifIR.Child back to
        /// this same instance, and irPic.IRImageLibrary is the source of every temperature, AD
        /// value, palette and file field the page shows.
        /// </summary>
        public IRPictureBoxLibrary irPic;
        /// <summary>
        /// Parameters read from the image in Page_Loaded. TextNumEmiss_numChange starts from it and
        /// overwrites the five edited fields, and btnRestore_Click and btnRestore_Click_1 write its
        /// values back. SyncSetting reads fresh parameters without touching it.
        /// </summary>
        public IR160struct._IR_Para_Setup Back_IRPara;
        public List<IRDrawBaseObj> Back_IRObj=new List<IRDrawBaseObj>();
        /// <summary>
        /// Receives irPic.ColorType when one of the isotherm buttons (btnHigh, btnBetween, btnLow)
        /// switches the image to palette 2.
        /// </summary>
        public int ColorType = 0;
        /// <summary>
        /// Baseline temperature range for the level/span range slider. RectMinTemp and RectMaxTemp
        /// are taken at construction and again whenever image parameters are applied or restored.
        /// rangeSlider_ValueRouted maps the slider's 0–100 positions onto this range, and
        /// btn_Auto_Click does nothing while either value is exactly 0.
        /// </summary>
        public float bakMinLevenSpan = 0f;
        public float bakMaxLevenSpan = 0f;

        /// <summary>
        /// Raised by TextNum1_numChange for the per-row editors. The constructor subscribes
        /// PageImg_textNumChange, so a row edit is applied to its drawn object.
        /// </summary>
        public delegate void TextNumChange(object sender);
        public event TextNumChange textNumChange;

        /// <summary>
        /// Same pattern for the reflected-temperature editors: TextNumRefl_numChange raises it and
        /// PageImg_textNumReflChange handles it.
        /// </summary>
        public delegate void TextNumReflChange(object sender);
        public event TextNumReflChange textNumReflChange;

        /// <summary>
        /// Builds the page for the image file at Path: hosts and configures irPic, loads the file
        /// and applies the Common display settings. It then sets up the isotherm range boxes and
        /// both isotherm slots, and attaches the WinForms context menus. Page_Loaded later fills
        /// the parameter boxes.
        /// </summary>
        public PageImg(string Path)
        {
            InitializeComponent();
            this.textNumChange += new TextNumChange(PageImg_textNumChange);
            this.textNumReflChange +=new TextNumReflChange(PageImg_textNumReflChange);
            irPic = new IRPictureBoxLibrary();

            // Starting size only. CopyImg, saveImg and IrPic_MouseMove read irPic.Width and Height
            // when they run, so they use whatever size the control has by then.
            irPic.Width = 200;
            irPic.Height = 200;

            irPic.PenLineWidth = Common.BrushWidth;

            wifIR.Child = irPic;
            // irPic reports drawing activity through these events. A click selects the matching
            // list row, a move refreshes it and a delete removes it; ondrawOverObj hands over an
            // object for ListViewAddData to add as a new row.
            irPic.onDrawClickObj += IrViewClickEvent;
            irPic.onDrawDeleteObj += IrViewDelEvent;
            irPic.onDrawMoveObj += IrViewMoveEvent;
            irPic.ondrawOverObj += ListViewAddData;

            // Mouse-up redraws the chart for the selected row; mouse-move places the cursor marker
            // on a line profile.
            irPic.MouseUp += IrImgMouseUp;
            irPic.MouseMove += IrPic_MouseMove;
            // colorView1 is given the same control, so its isotherm slots act on the image shown
            // here.
            this.colorView1.setIRLibrary(irPic);

            // Every later read of irPic.IRImageLibrary in the constructor (audio, annotation,
            // RectMinTemp, RectMaxTemp) depends on the library this call fills.
            bool isSucc = irPic.OpenImage(Path);
            // Maps the unit string to the library's temperature type. An unrecognised unit leaves
            // irPic's type as it was, whereas SyncSetting falls back to Value_T.
            switch (Common.TempUnit)
            {
                case "°C": irPic.IrTempType = TempType.Value_T ;
                    break;
                case "K": irPic.IrTempType = TempType.Value_K;
                    break;
                case "°F": irPic.IrTempType = TempType.Value_F;
                    break;
                default: break;
            }

            // Colours are stored as HTML colour strings; ColorTranslator.FromHtml turns, for
            // example, "#FF0000" into red.
            irPic.MaxTempColor = System.Drawing.ColorTranslator.FromHtml(Common.MaxTempColor);
            irPic.MinTempColor = System.Drawing.ColorTranslator.FromHtml(Common.MinTempColor);
            irPic.DrawIRRecColor = System.Drawing.ColorTranslator.FromHtml(Common.BorderColor);
            irPic.DoubleLock = false;

            irPic.ShowTemp = Common.ShowTemp;
            irPic.ShowDefaulGlobal = true;
            irPic.ShowRectMaxTemp= Common.ShowMaxTemp;
            irPic.ShowRectMinTemp= Common.ShowMinTemp;

            
            // Hides the voice button when the file carries no audio, and the text button when the
            // annotation string is null or empty. Any exception from these reads is swallowed,
            // which leaves both buttons visible.
            try
            {
                byte[] audioBytes = irPic.IRImageLibrary.AudioFile;
                if (audioBytes == null)
                {
                    btn_Voice.Visibility = Visibility.Collapsed;
                }
                string userStr = irPic.IRImageLibrary.getUserStr;
                if (userStr == "" || userStr == null)
                {
                    btn_Text.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
            // Baseline for the range slider. TextNumEmiss_numChange and btnRestore_Click replace
            // it after parameters change.
            bakMinLevenSpan = irPic.IRImageLibrary.RectMinTemp;
            bakMaxLevenSpan = irPic.IRImageLibrary.RectMaxTemp;
            // Both isotherm bound boxes show the display unit and start at the image's full range:
            // the lower box at RectMinTemp and the upper box at RectMaxTemp.
            minAnalysis1.Unit = Common.TempUnit;
            maxAnalysis1.Unit = Common.TempUnit;
            minAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
            maxAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
            
            minAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
            // The upper isotherm bound starts 0.05 above the image minimum and the lower one ends
            // 0.05 below the image maximum, so the two bounds can never be equal.
            maxAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp + 0.05f);
            minAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp - 0.05f);
            maxAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);

            // The change handlers are attached only after Num, MinNum and MaxNum are set.
            // SyncSetting likewise detaches them while it resets these values.
            minAnalysis1.numChange += new TextNum.NumChange(minAnalysis1_NumChange);
            maxAnalysis1.numChange += new TextNum.NumChange(maxAnalysis1_NumChange);

            // Two isotherm slots are created, index 0 and index 1, both disabled, transparent and
            // in BETWEEN mode over the full range. EquAnalysisUpdata and chk_Analysis1_Unchecked_1
            // later update only slot 0, and colorView_onIrEqualTempUpdata reacts only to slot 0.
            colorView1.onIrEqualTempUpdata += new IRColorView.IRColorView.IrEqualTempViewUpdataEventHandler(colorView_onIrEqualTempUpdata);
            colorView1.AddEqualTemp(new EqualTempObj());
            colorView1.UpataEqualTemp(0, false, Common.SetTemp( minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.BETWEEN);

            colorView1.AddEqualTemp(new EqualTempObj());
            colorView1.UpataEqualTemp(1, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.BETWEEN);

            // WinForms context menu for the picture. Items are indexed in the order they are
            // added: index 0 saves a JPEG, 1 copies to the clipboard and 2 exports per-pixel data.
            // FindResource throws if a resource key is missing.
            ContextMenu cm = new ContextMenu();
            cm.MenuItems.Add((string)this.FindResource("menuItemSave"));
            cm.MenuItems[0].Click += new System.EventHandler(this.saveImg);
            cm.MenuItems.Add((string)this.FindResource("menuItemCopy"));
            cm.MenuItems[1].Click += new System.EventHandler(this.CopyImg);
            cm.MenuItems.Add((string)this.FindResource("menuItemSaveData"));
            cm.MenuItems[2].Click += new System.EventHandler(this.SaveData);
            cm.Popup += cmCopy_Popup;
            irPic.ContextMenu = cm;
            // ZedGraph builds its own chart menu each time it opens; this hook relabels its items.
            zedGraphControl.ContextMenuBuilder += ZedGraphControl_ContextMenuBuilder;
        }
        /// <summary>
        /// Relabels ZedGraph's built-in context-menu items with page resources, matching on each
        /// item's Name and using the key "Z" followed by that name; for example "unzoom" becomes
        /// "Zunzoom". Items with any other name keep their default text.
        /// </summary>
        private void ZedGraphControl_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, System.Drawing.Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            foreach (ToolStripMenuItem item in menuStrip.Items)
            {
                switch (item.Name)
                {
                    case "copied_to_clip":item.Text = (string)FindResource("Zcopied_to_clip");
                        break;
                    case "copy":item.Text = (string)FindResource("Zcopy");
                        break;
                    case "page_setup": item.Text = (string)FindResource("Zpage_setup");
                        break;
                    case "print":item.Text = (string)FindResource("Zprint");


                        break;
                    case "save_as":item.Text = (string)FindResource("Zsave_as");

                        break;
                    case "set_default":item.Text = (string)FindResource("Zset_default");

                        break;
                    case "show_val":item.Text = (string)FindResource("Zshow_val");

                        break;
                    case "title_def":item.Text = (string)FindResource("Ztitle_def");

                        break;
                    case "undo_all":item.Text = (string)FindResource("Zundo_all");

                        break;
                    case "unpan":item.Text = (string)FindResource("Zunpan");

                        break;
                    case "unzoom":item.Text = (string)FindResource("Zunzoom");

                        break;
                    case "x_title_def":item.Text = (string)FindResource("Zx_title_def");
                        break;
                    case "y_title_def":item.Text = (string)FindResource("Zy_title_def");
                        break;
                    default:

                        break;
                }

            }
        }
        /// <summary>
        /// Re-applies the global Common settings (pen width, unit, colours, visibility flags) to an
        /// open page. It then re-reads the image's current parameters into the boxes and refreshes
        /// every list row, the min/max labels, the file labels, the isotherm bounds and both
        /// isotherm slots. Finally it redraws the chart in the new unit.
        /// </summary>
        public void SyncSetting()
        {
            irPic.PenLineWidth = Common.BrushWidth;
            switch (Common.TempUnit)
            {
                case "°C":
                    irPic.IrTempType = TempType.Value_T;
                    break;
                case "K":
                    irPic.IrTempType = TempType.Value_K;
                    break;
                case "°F":
                    irPic.IrTempType = TempType.Value_F;
                    break;
                // Unlike the constructor, an unrecognised unit falls back to Value_T here.
                default: irPic.IrTempType = TempType.Value_T;
                    break;
            }

            irPic.MaxTempColor = System.Drawing.ColorTranslator.FromHtml(Common.MaxTempColor);
            irPic.MinTempColor = System.Drawing.ColorTranslator.FromHtml(Common.MinTempColor);
            irPic.DrawIRRecColor = System.Drawing.ColorTranslator.FromHtml(Common.BorderColor);
            irPic.DoubleLock = false;

            irPic.ShowTemp = Common.ShowTemp;
            irPic.ShowDefaulGlobal = true;
            irPic.ShowRectMaxTemp = Common.ShowMaxTemp;
            irPic.ShowRectMinTemp = Common.ShowMinTemp;

            // Reads the parameters as they stand now rather than Back_IRPara. Back_IRPara is left
            // untouched, so restoring still returns to the values captured in Page_Loaded.
            IR160struct._IR_Para_Setup  para = new IR160struct._IR_Para_Setup();
            para = irPic.IRImageLibrary.IrParaSetupAll();
            UpdataListViewDataAll();
            TextNumEmiss.Num = para.Emiss;
            TextNum2.Unit = Common.TempUnit;
            TextNum2.Num = Common.GetTemp(para.Env);
            TextNum3.Unit = Common.TempUnit;
            TextNum3.Num = Common.GetTemp(para.Reflec);
            // Humidity is held as a fraction and shown as a percentage; for example 0.45 shows as
            // 45. TextNumEmiss_numChange divides by 100 on the way back.
            TextNum4.Num = para.Humid * 100;
            TextNum5.Unit = Common.LengthUnit;
            TextNum5.Num = Common.GetLength(para.Dist);

           
            lblMax.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp)).ToString("F1")+Common.TempUnit;
            lblMin.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMinTemp)).ToString("F1") + Common.TempUnit;

            // NUL characters in the flag string and the serial number are shown as spaces.
            lbl1.Content = irPic.IRImageLibrary.byte2str(irPic.IRImageLibrary.FilePara.Flag).Replace('\0', ' ').TrimEnd('\0');
            lbl2.Content = irPic.IRImageLibrary.FilePara.Serial_Num.Replace('\0', ' ').TrimEnd('\0');

            // Resolution as width*height, for example "320*240".
            lbl3.Content = irPic.IRImageLibrary.FilePara.IR_Width.ToString() + "*" + irPic.IRImageLibrary.FilePara.IR_Height.ToString();
            // As on load, a Save_Time that does not parse as yyyyMMddHHmmss shows as "---".
            try
            {
                DateTime saveTime = DateTime.ParseExact(irPic.IRImageLibrary.FilePara.Save_Time, "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
                lbl5.Content = saveTime.ToString().Trim();
            }
            catch
            {
                lbl5.Content = "---";
            }
            // The change handlers are detached while values and bounds are reset and reattached
            // afterwards. Any numChange raised by these assignments therefore does not run the
            // bound adjustments and isotherm update in minAnalysis1_NumChange and
            // maxAnalysis1_NumChange.
            minAnalysis1.numChange -= new TextNum.NumChange(minAnalysis1_NumChange);
            maxAnalysis1.numChange -= new TextNum.NumChange(maxAnalysis1_NumChange);
            minAnalysis1.Unit = Common.TempUnit;
            maxAnalysis1.Unit = Common.TempUnit;
            // The isotherm bounds return to the full image range, with the same 0.05 gap between
            // the two boxes as in the constructor.
            minAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
            maxAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);

            minAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
            maxAnalysis1.MinNum = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp+0.05f);
            minAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp - 0.05f);
            maxAnalysis1.MaxNum = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
            minAnalysis1.numChange += new TextNum.NumChange(minAnalysis1_NumChange);
            maxAnalysis1.numChange += new TextNum.NumChange(maxAnalysis1_NumChange);
            // The colour view's update event is detached while both slots are reset, so that an
            // update raised by these calls does not reach colorView_onIrEqualTempUpdata. Both
            // slots end up disabled and transparent.
            colorView1.onIrEqualTempUpdata -= new IRColorView.IRColorView.IrEqualTempViewUpdataEventHandler(colorView_onIrEqualTempUpdata);
            colorView1.UpataEqualTemp(0, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.BETWEEN);
            colorView1.UpataEqualTemp(1, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.BETWEEN);
            colorView1.onIrEqualTempUpdata +=new IRColorView.IRColorView.IrEqualTempViewUpdataEventHandler(colorView_onIrEqualTempUpdata);
            // Redraws the chart for the selected row so its values use the current unit.
            UpdataZedGraph();
        }
        /// <summary>
        /// Popup handler of the picture's context menu; its body is empty.
        /// </summary>
        private void cmCopy_Popup(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Exports the temperature of every pixel of the IR image as a table of text cells, one
        /// column per pixel column and one row per pixel row. The dialog's filter index chooses the
        /// writer: 1 for xlsx, 2 for csv, 3 for txt.
        /// </summary>
        private void SaveData(object sender, EventArgs e)
        {
            SaveFileDialog sf = new SaveFileDialog();
            sf.Filter = "*.xlsx|*.xlsx|*.csv|*.csv|*.txt|*.txt";
            if (sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Walks up the visual tree to the hosting MainWindow so it can own the progress
                // window. If none is found, window stays null and the progress window has no
                // owner.
                MainWindow window =null;
                DependencyObject d = VisualTreeHelper.GetParent(this);
                while (!(d is MainWindow) && d!=null)
                {
                   d = VisualTreeHelper.GetParent(d);
                }
                window = d as MainWindow;

                // Shown modelessly with Show, so the UI thread stays free to process the progress
                // updates posted from the worker.
                ProgressWin pro = new ProgressWin();
                pro.Owner = window;
                pro.ShowInTaskbar = false;
                pro.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                pro.Show();

                string path = sf.FileName;

                IrImageLibrary irImage = irPic.IRImageLibrary;
                int w = irImage.IrImage.Width;
                int h = irImage.IrImage.Height;
                // The pixel export runs on a worker thread. The width and height, the library
                // reference and the path are read beforehand; sf.FilterIndex is read by the worker
                // after the rows are built. Progress updates and closing the window (with the error
                // shown on failure) are posted back to the UI thread through the Dispatcher.
                Task.Factory.StartNew(()=>
                {
                    try
                    {
                        // The DataTable's columns are unnamed. For a 320x240 image it gets 320
                        // columns and 240 rows, and each cell is the pixel temperature in the
                        // display unit with one decimal, for example "36.5°C".
                        System.Data.DataTable dt = new System.Data.DataTable("");
                        for (int i = 0; i < w; i++)
                            dt.Columns.Add(new System.Data.DataColumn());
                        for (int j = 0; j < h; j++)
                        {
                            // Progress is posted once per row as j * 100 / h; for h = 240, row 120
                            // posts 50.
                            this.Dispatcher.BeginInvoke(new Action(()=>
                                {
                                    pro.testPro.Value= (j* 100d) / h;
                                }));

                            System.Data.DataRow row = dt.NewRow();
                            for (int i = 0; i < w; i++)
                            {
                                // getPointTemp takes x (column i) first and y (row j) second.
                                float temp = irImage.getPointTemp(i, j);
                                row[i] = Common.GetTemp(temp).ToString("F1") + Common.TempUnit;
                            }
                            dt.Rows.Add(row);
                        }

                        // Any other index writes no file; the progress window is still closed
                        // below.
                        switch (sf.FilterIndex)
                        {
                            case 1: NPOIHelper.ExportDTtoExcel(dt, null, path, false);
                                break;
                            case 2: CsvHelper.dt2csv(dt, path, false);
                                break;
                            case 3:
                                TxtHelper.dt2txt(dt, path, false);
                                break;
                            default:
                                break;
                        }
                        // Both paths post back to the UI thread because the progress window
                        // belongs to it. On failure the exception message is shown after the
                        // window is closed.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            pro.Close();

                        }));
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            pro.Close();
                            System.Windows.MessageBox.Show(ex.Message);
                        }));
                    }
                });
            }
        }
        /// <summary>
        /// Copies what the picture control currently shows, overlays included, to the clipboard.
        /// DrawToBitmap renders the whole control, and only the area the image fills at its aspect
        /// ratio is kept, which removes the bars on either side. offset is 0, so the offset terms
        /// change nothing. Errors are shown in a message box.
        /// </summary>
        private void CopyImg(object sender, EventArgs e)
        {
            try
            {

                // irPic.Image supplies only the aspect ratio; the pixels come from rendering the
                // control.
                int imgWidth = irPic.Image.Width;
                int imgHeight = irPic.Image.Height;
                double imgRatio = (double)imgWidth / (double)imgHeight;

                int boxWidth = irPic.Width;
                int boxHeight = irPic.Height;
                double boxRatio = (double)boxWidth / (double)boxHeight;

                int newWidth = 0;
                int newHeight = 0;
                int offset = 0;
                Bitmap b;
                // imgRatio > boxRatio means the image is relatively wider than the control. In that case the
                // full control width is kept and a vertically centred strip of matching height is
                // cropped. Otherwise a horizontally centred strip is cropped. For example, a
                // 320x240 image in an 800x400 control takes the else branch: newWidth = 320 * 400
                // / 240 = 533, cropped from x = 133.
                if (imgRatio > boxRatio)
                {
                    // Wide-image example: a 640x240 image (ratio 2.67) in an 800x400 control
                    // (ratio 2) gives newWidth = 800 and newHeight = 240 * 800 / 640 = 300,
                    // cropped from y = (400 - 300) / 2 = 50.
                    newWidth = irPic.Width - offset * 2;
                    newHeight = imgHeight * newWidth / imgWidth - offset * 2;
                    b = new Bitmap(irPic.Width, irPic.Height);
                    irPic.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0,irPic.Width, irPic.Height));
                    // The target is 24-bit RGB, so the copied image carries no alpha. The Graphics
                    // and the full-control bitmap are disposed before the clipboard call;
                    // saveImage is disposed after it.
                    System.Drawing.Bitmap saveImage = new System.Drawing.Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    Graphics gp = Graphics.FromImage(saveImage);
                    gp.DrawImage(b, new System.Drawing.Rectangle(0, 0, newWidth, newHeight), new System.Drawing.Rectangle(0, (irPic.Height - newHeight) / 2, newWidth, newHeight), GraphicsUnit.Pixel);
                    gp.Dispose();
                    b.Dispose();
                    System.Windows.Forms.Clipboard.SetImage(saveImage);
                    saveImage.Dispose();
                }
                else
                {
                    // Tall-image branch: the full control height is kept, newWidth scales with it,
                    // and a horizontally centred strip is cropped.
                    newHeight = irPic.Height - offset * 2;
                    newWidth = imgWidth * newHeight / imgHeight - offset * 2;
                    b = new Bitmap(irPic.Width, irPic.Height);
                    irPic.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                    System.Drawing.Bitmap saveImage = new System.Drawing.Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    Graphics gp = Graphics.FromImage(saveImage);
                    gp.DrawImage(b, new System.Drawing.Rectangle(0, 0, newWidth, newHeight), new System.Drawing.Rectangle((irPic.Width - newWidth) / 2, 0, newWidth, newHeight), GraphicsUnit.Pixel);
                    gp.Dispose();
                    b.Dispose();
                    System.Windows.Forms.Clipboard.SetImage(saveImage);
                    saveImage.Dispose();
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same crop as CopyImg, but the result is written as a JPEG to a file chosen in a dialog.
        /// The dialog is created inside the try, so any failure, including writing the file, ends
        /// in a message box.
        /// </summary>
        private void saveImg(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog sf = new SaveFileDialog();
                sf.Filter = "*.jpg|*.jpg";
                if (sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                    int imgWidth = irPic.Image.Width;
                    int imgHeight = irPic.Image.Height;
                    double imgRatio = (double)imgWidth / (double)imgHeight;

                    int boxWidth = irPic.Width;
                    int boxHeight = irPic.Height;
                    double boxRatio = (double)boxWidth / (double)boxHeight;

                    int newWidth = 0;
                    int newHeight = 0;
                    int offset = 0;
                    Bitmap b;
                    if (imgRatio > boxRatio)
                    {
                        newWidth = irPic.Width - offset * 2;
                        newHeight = imgHeight * newWidth / imgWidth - offset * 2;
                        b = new Bitmap(irPic.Width, irPic.Height);
                        irPic.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                        System.Drawing.Bitmap saveImage = new System.Drawing.Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        Graphics gp = Graphics.FromImage(saveImage);
                        gp.DrawImage(b, new System.Drawing.Rectangle(0, 0, newWidth, newHeight), new System.Drawing.Rectangle(0, (irPic.Height - newHeight) / 2, newWidth, newHeight), GraphicsUnit.Pixel);
                        gp.Dispose();
                        b.Dispose();
                        // The format is JPEG whatever extension the chosen name carries.
                        saveImage.Save(sf.FileName, ImageFormat.Jpeg);
                        saveImage.Dispose();
                    }
                    else
                    {
                        newHeight = irPic.Height - offset * 2;
                        newWidth = imgWidth * newHeight / imgHeight - offset * 2;
                        b = new Bitmap(irPic.Width, irPic.Height);
                        irPic.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, irPic.Width, irPic.Height));
                        System.Drawing.Bitmap saveImage = new System.Drawing.Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        Graphics gp = Graphics.FromImage(saveImage);
                        gp.DrawImage(b, new System.Drawing.Rectangle(0, 0, newWidth, newHeight), new System.Drawing.Rectangle((irPic.Width - newWidth) / 2, 0, newWidth, newHeight), GraphicsUnit.Pixel);
                        gp.Dispose();
                        b.Dispose();
                        saveImage.Save(sf.FileName, ImageFormat.Jpeg);
                        saveImage.Dispose();
                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Renders a WPF element at 96 DPI into a premultiplied BGRA bitmap sized to its
        /// ActualWidth and ActualHeight, truncated to whole pixels. That bitmap is placed on the
        /// clipboard.
        /// </summary>
        public void  GetControlImg(FrameworkElement frameworkElement)
        {
            int width = (int)frameworkElement.ActualWidth;
            int height = (int)frameworkElement.ActualHeight;
            System.Windows.Media.Imaging.RenderTargetBitmap bitmap =
                new System.Windows.Media.Imaging.RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(frameworkElement);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
            System.Windows.Clipboard.SetImage(bitmap);
           
        }
        /// <summary>
        /// Runs after the constructor. It takes the Back_IRPara snapshot and fills the five
        /// parameter boxes, and only then attaches their shared change handler, so these initial
        /// values do not run TextNumEmiss_numChange through it. It also sets the level/span labels
        /// and palette bar, checks the button for the current display mode and fills the file
        /// labels.
        /// </summary>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Back_IRPara = new IR160struct._IR_Para_Setup();
            Back_IRPara = this.irPic.IRImageLibrary.IrParaSetupAll();
            UpdataListViewDataAll();

            TextNumEmiss.Num = Back_IRPara.Emiss;
            TextNum2.Unit = Common.TempUnit;
            TextNum2.Num = Common.GetTemp(Back_IRPara.Env);
            TextNum3.Unit = Common.TempUnit;
            TextNum3.Num = Common.GetTemp(Back_IRPara.Reflec);
            TextNum4.Num = Back_IRPara.Humid * 100;
            TextNum5.Unit = Common.LengthUnit;
            TextNum5.Num = Common.GetLength(Back_IRPara.Dist);

            // All five boxes share one handler, which rebuilds the whole parameter set from the
            // boxes whichever one changed.
            TextNumEmiss.numChange += new TextNum.NumChange(TextNumEmiss_numChange);
            TextNum2.numChange += new TextNum.NumChange(TextNumEmiss_numChange);
            TextNum3.numChange += new TextNum.NumChange(TextNumEmiss_numChange);
            TextNum4.numChange += new TextNum.NumChange(TextNumEmiss_numChange);
            TextNum5.numChange += new TextNum.NumChange(TextNumEmiss_numChange);

            lblMax.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp)).ToString("F1")+ Common.TempUnit;
            lblMin.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMinTemp)).ToString("F1")+ Common.TempUnit;
            SetLabelColorSpan();
            // ImageShowType 0, 1, 2 and 3 match the IR, visible, picture-in-picture and fusion
            // buttons. btnIR_Checked and its siblings change ImageShowType and IsSaved only when
            // the mode differs, so checking the button for the current mode here leaves IsSaved
            // true.
            switch (this.irPic.ImageShowType)
            {
                case 0: btnIR.IsChecked = true;
                    break;
                case 1: btnVisible.IsChecked =true;
                    break;
                case 2: btnPIP.IsChecked = true;
                    break;
                case 3: btnFusion.IsChecked = true;
                    break;
                default:
                    break;
            }

           
            lbl1.Content = irPic.IRImageLibrary.byte2str(irPic.IRImageLibrary.FilePara.Flag).Replace('\0', ' ').TrimEnd('\0');

            lbl2.Content = irPic.IRImageLibrary.FilePara.Serial_Num.Replace('\0', ' ').TrimEnd('\0');
            lbl3.Content = irPic.IRImageLibrary.FilePara.IR_Width.ToString() + "*" + irPic.IRImageLibrary.FilePara.IR_Height.ToString();
            try
            {
                // Save_Time must be exactly 14 digits in yyyyMMddHHmmss order. Any other text
                // throws FormatException and a null throws ArgumentNullException; both leave
                // "---". A parsed time is shown in the current culture's default format.
                DateTime saveTime = DateTime.ParseExact(irPic.IRImageLibrary.FilePara.Save_Time, "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
                lbl5.Content = saveTime.ToString().Trim();
            }
            catch
            {
                lbl5.Content = "---";
            }
        }

        /// <summary>
        /// Applies the five global parameter boxes to the whole image. The set starts from
        /// Back_IRPara, so any field not edited here keeps its loaded value. Afterwards the min/max
        /// labels, the range-slider baseline and all list rows are refreshed, and the range slider
        /// returns to its full 0–100 range.
        /// </summary>
        void TextNumEmiss_numChange()
        {
            IR160struct._IR_Para_Setup para = new IR160struct._IR_Para_Setup();
            para = Back_IRPara;
            // The distance is nudged by 0.0001, rounded to two decimals, parsed back and converted
            // from the display length unit to metres. For example, 2.346 becomes 2.3461 and is
            // kept as 2.35.
            para.Dist = Common.GetLength(float.Parse((TextNum5.Num + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
            // The humidity box holds a percentage; 45 becomes 0.45.
            para.Humid = TextNum4.Num / 100;
            para.Env =Common.SetTemp( TextNum2.Num);
            para.Emiss = TextNumEmiss.Num;
            para.Reflec = Common.SetTemp(TextNum3.Num);
            irPic.setIrImageParameter(para);

            // Debug trace of the emissivity, written to the console.
            Console.WriteLine("setIrPara Emiss:" + para.Emiss);
            lblMax.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp)).ToString("F1") + Common.TempUnit;
            lblMin.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMinTemp)).ToString("F1") + Common.TempUnit;

            // Applying parameters changes the measured minimum and maximum, so the range slider's
            // baseline is captured again and the slider is reset to cover it fully.
            bakMaxLevenSpan = irPic.IRImageLibrary.RectMaxTemp;
            bakMinLevenSpan = irPic.IRImageLibrary.RectMinTemp;

            rangeSlider.LowerSlider.Value = 0;
            rangeSlider.UpperSlider.Value = 100;
            UpdataListViewDataAll();
        }
        /// <summary>
        /// Puts the Back_IRPara values back into the five boxes and applies Back_IRPara to the
        /// image directly. It then refreshes the labels, range baseline, range slider and list rows
        /// the same way TextNumEmiss_numChange does.
        /// </summary>
        void btnRestore_Click(object sender, RoutedEventArgs e)
        { 
            TextNumEmiss.Num = Back_IRPara.Emiss;
            TextNum2.Num = Common.GetTemp(Back_IRPara.Env);
            TextNum3.Num = Common.GetTemp(Back_IRPara.Reflec);
            TextNum4.Num = Back_IRPara.Humid * 100;
            TextNum5.Num = Common.GetLength(Back_IRPara.Dist);
            irPic.setIrImageParameter(Back_IRPara);

            lblMax.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp)).ToString("F1") + Common.TempUnit;
            lblMin.Content = (Common.GetTemp(irPic.IRImageLibrary.RectMinTemp)).ToString("F1") + Common.TempUnit;

            bakMaxLevenSpan = irPic.IRImageLibrary.RectMaxTemp;
            bakMinLevenSpan = irPic.IRImageLibrary.RectMinTemp;

            rangeSlider.LowerSlider.Value = 0;
            rangeSlider.UpperSlider.Value = 100;
            UpdataListViewDataAll();
        }
        /// <summary>
        /// Fills the colour bar with the palette from ColorArray in reverse row order, so the last
        /// palette row is at the top. ColorArray is indexed as 256 rows. Stops go to entries 0 to
        /// 253 at offsets i * 0.00392 (253 gives 0.992) and to entry 255 at offset 1. The 90-degree
        /// angle runs the gradient from top to bottom.
        /// </summary>
        public void SetLabelColor()
        {
            int[,] arryColor = irPic.IRImageLibrary.ColorArray;
            List<Color> listColor = new List<Color>();
            for (int i = 0; i < arryColor.GetLength(0); i++)
            {
                listColor.Add(Color.FromRgb(System.Convert.ToByte(arryColor[255 - i, 0]),
                    System.Convert.ToByte(arryColor[255 - i, 1]), System.Convert.ToByte(arryColor[255 - i, 2])));
            }
            GradientStopCollection linearGradient = new GradientStopCollection();
            for (int i = 0; i < 254; i++)
            {
                linearGradient.Add(new GradientStop(listColor[i], i * 0.00392));
            }
            linearGradient.Add(new GradientStop(listColor[255], 1));
            color.Background = new LinearGradientBrush(linearGradient, 90);
        }

        /// <summary>
        /// Draws the colour bar for the current level/span. 256 temperatures, evenly spaced from
        /// RectMinTemp to RectMaxTemp, are each mapped to the palette index the image would draw
        /// them with, so the bar shows how the palette is spread over the image's range. It is
        /// called on load, after a palette change and after each range-slider move.
        /// </summary>
        public void SetLabelColorSpan()
        {
            float[] temps = new float[256];
            for (int i = 0; i < 256; i++)
            {
                // The step is (max - min) / 255, so temps[0] is the minimum and temps[255] the
                // maximum. With 20 and 71 the step is 0.2 and temps[10] is 22.
                temps[i] = ((irPic.IRImageLibrary.RectMaxTemp - irPic.IRImageLibrary.RectMinTemp) / 255) * i + irPic.IRImageLibrary.RectMinTemp;
            }
            int[] reslut = new int[256];
            for (int i = 0; i < 256; i++)
            {
                int n = irPic.IRImageLibrary.TempToAD(temps[i]);
                reslut[i] = n;
            }
            int pixelRectMin = irPic.IRImageLibrary.TempToAD(irPic.IRImageLibrary.RectMinTemp);
            int pixelRectMax = irPic.IRImageLibrary.TempToAD(irPic.IRImageLibrary.LevelSpanMaxTemp);
            int pixelRectSpanMin = irPic.IRImageLibrary.TempToAD(irPic.IRImageLibrary.LevelSpanMinTemp);
            int[] colorIndex = new int[256];
            for (int i = 0; i < 256; i++)
            {
                // Each temperature is mapped into palette index space through the window the image
                // is drawn with: UserLevel and UserSpan, or the file's level and span while those
                // are 0. For example, if the level is 1000 and the span is 510, a temperature whose
                // AD value (TempToAD) is 1255 gives index 127.
                colorIndex[i] = irPic.IRImageLibrary.TempToColorIndex(temps[i]);
            }
            int[,] arryColor = irPic.IRImageLibrary.ColorArray;
            List<Color> listColor = new List<Color>();
            // Palette rows in ascending order. Convert.ToByte throws OverflowException for a
            // component outside 0 to 255.
            for (int i = 0; i < arryColor.GetLength(0); i++)
            {
                listColor.Add(Color.FromRgb(System.Convert.ToByte(arryColor[i, 0]),
                    System.Convert.ToByte(arryColor[i, 1]), System.Convert.ToByte(arryColor[i, 2])));
            }
            GradientStopCollection linearGradient = new GradientStopCollection();
            for (int i = 0; i < 256; i++)
            {
                // Temperatures outside the drawing window give indices below 0 or above 255. They
                // take the first or last palette colour, so a range narrowed with the range slider
                // shows flat ends on the bar.
                if (colorIndex[i] > 255)
                    colorIndex[i] = 255;
                if (colorIndex[i] < 0)
                    colorIndex[i] = 0;
                // Offsets run from 0 to 255 * 0.0039 = 0.9945; the last colour then extends to the
                // end of the bar.
                linearGradient.Add(new GradientStop(listColor[colorIndex[i]], i * 0.0039));
            }

            // With a 90-degree angle, offset 0 is at the top. The 180-degree layout rotation flips
            // it so the minimum sits at the bottom of the bar.
            System.Windows.Media.Brush gradinetStopBrush = new LinearGradientBrush(linearGradient, 90);
            RotateTransform rotate180 = new RotateTransform(180.0);
            color.Background = gradinetStopBrush;
            color.LayoutTransform = rotate180;
        }

        #region--------------------------ListViewItem数据填充-------------------------------
        /// <summary>
        /// Adds a list row for an object irPic has just finished drawing. The ObservableCollection
        /// is created and bound for the first object, and again after btn_Clear_Click_1 unbinds the
        /// list. When irPic has a clicked object afterwards, the select tool is checked, the new
        /// row is selected and the page is marked unsaved.
        /// </summary>
        void ListViewAddData(object sendr, IRDrawBaseObj BaseObj)
        {
            ObservableCollection<ListViewData> _dataList;
            if (listView1.ItemsSource != null)
            {
                _dataList = listView1.ItemsSource as ObservableCollection<ListViewData>;
            }
            else
            {
                _dataList = new ObservableCollection<ListViewData>();
                listView1.ItemsSource = _dataList;
            }
            // The row keeps a reference to the drawn object; setListViewItem copies its name, key
            // and readings into the row's display fields.
            ListViewData lvd = new ListViewData();
            
            lvd.IrDrawObj = BaseObj;
            setListViewItem(ref lvd);

            int pointCount = irPic.ListPoint.Count;
            int lineCount = irPic.ListLine.Count;
            int rectCount = irPic.ListRect.Count;
            int DiffCount = irPic.ListPointToPoint.Count;
            int index = 0;
            switch (BaseObj.Type)
            {
                case IRObjType.PointObj:
                    index = pointCount;
                    break;
                case IRObjType.LineObj:
                    index = pointCount + lineCount;
                    break;
                case IRObjType.RectObj:
                    index = pointCount + lineCount + rectCount;
                    break;
                case IRObjType.PointToPointObj:
                    index = pointCount + lineCount + rectCount + DiffCount;
                    break;
                default:
                    break;
            }
            index--;
            _dataList.Add(lvd);

            // selectListObj is passed BaseObj, the new object, and selects the row whose Index
            // equals its Key.
            if (irPic.ClickObj != null)
            {
                btn_Select.IsChecked = true;
                selectListObj(BaseObj);
                IsSaved = false;
            }
        }
        /// <summary>
        /// Refreshes the row of a moved object from the object's new readings. An object without a
        /// row is ignored and does not mark the page unsaved.
        /// </summary>
        void IrViewMoveEvent(object sendr, IRDrawBaseObj BaseObj)
        {
            ListViewData lvd= selectListObj(BaseObj);
            if (lvd!=null)
            {
                setListViewItem(ref lvd);
                IsSaved = false;
            }
        }
        //IRImageView窗体: 删除IR对象后触发.
        void IrViewDelEvent(object sendr, IRDrawBaseObj BaseObj)
        {
            // selectListObj selects the row before it is removed. The chart panel and axis label
            // are hidden whenever a listed object is deleted.
            ListViewData lvd = selectListObj(BaseObj);
            if (lvd != null)
            {
                if (listView1.ItemsSource != null)
                {
                    ObservableCollection<ListViewData> _dataList = listView1.ItemsSource as ObservableCollection<ListViewData>;
                    _dataList.Remove(lvd);
                }
                zedPanel.Visibility = Visibility.Hidden;
                lblAxis.Visibility = Visibility.Hidden;
                IsSaved = false;
            }
        }

        //IRImageView.BaseEditView窗体: 单击IR对象后触发.
        void IrViewClickEvent(object sendr, IRDrawBaseObj BaseObj)
        {
            // Selecting the row lets listView1_SelectionChanged redraw the chart for the clicked
            // object.
            selectListObj(BaseObj);
        }
        /// <summary>
        /// Finds the row whose Index equals the object's Key, selects it and returns it; only the
        /// first match is used. It returns null when BaseObj is null or no row matches. When
        /// BaseObj is not null, it expects listView1.ItemsSource to be an
        /// ObservableCollection&lt;ListViewData&gt;.
        /// </summary>
        ListViewData selectListObj(IRDrawBaseObj BaseObj)
        {
            ListViewData found = null;
            if (BaseObj != null)
            {
                ObservableCollection<ListViewData> dataList = (listView1.ItemsSource as ObservableCollection<ListViewData>);
                foreach (var item in dataList)
                {
                    if (item.Index == BaseObj.Key)
                    {
                        found = item;
                        listView1.SelectedItem = item;
                        break;
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Copies an object's readings into a row, branching on its concrete type; point-to-point
        /// is tested before rectangle. The name is a prefix (P point, L line, D point-to-point, R
        /// rectangle) plus the object's Index, so a rectangle with Index 3 reads "R3". Index takes
        /// the object's Key, which selectListObj matches on. Temperatures become text with one
        /// decimal and the unit, while the reflected temperature and distance stay numeric in
        /// display units. Other types leave the row as it was.
        /// </summary>
        void setListViewItem(ref ListViewData listdata)
        {
            IRDrawBaseObj BaseObj = listdata.IrDrawObj as IRDrawBaseObj;
            if (BaseObj != null)
            {
                if (BaseObj is IRPointObj)
                {
                    IRPointObj obj = (IRPointObj)BaseObj;
                    listdata.Name = "P" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0")+Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to even:
                    // 44.5 becomes 44 and 45.5 becomes 46.
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis =obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;

                    
                }
                else if (BaseObj is IRLineObj)
                {
                    IRLineObj obj = (IRLineObj)BaseObj;
                    listdata.Name = "L" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;

                    

                }
                else if (BaseObj is IRPointToPointObj)
                {

                    IRPointToPointObj obj = (IRPointToPointObj)BaseObj;
                    listdata.Name = "D" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;

                }
                else if (BaseObj is IRRectObj)
                {
                    IRRectObj obj = (IRRectObj)BaseObj;
                    listdata.Name = "R" + obj.Index.ToString();
                    listdata.Index = obj.Key;
                    listdata.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    listdata.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                    listdata.RefTemp = Common.GetTemp(obj.Tempobj.Reflec);
                    listdata.RefTempUnit = Common.TempUnit;
                    listdata.HumNum = Convert.ToInt32(obj.Tempobj.Humid);
                    listdata.Type = (int)obj.Type;
                    listdata.Emis = obj.Tempobj.Eess;
                    listdata.DistNum = Common.GetLength(obj.Tempobj.Dist);
                    listdata.DistNumUnit = Common.LengthUnit;
                   


                }

            }
        }

        #endregion
        //IR新建对象MouseUp函数
        void IrImgMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Redraws the chart for the selected row after each mouse-up on the picture, so the
            // chart reflects an object that was just moved or drawn.
            UpdataZedGraph();
        }

        /// <summary>
        /// Rewrites every row from its object's current readings, for example after the image
        /// parameters or the unit change. It does nothing while the list is unbound.
        /// </summary>
        void UpdataListViewDataAll()
        {
            if (listView1.ItemsSource != null)
            {

                ObservableCollection<ListViewData> _dataList = listView1.ItemsSource as ObservableCollection<ListViewData>;
                for (int i = 0; i < _dataList.Count; i++)
                {
                    ListViewData item = _dataList[i];
                    setListViewItem(ref item);
                }
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles the object overlays. All switches to Off, Off switches to All, and a single-type
        /// filter such as Point switches to All. The select tool is checked afterwards.
        /// </summary>
        private void btn_All_Click_1(object sender, RoutedEventArgs e)
        { 
            List<IRObjShowType> show = new List<IRObjShowType>();
            show.Add(IRObjShowType.All);
            
            if (irPic.ShowIrObjType == IRObjShowType.All)
            {
                irPic.ShowIrObjType = IRObjShowType.Off;
            }
            else if (irPic.ShowIrObjType == IRObjShowType.Off)
            {
                irPic.ShowIrObjType = IRObjShowType.All;
            }
            else
            {
                irPic.ShowIrObjType = IRObjShowType.All;
            }
            btn_Select.IsChecked = true;
            IsSaved = false;
        }

        /// <summary>
        /// If the overlays are filtered to another type or turned off, the filter switches to
        /// points; All is left alone. Then the draw mode becomes PointObj. The line, point-to-point
        /// and rectangle buttons below follow the same rule for their own types.
        /// </summary>
        private void btn_Point_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary item = irPic;
            if (item.ShowIrObjType != IRObjShowType.All && item.ShowIrObjType != IRObjShowType.Point)
            {
                item.ShowIrObjType = IRObjShowType.Point;
            }

            irPic.DrawMode = IRObjType.PointObj;
            IsSaved = false;
        }

        private void btn_Line_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary item = irPic;
            if (item.ShowIrObjType != IRObjShowType.All && item.ShowIrObjType != IRObjShowType.Line)
            {
                item.ShowIrObjType = IRObjShowType.Line;

            }

            irPic.DrawMode = IRObjType.LineObj;
            IsSaved = false;
        }

        private void btn_Diff_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary item = irPic;
            if (item.ShowIrObjType != IRObjShowType.All && item.ShowIrObjType != IRObjShowType.Diff)
            {
                item.ShowIrObjType = IRObjShowType.Diff;

            }

            irPic.DrawMode = IRObjType.PointToPointObj;
            IsSaved = false;
        }

        private void btn_Rect_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary item = irPic;
            if (item.ShowIrObjType != IRObjShowType.All && item.ShowIrObjType != IRObjShowType.RectAngle)
            {
                item.ShowIrObjType = IRObjShowType.RectAngle;

            }

            irPic.DrawMode = IRObjType.RectObj;
            IsSaved = false;
        }

        /// <summary>
        /// DrawMode NONE turns off the drawing tool set by the point, line, point-to-point and
        /// rectangle buttons.
        /// </summary>
        private void btn_Select_Click_1(object sender, RoutedEventArgs e)
        {
            IRPictureBoxLibrary irp = (IRPictureBoxLibrary)wifIR.Child;
            irp.DrawMode = IRObjType.NONE;
        }

        /// <summary>
        /// Plays the file's embedded audio. The bytes are copied into a new array, passed to
        /// Common.RaiseVolume with a factor of 5, and played through a SoundPlayer stored in
        /// Common.player, so a later play replaces it. Any exception, for example when the file has
        /// no audio, is swallowed.
        /// </summary>
        private void btn_Voice_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                long len = irPic.IRImageLibrary.AudioFile.Length;
                byte[] bytes = new byte[len];
                for (int m = 0; m < len; m++)
                    bytes[m] = irPic.IRImageLibrary.AudioFile[m];
                if (bytes != null)
                {
                    Common.RaiseVolume(bytes, bytes.Length, 5);
                    using (MemoryStream mem = new MemoryStream(bytes))
                    {
                        Common.player = new SoundPlayer(mem);
                        Common.player.Play();
                    }
                    bytes = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows the file's annotation text in a WinForms message box; the caption is the
        /// TxtAnnotation resource followed by spaces. Nothing happens when the text is null or
        /// empty.
        /// </summary>
        private void btn_Text_Click_1(object sender, RoutedEventArgs e)
        {
            string userStr = irPic.IRImageLibrary.getUserStr;
            if (userStr != "" && userStr != null)
            {
                string caption = this.FindResource("TxtAnnotation") as string;
                System.Windows.Forms.MessageBox.Show(userStr, caption + "                    ", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// After confirmation, removes every drawn object, repaints and unbinds the list, so the
        /// next drawn object starts a new collection. IsSaved is cleared whether or not the user
        /// confirms.
        /// </summary>
        private void btn_Clear_Click_1(object sender, RoutedEventArgs e)
        {
            string msg = "";
            string title = this.FindResource("MsgClear") as string;
            if (MessageBox1.Show(msg, title).Value)
            {
                IRImageView.IRPictureBoxLibrary irp = (IRImageView.IRPictureBoxLibrary)wifIR.Child;
                irp.ClearAllObj();
                irp.Refresh();
                listView1.ItemsSource = null;
            }
            IsSaved = false;
        }

        /// <summary>
        /// 点分析
        /// </summary>
        /// <param name="DataList"></param>
        public void point(ZedGraphControl zedGraphControl, List<float> DataList, int index)
        {
#region--------------------------绘制图形
            // Draws a temperature profile with circle markers: sample i goes to x = i + 1 with its
            // temperature in the display unit. Clearing GraphObjList also removes any earlier
            // cursor marker or histogram labels.
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();
            System.Drawing.Color axisColor = System.Drawing.Color.FromArgb(173, 175, 178);
            System.Drawing.Color gridColor = System.Drawing.Color.FromArgb(122, 122, 122);
            PointPairList list = new PointPairList();

            for(int i=0;i<DataList.Count;i++)
            {
                list.Add(i + 1, Common.GetTemp(DataList[i]));
            }
            
            GraphPane myPane = zedGraphControl.GraphPane;
            myPane.Chart.Fill.IsVisible = false;
            myPane.Chart.Border.IsVisible = false;
            myPane.Legend.IsVisible = false;
            myPane.XAxis.Title.FontSpec.Size = 26;
            myPane.XAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.XAxis.Title.FontSpec.IsBold = false;
            myPane.XAxis.Title.FontSpec.FontColor = axisColor;

            myPane.XAxis.Scale.FontSpec.Size =24;
            myPane.XAxis.Scale.FontSpec.FontColor = axisColor;
            myPane.XAxis.MajorTic.Color = axisColor;
            myPane.XAxis.MajorTic.IsInside = false;
            myPane.XAxis.MajorTic.IsOutside = false;
            myPane.XAxis.MajorTic.IsOpposite = false;



            // An unrecognised unit leaves the previous Y-axis title in place.
            switch (Common.TempUnit)
            {
                case "°C":
                    myPane.YAxis.Title.Text = "T[°C]";
                    break;
                case "°F":
                    myPane.YAxis.Title.Text = "T[°F]";
                    break;
                case "K":
                    myPane.YAxis.Title.Text = "T[K]";
                    break;
                default:
                    break;
            }

            myPane.YAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsInside = false;
            myPane.YAxis.MajorTic.IsOutside = false;
            myPane.YAxis.Title.FontSpec.FontColor = axisColor; 
            myPane.YAxis.Scale.FontSpec.Size = 24;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = gridColor;
            myPane.YAxis.MajorTic.Color = axisColor;
            myPane.YAxis.Title.FontSpec.Size = 26;
            myPane.YAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.YAxis.Scale.FontSpec.FontColor = axisColor;
            myPane.YAxis.Type = AxisType.Linear;

            myPane.XAxis.Type = AxisType.Text;
            myPane.Title.Text = "";
            
            // Circle symbols mark each sample; line() draws the same curve without symbols.
            LineItem myCurve = zedGraphControl.GraphPane.AddCurve("My Curve", list, System.Drawing.Color.FromArgb(196, 250, 10));

            myCurve.Symbol = new Symbol(SymbolType.Circle, System.Drawing.Color.FromArgb(196, 250, 10));
            myPane.Fill = new ZedGraph.Fill(System.Drawing.Color.Black);
            myPane.XAxis.Color = axisColor;
            myPane.YAxis.Color = axisColor;
            myPane.Border.IsVisible = true;
            myPane.XAxis.Title.IsVisible = false;
            lblAxis.Content = "Pxl";
            lblAxis.Visibility = System.Windows.Visibility.Visible;
            // AxisChange recomputes the scale ranges before the repaint. IrPic_MouseMove reads the
            // resulting YAxis.Scale.Min and Max to size its marker.
            zedGraphControl.AxisChange();
            zedGraphControl.Refresh();
#endregion
        }

        //多边形统计----LINE
        public void line(ZedGraphControl zedGraphControl, List<float> DataList, int index)
        {
            #region--------------------------绘制图形
            // Same profile as point() but without symbols; it is used for line and point-to-point
            // objects. On the Text x axis ZedGraph places the samples at ordinal positions 1, 2, 3
            // and so on, matching the i + 1 x values, and IrPic_MouseMove puts its marker at these
            // same positions.
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();
            System.Drawing.Color axisColor = System.Drawing.Color.FromArgb(173, 175, 178);
            System.Drawing.Color gridColor = System.Drawing.Color.FromArgb(122, 122, 122);
            PointPairList list = new PointPairList();
            for (int i = 0; i < DataList.Count; i++)
            {
                list.Add(i + 1, Common.GetTemp(DataList[i]));
            }

            GraphPane myPane = zedGraphControl.GraphPane;
            myPane.Chart.Fill.IsVisible = false;
            myPane.Chart.Border.IsVisible = false;

            myPane.Legend.IsVisible = false;
            myPane.XAxis.Title.FontSpec.Size = 26;
            myPane.XAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.XAxis.Title.FontSpec.IsBold= false;
            myPane.XAxis.Title.FontSpec.FontColor = axisColor;

            myPane.XAxis.Scale.FontSpec.Size = 24;
            myPane.XAxis.Scale.FontSpec.FontColor = axisColor;
            myPane.YAxis.Scale.FontSpec.Size = 24;
            myPane.XAxis.MajorTic.Color = axisColor;

            myPane.XAxis.MajorTic.IsInside =false;
            myPane.XAxis.MajorTic.IsOutside = false;
            myPane.XAxis.MajorTic.IsOpposite = false;



            switch (Common.TempUnit)
            {
                case "°C":
                    myPane.YAxis.Title.Text = "T[°C]";
                    break;
                case "°F":
                    myPane.YAxis.Title.Text = "T[°F]";
                    break;
                case "K":
                    myPane.YAxis.Title.Text = "T[K]";
                    break;
                default:
                    break;
            }

            myPane.YAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsInside = false;
            myPane.YAxis.MajorTic.IsOutside = false;

            myPane.YAxis.Title.FontSpec.FontColor = axisColor;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = gridColor;
            myPane.YAxis.MajorTic.Color = axisColor;
            myPane.YAxis.Title.FontSpec.Size = 26;
            myPane.YAxis.Title.FontSpec.IsAntiAlias = true;

            myPane.YAxis.Scale.FontSpec.FontColor =axisColor;
            myPane.YAxis.Type = AxisType.Linear;

            myPane.XAxis.Type = AxisType.Text;
            myPane.Title.Text = "";


            LineItem myCurve = zedGraphControl.GraphPane.AddCurve("My Curve", list, System.Drawing.Color.FromArgb(196, 250, 10));
            myCurve.Symbol = new Symbol(SymbolType.None, System.Drawing.Color.FromArgb(196, 250, 10));
            myPane.Fill = new ZedGraph.Fill(System.Drawing.Color.Black);
            myPane.XAxis.Color = axisColor;
            myPane.YAxis.Color = axisColor;
            myPane.Border.IsVisible = true;
            myPane.XAxis.Title.IsVisible = false;

            lblAxis.Content = "Pxl";
            lblAxis.Visibility = System.Windows.Visibility.Visible;
            zedGraphControl.AxisChange();
            zedGraphControl.Refresh();
#endregion
        }

        //矩形统计
        public void RectGraph(ZedGraphControl zedGraphControl, List<int> DataList, float maxTemp, float minTemp, int[,] colorArray, int index)
        {
            // Draws a five-bar histogram of a rectangle's raw AD values. Each pixel is counted in
            // one of five AD bins, and each bar is labelled with a temperature between the
            // rectangle's minimum and maximum. DataList must not be empty, because Max and Min
            // throw InvalidOperationException on an empty list.
            zedGraphControl.GraphPane.CurveList.Clear();
            zedGraphControl.GraphPane.GraphObjList.Clear();
            // Each series holds one point, so every bar is its own BarItem and can get its own
            // gradient fill.
            PointPairList c1 = new PointPairList();     
            PointPairList c2 = new PointPairList();
            PointPairList c3 = new PointPairList();
            PointPairList c4 = new PointPairList();
            PointPairList c5 = new PointPairList();

            // Palette rows become System.Drawing colours; FromArgb throws ArgumentException for a
            // component outside 0 to 255.
            int[,] arr = colorArray;
            List<System.Drawing.Color> listColor = new List<System.Drawing.Color>();
            for (int i = 0; i < arr.GetLength(0); i++)
            {
                listColor.Add(System.Drawing.Color.FromArgb(arr[i, 0], arr[i, 1], arr[i, 2]));
            }
            float max = maxTemp;
            float min = minTemp;
            // tempStep splits the displayed temperature range into five equal labels. adStep splits the
            // raw AD range into five integer-width bins. Because adStep uses integer division, the
            // bins can differ from the temperature labels. For example, AD values from 1000 to
            // 1012 give adStep = 2, so bins start at 1000, 1002, 1004 and 1006, and every value from
            // 1008 upward falls into g5.
            float tempStep = (max - min) / (5);
            int maxdata = DataList.Max();
            int mindata = DataList.Min();
            int adStep = (maxdata - mindata) / 5;

            int g1 = 0;
            int g2 = 0;
            int g3 = 0;
            int g4 = 0;
            int g5 = 0;
            foreach (int item in DataList)
            {
                UInt16 ad = (UInt16)item;
                // If the AD range is smaller than 5, adStep is 0, every half-open range is empty, and
                // all pixels are counted in g5.
                if (mindata <= ad && ad < (mindata + adStep))
                {
                    g1++;
                }
                else if ((mindata + adStep) <= ad && ad < (mindata + adStep * 2))
                {
                    g2++;
                }
                else if ((mindata + adStep * 2) <= ad && ad < (mindata + adStep * 3))
                {
                    g3++;
                }
                else if ((mindata + adStep * 3) <= ad && ad < (mindata + adStep * 4))
                {
                    g4++;
                }
                else
                {
                    g5++;
                }
            }
            // On the Text axis these x values do not set placement. The five single-point bars
            // share ordinal position 1, and BarType.Cluster sets them side by side.
            c1.Add(min, g1);
            c2.Add(min + tempStep, g2);
            c3.Add(min + tempStep * 2, g3);
            c4.Add(min + tempStep * 3, g4);
            c5.Add(max, g5);

            System.Drawing.Color axisColor = System.Drawing.Color.FromArgb(173, 175, 178);

            GraphPane myPane = zedGraphControl.GraphPane;

            myPane.Chart.Fill.IsVisible = false;
            myPane.Chart.Border.IsVisible = false;
            myPane.Legend.IsVisible = false;
            switch (Common.TempUnit)
            {
                case "°C":
                    myPane.XAxis.Title.Text = "T[°C]";
                    break;
                case "°F":
                    myPane.XAxis.Title.Text = "T[°F]";
                    break;
                case "K":
                    myPane.XAxis.Title.Text = "T[K]";
                    break;
                default:
                    break;
            }
            myPane.XAxis.Title.FontSpec.Size = 24;
            myPane.XAxis.Title.FontSpec.IsAntiAlias = true;
            myPane.XAxis.Title.FontSpec.IsBold = false;
            myPane.XAxis.Title.FontSpec.FontColor = axisColor;

            myPane.XAxis.MajorTic.Color = axisColor;
            myPane.YAxis.MajorTic.Color = System.Drawing.Color.Red;

            myPane.XAxis.MajorTic.IsInside = false;
            myPane.XAxis.MajorTic.IsOutside = false;
            myPane.XAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsOpposite = false;
            myPane.YAxis.MajorTic.IsInside = false;
            myPane.YAxis.MajorTic.IsOutside = false;

            myPane.YAxis.Title.IsVisible = true;
            myPane.XAxis.Scale.FontSpec.Size = 26;
            myPane.YAxis.Scale.FontSpec.Size = 26;
            myPane.YAxis.Scale.FontSpec.FontColor = axisColor;
            myPane.XAxis.Color = axisColor;
            myPane.YAxis.Color = axisColor;

            myPane.Title.Text = "  ";
            myPane.YAxis.Title.Text = "Pxl";
            myPane.YAxis.Title.FontSpec.Size = 26;
            myPane.YAxis.Title.FontSpec.FontColor = axisColor;
            myPane.YAxis.MajorGrid.IsVisible = true;
            myPane.YAxis.MajorGrid.Color = System.Drawing.Color.FromArgb(66, 65, 66);

            myPane.XAxis.Type = AxisType.Text;

            myPane.BarSettings.Type = BarType.Cluster;

            #region Add my own label
            // Five labels at x = 0.6, 0.775, 0.95, 1.125 and 1.3 in axis scale units, at y = -5
            // below the axis, sit under the clustered bars. Label i shows min + tempStep * i in
            // the display unit, so a 20 to 45 range gives labels 20.0, 25.0, 30.0, 35.0 and 40.0.
            TextObj[] txt = new TextObj[5];
            for (int i = 0; i < 5; i++)
            {
                txt[i] = new TextObj();
                txt[i].Text = Common.GetTemp(min + tempStep * i).ToString("0.0");
                txt[i].FontSpec.Size = 24;
                txt[i].FontSpec.Border.IsVisible = false;
                txt[i].FontSpec.Fill = new Fill(System.Drawing.Color.FromArgb(0, 225, 225, 225));
                txt[i].FontSpec.FontColor = axisColor;
                txt[i].Location = new Location(0.6 + i * 0.175, -5, CoordType.AxisXYScale);
                myPane.GraphObjList.Add(txt[i]);
            }
            #endregion
            string[] label = { "1", "2", "3", "4", "5" };
            myPane.XAxis.Type = AxisType.Text;
            myPane.XAxis.Scale.FontSpec.FontColor = axisColor;
            myPane.XAxis.Title.IsVisible = false;

            // Each bar is filled with a gradient of three palette entries from its own fifth of
            // the palette, for example entries 10, 21 and 43 for the first bar. ColorArray needs
            // at least 256 rows.
            BarItem myCurve = myPane.AddBar("My Curve", c1, System.Drawing.Color.Red);
            myCurve.Bar.Fill = new Fill(listColor[10], listColor[21], listColor[43]);

            BarItem myCurve2 = myPane.AddBar("My Curve2", c2, System.Drawing.Color.Red);
            myCurve2.Bar.Fill = new Fill(listColor[44], listColor[66], listColor[86]);

            BarItem myCurve3 = myPane.AddBar("My Curve3", c3, System.Drawing.Color.GreenYellow);
            myCurve3.Bar.Fill = new Fill(listColor[87], listColor[106], listColor[126]);

            BarItem myCurve4 = myPane.AddBar("My Curve4", c4, System.Drawing.Color.Gray);
            myCurve4.Bar.Fill = new Fill(listColor[127], listColor[149], listColor[169]);

            BarItem myCurve5 = myPane.AddBar("My Curve5", c5, System.Drawing.Color.Green);
            myCurve5.Bar.Fill = new Fill(listColor[170], listColor[192], listColor[255]);

            myPane.Fill = new ZedGraph.Fill(System.Drawing.Color.Black);

            // The pane's own x title is hidden, so the unit title is shown in lblAxis instead.
            lblAxis.Content = myPane.XAxis.Title.Text;
            lblAxis.Visibility = System.Windows.Visibility.Visible;
            zedGraphControl.AxisChange();
            zedGraphControl.Refresh();

        }

        private void btnColorStats_Checked(object sender, RoutedEventArgs e)
        {
            colorView1.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnColorStats_Unchecked(object sender, RoutedEventArgs e)
        {
            colorView1.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The slider is inverted: with a Maximum of 100, a value of 30 sets transparency 70.
        /// btnFusion_Checked and btnPIP_Checked apply the same inversion when they sync the slider.
        /// </summary>
        private void slider_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            irPic.IrTransparency = Convert.ToInt32(slider.Maximum - slider.Value);
        }

        /// <summary>
        /// Infrared-only mode. The page is marked unsaved only when the mode actually changes. The
        /// transparency slider is then disabled and the offset arrows hidden, since only fusion and
        /// PIP enable them; btnVisible_Checked does the same for mode 1.
        /// </summary>
        private void btnIR_Checked(object sender, RoutedEventArgs e)
        {
            if (irPic.ImageShowType != 0)
            {
                irPic.ImageShowType = 0;
                IsSaved = false;
            }
            slider.IsEnabled = false;
            StackMove.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnVisible_Checked(object sender, RoutedEventArgs e)
        {
            if (irPic.ImageShowType != 1)
            {
                irPic.ImageShowType = 1;
                IsSaved = false;
            }
            slider.IsEnabled = false;
            StackMove.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnFusion_Checked(object sender, RoutedEventArgs e)
        {
            if (irPic.ImageShowType != 3)
            {
                irPic.ImageShowType = 3;
                IsSaved = false;
            }
            // Fusion and PIP enable the transparency slider and the offset arrows. The slider is
            // first synced to the library value (inverted, as slider_ValueChanged_1 sets it).
            slider.Value = slider.Maximum - irPic.IrTransparency;
            slider.IsEnabled = true;
            StackMove.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Picture-in-picture (mode 2) syncs and enables the slider and shows the offset arrows the
        /// same way as fusion.
        /// </summary>
        private void btnPIP_Checked(object sender, RoutedEventArgs e)
        {
            if (irPic.ImageShowType != 2)
            {
                irPic.ImageShowType = 2;
                IsSaved = false;
            }
            slider.Value = slider.Maximum - irPic.IrTransparency;
            slider.IsEnabled = true;
            StackMove.Visibility = System.Windows.Visibility.Visible;
        }

        #region--------------------------进行统计-------------------------------------------
        /// <summary>
        /// Redraws the chart for the selected row. Pixel positions from getAllPoint are rounded
        /// with Convert.ToInt32, which sends halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// Point, line and point-to-point objects plot each pixel's temperature, while a rectangle
        /// plots a histogram of its raw AD values. With no selection nothing changes.
        /// </summary>
        public void UpdataZedGraph()
        {
            if (listView1.SelectedItem != null)
            {
                ListViewData lvd = (ListViewData)listView1.SelectedItem;
                IRDrawBaseObj irObj = lvd.IrDrawObj as IRDrawBaseObj;

                IRPictureBoxLibrary irp = (IRPictureBoxLibrary)wifIR.Child;
                switch (irObj.Type)
                {
                    case IRObjType.PointToPointObj:
                        zedPanel.Visibility = System.Windows.Visibility.Visible;
                        lblAxis.Visibility = System.Windows.Visibility.Visible;
                        IRPointToPointObj diffObj = irObj as IRPointToPointObj;
                        List<System.Drawing.PointF> diffPixels = diffObj.getAllPoint();
                        List<float> diffTemps = new List<float>();

                        for (int i = 0; i < diffPixels.Count; i++)
                        {
                            diffTemps.Add(irp.IRImageLibrary.getPointTemp(Convert.ToInt32(diffPixels[i].X), Convert.ToInt32(diffPixels[i].Y)));
                        }
                        line(zedGraphControl, diffTemps, irp.ListPointToPoint[0].Index);
                        break;
                    case IRObjType.PointObj:
                        zedPanel.Visibility = System.Windows.Visibility.Visible;
                        lblAxis.Visibility = System.Windows.Visibility.Visible;
                        IRPointObj pObj = irObj as IRPointObj;
                        List<System.Drawing.PointF> pointPixels = pObj.getAllPoint();
                        List<float> pointTemps = new List<float>();

                        for (int i = 0; i < pointPixels.Count; i++)
                        {
                            pointTemps.Add(irp.IRImageLibrary.getPointTemp(Convert.ToInt32(pointPixels[i].X), Convert.ToInt32(pointPixels[i].Y)));
                        }

                        point(zedGraphControl, pointTemps, irp.ListPoint[0].Index);
                        break;
                    case IRObjType.LineObj:
                        zedPanel.Visibility = System.Windows.Visibility.Visible;
                        IRLineObj lineObj = irObj as IRLineObj;
                        List<System.Drawing.PointF> linePixels = lineObj.getAllPoint();
                        List<float> lineTemps = new List<float>();

                        for (int i = 0; i < linePixels.Count; i++)
                        {
                            lineTemps.Add(irp.IRImageLibrary.getPointTemp(Convert.ToInt32(linePixels[i].X), Convert.ToInt32(linePixels[i].Y)));
                        }

                        line(zedGraphControl, lineTemps, irp.ListLine[0].Index);
                        break;
                    case IRObjType.RectObj:
                        zedPanel.Visibility = System.Windows.Visibility.Visible;

                        int[,] colorArray = irp.IRImageLibrary.ColorArray;

                        IRRectObj rectObj = irObj as IRRectObj;
                        List<System.Drawing.PointF> rectPixels = rectObj.getAllPoint();
                        List<int> adValues = new List<int>();

                        foreach (System.Drawing.PointF item in rectPixels)
                        {
                            adValues.Add(irp.IRImageLibrary.PointToAD(Convert.ToInt32(item.X), Convert.ToInt32(item.Y)));
                        }

                        // The histogram labels use the rectangle's own minimum and maximum
                        // temperatures, while the bins come from the AD values.
                        RectGraph(zedGraphControl, adValues, rectObj.Tempobj.MaxTemp, rectObj.Tempobj.MinTemp, colorArray, rectObj.Index);

                        


                        break;
                    default:
                        break;
                }

                // The selected object becomes irPic's clicked object and the picture repaints, so
                // the highlight follows the list; this happens for every selected row, including
                // types the switch does not chart.
                irp.ClickObj = irObj;
                irp.Refresh();

            }
           
        }

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdataZedGraph();
        }
        #endregion

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shared Checked handler for the palette and isotherm radio buttons, told apart by Name.
        /// The eight palette buttons set ColorType 0 to 7, hide the analysis group, uncheck
        /// chk_Analysis1 and redraw the chart. The three isotherm buttons show the group, check
        /// chk_Analysis1, select mode 0 (above), 1 (between) or 2 (below), save the current palette
        /// in ColorType and switch the image to palette 2. Every case then redraws the colour bar.
        /// </summary>
        private void btnIron_Checked(object sender, RoutedEventArgs e)
        {
            IsSaved = false;
            System.Windows.Controls.RadioButton rb = sender as System.Windows.Controls.RadioButton;
            switch (rb.Name)
            {
                case "btnIron":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 0;
                    UpdataZedGraph();
                    break;
                case "btnRainbow":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 1;
                    UpdataZedGraph();
                    break;
                case "btnGrey":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 2;
                    UpdataZedGraph();
                    break;
                case "btnGreyInverted":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 3;
                    UpdataZedGraph();
                    break;
                case "btnSepia":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 4;
                    UpdataZedGraph();
                    break;
                case "btnBlue_Red":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 5;
                    UpdataZedGraph();
                    break;
                case "btnHot_Cold":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 6;
                    UpdataZedGraph();
                    break;
                case "btnFeather":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Collapsed;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    chk_Analysis1.IsChecked = false;
                    irPic.ColorType = 7;
                    UpdataZedGraph();
                    break;
                case "btnHigh":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Visible;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    // chk_Analysis1 is checked before the mode index is set, so a Checked handler
                    // sees the previous index and only the following SelectionChanged sees the new
                    // one.
                    chk_Analysis1.IsChecked = true;
                    ColorPicker1.SelectedColor = Colors.Red;
                    cbo_Analysis1.SelectedIndex = 0;
                    ColorType = irPic.ColorType;
                    irPic.ColorType = 2;
                    break;
                case "btnBetween":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Visible;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    chk_Analysis1.IsChecked = true;
                    ColorPicker1.SelectedColor = Colors.Blue;
                    cbo_Analysis1.SelectedIndex = 1;
                    ColorType = irPic.ColorType;
                    irPic.ColorType = 2;
                    break;
                case "btnLow":
                    GrpAnalysis.Visibility = System.Windows.Visibility.Visible;
                    ImgScrroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    chk_Analysis1.IsChecked = true;
                    ColorPicker1.SelectedColor = Colors.Yellow;
                    cbo_Analysis1.SelectedIndex = 2;
                    ColorType = irPic.ColorType;
                    irPic.ColorType = 2;
                    break;
                default:
                    break;
            }
            SetLabelColorSpan();
        }

        /// <summary>
        /// Syncs the popup's radio buttons to the current state. With the isotherm off, it checks
        /// the button for irPic.ColorType; with it on, the button for the isotherm mode. Checking a
        /// button that was not already checked raises its Checked event, and btnIron_Checked marks
        /// the page unsaved whenever it runs.
        /// </summary>
        private void Popup1_Opened(object sender, EventArgs e)
        {
            if (chk_Analysis1.IsChecked == false)
            {
                switch (irPic.ColorType)
                {
                    case 0:
                        btnIron.IsChecked = true;
                        break;
                    case 1:
                        btnRainbow.IsChecked = true;
                        break;
                    case 2:
                        btnGrey.IsChecked = true;
                        break;
                    case 3:
                        btnGreyInverted.IsChecked = true;
                        break;
                    case 4:
                        btnSepia.IsChecked = true;
                        break;
                    case 5:
                        btnBlue_Red.IsChecked = true;
                        break;
                    case 6:
                        btnHot_Cold.IsChecked = true;
                        break;
                    case 7:
                        btnFeather.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (cbo_Analysis1.SelectedIndex)
                {
                    case 0:
                        btnHigh.IsChecked = true;
                        break;
                    case 1:
                        btnBetween.IsChecked = true;
                        break;
                    case 2:
                        btnLow.IsChecked = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// IsSaved becomes true only if SaveImage returns. An exception is written to the log and
        /// shown, and IsSaved is left as it was.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                irPic.SaveImage();
                IsSaved = true;
            }
            catch (Exception ex)
            {
                logging log = new logging();
                log.WriterLine(ex.Message, true);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Changing the isotherm mode re-applies the isotherm only while it is on.
        /// BtnAnalysis1_IsEnable then locks the bound that the mode does not use.
        /// </summary>
        private void cbo_Analysis1_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (chk_Analysis1.IsChecked == true)
            {
                EquAnalysisUpdata();
                BtnAnalysis1_IsEnable();
            }
        }

        /// <summary>
        /// Re-applies the isotherm without checking chk_Analysis1, so it enables slot 0 with the
        /// current bounds and colour.
        /// </summary>
        private void cboColor_Analysis1_Unchecked_1(object sender, RoutedEventArgs e)
        {
            EquAnalysisUpdata();
        }

        private void chk_Analysis1_Checked_1(object sender, RoutedEventArgs e)
        {
            EquAnalysisUpdata();
            BtnAnalysis1_IsEnable();
        }

        /// <summary>
        /// Turns slot 0 off (disabled, transparent, BETWEEN mode), keeping the current bounds, and
        /// locks both bound boxes.
        /// </summary>
        private void chk_Analysis1_Unchecked_1(object sender, RoutedEventArgs e)
        {
            colorView1.UpataEqualTemp(0, false, Common.SetTemp(minAnalysis1.Num), Common.SetTemp(maxAnalysis1.Num), Colors.Transparent, EqualTempObj.EqualMode.BETWEEN);
            minAnalysis1.IsEnabled = false;
            maxAnalysis1.IsEnabled = false;
        }

        /// <summary>
        /// Index 0 (above) pins the upper bound to the image maximum and locks it, so only the
        /// lower bound sets the threshold. Index 2 (below) pins the lower bound to the image
        /// minimum and locks it, and index 1 (between) unlocks both. Locked boxes are dimmed to 0.6
        /// opacity, and any other index changes nothing.
        /// </summary>
        void BtnAnalysis1_IsEnable()
        {
            switch (cbo_Analysis1.SelectedIndex)
            {
                case 0:
                    maxAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMaxTemp);
                    maxAnalysis1.IsEnabled = false;
                    maxAnalysis1.Opacity = 0.6;

                    minAnalysis1.IsEnabled = true;
                    minAnalysis1.Opacity = 1;
                    break;
                case 2:
                    minAnalysis1.Num = Common.GetTemp(irPic.IRImageLibrary.RectMinTemp);
                    minAnalysis1.IsEnabled = false;
                    minAnalysis1.Opacity = 0.6;

                    maxAnalysis1.IsEnabled = true;
                    maxAnalysis1.Opacity = 1;
                    break;
                case 1:
                    maxAnalysis1.IsEnabled = true;
                    maxAnalysis1.Opacity = 1;

                    minAnalysis1.IsEnabled = true;
                    minAnalysis1.Opacity = 1;
                    break;

            }
        }

        /// <summary>
        /// Keeps the upper box's minimum 0.05 above the lower value, applied in stored units
        /// through SetTemp and GetTemp. If the display and stored units agree, a lower value of
        /// 30.0 gives an upper minimum of 30.05. The isotherm is re-applied only while it is on.
        /// </summary>
        void minAnalysis1_NumChange()
        {
            maxAnalysis1.MinNum = Common.GetTemp(Common.SetTemp(minAnalysis1.Num) + 0.05f);
            if (chk_Analysis1.IsChecked == true)
            {
                EquAnalysisUpdata();
            }
        }
        /// <summary>
        /// Mirror of minAnalysis1_NumChange: the lower box's maximum stays 0.05 below the upper
        /// value.
        /// </summary>
        void maxAnalysis1_NumChange()
        {
            minAnalysis1.MaxNum = Common.GetTemp(Common.SetTemp(maxAnalysis1.Num) - 0.05f);
            if (chk_Analysis1.IsChecked == true)
            {
                EquAnalysisUpdata();
            }
        }
        /// <summary>
        /// Pushes the isotherm settings into slot 0 and enables it. The combo index picks the mode;
        /// with no selection (-1) the mode stays BETWEEN. The highlight colour is read from
        /// cboColor_Analysis1's Background, which must be a SolidColorBrush or the cast throws
        /// InvalidCastException. The bounds are converted back to stored units.
        /// </summary>
        void EquAnalysisUpdata()
        {
            EqualTempObj.EqualMode equMode = EqualTempObj.EqualMode.BETWEEN;
            switch (cbo_Analysis1.SelectedIndex)
            {
                //areas above the bandwidth
                case 0: equMode = EqualTempObj.EqualMode.UPON;
                    break;
                //areas within the bandwidth
                case 1: equMode = EqualTempObj.EqualMode.BETWEEN;
                    break;
                // areas below the bandwidth
                case 2: equMode = EqualTempObj.EqualMode.DOWN;
                    break;
            }

            var backColor=((System.Windows.Media.SolidColorBrush)cboColor_Analysis1.Background).Color;
            var highlightColor = Color.FromArgb(backColor.A,backColor.R, backColor.G, backColor.B);
            colorView1.UpataEqualTemp(0
                ,true
                , Common.SetTemp(minAnalysis1.Num)
                , Common.SetTemp(maxAnalysis1.Num)
                , highlightColor
                ,equMode);
        
        }

        /// <summary>
        /// Handles isotherm changes coming from colorView1, for slot 0 only. Comparing the boxes,
        /// in stored units, with the event's bounds decides what moved: only Temp2, only Temp1, or
        /// both. With boxes at 20 and 40 and an event of 20 and 45, the first branch sets the upper
        /// box to 45 and the lower box's maximum to 44.9. Values are compared with exact float
        /// equality, so a value that does not round-trip exactly through GetTemp and SetTemp goes
        /// to the branch that sets both.
        /// </summary>
        void colorView_onIrEqualTempUpdata(uint fileHandle, string fileName, EqualTempObj eobj)
        {
            if (eobj.Index == 0)
            {
                if (Common.SetTemp(minAnalysis1.Num) == eobj.Temp1 && Common.SetTemp(maxAnalysis1.Num) != eobj.Temp2)
                {
                    // Here the gap between the bounds is 0.1, not the 0.05 used when the boxes are
                    // edited.
                    minAnalysis1.MaxNum = Common.GetTemp(eobj.Temp2 - 0.1f);
                    maxAnalysis1.Num = Common.GetTemp(eobj.Temp2);
                }
                else if (Common.SetTemp(minAnalysis1.Num) != eobj.Temp1 && Common.SetTemp(maxAnalysis1.Num) == eobj.Temp2)
                {
                    maxAnalysis1.MinNum = Common.GetTemp(eobj.Temp1 + 0.1f);
                    minAnalysis1.Num = Common.GetTemp(eobj.Temp1);
                }
                else
                {
                    float maxtemp = eobj.Temp2;
                    minAnalysis1.Num = Common.GetTemp(eobj.Temp1);
                    minAnalysis1.MaxNum = Common.GetTemp(maxtemp - 0.1f);
                    maxAnalysis1.MinNum = Common.GetTemp(eobj.Temp1 + 0.1f);
                    maxAnalysis1.Num = Common.GetTemp(maxtemp);
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Forwards a change from a row's editor to textNumChange, passing the editor as sender so
        /// the handler can reach its row through DataContext. Nothing happens without subscribers.
        /// </summary>
        private void TextNum1_numChange(object sender)
        {

            
            if (this.textNumChange != null)
            {
                this.textNumChange(sender);
            }
          
        }

        /// <summary>
        /// Forwards a reflected-temperature editor's change to textNumReflChange in the same way.
        /// </summary>
        private void TextNumRefl_numChange(object sender)
        {
            if (this.textNumReflChange != null)
            {
                this.textNumReflChange(sender);
            }
        }

        /// <summary>
        /// Applies a row's edited values to its object: emissivity, humidity, the reflected
        /// temperature in stored units and the distance rounded to two decimals in metres. Offset
        /// and environment temperature keep the object's own values. setObjParameter recomputes the
        /// object's readings, which are copied back into the row's three temperature strings. Types
        /// outside the four cases are not updated but still mark the page unsaved.
        /// </summary>
        void PageImg_textNumReflChange(object sender)
        {
            ListViewData lvd = (sender as FrameworkElement).DataContext as ListViewData;
            IRDrawBaseObj obj = lvd.IrDrawObj as IRDrawBaseObj;
            if (obj != null)
            {
                if (lvd != null)
                {
                    switch (obj.Type)
                    {
                        case IRObjType.PointObj:
                            IRPointObj pointObj = obj as IRPointObj;
                            float pointOffset = pointObj.Tempobj.Offset;
                            float pointReflec = Common.SetTemp(lvd.RefTemp);
                            // Same distance rounding and unit conversion as
                            // TextNumEmiss_numChange.
                            float pointDist = Common.GetLength(float.Parse((lvd.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                            float pointHumid = lvd.HumNum;
                            float pointEnv = pointObj.Tempobj.Env;
                            irPic.setObjParameter(obj, lvd.Emis, pointDist, pointOffset, pointEnv, pointHumid, pointReflec);
                            lvd.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            break;
                        case IRObjType.LineObj:
                            IRLineObj lineObj = obj as IRLineObj;
                            float lineOffset = lineObj.Tempobj.Offset;
                            float lineReflec = Common.SetTemp(lvd.RefTemp);
                            float lineDist = Common.GetLength(float.Parse((lvd.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                            float lineHumid = lvd.HumNum;
                            float lineEnv = lineObj.Tempobj.Env;
                            irPic.setObjParameter(obj, lvd.Emis, lineDist, lineOffset, lineEnv, lineHumid, lineReflec);
                            lvd.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            break;
                        case IRObjType.RectObj:
                            IRRectObj rectObj = obj as IRRectObj;
                            float rectOffset = rectObj.Tempobj.Offset;
                            float rectReflec = Common.SetTemp(lvd.RefTemp);
                            float rectDist = Common.GetLength(float.Parse((lvd.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                            float rectHumid = lvd.HumNum;
                            float rectEnv = rectObj.Tempobj.Env;
                            irPic.setObjParameter(obj, lvd.Emis, rectDist, rectOffset, rectEnv, rectHumid, rectReflec);
                            lvd.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            break;
                        case IRObjType.PointToPointObj:
                            IRPointToPointObj diffObj = obj as IRPointToPointObj;
                            float diffOffset = diffObj.Tempobj.Offset;
                            float diffReflec = Common.SetTemp(lvd.RefTemp);
                            float diffDist = Common.GetLength(float.Parse((lvd.DistNum + 0.0001f).ToString("F2")), Common.LengthUnit, "m");
                            float diffHumid = lvd.HumNum;
                            float diffEnv = diffObj.Tempobj.Env;
                            irPic.setObjParameter(obj, lvd.Emis, diffDist, diffOffset, diffEnv, diffHumid, diffReflec);
                            lvd.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                            lvd.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                            break;
                        default:
                            break;
                    }
                }
                IsSaved = false;
            }
        }



        /// <summary>
        /// Pressing an editor inside a row selects that row first, so the chart and the highlighted
        /// object follow it. A sender that is not an LsvTextNum, or a DataContext that is not a
        /// ListViewData, throws, and the exception is ignored.
        /// </summary>
        void TextNum1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewData item = (ListViewData)(sender as LsvTextNum).DataContext;
                listView1.SelectedItem = item;
            }
            catch { }
        }

        /// <summary>
        /// Same update as PageImg_textNumReflChange but with no type switch: offset and environment
        /// temperature are read through the base object's Tempobj, so it covers every object type.
        /// </summary>
        void PageImg_textNumChange(object sender)
        {
            ListViewData lvd = (sender as FrameworkElement).DataContext as ListViewData;
            
            IRDrawBaseObj obj = lvd.IrDrawObj as IRDrawBaseObj;
            if (obj != null)
            {
                if (lvd != null)
                {
                    float offset = obj.Tempobj.Offset;
                    float reflec = Common.SetTemp(lvd.RefTemp);
                    float dist = Common.GetLength(float.Parse((lvd.DistNum+0.0001f).ToString("F2")), Common.LengthUnit, "m");
                    float env = obj.Tempobj.Env;
                    float humid=lvd.HumNum;
                    float emiss=lvd.Emis;
                    irPic.setObjParameter(obj, emiss, dist, offset, env, humid, reflec);
                    lvd.AvgTemp = Common.GetTemp(obj.Tempobj.AvgTemp).ToString("0.0") + Common.TempUnit;
                    lvd.MaxTemp = Common.GetTemp(obj.Tempobj.MaxTemp).ToString("0.0") + Common.TempUnit;
                    lvd.MinTemp = Common.GetTemp(obj.Tempobj.MinTemp).ToString("0.0") + Common.TempUnit;
                }
                IsSaved = false;
            }
        }

        /// <summary>
        /// Returns the image to the library's default level and span, and the range slider to its
        /// full range. Nothing happens while either baseline value is exactly 0, for example when
        /// the image minimum was 0.0.
        /// </summary>
        private void btn_Auto_Click(object sender, RoutedEventArgs e)
        {
            if (bakMinLevenSpan != 0 && bakMaxLevenSpan != 0)
            {
                rangeSlider.LowerValue = 0;
                rangeSlider.UpperValue = 100;
                irPic.IRImageLibrary.DefaultLevel_Span();
            }
        }


        /// <summary>
        /// Maps the slider's 0–100 positions onto the baseline range and applies the result as the
        /// level/span window. With a baseline of 20 to 70, positions 10 and 80 give 25 to 60. Equal
        /// positions would give a zero-width window, so the maximum is raised by 0.1. The min/max
        /// labels and the colour bar follow.
        /// </summary>
        private void rangeSlider_ValueRouted(object sender, RoutedEventArgs e)
        {
            RangeSlider range = sender as RangeSlider;
            double tempSpan = (bakMaxLevenSpan - bakMinLevenSpan);
            double tempMin = bakMinLevenSpan + tempSpan * range.LowerValue / 100;
            double tempMax = bakMinLevenSpan + tempSpan * range.UpperValue / 100;
            if (tempMin == tempMax)
            {
                tempMax = tempMax + 0.1;
            }
            irPic.IRImageLibrary.SetLevel_Span((float)tempMin, (float)tempMax);
            lblMin.Content = Common.GetTemp((float)tempMin).ToString("F1") + Common.TempUnit;
            lblMax.Content = Common.GetTemp((float)tempMax).ToString("F1") + Common.TempUnit;
            SetLabelColorSpan();
        }

        /// <summary>
        /// The four arrows shift the IR layer by one unit; up decreases Y and left decreases X.
        /// They are shown only in fusion and PIP modes.
        /// </summary>
        private void btnUP_Click(object sender, RoutedEventArgs e)
        {
            irPic.IRUserOffsetY = irPic.IRUserOffsetY - 1;
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {

            irPic.IRUserOffsetY = irPic.IRUserOffsetY + 1;
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {

            irPic.IRUserOffsetX = irPic.IRUserOffsetX - 1;
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            irPic.IRUserOffsetX = irPic.IRUserOffsetX + 1;
        }


        /// <summary>
        /// Row restore button. The row is selected first, letting listView1_SelectionChanged,
        /// through UpdataZedGraph, make its object irPic's clicked object before ClickObj is read.
        /// Only the loaded emissivity is passed to the object. The row's fields get the loaded
        /// values, with humidity multiplied by 100 and rounded, so 0.45 shows as 45.
        /// </summary>
        private void btnRestore_Click_1(object sender, RoutedEventArgs e)
        {
            ListViewData lvd = ((System.Windows.Controls.Button)(sender)).DataContext as ListViewData;

            listView1.SelectedItem = lvd;
            IRDrawBaseObj BaseObj = irPic.ClickObj;
            if (BaseObj != null)
            {
                if (lvd != null)
                {
                    this.irPic.setClickObjParameter(Back_IRPara.Emiss);
                    lvd.Emis = Back_IRPara.Emiss;
                    lvd.RefTemp = Common.GetTemp(Back_IRPara.Reflec);
                    lvd.HumNum = Convert.ToInt32(Back_IRPara.Humid * 100);
                    lvd.DistNum = Common.GetLength(Back_IRPara.Dist);
                }
            }
            IsSaved = false;
        }

        /// <summary>
        /// While the picture host has focus, the arrow keys move the selected object one unit in
        /// that direction, and focus is then given back to the host.
        /// </summary>
        void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (wifIR.IsFocused)
            {
                switch (e.Key)
                {
                    case System.Windows.Input.Key.Left:
                        irPic.updataSelectObjPos(-1, 0);
                        break;
                    case System.Windows.Input.Key.Up:
                        irPic.updataSelectObjPos(0, -1);
                        break;
                    case System.Windows.Input.Key.Right:
                        irPic.updataSelectObjPos(1, 0);
                        break;
                    case System.Windows.Input.Key.Down:
                        irPic.updataSelectObjPos(0, 1);
                        break;
                    default:
                        break;
                }
                wifIR.Focus();
            }
        }

        private void Page_PreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Places a red marker on the line profile at the sample nearest the mouse. It runs only
        /// when the selected row is a line and the left button is not held. Mouse coordinates are
        /// mapped from control pixels to image pixels on the basis that the image is scaled to fit
        /// with its aspect kept and is centred along the axis with spare room.
        /// </summary>
        void IrPic_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (listView1.SelectedItem != null && e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                ListViewData lvd = (ListViewData)listView1.SelectedItem;
                IRDrawBaseObj irObj = lvd.IrDrawObj as IRDrawBaseObj;
                if (irObj.Type == IRObjType.LineObj)
                {
                    double zoomWidth = irPic.Width * 1.0 / irPic.IRImageLibrary.FilePara.IR_Width;
                    double zoomHeight = irPic.Height * 1.0 / irPic.IRImageLibrary.FilePara.IR_Height;

                    double marginY = 0;
                    double marginX = 0;
                    // Example: an 800x400 control and a 320x240 image give zooms of 2.5 and 1.667.
                    // The smaller zoom is used for both axes, and marginX = (800 - 320 * 1.667) /
                    // 2 = 133.3. A mouse at (300, 200) then maps to image point (100, 120).
                    if (zoomWidth > zoomHeight)
                    {
                        marginX = (irPic.Width - irPic.IRImageLibrary.FilePara.IR_Width * zoomHeight) / 2;
                        zoomWidth = zoomHeight;
                    }
                    else
                    {
                        marginY = (irPic.Height - irPic.IRImageLibrary.FilePara.IR_Height * zoomWidth) / 2;
                        zoomHeight = zoomWidth;
                    }

                    double imgX = ((e.X - marginX) / zoomWidth);
                    double imgY = ((e.Y - marginY) / zoomHeight);

                    // The marker moves only for mouse positions that the line object reports as
                    // lying on it.
                    if (irObj.isContainsPoint((float)imgX, (float)imgY))
                    {
                        List<System.Drawing.PointF> points = irObj.getAllPoint();
                        int minIndex = -1;
                        // Linear search for the nearest sample by Euclidean distance; 65535 is the
                        // starting distance, so any sample closer than that wins. With no samples,
                        // minIndex stays -1 and the marker goes to x = 0.
                        double minDistance = 65535.0;

                        for (int i = 0; i < points.Count; i++)
                        {
                            double sampleDistance = Math.Sqrt(Math.Pow(points[i].X - imgX, 2) + Math.Pow(points[i].Y - imgY, 2));
                            if (sampleDistance < minDistance)
                            {
                                minIndex = i;
                                minDistance = sampleDistance;
                            }
                        }

                        System.Drawing.Color markerColor = System.Drawing.Color.Red;
                        // BoxObj takes x, the top y, the width and the height in axis units. x is
                        // minIndex + 1 to match the ordinal positions used by line(); the top is
                        // the Y scale maximum and the height spans the whole scale, and a width of
                        // 1e-3 makes a thin vertical bar. Clearing GraphObjList first removes the
                        // previous marker.
                        BoxObj cursorBox = new BoxObj(minIndex+1, zedGraphControl.GraphPane.YAxis.Scale.Max,1e-3, zedGraphControl.GraphPane.YAxis.Scale.Max - zedGraphControl.GraphPane.YAxis.Scale.Min, markerColor, markerColor);
                        cursorBox.Fill = new Fill(markerColor);
                        cursorBox.ZOrder = ZOrder.F_BehindGrid;
                        zedGraphControl.GraphPane.GraphObjList.Clear();
                        zedGraphControl.GraphPane.GraphObjList.Add(cursorBox);
                        zedGraphControl.Refresh();
                    }

                }
            }
        }

        /// <summary>
        /// Finds the MainWindow that hosts the page by walking up the visual tree, and asks it to
        /// close the image page through PageImageClose.
        /// </summary>
        private void BtnCloseImg_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window=null;
            DependencyObject d = VisualTreeHelper.GetParent(this);
            while (!(d is MainWindow) && d != null)
            {
                d = VisualTreeHelper.GetParent(d);
            }
            window = d as MainWindow;
            window.PageImageClose();
        }
    }
}
