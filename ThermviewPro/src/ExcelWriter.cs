/*
 * Builds a multi-sheet .xlsx report with NPOI from the report pages held by the main window, and
 * writes it to a chosen path. CreatExcel drives the whole export: it first lays out a cover sheet
 * from the first page's designer canvas, then adds one sheet per remaining image. On each page
 * sheet it calls the insert methods in a fixed order: images, info table, comment, then
 * measurement table. Those methods share the current sheet, the three cell styles and the RowCount
 * cursor; each starts at RowCount and leaves it past its own trailing blank row, so they only work
 * in the order CreatExcel sets up. Label text comes from the static string fields, and progress
 * goes out through progressDelegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IRImageView;
using NPOI;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace ThermviewPro
{
    /// <summary>
    /// 导出Excle文件
    /// </summary>
    public class ExcelWriter
    {
        /// <summary>
        /// Progress callback, called with the number of sheets finished so far (cover included) and
        /// the entry count of lstImgList, which also counts the cover. CreatExcel calls it on the
        /// dispatcher thread for the cover and for each page, and on the calling thread at the end
        /// or on failure.
        /// </summary>
        public delegate void ProgressDelegate(int currentPage, int countPage);
        
        /// <summary>
        /// excel表格列宽
        /// </summary>
        private float[] arrColWidth = new[]
                                {
                                    8.00f,7.125f,7.125f,14.25f, 7.125f, 7.125f, 10.00f,
                                    7.125f,7.125f,10.00f, 10.00f
                                };
        /// <summary>
        /// 行高
        /// </summary>
        private float RowHeight = 14.25F;
        /// <summary>
        /// pictureBox控件
        /// </summary>
        public IRPictureBoxLibrary irbox;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path;

        /// <summary>
        /// 文件名
        /// </summary>
        public static string strFileName = "";
        /// <summary>
        /// 保存文件日期
        /// </summary>
        public static string strSaveDate = "";
        /// <summary>
        /// 保存文件时间
        /// </summary>
        public static string strSaveHour = "";
        /// <summary>
        /// 最大温度
        /// </summary>
        public static string strMaxTemp = "";
        /// <summary>
        /// 最小温度
        /// </summary>
        public static string strMinTemp = "";
        /// <summary>
        /// 发射率
        /// </summary>
        public static string strEmis = "";
        /// <summary>
        /// 大气温度
        /// </summary>
        public static string strAmbient = "";
        /// <summary>
        /// 反射温度
        /// </summary>
        public static string strRefTemp = "";
        /// <summary>
        /// 相对湿度
        /// </summary>
        public static string strHum = "";
        /// <summary>
        /// 目标距离
        /// </summary>
        public static string strDistance = "";
        /// <summary>
        /// 编号
        /// </summary>
        public static string strNo = "";
        /// <summary>
        /// 平均温度
        /// </summary>
        public static string strAvgTemp = "";
        /// <summary>
        /// 批注
        /// </summary>
        public static string strComment = "";
        /// <summary>
        /// 封面
        /// </summary>
        public static string strCover = "";

        /// <summary>
        /// 目标距离修正
        /// </summary>
        private IRMeterLibrary.IR160struct._IR_Para_Setup IRHeaderDistancePatch;
        /// <summary>
        /// Header of the image currently open, captured per page in CreatExcel. InsertTableInfo
        /// reads Emiss, Env, Ref_Temp and Humid from it, so it must be refreshed before that call;
        /// the distance shown beside them comes from IRHeaderDistancePatch instead.
        /// </summary>
        private IRMeterLibrary.IR160struct.IR_Header_t IRHeader;
        /// <summary>
        /// File parameters of the current image. Only Save_Time is read, by InsertTableInfo, to
        /// fill the save date and save time rows.
        /// </summary>
        private IRMeterLibrary.IR160struct.File_Para_t FilePara;
        /// <summary>
        /// NOPI相关属性
        /// </summary>
        private IWorkbook workbook;
        /// <summary>
        /// Sheet that every insert method writes to. CreatExcel replaces it with a fresh sheet for
        /// the cover and for each page, so the inserts always target the newest sheet.
        /// </summary>
        private ISheet sheet;
        /// <summary>
        /// Index of the next free row on the current sheet. It is reset to 0 per page, and every
        /// insert method creates its rows starting here and advances it; e.g. InsertTableInfo
        /// started at 4 fills rows 4 to 8, blanks row 9 and leaves it at 10.
        /// </summary>
        private int RowCount;
        /// <summary>
        /// Bordered, centred 10 pt style for value cells. It is also pre-applied to every cell of a
        /// table row, so merged ranges get borders on all their cells.
        /// </summary>
        private ICellStyle centerStyle;
        /// <summary>
        /// Same layout as centerStyle plus a solid 25% grey fill; used for every label cell.
        /// </summary>
        private ICellStyle centerGrey;
        /// <summary>
        /// Unbordered, left-aligned 10 pt style, used only for the comment text beside its grey
        /// label.
        /// </summary>
        private ICellStyle leftStyle;
        /// <summary>
        /// 进度回调
        /// </summary>
        public ProgressDelegate progressDelegate;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExcelWriter()
        {
            
        }

        /// <summary>
        /// NOPI插件导出excle
        /// </summary>
        public void CreatExcel(MainWindow mainWindow,string SavePath)
        {
            // Declared outside the try so the finally block can close it whichever step fails.
            FileStream fileStream = null;
            try
            {
                // FileMode.Create makes the file, or empties an existing one, before any sheet is
                // built. The workbook itself stays in memory until Write near the end.
                fileStream = new FileStream(SavePath, FileMode.Create);

                workbook = new XSSFWorkbook();
                // The core and extended document properties are reached through the XSSF-specific
                // API, which is why the workbook is cast back from IWorkbook.
                POIXMLProperties xmlProps = ((XSSFWorkbook)workbook).GetProperties();

                CoreProperties coreProps = xmlProps.CoreProperties;
                // The creator property here and the extended Application property below are both
                // overwritten with the given strings.
                coreProps.Creator = "";

                var extendedProps = xmlProps.ExtendedProperties.props.AddNewProperties();
                extendedProps.Application = "";

                #region 样式
                // The three styles are created once per workbook and shared by every sheet. Each
                // gets its own 10 pt font object, so changing one style's font leaves the others
                // alone.
                leftStyle = workbook.CreateCellStyle();
                //水平对齐
                leftStyle.Alignment = HorizontalAlignment.Left;
                //垂直对齐
                leftStyle.VerticalAlignment = VerticalAlignment.Center;
                //字体
                var leftFont = workbook.CreateFont();
                leftFont.FontHeightInPoints = 10;
                leftStyle.SetFont(leftFont);
                
                #region 样式
                centerStyle = workbook.CreateCellStyle();
                //水平对齐
                centerStyle.Alignment = HorizontalAlignment.Center;
                //垂直对齐
                centerStyle.VerticalAlignment = VerticalAlignment.Center;
                //描边
                centerStyle.BorderBottom = BorderStyle.Thin;
                centerStyle.BorderLeft = BorderStyle.Thin;
                centerStyle.BorderRight = BorderStyle.Thin;
                centerStyle.BorderTop = BorderStyle.Thin;
                //字体
                var centerFont = workbook.CreateFont();
                centerFont.FontHeightInPoints = 10;
                centerStyle.SetFont(centerFont);
                #endregion

                #region 样式
                // Same alignment and borders as centerStyle; only the grey fill below differs.
                centerGrey = workbook.CreateCellStyle();
                //水平对齐
                centerGrey.Alignment = HorizontalAlignment.Center;
                //垂直对齐
                centerGrey.VerticalAlignment = VerticalAlignment.Center;
                //描边
                centerGrey.BorderBottom = BorderStyle.Thin;
                centerGrey.BorderLeft = BorderStyle.Thin;
                centerGrey.BorderRight = BorderStyle.Thin;
                centerGrey.BorderTop = BorderStyle.Thin;
                //颜色
                centerGrey.FillForegroundColor = IndexedColors.Grey25Percent.Index;
                centerGrey.FillPattern = FillPattern.SolidForeground;
                //字体
                var greyFont = workbook.CreateFont();
                greyFont.FontHeightInPoints = 10;
                centerGrey.SetFont(greyFont);
                #endregion
                #endregion

                // Invoke runs the block synchronously on the window's dispatcher thread, which WPF
                // requires for reading the designer controls, their sizes and their checkbox
                // states. The calling thread waits until the cover sheet is finished.
                mainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            // Entry 0 of lstImgList is always treated as the cover. Its content is
                            // cast to PageCover, and each designer component is copied into a
                            // PDFCover collection as plain position, size and content data.
                            PageCover pc = mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[0]] as PageCover;
                            PDFCover pdfcover = new PDFCover();
                            foreach (WPFDesigner.DesignerComponent dc in pc.designer)
                            {
                                object content = dc.Content;
                                Type contentType = content.GetType();
                                // This is an exact type comparison, so subclasses of Image or
                                // TextBox are skipped, and components of any other type add
                                // nothing.
                                if (contentType == typeof(System.Windows.Controls.Image))
                                {
                                    ImageObj imgobj = new ImageObj();
                                    System.Windows.Controls.Image img = content as System.Windows.Controls.Image;
                                    // Position comes from the Canvas attached properties and size
                                    // from the rendered ActualWidth and ActualHeight. InsertImage
                                    // and InsertText later map these canvas units onto columns and
                                    // rows.
                                    imgobj.X = (double)img.GetValue(System.Windows.Controls.Canvas.LeftProperty);
                                    imgobj.Y = (double)img.GetValue(System.Windows.Controls.Canvas.TopProperty);
                                    imgobj.Height = img.ActualHeight;
                                    imgobj.Width = img.ActualWidth;
                                    imgobj.Image = (System.Drawing.Bitmap)Common.ImageSourceToImage(img.Source);
                                    pdfcover.ObjCollect.Add(imgobj);
                                }
                                if (contentType == typeof(System.Windows.Controls.TextBox))
                                {
                                    TextBoxObj tbox = new TextBoxObj();
                                    System.Windows.Controls.TextBox txt = content as System.Windows.Controls.TextBox;
                                    tbox.X = System.Windows.Controls.Canvas.GetLeft(txt);
                                    tbox.Y = System.Windows.Controls.Canvas.GetTop(txt);
                                    tbox.Width = txt.ActualWidth;
                                    tbox.Height = txt.ActualHeight;
                                    tbox.Text = txt.Text;
                                    tbox.FontSize = txt.FontSize;
                                    tbox.FontName = txt.FontFamily.ToString();
                                    // The WPF alignment enums are stored as integers. For the
                                    // horizontal one, Left, Center, Right and Stretch become 0 to
                                    // 3, and InsertText only handles 0 to 2.
                                    tbox.VerticalAlignment = (int)txt.VerticalContentAlignment;
                                    tbox.HorizontalAlignment = (int)txt.HorizontalContentAlignment;
                                    if (txt.FontWeight == System.Windows.FontWeights.Bold)
                                        tbox.IsBold = true;
                                    if (txt.FontStyle == System.Windows.FontStyles.Italic)
                                        tbox.IsItalic = true;
                                    // Only an underline decoration sets a flag; overline,
                                    // strikethrough and baseline decorations are ignored.
                                    foreach (System.Windows.TextDecoration td in txt.TextDecorations)
                                    {
                                        switch (td.Location)
                                        {
                                            case System.Windows.TextDecorationLocation.Underline:
                                                tbox.IsUnderLine = true;
                                                break;
                                        }
                                    }
                                    pdfcover.ObjCollect.Add(tbox);
                                }
                            }

                            // The cover is the first sheet created, so index 0 renames it. The
                            // later page sheets keep the names NPOI assigns.
                            sheet = workbook.CreateSheet();
                            workbook.SetSheetName(0, strCover);
                            // Objects are placed in the order they were collected, which follows
                            // the designer's component order.
                            foreach (Object obj in pdfcover.ObjCollect)
                            {
                                if (obj.GetType() == typeof(ImageObj))
                                {
                                    ImageObj tempImageObj = obj as ImageObj;
                                    InsertImage(tempImageObj.Image, (int)tempImageObj.Width, (int)tempImageObj.Height, (int)tempImageObj.X, (int)tempImageObj.Y);
                                }
                                if (obj.GetType() == typeof(TextBoxObj))
                                {
                                    TextBoxObj tempTextObj = obj as TextBoxObj;
                                    InsertText(tempTextObj, (int)tempTextObj.Width, (int)tempTextObj.Height, (int)tempTextObj.X, (int)tempTextObj.Y);
                                }
                            }

                            // Reports one finished sheet out of the total entry count.
                            if (progressDelegate != null)
                            {
                                progressDelegate(1, mainWindow.pagelist.lstImgList.Count);
                            }
                        }));
                // Counts finished sheets for progress reporting, cover included. The cover is sheet
                // 1, so the first image page (index 1 in lstImgList) is sheet 2.
                int pageNum = 2;//1--封面；1以上--其他
                // Starts at 1 because entry 0 was used for the cover; each remaining entry becomes
                // its own sheet.
                for (int i = 1; i < mainWindow.pagelist.lstImgList.Count; i++)
                {
                    // RowCount is shared by all insert methods, so it must restart at 0 before the
                    // new sheet's rows are built.
                    RowCount = 0;

                    mainWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            PageRpt2 pg = null;
                            string path = mainWindow.pagelist.lstImgList[i].Path;
                            // A new 600 by 600 picture box is opened for each image. The insert
                            // methods below read the drawn image, the temperatures and the
                            // measurement objects from this irbox field, so it has to be set
                            // before they run and closed only after the last of them.
                            irbox = new IRPictureBoxLibrary();
                            irbox.Width = 600;
                            irbox.Height = 600;
                            irbox.PenLineWidth = 2;
                            irbox.OpenImage(path);
                            irbox.ShowIrObjType = IRObjShowType.OnlyShowTemp;
                            irbox.ImageShowType=0;
                            // Reuses the page object the user already opened, so its checkbox
                            // choices apply. Otherwise a fresh PageRpt2 is built for the file,
                            // with whatever checkbox states it starts with.
                            if (mainWindow.pagelist.PageContentList.ContainsKey(mainWindow.pagelist.lstImgList[i]))
                            {
                                pg = mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[i]] as PageRpt2;
                            }
                            else
                            {
                                pg = new PageRpt2(mainWindow.pagelist.lstImgList[i].Path, irbox);
                            }

                            // These are captured into fields because InsertTableInfo reads them
                            // there rather than from the picture box.
                            IRHeaderDistancePatch = irbox.IRImageLibrary.IrParaSetupAll();
                            IRHeader = irbox.IRImageLibrary.IRHeader;
                            FilePara = irbox.IRImageLibrary.FilePara;
                            sheet = workbook.CreateSheet();
                            for (int j = 0; j < arrColWidth.Length; j++)
                            {
                                // SetColumnWidth takes units of 1/256 of a character. E.g. the
                                // first column gives (8.00 + 0.63) * 256 = 2209.28, truncated to
                                // 2209. Widths are set only on page sheets, not on the cover.
                                sheet.SetColumnWidth(j, (int)((arrColWidth[j] + 0.63) * 256));
                            }

                            // Rows 0 and 1 are left blank at the top, and RowCount ends at 2,
                            // where the picture row goes.
                            IRow row1 = sheet.CreateRow(RowCount++);
                            row1.HeightInPoints = RowHeight;
                            IRow row2 = sheet.CreateRow(RowCount++);
                            row2.HeightInPoints = RowHeight;

                            // IsChecked is a nullable bool, so comparing with true treats both
                            // unchecked and indeterminate as off.
                            bool showIR = false, showVis = false;
                            if (pg.chk_IR.IsChecked == true)
                            {
                                showIR = true;
                            }
                            if (pg.chk_VL.IsChecked == true)
                            {
                                showVis = true;
                            }

                            // Sections are written top to bottom in this order. Each one starts at
                            // RowCount and leaves it just below its own trailing blank row.
                            InsertImage(showIR, showVis);
                            if (pg.chk_INF.IsChecked == true)
                            {
                                // The path is passed only so the info table can show the file
                                // name.
                                InsertTableInfo(path);
                            }
                            if (pg.chk_Comment.IsChecked == true)
                            {
                                string commentText = "";
                                // Every designer component named PART_COMMENT contributes.
                                // commentText keeps growing across matches, so a second match
                                // writes a row holding both texts joined with no separator.
                                foreach (WPFDesigner.DesignerComponent dc in pg.designer)
                                {
                                    object content = dc.Content;
                                    if ((content as System.Windows.FrameworkElement).Name == "PART_COMMENT")
                                    {
                                        CommentControl commentControl = content as CommentControl;
                                        commentText += commentControl.txtComment.Text.Trim();
                                        
                                        // Runs once per matching control, each time adding a label
                                        // row and a blank row.
                                        InsertComment(commentText);
                                    }
                                }
                            }
                            if (pg.chk_Data.IsChecked == true)
                            {
                                InsertTableObject();
                            }
                            // Reported while still on the dispatcher thread, after every section
                            // of this sheet is built.
                            if (progressDelegate != null)
                            {
                                progressDelegate(pageNum, mainWindow.pagelist.lstImgList.Count);
                            }
                            // Closes the image only after every section has read from irbox. The
                            // field still refers to the closed box until the next page replaces
                            // it.
                            irbox.CloseImage();
                        }));

                    //大点的文件耗时较长
                    Thread.Sleep(10);
                    // Stays at i + 1, so the progress count for this sheet is the number of sheets
                    // finished so far, cover included.
                    pageNum++;
                }

                // Everything is serialised to the stream in one pass here; nothing reaches the
                // file before this call.
                workbook.Write(fileStream);
                if (progressDelegate != null)
                {
                    // The final report passes the total for both values. This repeats the last
                    // page's count, because pageNum reached the total on the last iteration.
                    progressDelegate(mainWindow.pagelist.lstImgList.Count, mainWindow.pagelist.lstImgList.Count);
                }
                fileStream.Close();

            }
            catch (System.Exception ex)
            {
                // On any failure the listener still receives a completed count before the message
                // is shown. The file created above is left on disk.
                if (progressDelegate != null)
                {
                    progressDelegate(mainWindow.pagelist.lstImgList.Count, mainWindow.pagelist.lstImgList.Count);
                }
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                // This covers the failure path. On success the stream was already closed in the
                // try, and closing a closed FileStream again has no effect.
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Puts the infrared and visible images side by side in one 200 pt row: infrared anchored
        /// over columns 0 to 5, visible over columns 6 to 11. If neither is wanted, nothing is
        /// written and RowCount is unchanged; otherwise RowCount advances by two, for the picture
        /// row and a blank spacer row.
        /// </summary>
        public void InsertImage(bool showIR, bool showVis)
        {
            int emuTo100 = 14300;
            // Both bitmaps are fetched up front, whether or not their side is shown.
            var irBitmap = irbox.GetIRDrawImage();
            var visBitmap = irbox.VisibleImage;
            IRow rowpic = null;
            // Non-short-circuit OR. The two merged regions are added once for the shared row,
            // whichever image is shown.
            if (showIR | showVis)
            {
                rowpic = sheet.CreateRow(RowCount);
                rowpic.HeightInPoints = 200;
                sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 5));
                sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 11));
            }
            if (showIR)
            {
                byte[] bytes = ImageToByte(irBitmap);
                int pictureIdx = workbook.AddPicture(bytes, PictureType.JPEG);
                var patriarch = sheet.CreateDrawingPatriarch();
                // Anchors from column 0 of the picture row to column 5 of the next row, with 9 *
                // 14300 = 128700 as both start offsets. Resize keeps this top-left corner and sets
                // the far corner from the image's own size times the given scales.
                var anchor = patriarch.CreateAnchor(9 * emuTo100, 9 * emuTo100, 0, 0, 0, RowCount, 5, RowCount + 1);
                anchor.AnchorType = AnchorType.MoveDontResize;
                var pic = patriarch.CreatePicture(anchor, pictureIdx);

                // The width scale compares the bitmap's aspect ratio with 560/401 ≈ 1.3965. E.g. a
                // 640 x 480 bitmap gives 1.3333 / 1.3965 ≈ 0.955, so the picture is narrowed to
                // about 95% of its natural width while its height keeps scale 1.
                double rate = (irBitmap.Width * 1d / irBitmap.Height) / (560d / 401d);
                pic.Resize(rate, 1);
            }
            if (showVis)
            {
                byte[] byteVis = null;
                // The visible image can be absent; then no picture is added and the right-hand
                // merged cell stays empty.
                if (irbox.VisibleImage != null)
                {
                    byteVis = ImageToByte(visBitmap);
                }
                int pictureIdxVis = 0;
                //增加图片
                if (byteVis != null)
                {
                    pictureIdxVis = workbook.AddPicture(byteVis, PictureType.JPEG);
                    var patriarchVis = sheet.CreateDrawingPatriarch();
                    // Starts at the left edge of column 6 (x offset 0) with the same 128700 y
                    // offset as the infrared picture, so both tops line up.
                    var anchorVis = patriarchVis.CreateAnchor(0, 9 * emuTo100, 0, 0, 6, RowCount, 11, RowCount + 1);
                    anchorVis.AnchorType = AnchorType.MoveAndResize;
                    var picVis = patriarchVis.CreatePicture(anchorVis, pictureIdxVis);

                    // Same aspect correction as the infrared picture, but against 587/401 ≈
                    // 1.4638; e.g. 640 x 480 gives 1.3333 / 1.4638 ≈ 0.911.
                    double rate = (visBitmap.Width * 1d / visBitmap.Height) / (587d / 401d);
                    picVis.Resize(rate, 1);
                }
            }
            if (showIR | showVis)
            {
                // Skips past the picture row, then adds a blank spacer row, so RowCount ends two
                // below where it started.
                RowCount++;
                IRow row1 = sheet.CreateRow(RowCount++);
                row1.HeightInPoints = RowHeight;
            }
        }

        /// <summary>
        /// Places a cover bitmap by mapping canvas coordinates onto a grid of 11 columns by 55 rows
        /// spread over 595 by 842 units. The whole parts give the anchor cells, and the fractional
        /// remainders become small offsets inside those cells.
        /// </summary>
        private void InsertImage(System.Drawing.Bitmap bitmap, int w, int h, int x, int y)
        {
            int colsPerPage = 11;
            int rowsPerPage = 55;
            double pageWidth = 595, pageHeight = 842;
            int emuTo100 = 14300;
            // E.g. x = 100 and y = 200: 100*11/595 ≈ 1.849 gives column 1, and 200*55/842 ≈ 13.064
            // gives row 13. The remainders give dxRate = (int)(0.849 * 1.9 * 28.35) = 45 and
            // dyRate = (int)(0.064 * 0.48 * 28.35) = 0.
            int colNum = (int)((x * colsPerPage) / pageWidth);
            int rowNum = (int)((y * rowsPerPage) / pageHeight);
            int dxRate = (int)(((x * colsPerPage) / pageWidth - colNum) * 1.9 * 28.35);
            int dyRate = (int)(((y * rowsPerPage) / pageHeight - rowNum) * 0.48 * 28.35);
            // The span is rounded up; e.g. w = 300 gives ceil(5.546) = 6 columns and h = 100 gives
            // ceil(6.532) = 7 rows.
            int colSize = (int)Math.Ceiling((w * colsPerPage) / pageWidth);
            int rowSize = (int)Math.Ceiling((h * rowsPerPage) / pageHeight);
            Byte[] bytes = ImageToByte(bitmap);
            int pictureIdx = workbook.AddPicture(bytes, PictureType.JPEG);
            var patriarch = sheet.CreateDrawingPatriarch();
                // Both corners use the same in-cell offsets. colSize and rowSize only shape this
                // anchor before Resize(1) recomputes its far corner from the image's own size.
                var anchor = patriarch.CreateAnchor(dxRate * emuTo100, dyRate * emuTo100, 
                                                    dxRate * emuTo100, dyRate * emuTo100, 
                                                    colNum, rowNum, 
                                                    colNum + colSize, rowNum + rowSize);
                anchor.AnchorType = AnchorType.MoveAndResize;
                var pic = patriarch.CreatePicture(anchor, pictureIdx);
                pic.Resize(1);
        }

        /// <summary>
        /// Uses the same column and row mapping as the cover image overload, but the anchor frames
        /// a text box. Nothing resizes that box afterwards, so its size does follow colSize and
        /// rowSize.
        /// </summary>
        private void InsertText(TextBoxObj TextObj, int w, int h, int x, int y)
        {
            int colsPerPage = 11;
            int rowsPerPage = 55;
            double pageWidth = 595, pageHeight = 842;
            int emuTo100 = 14300;
            int colNum = (int)((x * colsPerPage) / pageWidth);
            int rowNum = (int)((y * rowsPerPage) / pageHeight);
            int dxRate = (int)(((x * colsPerPage) / pageWidth - colNum) * 1.9 * 28.35);
            int dyRate = (int)(((y * rowsPerPage) / pageHeight - rowNum) * 0.48 * 28.35);
            int colSize = (int)Math.Ceiling((w * colsPerPage) / pageWidth);
            int rowSize = (int)Math.Ceiling((h * rowsPerPage) / pageHeight);

            var patriarch = sheet.CreateDrawingPatriarch();
            var anchor = patriarch.CreateAnchor(dxRate * emuTo100, dyRate * emuTo100,
                                                dxRate * emuTo100, dyRate * emuTo100,
                                                colNum, rowNum,
                                                colNum + colSize, rowNum + rowSize);

            // CreateTextbox exists only on XSSFDrawing, hence the cast; the workbook built in
            // CreatExcel is always an XSSFWorkbook.
            XSSFTextBox textBox = (patriarch as XSSFDrawing).CreateTextbox(anchor);
            XSSFRichTextString textBox_content = new XSSFRichTextString(TextObj.Text);
            
            System.Drawing.Color bg = System.Drawing.Color.White;
            // The white fill makes the box opaque over the cells and grid lines behind it.
            textBox.SetFillColor(bg.R, bg.G, bg.B);

            // A new font is created for every text box, and each one is added to the workbook's
            // font table.
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = TextObj.FontSize;
            font.FontName = TextObj.FontName;
            if (TextObj.IsBold)
            {
                font.IsBold = true;
            }
            if (TextObj.IsItalic)
            {
                font.IsItalic = true;
            }
            if (TextObj.IsUnderLine)
            {
                font.Underline = FontUnderlineType.Single;
            }
            // ApplyFont covers the whole string, so each text box has a single formatting.
            textBox_content.ApplyFont(font);
            textBox.SetText(textBox_content);
            // Maps the stored WPF HorizontalAlignment value: 0 is Left, 1 is Center and 2 is
            // Right. Stretch (3) matches no case and keeps the default. Only the first paragraph's
            // alignment is set.
            switch (TextObj.HorizontalAlignment)
            {
                case 0:
                    textBox.TextParagraphs[0].TextAlign = TextAlign.LEFT;
                    break;
                case 1:
                    textBox.TextParagraphs[0].TextAlign = TextAlign.CENTER;
                    break;
                case 2:
                    textBox.TextParagraphs[0].TextAlign = TextAlign.RIGHT;
                    break;
            }
        }

        /// <summary>
        /// excle插入批注
        /// </summary>
        /// <param name="comment"></param>
        public void InsertComment(string comment)
        {
            // Writes the grey label in column 0 and the comment text in column 1 of one row, then
            // a blank row, so RowCount ends two rows lower. The comment cell is not merged with
            // its neighbours.
            IRow rowCommentInfo = sheet.CreateRow(RowCount);
            rowCommentInfo.HeightInPoints = RowHeight;
            rowCommentInfo.CreateCell(0).SetCellValue(strComment);
            rowCommentInfo.GetCell(0).CellStyle = centerGrey;
            rowCommentInfo.CreateCell(1).SetCellValue(comment);
            rowCommentInfo.GetCell(1).CellStyle = leftStyle;

            RowCount++;
            IRow rowCommentInfoNon = sheet.CreateRow(RowCount++);
            rowCommentInfoNon.HeightInPoints = RowHeight;
        }

        /// <summary>
        /// excle插入表格信息
        /// </summary>
        /// <param name="path"></param>
        public void InsertTableInfo(string path)
        {
            // Builds five rows of two label/value pairs: label in merged columns 0 to 1, value in
            // 2 to 3, second label in 4 to 5 and second value in 6 to 7. One blank row follows,
            // leaving RowCount six rows further on.
            IRow rowinfo1 = sheet.CreateRow(RowCount);
            rowinfo1.HeightInPoints = RowHeight;
            // All eight cells are first created with the bordered style, so every cell inside the
            // merged ranges has borders. The CreateCell calls below replace the cells in columns
            // 0, 2, 4 and 6, which is why each of them gets its style set again.
            for (int j = 0; j < 8; j++)
            {
                rowinfo1.CreateCell(j);
                rowinfo1.Cells[j].CellStyle = centerStyle;
            }
            
            rowinfo1.CreateCell(0).SetCellValue(strFileName);
            rowinfo1.GetCell(0).CellStyle = centerGrey;
            // Keeps the text after the last backslash, e.g. dir\sub\IR001.jpg gives IR001.jpg; a
            // path with no backslash is kept whole.
            String fileName = path.Split('\\')[path.Split('\\').Length - 1];
            rowinfo1.CreateCell(2).SetCellValue(fileName);
            rowinfo1.GetCell(2).CellStyle = centerStyle;
            rowinfo1.CreateCell(4).SetCellValue(strEmis);
            rowinfo1.GetCell(4).CellStyle = centerGrey;
            // Emiss is divided by 100, e.g. a stored 95 shows as 0.95.
            rowinfo1.CreateCell(6).SetCellValue(String.Format("{0}", IRHeader.Emiss / 100.0f));
            rowinfo1.GetCell(6).CellStyle = centerStyle;
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));

            RowCount++;
            IRow rowinfo2 = sheet.CreateRow(RowCount);
            rowinfo2.HeightInPoints = RowHeight;
            for (int j = 0; j < 8; j++)
            {
                rowinfo2.CreateCell(j);
                rowinfo2.Cells[j].CellStyle = centerStyle;
            }
            
            rowinfo2.CreateCell(0).SetCellValue(strSaveDate);
            rowinfo2.GetCell(0).CellStyle = centerGrey;
            // The date and time come from splitting this string at spaces: part 0 fills the date
            // row here and part 1 the time row below. If either lookup throws (for example when
            // there is no space, so no part 1), that cell shows ---.
            String saveTime = Common.GetTime(FilePara.Save_Time);
            try
            {
                rowinfo2.CreateCell(2).SetCellValue(saveTime.Split(' ')[0]);
            }
            catch
            {
                rowinfo2.CreateCell(2).SetCellValue("---");
            }
            rowinfo2.GetCell(2).CellStyle = centerStyle;
            rowinfo2.CreateCell(4).SetCellValue(strAmbient);
            rowinfo2.GetCell(4).CellStyle = centerGrey;
            // A zero value is shown as - rather than converted. Any other value goes through
            // Common.GetTemp and is printed with one decimal and the current unit.
            if (IRHeader.Env == 0)
                rowinfo2.CreateCell(6).SetCellValue("-");
            else
                rowinfo2.CreateCell(6).SetCellValue(string.Format("{0}{1}", Common.GetTemp((int)IRHeader.Env).ToString("0.0"), Common.TempUnit));
            rowinfo2.GetCell(6).CellStyle = centerStyle;
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
            
            RowCount++;
            IRow rowinfo3 = sheet.CreateRow(RowCount);
            rowinfo3.HeightInPoints = RowHeight;
            for (int j = 0; j < 8; j++)
            {
                rowinfo3.CreateCell(j);
                rowinfo3.Cells[j].CellStyle = centerStyle;
            }
            
            rowinfo3.CreateCell(0).SetCellValue(strSaveHour);
            rowinfo3.GetCell(0).CellStyle = centerGrey;
            try
            {
                rowinfo3.CreateCell(2).SetCellValue(saveTime.Split(' ')[1]);
            }
            catch
            {
                rowinfo3.CreateCell(2).SetCellValue("---");
            }
            rowinfo3.GetCell(2).CellStyle = centerStyle;
            rowinfo3.CreateCell(4).SetCellValue(strRefTemp);
            rowinfo3.GetCell(4).CellStyle = centerGrey;
            // Unlike ambient temperature and humidity, a zero reflected temperature is not
            // special-cased and is converted like any other value.
            rowinfo3.CreateCell(6).SetCellValue(string.Format("{0}{1}", Common.GetTemp((int)IRHeader.Ref_Temp).ToString("0.0"), Common.TempUnit));
            rowinfo3.GetCell(6).CellStyle = centerStyle;
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
            
            RowCount++;
            IRow rowinfo4 = sheet.CreateRow(RowCount);
            rowinfo4.HeightInPoints = RowHeight;
            for (int j = 0; j < 8; j++)
            {
                rowinfo4.CreateCell(j);
                rowinfo4.Cells[j].CellStyle = centerStyle;
            }
            
            rowinfo4.CreateCell(0).SetCellValue(strMaxTemp);
            rowinfo4.GetCell(0).CellStyle = centerGrey;
            // Max and min come from the picture box's Rect values, not from the header.
            rowinfo4.CreateCell(2).SetCellValue(string.Format("{0}{1}", Common.GetTemp(irbox.IRImageLibrary.RectMaxTemp).ToString("0.0"), Common.TempUnit));
            rowinfo4.GetCell(2).CellStyle = centerStyle;
            rowinfo4.CreateCell(4).SetCellValue(strHum);
            rowinfo4.GetCell(4).CellStyle = centerGrey;
            // Zero humidity shows -; otherwise the raw header value is printed with a % sign.
            if (IRHeader.Humid == 0)
                rowinfo4.CreateCell(6).SetCellValue("-");
            else
                rowinfo4.CreateCell(6).SetCellValue(string.Format("{0}%", IRHeader.Humid));
            rowinfo4.GetCell(6).CellStyle = centerStyle;
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
            RowCount++;
            IRow rowinfo5 = sheet.CreateRow(RowCount);
            rowinfo5.HeightInPoints = RowHeight;
            for (int j = 0; j < 8; j++)
            {
                rowinfo5.CreateCell(j);
                rowinfo5.Cells[j].CellStyle = centerStyle;
            }
            rowinfo5.CreateCell(0).SetCellValue(strMinTemp);
            rowinfo5.GetCell(0).CellStyle = centerGrey;
            rowinfo5.CreateCell(2).SetCellValue(string.Format("{0}{1}", Common.GetTemp(irbox.IRImageLibrary.RectMinTemp).ToString("0.0"), Common.TempUnit));
            rowinfo5.GetCell(2).CellStyle = centerStyle;
            rowinfo5.CreateCell(4).SetCellValue(strDistance);
            rowinfo5.GetCell(4).CellStyle = centerGrey;
            // The distance comes from the IrParaSetupAll result, converted by Common.GetLength and
            // printed with one decimal and the length unit.
            rowinfo5.CreateCell(6).SetCellValue(string.Format("{0}{1}", Common.GetLength(IRHeaderDistancePatch.Dist).ToString("0.0"), Common.LengthUnit));
            rowinfo5.GetCell(6).CellStyle = centerStyle;
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 0, 1));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 2, 3));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
            sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 6, 7));
            RowCount++;
            // Trailing blank spacer row; RowCount ends just past it.
            IRow rowinfoTemp = sheet.CreateRow(RowCount++);
            rowinfoTemp.HeightInPoints = RowHeight;
        }

        /// <summary>
        /// excle插入表格中数据
        /// </summary>
        public void InsertTableObject()
        {
            // Writes a header row and one row per measurement object, but only when at least one
            // of the four lists is non-empty; otherwise the sheet and RowCount are untouched. Each
            // returned list object is sorted in place by Index.
            List<IRImageView.DrawIRObj.IRPointObj> listPonit = irbox.ListPoint;
            List<IRImageView.DrawIRObj.IRLineObj> listLine = irbox.ListLine;
            List<IRImageView.DrawIRObj.IRRectObj> listRect = irbox.ListRect;
            List<IRImageView.DrawIRObj.IRPointToPointObj> listDPoint = irbox.ListPointToPoint;
            //排序
            listPonit.Sort((a, b) =>
                {
                    return a.Index.CompareTo(b.Index);
                });
            listLine.Sort((a, b) =>
            {
                return a.Index.CompareTo(b.Index);
            });
            listRect.Sort((a, b) =>
            {
                return a.Index.CompareTo(b.Index);
            });
            listDPoint.Sort((a, b) =>
            {
                return a.Index.CompareTo(b.Index);
            });
            // Output groups follow this order: points (P), lines (L), point-to-point (D), then
            // rectangles (R), each sorted by Index.
            if ((listPonit.Count != 0 || listLine.Count != 0 || listRect.Count != 0) || listDPoint.Count != 0)
            {
                IRow rowData = sheet.CreateRow(RowCount);
                rowData.HeightInPoints = RowHeight;
                // The header uses eleven columns, one per arrColWidth entry, with labels at 0, 1,
                // 3, 4, 6, 7, 9 and 10. Columns 1 to 2, 4 to 5 and 7 to 8 are merged, so max,
                // average and reflected temperature each span two columns.
                for (int j = 0; j < arrColWidth.Length; j++)
                {
                    rowData.CreateCell(j);
                    rowData.Cells[j].CellStyle = centerStyle;
                }
                rowData.Cells[0].SetCellValue(strNo);
                rowData.GetCell(0).CellStyle = centerGrey;
                rowData.Cells[1].SetCellValue(strMaxTemp);
                rowData.GetCell(1).CellStyle = centerGrey;
                rowData.Cells[3].SetCellValue(strMinTemp);
                rowData.GetCell(3).CellStyle = centerGrey;
                rowData.Cells[4].SetCellValue(strAvgTemp);
                rowData.GetCell(4).CellStyle = centerGrey;
                rowData.Cells[6].SetCellValue(strEmis);
                rowData.GetCell(6).CellStyle = centerGrey;
                rowData.Cells[7].SetCellValue(strRefTemp);
                rowData.GetCell(7).CellStyle = centerGrey;
                rowData.Cells[9].SetCellValue(strHum);
                rowData.GetCell(9).CellStyle = centerGrey;
                rowData.Cells[10].SetCellValue(strDistance);
                rowData.GetCell(10).CellStyle = centerGrey;

                sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
                sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
                sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
                RowCount++;
                foreach (var item in listPonit)
                {
                    IRow rowDataP = sheet.CreateRow(RowCount);
                    rowDataP.HeightInPoints = RowHeight;

                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.CreateCell(j);
                    }
                    // The label is the type letter, a space and the index, e.g. P 3. Every data
                    // row uses the same merges and columns as the header.
                    rowDataP.Cells[0].SetCellValue(String.Format("{0} {1}", "P", item.Index));
                    rowDataP.Cells[1].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MaxTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[3].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MinTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[4].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.AvgTemp).ToString("0.0"), Common.TempUnit));
                    // Emissivity keeps one to two decimals: 0.95 prints as 0.95, 0.9 as 0.9 and 1
                    // as 1.0.
                    rowDataP.Cells[6].SetCellValue(item.Tempobj.Eess.ToString("0.0#"));
                    rowDataP.Cells[7].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.Reflec).ToString("0.0"), Common.TempUnit));
                    // Zero humidity prints -; otherwise F0 prints the value with no decimals,
                    // followed by %.
                    if (item.Tempobj.Humid == 0)
                    {
                        rowDataP.Cells[9].SetCellValue("-");
                    }
                    else
                    {
                        rowDataP.Cells[9].SetCellValue(String.Format("{0}%", item.Tempobj.Humid.ToString("F0")));
                    }
                    rowDataP.Cells[10].SetCellValue(String.Format("{0}{1}", Common.GetLength(item.Tempobj.Dist).ToString("0.0"), Common.LengthUnit));
                    // Styles are applied after the values, to every cell including the merged
                    // partners 2, 5 and 8, so the whole row is bordered.
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.GetCell(j).CellStyle = centerStyle;
                    }
                    RowCount++;
                }
                foreach (var item in listLine)
                {
                    IRow rowDataP = sheet.CreateRow(RowCount);
                    rowDataP.HeightInPoints = RowHeight;

                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.CreateCell(j);
                    }
                    // Line rows repeat the point-row layout exactly, with L as the prefix.
                    rowDataP.Cells[0].SetCellValue(String.Format("{0} {1}", "L", item.Index));
                    rowDataP.Cells[1].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MaxTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[3].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MinTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[4].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.AvgTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[6].SetCellValue(item.Tempobj.Eess.ToString("0.0#"));
                    rowDataP.Cells[7].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.Reflec).ToString("0.0"), Common.TempUnit));
                    if (item.Tempobj.Humid == 0)
                    {
                        rowDataP.Cells[9].SetCellValue("-");
                    }
                    else
                    {
                        rowDataP.Cells[9].SetCellValue(String.Format("{0}%", item.Tempobj.Humid.ToString("F0")));
                    }
                    rowDataP.Cells[10].SetCellValue(String.Format("{0}{1}", Common.GetLength(item.Tempobj.Dist).ToString("0.0"), Common.LengthUnit));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.GetCell(j).CellStyle = centerStyle;
                    }
                    RowCount++;
                }
                foreach (var item in listDPoint)
                {
                    IRow rowDataP = sheet.CreateRow(RowCount);
                    rowDataP.HeightInPoints = RowHeight;

                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.CreateCell(j);
                    }
                    // Point-to-point rows use prefix D and are written before rectangles, even
                    // though the rectangle list was sorted first.
                    rowDataP.Cells[0].SetCellValue(String.Format("{0} {1}", "D", item.Index));
                    rowDataP.Cells[1].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MaxTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[3].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MinTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[4].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.AvgTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[6].SetCellValue(item.Tempobj.Eess.ToString("0.0#"));
                    rowDataP.Cells[7].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.Reflec).ToString("0.0"), Common.TempUnit));
                    if (item.Tempobj.Humid == 0)
                    {
                        rowDataP.Cells[9].SetCellValue("-");
                    }
                    else
                    {
                        rowDataP.Cells[9].SetCellValue(String.Format("{0}%", item.Tempobj.Humid.ToString("F0")));
                    }
                    rowDataP.Cells[10].SetCellValue(String.Format("{0}{1}", Common.GetLength(item.Tempobj.Dist).ToString("0.0"), Common.LengthUnit));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.GetCell(j).CellStyle = centerStyle;
                    }
                    RowCount++;
                }
                foreach (var item in listRect)
                {
                    IRow rowDataP = sheet.CreateRow(RowCount);
                    rowDataP.HeightInPoints = RowHeight;

                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 1, 2));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 4, 5));
                    sheet.AddMergedRegion(new CellRangeAddress(RowCount, RowCount, 7, 8));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.CreateCell(j);
                    }
                    // Rectangle rows come last, with prefix R, in the same layout as the other
                    // three kinds.
                    rowDataP.Cells[0].SetCellValue(String.Format("{0} {1}", "R", item.Index));
                    rowDataP.Cells[1].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MaxTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[3].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.MinTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[4].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.AvgTemp).ToString("0.0"), Common.TempUnit));
                    rowDataP.Cells[6].SetCellValue(item.Tempobj.Eess.ToString("0.0#"));
                    rowDataP.Cells[7].SetCellValue(String.Format("{0}{1}", Common.GetTemp(item.Tempobj.Reflec).ToString("0.0"), Common.TempUnit));
                    if (item.Tempobj.Humid == 0)
                    {
                        rowDataP.Cells[9].SetCellValue("-");
                    }
                    else
                    {
                        rowDataP.Cells[9].SetCellValue(String.Format("{0}%", item.Tempobj.Humid.ToString("F0")));
                    }
                    rowDataP.Cells[10].SetCellValue(String.Format("{0}{1}", Common.GetLength(item.Tempobj.Dist).ToString("0.0"), Common.LengthUnit));
                    for (int j = 0; j < arrColWidth.Length; j++)
                    {
                        rowDataP.GetCell(j).CellStyle = centerStyle;
                    }
                    RowCount++;
                }
                // Trailing blank spacer row after the last object row.
                IRow rowDataNon = sheet.CreateRow(RowCount++);
                rowDataNon.HeightInPoints = RowHeight;
            }
        }

        /// <summary>
        /// bitmap转byte
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private byte[] ImageToByte(System.Drawing.Bitmap bitmap)
        {
            // Re-encodes a bitmap as JPEG bytes, matching the PictureType.JPEG that every caller
            // registers. It draws a same-size copy and saves that copy; the using blocks dispose
            // the copy and the stream even if Save throws.
            byte[] bytes;
            int newWidth = 0;
            int newHeight = 0;
            newHeight = bitmap.Height;
            newWidth = bitmap.Width;
            using (System.Drawing.Bitmap outBmp = new System.Drawing.Bitmap(bitmap, newWidth, newHeight))
            using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
            {
                outBmp.Save(memStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                bytes = memStream.ToArray();
            }
            return bytes;
        }
    }
}
