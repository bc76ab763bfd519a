using System;
using System.IO;
using Microsoft.Office.Interop.Excel;

namespace ZALTANIA
{
    /// <summary>
    /// The add-in's own control: the Excel it runs in, its workbook, and the answers of the
    /// desktop program, written on that workbook's active sheet. All state is static.
    /// </summary>
    public class ExcelControl
    {
        public static Application myXl = null;
        public static Workbook myWorkBook = null;
        public static IntPtr ExcelHwnd = IntPtr.Zero;
        public static IntPtr ParentDALVITIXProgramHwnd = IntPtr.Zero;
        public static ExcelControl MyControl = null;

        public const int DALVITIX_MSG_PTAG = 1;
        public const int DALVITIX_MSG_OTAG = 2;
        public const int DALVITIX_MSG_ITEXT = 3;

        // Where the answer to message nFuncMsg goes; "" when no address was given
        private static String strFuncAddress = "";
        private static Int32 nFuncMsg = 0;

        public static ExcelControl GetInstance()
        {
            if (MyControl == null)
            {
                MyControl = new ExcelControl();
            }
            return MyControl;
        }

        private ExcelControl()
        {
        }

        // The add-in's own workbook
        public Workbook GetMyWorkBook()
        {
            return myWorkBook;
        }

        /// <summary>
        /// The desktop program writes DALVITIX.mxl in the temp folder before it starts Excel; its
        /// first line is the program's window handle in decimal. Zero when the file is missing or
        /// holds no number.
        /// </summary>
        public IntPtr ReadMXLFile(IntPtr hExcelWnd)
        {
            if (hExcelWnd != IntPtr.Zero)
            {
                ExcelHwnd = hExcelWnd;
            }

            String strFile = Path.Combine(Path.GetTempPath(), "DALVITIX.mxl");
            if (!File.Exists(strFile))
            {
                return IntPtr.Zero;
            }

            String strLine;
            using (StreamReader reader = new StreamReader(strFile))
            {
                strLine = reader.ReadLine();
            }
            Int64 hWnd;
            if (strLine == null || !Int64.TryParse(strLine.Trim(), out hWnd))
            {
                return IntPtr.Zero;
            }

            ParentDALVITIXProgramHwnd = new IntPtr(hWnd);
            return ParentDALVITIXProgramHwnd;
        }

        // Remembers the A1 address, such as B2 or $B$2, where the answer to nMsg goes
        public void SetFuncInfo(String strAddress, Int32 nMsg)
        {
            strFuncAddress = strAddress;
            nFuncMsg = nMsg;
        }

        public void OnPTAG(String strMessage1, String strMessage2)
        {
            WriteAnswer(DALVITIX_MSG_PTAG, new String[] { strMessage1, strMessage2 });
        }

        public void OnOTAG(String strMessage1, String strMessage2, String strMessage3)
        {
            WriteAnswer(DALVITIX_MSG_OTAG, new String[] { strMessage1, strMessage2, strMessage3 });
        }

        /// <summary>
        /// Writes the values of strRange on sheet strSheet ("" for the active sheet) to strFile:
        /// one line a row, the cells separated by a tab.
        /// </summary>
        public void OnITEXT(String strFile, String strSheet, String strRange)
        {
            if (myWorkBook == null)
            {
                return;
            }

            Worksheet sheet = myWorkBook.ActiveSheet as Worksheet;
            if (!String.IsNullOrEmpty(strSheet))
            {
                foreach (Worksheet ws in myWorkBook.Worksheets)
                {
                    if (ws.Name.ToUpper() == strSheet.ToUpper())
                    {
                        sheet = ws;
                    }
                }
            }

            Range range = sheet.get_Range(strRange, Type.Missing);
            using (StreamWriter writer = new StreamWriter(strFile))
            {
                for (Int32 row = range.Row; row < range.Row + range.Rows.Count; row++)
                {
                    String[] values = new String[range.Columns.Count];
                    for (Int32 i = 0; i < values.Length; i++)
                    {
                        values[i] = Convert.ToString((sheet.Cells[row, range.Column + i] as Range).Value2);
                    }
                    writer.WriteLine(String.Join("\t", values));
                }
            }
        }

        // The texts go to the remembered cell and the cells to its right; the address is used once
        private void WriteAnswer(Int32 nMsg, String[] texts)
        {
            if (nFuncMsg != nMsg || strFuncAddress == "" || myWorkBook == null)
            {
                return;
            }

            Worksheet sheet = myWorkBook.ActiveSheet as Worksheet;
            Range cell = sheet.get_Range(strFuncAddress, Type.Missing);
            for (Int32 i = 0; i < texts.Length; i++)
            {
                (sheet.Cells[cell.Row, cell.Column + i] as Range).Value2 = texts[i];
            }
            strFuncAddress = "";
        }
    }
}
