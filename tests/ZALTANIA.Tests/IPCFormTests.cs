/*
 * Starts the example host once for the whole class and checks both directions of messaging between
 * it and the add-in. Program.Deliver sends answers into the add-in, and IPCForm.SendData sends
 * data back to the program window, where Receive unmarshals it into statics. Those statics and the
 * started flag last for the whole run, so a test reads the latest message and compares counts
 * rather than expecting a fresh state.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Utility;
using Xunit;
using ExcelHost;

namespace ZALTANIA.Tests
{
    /// <summary>
    /// The add-in started by the example host, as Excel starts it, with this class's procedure
    /// as the desktop program's window.
    /// </summary>
    public class IPCFormTests
    {
        /// <summary>
        /// Static so the host starts only once, though xUnit builds a new instance of the class for
        /// each test.
        /// </summary>
        private static Boolean started = false;
        private static Int32 receivedCount = 0;
        private static IPCForm.MyStruct received;

        /// <summary>
        /// Larger than MyStruct, so a message of this size checks that any other size is ignored.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct Bigger
        {
            public IPCForm.MyStruct data;
            public Int32 extra;
        }

        public IPCFormTests()
        {
            if (!started)
            {
                Program.Start(Receive);
                started = true;
            }
        }

        private static IntPtr Receive(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            // lParam points to a COPYDATASTRUCT whose lpData holds one MyStruct; the count lets a
            // test tell whether any message arrived at all.
            Win32API.COPYDATASTRUCT cds = (Win32API.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32API.COPYDATASTRUCT));
            received = (IPCForm.MyStruct)Marshal.PtrToStructure(cds.lpData, typeof(IPCForm.MyStruct));
            receivedCount++;
            return IntPtr.Zero;
        }

        private static IPCForm.MyStruct Answer(Int32 number, String address, String text1, String text2, String text3)
        {
            IPCForm.MyStruct data = new IPCForm.MyStruct();
            data.nNumber = number;
            data.strMessageAddress = address;
            data.strMessage1 = text1;
            data.strMessage2 = text2;
            data.strMessage3 = text3;
            return data;
        }

        [Fact]
        public void StartHoldsExcelItsWorkbookAndTheProgramWindow()
        {
            Assert.Same(Program.excel, ExcelControl.myXl);
            Assert.Same(Program.excel.ActiveWorkbook, ExcelControl.GetInstance().GetMyWorkBook());
            Assert.Equal(Win32API.FindWindow("XLMAIN", null), ExcelControl.ExcelHwnd);
            Assert.Equal(Program.hProgramWnd, IPCForm.GetInstance().TargetWnd);
        }

        [Fact]
        public void AnswersLandInTheWorkbookAndTheFile()
        {
            String file = Path.GetTempFileName();
            // The ITEXT answer writes B2:D3 to the file, so the file shows what the PTAG answer at
            // a relative address and the OTAG answer at an absolute address put in rows 2 and 3.
            Program.Deliver(Answer(ExcelControl.DALVITIX_MSG_PTAG, "B2", "P1", "P2", ""));
            Program.Deliver(Answer(ExcelControl.DALVITIX_MSG_OTAG, "$B$3", "O1", "O2", "O3"));
            Program.Deliver(Answer(ExcelControl.DALVITIX_MSG_ITEXT, "B9", file, "", "B2:D3"));

            Assert.Equal(new[] { "P1\tP2\t", "O1\tO2\tO3" }, File.ReadAllLines(file));
            File.Delete(file);
        }

        [Fact]
        public void OtherSizesAndEmptyAddressesWriteNothing()
        {
            // Only this correctly sized message with an address writes B20; the bigger struct and
            // the empty address change nothing.
            Program.Deliver(Answer(ExcelControl.DALVITIX_MSG_PTAG, "B20", "P1", "P2", ""));
            Program.Deliver(new Bigger { data = Answer(ExcelControl.DALVITIX_MSG_PTAG, "B20", "big", "big", "") });
            Program.Deliver(Answer(ExcelControl.DALVITIX_MSG_PTAG, "", "none", "none", ""));

            Worksheet sheet = (Worksheet)ExcelControl.myWorkBook.ActiveSheet;
            Assert.Equal("P1", sheet.get_Range("B20", Type.Missing).Value2);
        }

        [Fact]
        public void SendDataReachesTheProgramWindowUnlessNoTarget()
        {
            IPCForm form = IPCForm.GetInstance();
            // The program window receives the number, the three texts, the address and Excel's
            // window handle in one MyStruct.
            form.SendData(7, "a", "b", "c", "$C$5");
            Assert.Equal(new Object[] { 7, "a", "b", "c", "$C$5", ExcelControl.ExcelHwnd.ToInt32() },
                         new Object[] { received.nNumber, received.strMessage1, received.strMessage2,
                                        received.strMessage3, received.strMessageAddress, received.hExcelWnd });

            Int32 count = receivedCount;
            // With TargetWnd zero nothing is sent; the target is put back at once because the form
            // is a shared singleton used by later tests.
            form.TargetWnd = IntPtr.Zero;
            form.SendData(8, "a", "b", "c", "$C$5");
            form.TargetWnd = Program.hProgramWnd;
            Assert.Equal(count, receivedCount);
        }
    }
}
