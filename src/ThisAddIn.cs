using System;
using Microsoft.Office.Interop.Excel;

namespace ZALTANIA
{
    /// <summary>
    /// The start: Excel calls Startup when it loads the add-in.
    /// </summary>
    public class ThisAddIn
    {
        public void Startup(Application application)
        {
            ExcelControl.myXl = application;
            ExcelControl.myWorkBook = application.ActiveWorkbook;
            // With no workbook open, a blank one is added, as in ConnectExternalExcel
            if (ExcelControl.myWorkBook == null)
            {
                ExcelControl.myWorkBook = application.Workbooks.Add(Type.Missing);
            }

            // The IPC window and its handle; making it reads the MXL file
            IntPtr hIPCWnd = IPCForm.GetInstance().Handle;
        }
    }
}
