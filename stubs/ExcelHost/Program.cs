/*
 * The example's stand-in for Excel and for the desktop analysis program, and no more. It
 * registers the program's window in the user32 stand-in, writes the MXL file with that handle,
 * makes the stand-in Excel with a workbook and registers its XLMAIN window, and starts the add-in.
 * Then each line of standard input goes to the add-in's IPC window as the program's WM_COPYDATA,
 * and the add-in workbook's cells at the line's address are printed:
 *   PTAG|B2|text1|text2   OTAG|B4|text1|text2|text3   ITEXT|B2|file|sheet|range
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Message = System.Windows.Forms.Message;
using Microsoft.Office.Interop.Excel;
using ZALTANIA;
using Utility;

namespace ExcelHost
{
    public class Program
    {
        public delegate IntPtr WindowProc(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam);

        // Stand-in only: what creating a window does on Windows
        [DllImport("user32.dll")]
        public static extern IntPtr RegisterWindow(String className, String title, WindowProc proc);

        public static IntPtr hProgramWnd = IntPtr.Zero;
        public static Application excel = null;
        // Kept here so that the collector leaves the procedure that user32 calls
        private static WindowProc programProc = null;

        [STAThread]
        public static void Main()
        {
            Start(PrintMessage);

            String line;
            while ((line = Console.ReadLine()) != null)
            {
                String[] parts = line.Split('|');
                IPCForm.MyStruct data = new IPCForm.MyStruct();
                data.nNumber = Array.IndexOf(new String[] { "PTAG", "OTAG", "ITEXT" }, parts[0]) + 1;
                data.hParentDALVITIXWnd = hProgramWnd.ToInt32();
                data.strMessageAddress = parts.Length > 1 ? parts[1] : "";
                data.strMessage1 = parts.Length > 2 ? parts[2] : "";
                data.strMessage2 = parts.Length > 3 ? parts[3] : "";
                data.strMessage3 = parts.Length > 4 ? parts[4] : "";
                Deliver(data);

                if (data.strMessageAddress != "")
                {
                    Worksheet sheet = ExcelControl.GetInstance().GetMyWorkBook().ActiveSheet as Worksheet;
                    Range cell = sheet.get_Range(data.strMessageAddress, Type.Missing);
                    Console.Write("{0} {1}:", parts[0], data.strMessageAddress);
                    for (Int32 i = 0; i < parts.Length - 2; i++)
                    {
                        Console.Write(" [{0}]", (sheet.Cells[cell.Row, cell.Column + i] as Range).Text);
                    }
                    Console.WriteLine();
                }
            }
        }

        // The desktop program and Excel as the add-in finds them when Excel loads it
        public static void Start(WindowProc proc)
        {
            programProc = proc;
            hProgramWnd = RegisterWindow("DALVITIX", "DALVITIX", programProc);
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "DALVITIX.mxl"), hProgramWnd.ToInt64() + "\r\n");

            excel = new Application();
            Workbook workbook = excel.Workbooks.Add(Type.Missing);
            RegisterWindow("XLMAIN", workbook.Name + " - Excel", null);

            new ThisAddIn().Startup(excel);
        }

        // Hands data to the add-in's IPC window as a WM_COPYDATA from the desktop program
        public static void Deliver(Object data)
        {
            Win32API.COPYDATASTRUCT cds = new Win32API.COPYDATASTRUCT();
            cds.cbData = Marshal.SizeOf(data);
            cds.lpData = Marshal.AllocHGlobal(cds.cbData);
            Marshal.StructureToPtr(data, cds.lpData, false);
            IntPtr ptrCopyData = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
            Marshal.StructureToPtr(cds, ptrCopyData, false);

            Message m = Message.Create(IPCForm.GetInstance().Handle, Win32API.WM_COPYDATA, hProgramWnd, ptrCopyData);
            IPCForm.GetInstance().WindowTarget.OnMessage(ref m);

            Marshal.FreeHGlobal(ptrCopyData);
            Marshal.FreeHGlobal(cds.lpData);
        }

        // The desktop program's window prints each WM_COPYDATA it gets
        private static IntPtr PrintMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == Win32API.WM_COPYDATA)
            {
                Win32API.COPYDATASTRUCT cds = (Win32API.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32API.COPYDATASTRUCT));
                IPCForm.MyStruct data = (IPCForm.MyStruct)Marshal.PtrToStructure(cds.lpData, typeof(IPCForm.MyStruct));
                Console.WriteLine("program got {0}: [{1}] [{2}] [{3}] at {4}", data.nNumber,
                                  data.strMessage1, data.strMessage2, data.strMessage3, data.strMessageAddress);
            }
            return IntPtr.Zero;
        }
    }
}
