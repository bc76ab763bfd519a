/*
 * Drives a separate, visible Excel instance through COM interop: it attaches to a running Excel or
 * starts a new one, then reads and writes cell values, alignment, number formats, borders, merges,
 * sizes, font colours and pictures in that instance's workbook. All state sits in static fields
 * shared by every caller: the application, the workbook, the current worksheet and the main window
 * handle. The instance from GetInstance carries no state of its own. A connect method has to run
 * first; without a connection the guarded methods return empty strings, false, zero or null, or do
 * nothing. Many calls take a sheet name and, when it matches, make that sheet the current
 * worksheet for later calls, so which sheet a method touches depends on the calls made before it.
 * DisConnectExternalExcel releases the COM objects and clears the shared state.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Office.Interop.Excel;

using Microsoft.Win32;
using System.Security.Policy;


namespace ZALTANIA
{
    /// <summary>
    /// Wraps one external Excel session held in static fields; the methods read and write those
    /// fields, so every caller works on the same application, workbook and current sheet.
    /// </summary>
    public class ExternalExcelControl
    {
        /// <summary>
        /// The attached or started Excel application; set by the connect methods and cleared to
        /// null by DisConnectExternalExcel and at the start of each connect.
        /// </summary>
        public static Application externalXl = null;
        public static Workbook externalWorkBook = null;
        /// <summary>
        /// The worksheet that the cell methods act on. A call with a non-empty sheet name replaces
        /// it with the matching sheet, an empty name replaces it with the active sheet, and a null
        /// name leaves it as is, so it carries over from call to call.
        /// </summary>
        public static Worksheet externalWorkSheet = null;
        /// <summary>
        /// Main window handle, found by caption at connect time; IntPtr.Zero when no window with
        /// that caption was found, and reset on disconnect.
        /// </summary>
        public static IntPtr externalExcelHwnd = IntPtr.Zero;
        /// <summary>
        /// The only instance, created on the first GetInstance call because the constructor is
        /// private.
        /// </summary>
        public static ExternalExcelControl MyControl = null;
        /// <summary>
        /// nCmdShow values for ShowWindowAsync: normal, minimized and maximized.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;



        
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll")]
        public static extern void SetForegroundWindow(IntPtr hWnd);
       
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        
        //边框线条 宽度
        /// <summary>
        /// These codes are this class's own; SetExternalExcelBorderStyle maps them to
        /// XlBorderWeight.
        /// </summary>
        public enum EN_XL_BORDER_LINE_WEIGHT
        {
            EN_XL_BORDER_LINE_WEIGHT_Medium = 0,
            EN_XL_BORDER_LINE_WEIGHT_Hairline = 1,
            EN_XL_BORDER_LINE_WEIGHT_Thin = 2,
            EN_XL_BORDER_LINE_WEIGHT_Thick = 3,
        };

        //线条样式
        /// <summary>
        /// These codes are mapped to XlLineStyle in SetExternalExcelBorderStyle. 0 and any
        /// unknown code give no line.
        /// </summary>
        public enum EN_XL_LINE_STYLE
        {
            EN_XL_LINE_STYLE_NONE = 0,//默认
            EN_XL_LINE_STYLE_DOUBLE = 1,//双实线
            EN_XL_LINE_STYLE_DOT = 2,//点
            EN_XL_LINE_STYLE_DASH = 3,//虚线
            EN_XL_LINE_STYLE_CONTINUOUS = 4,//实线
            EN_XL_LINE_STYLE_DASHDOT = 5,//点划线
            EN_XL_LINE_STYLE_DASHDOTDOT = 6,//双点划线
            EN_XL_LINE_STYLE_SLANT_DASHDOT = 7,//斜点划线
        };

        /// <summary>
        /// Single-bit flags that are combined with | into the nType mask of
        /// SetExternalExcelBorderStyle, which tests each bit on its own; they are local codes, not
        /// XlBordersIndex values.
        /// </summary>
        private const int EXCEL_BORDER_INDEX_LEFT = 1;        //左
        private const int EXCEL_BORDER_INDEX_TOP = 2;        //上
        private const int EXCEL_BORDER_INDEX_RIGHT = 4;    //右
        private const int EXCEL_BORDER_INDEX_BOTTOM = 8;   //下
        private const int EXCEL_BORDER_INDEX_INSIDE_VER = 0x10; //内侧垂直边框
        private const int EXCEL_BORDER_INDEX_INSIDE_HOR = 0x20; //内侧水平边框
        /// <summary>
        /// Combinations of the flags above: 0x0f is left|top|right|bottom (1+2+4+8), 0x30 is both
        /// inside borders (0x10+0x20), and 0x3f is all six.
        /// </summary>
        private const int EXCEL_BORDER_INDEX_OUTSIDE_ALL = 0x0f; //外侧边框
        private const int EXCEL_BORDER_INDEX_INSIDE_ALL = 0x30; //内侧边框
        private const int EXCEL_BORDER_INDEX_ALL = 0x3f; //所有边框

        
        /// <summary>
        /// Returns the shared instance and creates it on first use; the instance only forwards to
        /// the static fields, so it makes no difference which reference a caller holds.
        /// </summary>
        public static ExternalExcelControl GetInstance()
        {
            if (MyControl == null)
            {
                MyControl = new ExternalExcelControl();
            }
            return MyControl;
        }

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private ExternalExcelControl()
        {
        }

        //析构函数
        ~ExternalExcelControl()
        {
        }

        /// <summary>
        /// Sets ScreenUpdating on the connected application and does nothing when there is no
        /// connection; if it is turned off for a batch of writes, a matching call with true is
        /// needed afterwards, because this class never turns it back on by itself.
        /// </summary>
        public void EnableScreenUpdate(bool bEnable)
        {
            if (externalXl != null)
            {
                externalXl.ScreenUpdating = bEnable;
            }
        }

        /// <summary>
        /// Returns the workbook's FullName, its path and file name, or an empty string when there
        /// is no connection or when the COM call fails.
        /// </summary>
        public String GetCurrentWorkbookFullFileName()
        {
            if (!IsValidateWorkBook())
            {
                return "";
            }
            try
            {
                if (externalWorkBook == null)
                {
                    return "";
                }
                else
                {
                    return externalWorkBook.FullName;
                }
            }
            catch (Exception )
            {
                return "";
            }

        }


        //联接EXCEL,建立关系
        public bool ConnectExternalExcel()
        {
            // The old references are dropped before anything else, so a failed attach below starts
            // from null; this is what lets the catch block tell whether the failure came before
            // externalXl was assigned.
            if (externalXl != null)
            {
                externalXl = null;

            }
            if (externalWorkBook != null || externalWorkSheet != null)
            {
                externalWorkBook = null;
                externalWorkSheet = null;
            }


            try
            {
                bool bExcelFlag = false;
                // Excel is looked up as a running COM object only when some process is named
                // EXCEL; otherwise a new instance is started without trying the lookup.
                Process[] theprocess = System.Diagnostics.Process.GetProcesses();
                foreach (Process myprocess in theprocess)
                {
                    if (myprocess.ProcessName == "EXCEL")
                    {
                        bExcelFlag = true;
                        break;
                    }
                }
                if (bExcelFlag)
                {

                    // GetActiveObject returns the Excel instance registered as running; it is made
                    // visible and its active workbook is used, or a new blank workbook is added
                    // when none is open.
                    externalXl = (Application)Marshal.GetActiveObject("Excel.Application");
                    externalXl.Visible = true;
                    externalWorkBook = externalXl.ActiveWorkbook;
                    if (externalWorkBook == null)
                    {
                        externalWorkBook = externalXl.Workbooks.Add(Type.Missing);
                    }
                    //获取当前EXCEL的句柄
                    externalExcelHwnd = FindWindow(null, externalWorkBook.Name + " - Excel");

                    // Attaching to the workbook that ExcelControl already manages is refused with
                    // false; at that point externalXl and externalWorkBook stay set to that
                    // workbook, while externalWorkSheet stays null.
                    ExcelControl excelCtrl = ExcelControl.GetInstance();
                    if (externalWorkBook == excelCtrl.GetMyWorkBook())
                    {
                        return false;
                    }

                    // as Worksheet gives null when the active sheet is a chart sheet; some later
                    // calls then fall back to ActiveSheet again or fail their checks.
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;


                }
                else //如果没有运行的 EXCEL, 则新建
                {
                    // With no Excel process, a fresh visible application with one new workbook is
                    // started, and its active sheet becomes the current worksheet.
                    externalXl = new Application();
                    externalXl.Visible = true;
                    externalWorkBook = externalXl.Workbooks.Add(Type.Missing);
                    //获取当前EXCEL的句柄
                    externalExcelHwnd = FindWindow(null, externalWorkBook.Name + " - Excel");
                    externalWorkSheet = (Worksheet)externalWorkBook.ActiveSheet;

                    return true;
                }
            }
            catch
            {
                // externalXl is still null only when the failure happened before it was assigned,
                // for example when GetActiveObject finds no registered Excel; then a new instance
                // is started. A failure after attaching returns false with whatever fields were
                // already set.
                if (externalXl == null)
                {
                    externalXl = new Application();
                    externalXl.Visible = true;
                    externalWorkBook = externalXl.Workbooks.Add(Type.Missing);
                    externalExcelHwnd = FindWindow(null, externalWorkBook.Name + " - Excel");
                    externalWorkSheet = (Worksheet)externalWorkBook.ActiveSheet;
                    return true;
                }
                else
                    return false;
            }

            // Reached after a successful attach to a running instance.
            return true;
        }

        public  bool ConnectExternalExcel(string workBookName)
        {
            // An empty name is rejected. A null name passes this check, but it then equals no
            // workbook name and leads to a new instance.
            if ((workBookName != null) && (workBookName == ""))
            {
                return false;
            }


            if (externalXl != null)
            {
                externalXl = null;

            }
            if (externalWorkBook != null || externalWorkSheet != null)
            {
                externalWorkBook = null;
                externalWorkSheet = null;
            }
           

            try
            {
                bool bExcelFlag = false;
                Process[] theprocess = System.Diagnostics.Process.GetProcesses();
                // Each process named EXCEL repeats the attach through GetActiveObject, which looks
                // the instance up by ProgID rather than by process. Only the active workbook is
                // compared with workBookName, by an exact, case-sensitive match.
                foreach (Process myprocess in theprocess)
                {
                    if (myprocess.ProcessName == "EXCEL")
                    {
                        externalXl = (Application)Marshal.GetActiveObject("Excel.Application");
                        externalXl.Visible = true;
                        externalWorkBook = externalXl.ActiveWorkbook;
                        if (externalWorkBook == null)
                        {
                            // A running instance with no open workbook gets a blank one added here
                            // before the name test.
                            externalWorkBook = externalXl.Workbooks.Add(Type.Missing);
                        }
                        if (externalWorkBook.Name == workBookName)
                        {
                            //获取当前EXCEL的句柄
                            externalExcelHwnd = FindWindow(null, externalWorkBook.Name + " - Excel");


                            ExcelControl excelCtrl = ExcelControl.GetInstance();
                            // Same refusal as in the parameterless overload: the ExcelControl
                            // workbook is not taken over.
                            if (externalWorkBook == excelCtrl.GetMyWorkBook())
                            {
                                return false;
                            }


                            externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                            bExcelFlag = true;
                            break;
                        }
                    }
                }
                // No match, which includes a running Excel whose active workbook has another name,
                // starts a new Excel instance with a new blank workbook. No file named
                // workBookName is opened, and any instance attached above is replaced in
                // externalXl.
                if (!bExcelFlag)     //如果没有找到名字为 workBookName 的 workbook, create it.
                {
                    externalXl = new Application();
                    externalXl.Visible = true;
                    externalWorkBook = externalXl.Workbooks.Add(Type.Missing);
                    externalExcelHwnd = FindWindow(null, externalWorkBook.Name + " - Excel");
                    externalWorkSheet = (Worksheet)externalWorkBook.ActiveSheet;
                    
                    return true;
                }
            }
            catch
            {
                // As in the parameterless overload, a failure before externalXl is assigned starts
                // a new instance, and a later failure returns false.
                if (externalXl == null)
                {
                     externalXl = new Application();
                    externalXl.Visible = true;
                    externalWorkBook = externalXl.Workbooks.Add(Type.Missing);
                    //获取当前EXCEL的句柄
                    externalExcelHwnd = FindWindow(null, externalWorkBook.Name + " - Excel");
                    externalWorkSheet = (Worksheet)externalWorkBook.ActiveSheet;
                    return true;
                }
                else
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Reads one cell of the current worksheet, not a named one, and returns ReadValidValue's
        /// text; row and column are 1-based as in Excel. Any COM failure, including a null current
        /// worksheet, gives an empty string.
        /// </summary>
        public String ReadExternalExcelData(Int32 row, Int32 column)
        {
            if (externalWorkBook == null)
            {
                return "";
            }

            try
            {
                Range item = externalWorkSheet.Cells[row, column] as Range;
                return ReadValidValue(item);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Writes value as a string into one cell and sets its alignment. sheetName picks the
        /// sheet: null keeps the current worksheet, empty uses the active sheet, and any other text
        /// selects the sheet whose name matches ignoring case, keeping the current one when none
        /// matches. Alignment codes are 1 left/top, 2 centre, 3 right/bottom; any other code leaves
        /// that alignment untouched.
        /// </summary>
        public Boolean WriteExternalExcelData(Int32 row, Int32 column, String value, Int32 HAlign, Int32 VAlign, String sheetName)
        {


            if (externalXl == null)
            {
                return false;
            }

            if (externalWorkBook == null)
            {
                return false;
            }


            if (sheetName != null)
            {
                //如果指定了写入Cell 所在sheet名称
                if (sheetName != "")
                {
                    // The matched sheet stays in externalWorkSheet, so later calls that pass a
                    // null sheet name keep using it.
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    // An empty name falls back to whatever sheet is active in Excel; a chart sheet
                    // there makes the write return false.
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return false;
                    }
                }
            }

            // With a null sheetName the cell comes from whichever externalWorkSheet was set last.
            Range item = externalWorkSheet.Cells[row, column] as Range;
            if (item == null)
            {
                return false;
            }

            // Value2 takes the string much as if it were typed, so Excel may store text such as
            // "12" as a number; the Write overload with a format controls that.
            item.Value2 = value;
            if (1 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
            else if (2 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            }
            else if (3 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }

            if (1 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignTop;
            }
            else if (2 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignCenter;
            }
            else if (3 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignBottom;
            }

            return true;

        }

        /// <summary>
        /// Merges the rectangle between (row1, col1) and (row2, col2) into one cell, then applies
        /// the same 1/2/3 alignment codes as WriteExternalExcelData; nothing happens when GetRange
        /// returns null.
        /// </summary>
        public void MergeExternalExcelCell(Int32 row1, Int32 col1, Int32 row2, Int32 col2, Int32 nHorAlign, Int32 nVerAlign)
        {
            Range range = GetRange(row1, col1, row2, col2);
            if (range != null)
            {
                range.Merge(Type.Missing);
                if (1 == nHorAlign)
                {
                    range.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                }
                else if (2 == nHorAlign)
                {
                    range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                }
                else if (3 == nHorAlign)
                {
                    range.HorizontalAlignment = XlHAlign.xlHAlignRight;
                }

                if (1 == nVerAlign)
                {
                    range.VerticalAlignment = XlVAlign.xlVAlignTop;
                }
                else if (2 == nVerAlign)
                {
                    range.VerticalAlignment = XlVAlign.xlVAlignCenter;
                }
                else if (3 == nVerAlign)
                {
                    range.VerticalAlignment = XlVAlign.xlVAlignBottom;
                }
            }
        }

        /// <summary>
        /// Draws borders on the rectangle given by two corner cells. nType is a bit mask of the
        /// EXCEL_BORDER_INDEX flags, nLineStyle an EN_XL_LINE_STYLE code, nWeight an
        /// EN_XL_BORDER_LINE_WEIGHT code and color an Excel RGB integer. Borders whose bit is clear
        /// keep their current state, except the two diagonals, which are always cleared.
        /// </summary>
        public void SetExternalExcelBorderStyle(Int32 row1, Int32 col1, Int32 row2, Int32 col2, Int32 nType,
                                                                        Int32 nLineStyle, Int32 nWeight, Int32 color)
        {
            Range range = GetRange(row1, col1, row2, col2);
            if (range != null)
            {

                //首先设置 两条对角线的样式为none
                range.Borders[XlBordersIndex.xlDiagonalUp].LineStyle = XlLineStyle.xlLineStyleNone;
                range.Borders[XlBordersIndex.xlDiagonalDown].LineStyle = XlLineStyle.xlLineStyleNone;



                //设置线条样式
                XlLineStyle lineStyle = XlLineStyle.xlLineStyleNone;
                if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_DOUBLE)
                {
                    lineStyle = XlLineStyle.xlDouble;
                }
                else if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_DOT)
                {
                    lineStyle = XlLineStyle.xlDot;
                }
                else if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_DASH)
                {
                    lineStyle = XlLineStyle.xlDash;
                }
                else if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_DASHDOT)
                {
                    lineStyle = XlLineStyle.xlDashDot;
                }
                else if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_DASHDOTDOT)
                {
                    lineStyle = XlLineStyle.xlDashDotDot;
                }
                else if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_CONTINUOUS)
                {
                    lineStyle = XlLineStyle.xlContinuous;
                }
                else if (nLineStyle == (Int32)EN_XL_LINE_STYLE.EN_XL_LINE_STYLE_SLANT_DASHDOT)
                {
                    lineStyle = XlLineStyle.xlSlantDashDot;
                }

                //设置线条宽度
                XlBorderWeight borderWeight = XlBorderWeight.xlMedium;
                if (nWeight == (Int32)EN_XL_BORDER_LINE_WEIGHT.EN_XL_BORDER_LINE_WEIGHT_Medium)
                {
                    borderWeight = XlBorderWeight.xlMedium;
                }
                else if (nWeight == (Int32)EN_XL_BORDER_LINE_WEIGHT.EN_XL_BORDER_LINE_WEIGHT_Thin)
                {
                    borderWeight = XlBorderWeight.xlThin;
                }
                else if (nWeight == (Int32)EN_XL_BORDER_LINE_WEIGHT.EN_XL_BORDER_LINE_WEIGHT_Thick)
                {
                    borderWeight = XlBorderWeight.xlThick;
                }
                else if (nWeight == (Int32)EN_XL_BORDER_LINE_WEIGHT.EN_XL_BORDER_LINE_WEIGHT_Hairline)
                {
                    borderWeight = XlBorderWeight.xlHairline;
                }


                // Each bit is tested on its own, so nType 5 (1|4) sets only the left and right
                // edges, 0x0f sets the outer frame and 0x30 the lines between cells. With the none
                // style, the selected edges are erased instead of drawn.
                if ((nType & EXCEL_BORDER_INDEX_LEFT) > 0) //左边框
                {
                    range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = lineStyle;
                    range.Borders[XlBordersIndex.xlEdgeLeft].Color = color;
                    range.Borders[XlBordersIndex.xlEdgeLeft].Weight = borderWeight;
                }
                if ((nType & EXCEL_BORDER_INDEX_TOP) > 0) //上边框
                {
                    range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = lineStyle;
                    range.Borders[XlBordersIndex.xlEdgeTop].Color = color;
                    range.Borders[XlBordersIndex.xlEdgeTop].Weight = borderWeight;
                }
                if ((nType & EXCEL_BORDER_INDEX_BOTTOM) > 0) //底边框
                {
                    range.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = lineStyle;
                    range.Borders[XlBordersIndex.xlEdgeBottom].Color = color;
                    range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;
                }

                if ((nType & EXCEL_BORDER_INDEX_RIGHT) > 0) //右边框
                {
                    range.Borders[XlBordersIndex.xlEdgeRight].LineStyle = lineStyle;
                    range.Borders[XlBordersIndex.xlEdgeRight].Color = color;
                    range.Borders[XlBordersIndex.xlEdgeRight].Weight = borderWeight;
                }

                if ((nType & EXCEL_BORDER_INDEX_INSIDE_VER) > 0) //内侧垂直边框
                {
                    range.Borders[XlBordersIndex.xlInsideVertical].LineStyle = lineStyle;
                    range.Borders[XlBordersIndex.xlInsideVertical].Color = color;
                    range.Borders[XlBordersIndex.xlInsideVertical].Weight = borderWeight;
                }

                if ((nType & EXCEL_BORDER_INDEX_INSIDE_HOR) > 0) //内侧水平边框                
                {
                    range.Borders[XlBordersIndex.xlInsideHorizontal].LineStyle = lineStyle;
                    range.Borders[XlBordersIndex.xlInsideHorizontal].Color = color;
                    range.Borders[XlBordersIndex.xlInsideHorizontal].Weight = borderWeight;
                }
            }

        }

        //插入图片
        public Boolean InsertExternalExcelPicture(Int32 row, Int32 col, float fWidth, float fHeight, String strPath, String sheetName)
        {

            // Places a picture with its top-left corner at the top-left of cell (row, col). The
            // cell's Left and Top are handed to the coordinate overload, which resolves sheetName
            // again and lands on the same sheet.
            if (!IsValidateWorkBook())
            {
                return false;
            }


            if (sheetName != null)
            {
                //如果指定了写入CELL 所在sheet名称
                if (sheetName != "")
                {
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return false;
                    }
                }
            }


            Range cell = externalWorkSheet.Cells[row, col] as Range;
            if (cell == null)
            {
                return false;
            }

            // Cell positions are measured in points from the sheet's top-left corner, the same
            // unit AddPicture uses.
            float left = Convert.ToSingle(cell.Left);
            float top = Convert.ToSingle(cell.Top);
            InsertExternalExcelPicture(left, top, fWidth, fHeight, strPath, sheetName);

            return true;
        }

        //插入图片
        public Boolean InsertExternalExcelPicture(float fLeft, float fTop, float fWidth, float fHeight, String strPath, String sheetName)
        {

            // Embeds the image file at strPath as a new shape on the chosen sheet, with position
            // and size in points; sheetName is resolved the same way as in WriteExternalExcelData.
            if (!IsValidateWorkBook())
            {
                return false;
            }


            if (sheetName != null)
            {
                //如果指定了写入Cell 所在sheet名称
                if (sheetName != "")
                {
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return false;
                    }
                }
            }
                     
            // The picture is not linked to the file and is saved with the document, so it is
            // copied into the workbook and no longer depends on strPath.
            Microsoft.Office.Core.MsoTriState LinkToFile = Microsoft.Office.Core.MsoTriState.msoFalse;
            Microsoft.Office.Core.MsoTriState SaveWithDocument = Microsoft.Office.Core.MsoTriState.msoTrue;
            externalWorkSheet.Shapes.AddPicture(strPath, LinkToFile, SaveWithDocument, fLeft, fTop, fWidth, fHeight);

            return true;
        }

        //验证当前工作簿是否已经有效
        public Boolean IsValidateWorkBook()
        {
            // Checks only that both references are set; it does not ask Excel whether the workbook
            // is still open.
            if (externalXl == null)
            {
                return false;
            }

            if (externalWorkBook == null)
            {
                return false;
            }

            return true;
        }

        //验证当前工作表是否已经有效
        public Boolean IsValidateWorkSheet()
        {
            if (externalXl == null)
            {
                return false;
            }

            if (externalWorkBook == null)
            {
                return false;
            }

            // Unlike IsValidateWorkBook, this has a side effect: a missing current worksheet is
            // filled from the active sheet, and the check fails when that sheet is not a
            // worksheet, such as a chart sheet.
            if (externalWorkSheet == null)
            {
                externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                if (externalWorkSheet == null)
                {
                    return false;
                }
            }

            return true;
        }



        //获取区域
        public Range GetRange(Int32 row1, Int32 col1, Int32 row2, Int32 col2)
        {
            // Builds the rectangle from two corner cells. Example: (2, 3, 4, 5) gives the
            // addresses "C2" and "E4" and the range C2:E4. A row or column of zero or below is
            // handed to Cells as a missing argument instead of a number. An invalid workbook
            // asserts in debug builds and returns null.
            if (!IsValidateWorkBook())
            {
                Debug.Assert(false);
                return null;
            }

            // Falls back to the active sheet when no current worksheet is set.
            if (externalWorkSheet == null)
            {
                externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
            }

            // get_Address(false, false, ...) yields relative A1 text without $ signs; get_Range
            // then spans the area between the two addresses.
            String address1 = (externalWorkSheet.Cells[row1 <= 0 ? Type.Missing : (object)row1,
                col1 <= 0 ? Type.Missing : (object)col1] as Range).get_Address(false, false, XlReferenceStyle.xlA1, false, false);
            String address2 = (externalWorkSheet.Cells[row2 <= 0 ? Type.Missing : (object)row2,
              col2 <= 0 ? Type.Missing : (object)col2] as Range).get_Address(false, false, XlReferenceStyle.xlA1, false, false);
            Range range = externalWorkSheet.get_Range(address1, address2);
            return range;
        }

        //手动指定 选择当前工作簿下的某个区域
        public bool GetExternalExcelRange(ref Int32 left, ref Int32 top, ref Int32 right, ref Int32 bottom)
        {
            // Lets the user pick cells in Excel and returns them as zero-based bounds. Only the
            // workbook reference is checked. The window handle from the connect call brings Excel
            // to the front first, so the prompt can be seen.
            if (externalWorkBook == null)
            {
                return false;
            }

            try
            {
                SetForegroundWindow(externalExcelHwnd);
                
                // Application.InputBox with type 8 returns a Range for the selected cells; on
                // cancel it returns a value that is not a Range, the cast throws, and the catch
                // returns false.
                Range myrange = (Range)externalWorkBook.Application.InputBox("Select Cell Range", "Select Cells",
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 8);
                myrange.Select();


                if (myrange != null)
                {
                    // Excel rows and columns start at 1, the outputs at 0. Example: selecting
                    // B3:D7 gives Column 2 and Row 3, so left 1, top 2, right 1 + 3 - 1 = 3 and
                    // bottom 2 + 5 - 1 = 6.
                    left = myrange.Column - 1;
                    top = myrange.Row - 1;

                    right = left + myrange.Columns.Count - 1;
                    bottom = top + myrange.Rows.Count - 1;
                
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch
            {
                
                return false;
            }
        }


        //断开联接 EXCEL 
        public void DisConnectExternalExcel()
        {
            // Releases the sheet, the workbook and their collections, then the application, and
            // clears every shared field including the window handle, so IsValidateWorkBook fails
            // until a connect runs again.
            if (externalWorkBook != null || externalWorkSheet != null)
            {
                // FinalReleaseComObject drops every reference the runtime holds on each object.
                // The sheet and workbook go before the application so Excel can exit once nothing
                // refers to it. The sheet is null after a refused connect.
                if (externalWorkSheet != null)
                {
                    Marshal.FinalReleaseComObject(externalWorkSheet);
                }
                Marshal.FinalReleaseComObject(externalXl.Worksheets);
                Marshal.FinalReleaseComObject(externalWorkBook);
                Marshal.FinalReleaseComObject(externalXl.Workbooks);
                externalWorkBook = null;
                externalWorkSheet = null;

            }

            if (externalXl != null)
            {
                Marshal.FinalReleaseComObject(externalXl);
                externalXl = null;
            }
            externalExcelHwnd = IntPtr.Zero;

            //很关键的回收内存
            GC.GetTotalMemory(false);
            // Collect, wait for finalizers, collect again: the first pass queues the finalizers of
            // unreachable wrappers, the wait runs them, and the second pass frees what they held,
            // so leftover references to Excel are dropped before the method returns.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.GetTotalMemory(true);
        }

        //得到 workbook
        public Workbook GetMyWorkBook()
        {
            // Returns the shared workbook reference itself, or null when there is no connection.
            return externalWorkBook;
        }

        //私有实现,读取单个单元数据
        private String ReadValidValue(Range rangeCell)
        {
            // Turns a single cell into text. A displayed #VALUE! or #REF! comes back as that text;
            // otherwise the raw Value2 is converted with ToString, so a cell showing 50% yields
            // 0.5 as text rather than "50%". Empty cells and ranges of more than one cell give an
            // empty string.
            if (rangeCell == null)
            {
                return "";
            }

            if (rangeCell.Count == 1) //是单个单元格
            {
                if (rangeCell.Text != null)
                {
                    String text = rangeCell.Text.ToString();
                    if (text.Contains("#VALUE!") || text.Contains("#REF!"))
                    {
                        return text;
                    }
                }
                if (rangeCell.Value2 != null)
                {
                    return rangeCell.Value2.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Activates the sheet whose name matches ignoring case; an empty name or no match does
        /// nothing. It does not change externalWorkSheet, so later calls that pass a null sheet
        /// name keep using the previous current worksheet.
        /// </summary>
        public void SelectSheet(String sheetName)
        {
            if (!IsValidateWorkBook())
            {
                Debug.Assert(false);
                return;
            }

            if (sheetName != "")
            {
                //遍历查找 Sheet 是否已经存在
                foreach (Worksheet sheet in externalWorkBook.Worksheets)
                {
                    if (sheet.Name.ToUpper() == sheetName.ToUpper())
                    {
                        sheet.Select(Type.Missing);
                    }
                }
            }

            return;
        }

        //判断是否存在指定Sheet名称,存在时 sheetName 返回实际的 Sheet 名称
        public bool ExistSheet(ref String sheetName)
        {
            // Case-insensitive lookup that also rewrites sheetName to the sheet's real spelling:
            // "sheet1" becomes "Sheet1" when such a sheet exists. It only reports and leaves the
            // current worksheet unchanged; an empty name gives false.
            if (!IsValidateWorkBook())
            {
                Debug.Assert(false);
                return false;
            }

            if (sheetName != "")
            {

                string upperName = sheetName.ToUpper();
                //遍历查找 Sheet 是否已经存在
                foreach (Worksheet sheet in externalWorkBook.Worksheets)
                {
                    if (sheet.Name.ToUpper() == upperName)
                    {
                        sheetName = sheet.Name;
                        return true;
                    }
                }
            }
           
            return false;
        }

        //获取当前激活窗口的Sheet名称
        public bool GetCurrentSheetName(ref String strSheet)
        {
            // Reports the name of externalWorkSheet, which can be a sheet chosen by an earlier
            // call rather than the one Excel shows as active. It returns true once the workbook is
            // valid, even when no worksheet is found, and leaves strSheet empty in that case.
            strSheet = "";
            if (!IsValidateWorkBook())
            {
                Debug.Assert(false);
                return false;
            }
            if (externalWorkSheet == null)
            {
                //如果当前Sheet 无效
                externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
            }

            if (externalWorkSheet != null)
            {
                if (externalWorkSheet.Name != null)
                {
                    strSheet = externalWorkSheet.Name;
                }
            }

            return true;
        }


        //设置宽度
        public void SetCellWidth(Int32 row1, Int32 col1, Int32 row2, Int32 col2, double dWidth)
        {
            // Sets the width of every column in the rectangle; IsValidateWorkSheet may first take
            // the active sheet as the current one. Unlike GetRange, the corners are used as given,
            // so rows and columns must be 1 or more.
            if (!IsValidateWorkSheet())
            {
                Debug.Assert(false);
                return;
            }

            String address1 = (externalWorkSheet.Cells[row1, col1] as Range).get_Address(false, false,
                    XlReferenceStyle.xlA1, false, false);
            String address2 = (externalWorkSheet.Cells[row2, col2] as Range).get_Address(false, false,
                    XlReferenceStyle.xlA1, false, false);
            Range range = externalWorkSheet.get_Range(address1, address2);

            // Widths above 254 are cut to 254 before Excel sees them; ColumnWidth is measured in
            // characters of the standard font.
            if (dWidth > 254)
            {
                dWidth = 254;
            }
            range.ColumnWidth = dWidth;
        }

        //获取宽度
        public double GetCellWidth(Int32 row1, Int32 col1, Int32 row2, Int32 col2)
        {
            // Returns the range's ColumnWidth as a double; when the check fails it asserts in
            // debug builds and returns 0.
            if (!IsValidateWorkSheet())
            {
                Debug.Assert(false);
                return 0;
            }

            String address1 = (externalWorkSheet.Cells[row1, col1] as Range).get_Address(false, false,
                   XlReferenceStyle.xlA1, false, false);
            String address2 = (externalWorkSheet.Cells[row2, col2] as Range).get_Address(false, false,
                    XlReferenceStyle.xlA1, false, false);
            Range range = externalWorkSheet.get_Range(address1, address2);


            return Convert.ToDouble(range.ColumnWidth);
        }

        //设置高度
        public void SetCellHeight(Int32 row1, Int32 col1, Int32 row2, Int32 col2, double dHeight)
        {
            // Same corner handling as SetCellWidth, applied to the height of every row in the
            // rectangle.
            if (!IsValidateWorkSheet())
            {
                Debug.Assert(false);
                return;
            }

            String address1 = (externalWorkSheet.Cells[row1, col1] as Range).get_Address(false, false,
                    XlReferenceStyle.xlA1, false, false);
            String address2 = (externalWorkSheet.Cells[row2, col2] as Range).get_Address(false, false,
                    XlReferenceStyle.xlA1, false, false);
            Range range = externalWorkSheet.get_Range(address1, address2);

            // Heights above 409 are cut to 409; RowHeight is in points.
            if (dHeight > 409)
            {
                dHeight = 409;
            }
            range.RowHeight = dHeight;
        }

        //获取高度
        public double GetCellHeight(Int32 row1, Int32 col1, Int32 row2, Int32 col2)
        {
            // Returns RowHeight in points as a double, or 0 after a debug assert when no worksheet
            // can be found.
            if (!IsValidateWorkSheet())
            {
                Debug.Assert(false);
                return 0;
            }

            String address1 = (externalWorkSheet.Cells[row1, col1] as Range).get_Address(false, false,
                  XlReferenceStyle.xlA1, false, false);
            String address2 = (externalWorkSheet.Cells[row2, col2] as Range).get_Address(false, false,
                    XlReferenceStyle.xlA1, false, false);
            Range range = externalWorkSheet.get_Range(address1, address2);


            return Convert.ToDouble(range.RowHeight);
        }
        /// <summary>
        /// Returns the cell's displayed text with its formatting applied and passes the locale
        /// number format back through strFormat, unlike the other Read, which returns the raw
        /// value. sheetName is resolved as in Write. null means there is no workbook or no active
        /// worksheet; an empty string means there is no cell or no text.
        /// </summary>
        public String Read(Int32 row, Int32 column, ref String strFormat, String sheetName)
        {
            if (!IsValidateWorkBook())
            {
                return null;
            }

            if (sheetName != null)
            {
                //如果指定了读取CELL 所在sheet名称 
                if (sheetName != "")
                {
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return null;
                    }
                }
            }

            Range item = externalWorkSheet.Cells[row, column] as Range;
            if (item == null)
            {
                return "";
            }
            // NumberFormatLocal uses the user's locale separators, so it pairs with the Write
            // overload that sets NumberFormatLocal.
            strFormat = item.NumberFormatLocal.ToString();
            if (item.Text == null)
            {
                return "";
            }
            return item.Text.ToString();
        }


        /// <summary>
        /// Same sheet handling as the other Read, but returns ReadValidValue's raw value text; null
        /// still marks a missing workbook or worksheet, as opposed to the empty string of an empty
        /// cell.
        /// </summary>
        public String Read(Int32 row, Int32 column, String sheetName)
        {
            if (!IsValidateWorkBook())
            {
                return null;
            }

            if (sheetName != null)
            {
                //如果指定了读取CELL 所在sheet名称 
                if (sheetName != "")
                {
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return null;
                    }
                }
            }

            Range rangeCell = externalWorkSheet.Cells[row, column] as Range;
            return ReadValidValue(rangeCell);
        }

        //写入数据
        public Boolean Write(Int32 row, Int32 column, String value, Int32 HAlign, Int32 VAlign, String sheetName)
        {
            // Same as WriteExternalExcelData, but the guard goes through IsValidateWorkBook; the
            // sheet chosen here also becomes the current worksheet.
            if (!IsValidateWorkBook())
            {
                return false;
            }

            if (sheetName != null)
            {
                //如果指定了写入CELL 所在sheet名称
                if (sheetName != "")
                {
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return false;
                    }
                }
            }

            Range item = externalWorkSheet.Cells[row, column] as Range;
            if (item == null)
            {
                return false;
            }

            item.Value2 = value;
            if (1 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
            else if (2 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            }
            else if (3 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }

            if (1 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignTop;
            }
            else if (2 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignCenter;
            }
            else if (3 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignBottom;
            }

            return true;
        }

        //写入数据
        public Boolean Write(Int32 row, Int32 column, String value, String strFormat, Int32 HAlign, Int32 VAlign, String sheetName)
        {
            // Like the other Write, but sets the cell's locale number format before the value.
            if (!IsValidateWorkBook())
            {
                return false;
            }

            if (sheetName != null)
            {
                //如果指定了写入CELL 所在sheet名称
                if (sheetName != "")
                {
                    foreach (Worksheet sheet in externalWorkBook.Worksheets)
                    {
                        if (sheet.Name.ToUpper() == sheetName.ToUpper())
                        {
                            externalWorkSheet = sheet;
                        }
                    }
                }
                else //如果没有指定，则操作 当前sheet
                {
                    externalWorkSheet = externalWorkBook.ActiveSheet as Worksheet;
                    if (externalWorkSheet == null)
                    {
                        return false;
                    }
                }
            }

            Range item = externalWorkSheet.Cells[row, column] as Range;
            if (item == null)
            {
                return false;
            }

            // The format goes first so that the value is read under it: with "@" the text "007" is
            // stored as text and keeps its zeros, while a General cell would receive the number 7.
            item.NumberFormatLocal = strFormat;
            item.Value2 = value;
            if (1 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignLeft;
            }
            else if (2 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            }
            else if (3 == HAlign)
            {
                item.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }

            if (1 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignTop;
            }
            else if (2 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignCenter;
            }
            else if (3 == VAlign)
            {
                item.VerticalAlignment = XlVAlign.xlVAlignBottom;
            }


            return true;
        }



        //获取选中表格数据
        public bool GetCellData(Int32 row, Int32 col, ref double dFontSize, ref Int32 HAlign, ref Int32 VAlign, ref String strVal)
        {

            // The alignment outputs are reset to 0 up front, so 0 means an alignment outside
            // left/centre/right or top/centre/bottom, such as general. dFontSize and strVal keep
            // the caller's values when the method returns false.
            HAlign = 0;
            VAlign = 0;

            if (!IsValidateWorkSheet())
            {
                Debug.Assert(false);
                return false;
            }


            Range item = externalWorkSheet.Cells[row, col] as Range;
            if (item == null)
            {
                return false;
            }
            if (item.Font == null)
            {
                return false;
            }

            // When Font.Size fails to convert, for example when it comes back as DBNull, the size
            // is estimated as 70% of the cell height, so a 20-point row gives 14; 11 is used if
            // even that fails.
            try
            {
                dFontSize = Convert.ToDouble(item.Font.Size);
            }
            catch (System.Exception)
            {
                try
                {
                    dFontSize = Convert.ToDouble(item.Height) * 0.7;
                }
                catch (System.Exception)
                {
                    dFontSize = 11;
                }
            }



            // The alignment is mapped back to the same 1/2/3 codes that Write takes, so values
            // read here can be written again.
            XlHAlign nHAlign = (XlHAlign)item.HorizontalAlignment;
            XlVAlign nVAlign = (XlVAlign)item.VerticalAlignment;
            if (nHAlign == XlHAlign.xlHAlignLeft)
            {
                HAlign = 1;
            }
            else if (nHAlign == XlHAlign.xlHAlignCenter)
            {
                HAlign = 2;
            }
            else if (nHAlign == XlHAlign.xlHAlignRight)
            {
                HAlign = 3;
            }


            if (nVAlign == XlVAlign.xlVAlignTop)
            {
                VAlign = 1;
            }
            else if (nVAlign == XlVAlign.xlVAlignCenter)
            {
                VAlign = 2;
            }
            else if (nVAlign == XlVAlign.xlVAlignBottom)
            {
                VAlign = 3;
            }

            ////内容
            strVal = ReadValidValue(item);

            return true;

        }



        //是否有合并信息
        public bool HasMergeInfo(Int32 row1, Int32 col1, Int32 row2, Int32 col2)
        {
            // Asks Excel through MergeCells whether the rectangle is merged; the result is false
            // when GetRange gives null or MergeCells converts to false.
            try
            {
                Range range = GetRange(row1, col1, row2, col2);
                if (range == null)
                {
                    return false;
                }

                if (!Convert.ToBoolean(range.MergeCells))
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
            }
            return true;
        }


        //获取合并区间 
        public int GetMergeInfo(Int32 row, Int32 col, ref Int32 left, ref Int32 top, ref Int32 right, ref Int32 bottom)
        {
            // Finds the merged block that contains cell (row, col), writes its zero-based bounds
            // and returns its cell count; a cell that is not merged returns 0 and leaves the
            // outputs untouched.
            Range range = GetRange(row, col, row, col);
            if (range == null)
            {
                return 0;
            }

            if (!Convert.ToBoolean(range.MergeCells))
            {
                return 0;
            }

            int count = range.MergeArea.Count;

            if (count > 0)
            {
                // Min/max scan over every cell of the merge area. Example: with B2:D3 merged,
                // asking for (2, 3) gives a count of 6, rows 2 to 3 and columns 2 to 4, so left 1,
                // top 1, right 3 and bottom 2.
                int rowMax = Int32.MinValue;
                int rowMin = Int32.MaxValue;
                int colMax = Int32.MinValue;
                int colMin = Int32.MaxValue;

                foreach (Range cell in range.MergeArea)
                {
                    if (cell.Row > rowMax)
                    {
                        rowMax = cell.Row;
                    }
                    if (cell.Row < rowMin)
                    {
                        rowMin = cell.Row;
                    }
                    if (cell.Column > colMax)
                    {
                        colMax = cell.Column;
                    }
                    if (cell.Column < colMin)
                    {
                        colMin = cell.Column;
                    }
                }

                left = colMin - 1;
                top = rowMin - 1;
                right = colMax - 1;
                bottom = rowMax - 1;
            }

            return count;
        }


        //设置字体颜色
        public void SetFontColor(Int32 row1, Int32 col1, Int32 row2, Int32 col2, Int32 color)
        {
            // Excel reads color as red + 256 × green + 65536 × blue, so 255 is pure red and 65280
            // pure green; the colour applies to every cell in the rectangle.
            Range range = GetRange(row1, col1, row2, col2);
            if (range != null)
            {
                range.Font.Color = color;
            }
        }


        //获取字体颜色
        public bool GetFontColor(Int32 row1, Int32 col1, Int32 row2, Int32 col2, ref Int32 color)
        {
            // Also returns false when GetRange yields null; on false the color argument keeps its
            // previous value.
            Range range = GetRange(row1, col1, row2, col2);
            if (range != null)
            {
                // Font.Color comes back as a double in the same RGB integer form SetFontColor
                // takes, or DBNull when the cells differ in colour, which gives false.
                Object fontColor = range.Font.Color;
                if (fontColor is DBNull)
                {
                    return false;
                }
                color = Convert.ToInt32(fontColor);
                return true;
            }
            return false;
        }


        //设置自适应
        public void AutoFit(Int32 row, Int32 column)
        {
            // Works on the current worksheet directly, without the validity checks that the other
            // methods make, so it needs a connected workbook with a current worksheet already set.
            // It adjusts the width of the cell's column and the height of its row to fit.
            Range range = externalWorkSheet.Cells[row, column] as Range;
            if (range != null)
            {
                range.Columns.AutoFit();
                range.Rows.AutoFit();
            }
        }

        // 显示地址
        public string GetCellAddress(Int32 row, Int32 col)
        {
            // Returns an absolute A1 address, because the omitted RowAbsolute and ColumnAbsolute
            // default to true: (2, 3) gives "$C$2", unlike the relative "C2" that GetRange builds
            // internally.
            Range range = GetRange(row, col, row, col);
            if (range != null)
            {
                return range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
            }
            else
            {
                return "";
            }
        }
    }
}
