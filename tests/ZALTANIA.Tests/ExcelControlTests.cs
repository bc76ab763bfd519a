/*
 * Tests the in-Excel add-in control against a new workbook in a new Excel instance for each test.
 * The constructor swaps that workbook into the static ExcelControl.myWorkBook, and Dispose
 * restores the workbook and both window handles, so no test leaves shared state for the next.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace ZALTANIA.Tests
{
    public class ExcelControlTests : IDisposable
    {
        private static readonly String MxlFile = Path.Combine(Path.GetTempPath(), "DALVITIX.mxl");
        private ExcelControl control = ExcelControl.GetInstance();
        private Worksheet sheet;
        // The add-in's state as the start left it, given back after each test
        private Workbook savedWorkBook = ExcelControl.myWorkBook;
        private IntPtr savedProgramHwnd = ExcelControl.ParentDALVITIXProgramHwnd;
        private IntPtr savedExcelHwnd = ExcelControl.ExcelHwnd;

        public ExcelControlTests()
        {
            ExcelControl.myWorkBook = new Application().Workbooks.Add(Type.Missing);
            sheet = (Worksheet)ExcelControl.myWorkBook.ActiveSheet;
        }

        public void Dispose()
        {
            ExcelControl.myWorkBook = savedWorkBook;
            ExcelControl.ParentDALVITIXProgramHwnd = savedProgramHwnd;
            ExcelControl.ExcelHwnd = savedExcelHwnd;
        }

        private String Cell(String address)
        {
            // Convert.ToString turns an empty cell's null Value2 into an empty string, which the
            // assertions compare against.
            return Convert.ToString(sheet.get_Range(address, Type.Missing).Value2);
        }

        [Fact]
        public void ReadMXLFileGivesTheProgramHandleOrZero()
        {
            // Only the first line of the file is used as the handle; ReadMXLFile also stores it
            // and the Excel handle it was given in the statics.
            File.WriteAllText(MxlFile, "4660\r\nmore\r\n");
            Assert.Equal(new IntPtr(4660), control.ReadMXLFile(new IntPtr(77)));
            Assert.Equal(new IntPtr(4660), ExcelControl.ParentDALVITIXProgramHwnd);
            Assert.Equal(new IntPtr(77), ExcelControl.ExcelHwnd);

            // A first line that is not a number, or a missing file, gives IntPtr.Zero.
            File.WriteAllText(MxlFile, "no handle\r\n");
            Assert.Equal(IntPtr.Zero, control.ReadMXLFile(IntPtr.Zero));
            File.Delete(MxlFile);
            Assert.Equal(IntPtr.Zero, control.ReadMXLFile(IntPtr.Zero));
        }

        [Fact]
        public void AnswersGoOnceToTheRememberedAddressAndTheCellsToItsRight()
        {
            // Each remembered address takes one answer only, so the second PTAG changes nothing,
            // and D2 stays empty.
            control.SetFuncInfo("$B$2", ExcelControl.DALVITIX_MSG_PTAG);
            control.OnPTAG("P1", "P2");
            control.OnPTAG("again", "again");
            control.SetFuncInfo("C4", ExcelControl.DALVITIX_MSG_OTAG);
            control.OnOTAG("O1", "O2", "O3");

            Assert.Equal(new[] { "P1", "P2", "", "O1", "O2", "O3" },
                         new[] { Cell("B2"), Cell("C2"), Cell("D2"), Cell("C4"), Cell("D4"), Cell("E4") });
        }

        [Fact]
        public void OnITEXTWritesTheRangeAsTabSeparatedLines()
        {
            Worksheet second = ExcelControl.myWorkBook.Worksheets[1];
            second.get_Range("B2", Type.Missing).Value2 = "1";
            second.get_Range("C3", Type.Missing).Value2 = "x";
            String file = Path.GetTempFileName();

            // The range is given bottom-right first and the sheet name in lower case, yet the
            // output covers B2:C3 row by row, with empty cells as empty fields.
            control.OnITEXT(file, "sheet2", "C3:B2");

            Assert.Equal(new[] { "1\t", "\tx" }, File.ReadAllLines(file));
            File.Delete(file);
        }
    }
}
