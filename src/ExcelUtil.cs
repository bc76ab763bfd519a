/*
 * Finds a running Excel instance by process name and attaches to it through COM. It then either
 * lists each open workbook with its active sheet name, or minimizes every workbook window. Both
 * public methods follow the same path: scan the processes for one named EXCEL, get the running
 * Excel.Application object, make it visible, walk its Workbooks, and release the COM reference in
 * a finally block. Callers reach the class through GetInstance, which keeps one shared instance.
 * The line-style, weight and border-index declarations carry no behaviour of their own.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace ZALTANIA
{
    public class ExcelUtil
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;

        [DllImportAttribute("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImportAttribute("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern void SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Members after DOT take implicit values, so DASH is 3, CONTINUOUS 4, DASHDOT 5,
        /// DASHDOTDOT 6 and SLANT_DASHDOT 7.
        /// </summary>
        public enum EN_XL_LINE_STYLE
        {
            EN_XL_LINE_STYLE_NONE = 0,                   // 없음
            EN_XL_LINE_STYLE_DOUBLE = 1,                 // 이중
            EN_XL_LINE_STYLE_DOT = 2,                    // 점선
            EN_XL_LINE_STYLE_DASH,                       // 은선
            EN_XL_LINE_STYLE_CONTINUOUS,                 // 실선
            EN_XL_LINE_STYLE_DASHDOT,                    // 일점쇄법
            EN_XL_LINE_STYLE_DASHDOTDOT,                 // 이점쇄선
            EN_XL_LINE_STYLE_SLANT_DASHDOT               // 경사져있는 쇄선
        };

        /// <summary>
        /// Only Medium is set explicitly, and the rest count up from it, so Hairline is 1, Thin 2
        /// and Thick 3.
        /// </summary>
        public enum EN_XL_BORDER_LINE_WEIGHT
        {
            EN_XL_BORDER_LINE_WEIGHT_Medium = 0,         // 중간 두께
            EN_XL_BORDER_LINE_WEIGHT_Hairline,           // 가는 선
            EN_XL_BORDER_LINE_WEIGHT_Thin,               // 얇은 선
            EN_XL_BORDER_LINE_WEIGHT_Thick,              // 굵은 선
        };

        /// <summary>
        /// Each border index is a single bit, so sides can be combined with bitwise OR, and the
        /// combined values below are such unions.
        /// </summary>
        private const int EXCEL_BORDER_INDEX_LEFT = 1;
        private const int EXCEL_BORDER_INDEX_TOP = 2;
        private const int EXCEL_BORDER_INDEX_RIGHT = 4;
        private const int EXCEL_BORDER_INDEX_BOTTOM = 8;
        private const int EXCEL_BORDER_INDEX_INSIDE_VER = 16;
        private const int EXCEL_BORDER_INDEX_INSIDE_HOR = 32;
        /// <summary>
        /// 15 is 1|2|4|8, the four outer sides.
        /// </summary>
        private const int EXCEL_BORDER_INDEX_OUTSIDE_ALL = 15;
        /// <summary>
        /// 48 is 16|32, both inside directions.
        /// </summary>
        private const int EXCEL_BORDER_INDEX_INSIDE_ALL = 48;
        /// <summary>
        /// 63 is 15|48, every outer side and inside line.
        /// </summary>
        private const int EXCEL_BORDER_INDEX_ALL = 63;

        /// <summary>
        /// The constructor is private, so instances come only from GetInstance.
        /// </summary>
        private ExcelUtil() { }
        ~ExcelUtil() { }
        public static ExcelUtil MyControl;
        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static ExcelUtil GetInstance()
        {
            if (MyControl == null)
            {
                MyControl = new ExcelUtil();
            }
            return MyControl;
        }
        /// <summary>
        /// Fills two parallel lists, so index i of arSheetNames is the active sheet of the workbook
        /// at index i of arWorkBookNames. Returns false when no EXCEL process exists or the process
        /// scan throws. Returns true once Excel is found, even if attaching or enumerating then
        /// fails and shows a message box.
        /// </summary>
        public Boolean GetAllWorkBookNameAndActiveSheetName(ref ArrayList arWorkBookNames, ref ArrayList arSheetNames)
        {
            // Clearing first means entries from an earlier call never remain in either list.
            arWorkBookNames.Clear();
            arSheetNames.Clear();

            try
            {
                Boolean isExcelON = false;
                Process[] myprocess = Process.GetProcesses();
                foreach (Process myp in myprocess)
                {
                    // The comparison is exact and case-sensitive, and ProcessName carries no .exe
                    // suffix.
                    if (myp.ProcessName == "EXCEL")
                    {
                        isExcelON = true;
                        break;
                    }
                }

                if (isExcelON)
                {
                    Excel.Application app = null;

                    try
                    {
                        // Attaches to the instance already registered as running instead of
                        // starting a new one. It throws when none is registered, and the catch
                        // below turns that into a message box.
                        app = (Excel.Application)Marshal.GetActiveObject("Excel.Application");
                        app.Visible = true;

                        foreach (Workbook wb in app.Workbooks)
                        {
                            // WorkBook 검출하기
                            // 워크북의 활성화된 워크시트 검출하기                        
                            // A chart sheet gives no worksheet, and then an empty name.
                            Worksheet activeSheet = wb.ActiveSheet as Worksheet;
                            string sheetname = activeSheet != null ? activeSheet.Name : String.Empty;

                            arWorkBookNames.Add(wb.Name);
                            arSheetNames.Add(sheetname);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                    finally
                    {
                        if (app != null)
                            Marshal.ReleaseComObject(app);
                    }

                    // Reached even after the inner catch, so true only means an Excel process was
                    // seen, and the lists may be empty or partly filled.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// minimize
        /// </summary>
        public void Minimize()
        {
            // Sets every window of every open workbook to minimized. If no EXCEL process is found
            // it does nothing, COM failures show a message box, and any other exception is
            // swallowed, so the caller gets no signal of success.
            try
            {
                Boolean isExcelON = false;
                Process[] myprocess = Process.GetProcesses();

                foreach (Process myp in myprocess)
                {
                    if (myp.ProcessName == "EXCEL")
                    {
                        isExcelON = true;
                        break;
                    }
                }

                if (isExcelON)
                {
                    Excel.Application app = null;
                    try
                    {
                        app = (Excel.Application)Marshal.GetActiveObject("Excel.Application");
                        // Excel is made visible before its windows are minimized, so a hidden
                        // instance ends up shown with minimized windows.
                        app.Visible = true;

                        foreach (Workbook wb in app.Workbooks)
                        {
                            // A workbook can have several windows, and each one is minimized on
                            // its own.
                            foreach (Window w in wb.Windows)
                            {
                                w.WindowState = XlWindowState.xlMinimized;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                    finally
                    {
                        // Releases only this method's reference to the Application, and the Excel
                        // process itself keeps running.
                        if (app != null)
                            Marshal.ReleaseComObject(app);
                    }
                }
            }
            catch
            {

            }
        }
    }
}
