/*
 * Drives a separate Excel instance through the ExternalExcelControl singleton, which keeps the
 * Excel application, workbook and worksheet in public statics that these tests read and overwrite
 * directly. xUnit builds a new instance for each test, so every test starts with
 * ConnectExternalExcel and a blank workbook whose sheets Sheet1 to Sheet3 are empty. Because Excel
 * and the statics are shared, the assembly attribute turns off parallel test runs. Rows and
 * columns passed to the control are 1-based; only the bounds that GetMergeInfo and
 * GetExternalExcelRange hand back are zero-based.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALTANIA.Tests
{
    public class ExternalExcelControlTests
    {
        private ExternalExcelControl control = ExternalExcelControl.GetInstance();

        public ExternalExcelControlTests()
        {
            control.ConnectExternalExcel();
        }

        /// <summary>
        /// Looks the sheet up by exact, case-sensitive name, bypassing the control so the tests
        /// check Excel's own state; gives null when no sheet has that name.
        /// </summary>
        private static Range Cell(String sheetName, String address)
        {
            foreach (Worksheet sheet in ExternalExcelControl.externalWorkBook.Worksheets)
            {
                if (sheet.Name == sheetName)
                {
                    return sheet.get_Range(address, Type.Missing);
                }
            }
            return null;
        }

        private String CurrentSheet()
        {
            String name = "";
            control.GetCurrentSheetName(ref name);
            return name;
        }

        [Fact]
        public void ConnectStartsANewExcelWithABlankWorkbook()
        {
            // A repeated connect also succeeds and gives a fresh Book1 with Sheet1 current; an
            // empty name is refused, while any other name is accepted without renaming the
            // workbook.
            Assert.True(control.ConnectExternalExcel());
            Assert.Equal("Book1", control.GetCurrentWorkbookFullFileName());
            Assert.Equal("Sheet1", CurrentSheet());
            Assert.False(control.ConnectExternalExcel(""));
            Assert.True(control.ConnectExternalExcel("Report"));
            Assert.Equal("Book1", control.GetCurrentWorkbookFullFileName());
        }

        [Fact]
        public void WriteThenReadACell()
        {
            // Write takes row, column, text, horizontal and vertical alignment codes and an
            // optional sheet name; the codes 3 and 1 come back unchanged from GetCellData below,
            // with the default font size 11.
            Assert.True(control.Write(2, 3, "12.5", 3, 1, "Sheet2"));

            String format = "";
            // The overload with a ref format also gives the cell's number format; a null sheet
            // means the current sheet, which the Write above switched to Sheet2.
            Assert.Equal("12.5", control.Read(2, 3, ref format, null));
            Assert.Equal("General", format);
            Assert.Equal("12.5", control.Read(2, 3, "sheet2"));

            Double size = 0;
            Int32 hAlign = 0, vAlign = 0;
            String value = "";
            Assert.True(control.GetCellData(2, 3, ref size, ref hAlign, ref vAlign, ref value));
            Assert.Equal(new Object[] { 11.0, 3, 1, "12.5" }, new Object[] { size, hAlign, vAlign, value });

            // These two calls take the same row and column order and reach the same current sheet
            // as Write and Read.
            Assert.True(control.WriteExternalExcelData(4, 1, "x", 2, 2, null));
            Assert.Equal("x", control.ReadExternalExcelData(4, 1));
        }

        [Fact]
        public void SheetChoiceKeepsTakesActiveOrMatchesIgnoringCase()
        {
            // A sheet name matches ignoring case and becomes the current sheet; null keeps it, and
            // an unknown name leaves it too, so all three writes land in Sheet3's A1 and the last
            // value c remains.
            control.Write(1, 1, "a", 0, 0, "SHEET3");
            Assert.Equal("Sheet3", CurrentSheet());
            control.Write(1, 1, "b", 0, 0, null);
            control.Write(1, 1, "c", 0, 0, "nosuch");
            Assert.Equal("Sheet3", CurrentSheet());
            Assert.Equal("c", Cell("Sheet3", "A1").Value2);

            // An empty name instead falls back to the workbook's active sheet, Sheet1, while the
            // earlier value in Sheet3 is still readable by name.
            control.Write(1, 1, "d", 0, 0, "");
            Assert.Equal("Sheet1", CurrentSheet());
            Assert.Equal("c", control.Read(1, 1, "sheet3"));
            String format = "";
            Assert.Equal("d", control.Read(1, 1, ref format, ""));
        }

        [Fact]
        public void FormatIsSetBeforeTheValue()
        {
            String format = "";
            // The overload with a format string applies it before the value, so the text format @
            // keeps the leading zeros; without it Excel parses 007 as the number 7.
            control.Write(1, 1, "007", "@", 0, 0, null);
            Assert.Equal("007", control.Read(1, 1, ref format, null));
            Assert.Equal("@", format);

            control.Write(2, 1, "007", 0, 0, null);
            Assert.Equal("7", control.Read(2, 1, null));

            // A number format changes only the shown text: the format-returning Read gives the
            // displayed 3.14, the plain Read the stored 3.14159.
            control.Write(3, 1, "3.14159", "0.00", 0, 0, null);
            Assert.Equal("3.14", control.Read(3, 1, ref format, null));
            Assert.Equal("0.00", format);
            Assert.Equal("3.14159", control.Read(3, 1, null));
        }

        [Fact]
        public void GetCellDataGivesAlignmentCodesAndFontSize()
        {
            Double size = 0;
            Int32 hAlign = 0, vAlign = 0;
            String value = "";
            // For codes 1 to 3, each alignment code written is read back as the same code in both
            // directions.
            for (Int32 code = 1; code <= 3; code++)
            {
                control.Write(code, 1, "v", code, code, null);
                control.GetCellData(code, 1, ref size, ref hAlign, ref vAlign, ref value);
                Assert.Equal(new[] { code, code }, new[] { hAlign, vAlign });
            }

            // Changes made straight through Excel are also seen: font size 14, and a centred
            // vertical alignment reads as code 2, while the horizontal code written as 0 stays 0.
            Cell("Sheet1", "B1").Font.Size = 14;
            control.Write(1, 2, "v", 0, 0, null);
            Cell("Sheet1", "B1").VerticalAlignment = XlVAlign.xlVAlignCenter;
            control.GetCellData(1, 2, ref size, ref hAlign, ref vAlign, ref value);
            Assert.Equal(new Object[] { 14.0, 0, 2 }, new Object[] { size, hAlign, vAlign });
        }

        [Fact]
        public void MergeAndReadTheMergedBlock()
        {
            // The arguments are top row, left column, bottom row and right column, merging B2:C4,
            // then alignment codes; horizontal code 2 shows up as Excel's centre alignment.
            control.MergeExternalExcelCell(2, 2, 4, 3, 2, 1);

            Int32 left = -1, top = -1, right = -1, bottom = -1;
            // Any cell inside the block gives its cell count, 3 rows by 2 columns = 6, and the
            // block's zero-based left, top, right and bottom; outside a block the result is 0 and
            // the ref values are left as they were.
            Assert.Equal(6, control.GetMergeInfo(3, 3, ref left, ref top, ref right, ref bottom));
            Assert.Equal(new[] { 1, 1, 2, 3 }, new[] { left, top, right, bottom });
            Assert.Equal(XlHAlign.xlHAlignCenter, Cell("Sheet1", "C4").HorizontalAlignment);

            left = top = right = bottom = -1;
            Assert.Equal(0, control.GetMergeInfo(5, 5, ref left, ref top, ref right, ref bottom));
            Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { left, top, right, bottom });

            // HasMergeInfo is true when the rectangle overlaps a merged block at all, here only at
            // the corner B2, and false when it touches none.
            Assert.True(control.HasMergeInfo(1, 1, 2, 2));
            Assert.True(control.HasMergeInfo(2, 2, 4, 3));
            Assert.False(control.HasMergeInfo(5, 5, 6, 6));
        }

        [Fact]
        public void BorderBitsStylesAndWeights()
        {
            Range range = Cell("Sheet1", "B2:C3");
            // A diagonal is drawn first to show that setting borders clears the lines that the
            // mask leaves out.
            range.Borders[XlBordersIndex.xlDiagonalUp].LineStyle = XlLineStyle.xlContinuous;

            // Mask 5 sets two bits, which select the left and right edges; they get a continuous
            // thick line in colour 255, while the diagonal, the top edge and the inside vertical
            // end up with no line.
            control.SetExternalExcelBorderStyle(2, 2, 3, 3, 5, 4, 3, 255);
            Assert.Equal(XlLineStyle.xlLineStyleNone, range.Borders[XlBordersIndex.xlDiagonalUp].LineStyle);
            foreach (XlBordersIndex edge in new[] { XlBordersIndex.xlEdgeLeft, XlBordersIndex.xlEdgeRight })
            {
                Assert.Equal(new Object[] { XlLineStyle.xlContinuous, XlBorderWeight.xlThick, 255.0 },
                    new[] { range.Borders[edge].LineStyle, range.Borders[edge].Weight, range.Borders[edge].Color });
            }
            Assert.Equal(XlLineStyle.xlLineStyleNone, range.Borders[XlBordersIndex.xlEdgeTop].LineStyle);
            Assert.Equal(XlLineStyle.xlLineStyleNone, range.Borders[XlBordersIndex.xlInsideVertical].LineStyle);

            // Mask 0x30 selects both inside lines; with codes 1 and 1 they become a double line of
            // hairline weight.
            control.SetExternalExcelBorderStyle(2, 2, 3, 3, 0x30, 1, 1, 0);
            Assert.Equal(XlLineStyle.xlDouble, range.Borders[XlBordersIndex.xlInsideHorizontal].LineStyle);
            Assert.Equal(XlBorderWeight.xlHairline, range.Borders[XlBordersIndex.xlInsideVertical].Weight);

            // With every bit set, codes outside the known range give the left edge no line yet
            // give the bottom edge medium weight.
            control.SetExternalExcelBorderStyle(2, 2, 3, 3, 0x3f, 99, 99, 0);
            Assert.Equal(XlLineStyle.xlLineStyleNone, range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle);
            Assert.Equal(XlBorderWeight.xlMedium, range.Borders[XlBordersIndex.xlEdgeBottom].Weight);
        }

        [Fact]
        public void PictureGoesAtTheCellAndAMissingFileIsRefused()
        {
            String file = Path.GetTempFileName();
            // An empty temporary file is accepted as a picture. The default 48-point column A and
            // two 15-point rows put the corner of row 3, column 2 at 48, 30, and the size is kept
            // as given.
            Assert.True(control.InsertExternalExcelPicture(3, 2, 20, 10, file, "sheet2"));
            File.Delete(file);

            Shape picture = ((Worksheet)ExternalExcelControl.externalWorkBook.Worksheets[1]).Shapes[0];
            Assert.Equal(new Single[] { 48, 30, 20, 10 }, new[] { picture.Left, picture.Top, picture.Width, picture.Height });
            // Once the file is deleted, the same call throws FileNotFoundException rather than
            // returning false.
            Assert.Throws<FileNotFoundException>(() => control.InsertExternalExcelPicture(1, 1, 20, 10, file, null));
        }

        [Fact]
        public void SheetsAreFoundAndSelected()
        {
            String name = "sheet2";
            // ExistSheet matches ignoring case and rewrites the ref name to the sheet's actual
            // spelling.
            Assert.True(control.ExistSheet(ref name));
            Assert.Equal("Sheet2", name);
            name = "none";
            Assert.False(control.ExistSheet(ref name));

            // SelectSheet activates the sheet in Excel but leaves the control's current sheet at
            // Sheet1.
            control.SelectSheet("SHEET3");
            Assert.Equal("Sheet3", ((Worksheet)ExternalExcelControl.externalWorkBook.ActiveSheet).Name);
            Assert.Equal("Sheet1", CurrentSheet());
        }

        [Fact]
        public void WidthsAndHeightsAreCappedAndFitted()
        {
            // Sizes above the limits are capped at 254 for column width and 409 for row height; a
            // width within range is kept exactly.
            control.SetCellWidth(1, 1, 1, 2, 300);
            control.SetCellHeight(1, 1, 2, 1, 500);
            Assert.Equal(254, control.GetCellWidth(1, 1, 1, 2));
            Assert.Equal(409, control.GetCellHeight(1, 1, 2, 1));
            control.SetCellWidth(1, 3, 1, 3, 20);
            Assert.Equal(20, control.GetCellWidth(1, 3, 1, 3));

            control.Write(5, 4, "first line\nsecond line!", 0, 0, null);
            // AutoFit sizes the single cell to its text: the longer line, "second line!", has 12
            // characters, and two lines of 15 points give height 30.
            control.AutoFit(5, 4);
            Assert.Equal(12, control.GetCellWidth(5, 4, 5, 4));
            Assert.Equal(30, control.GetCellHeight(5, 4, 5, 4));
        }

        [Fact]
        public void FontColourIsSetAndRead()
        {
            Int32 color = 0;
            control.SetFontColor(1, 1, 2, 2, 255);
            // True with the colour only while the whole range shares one font colour; once A1
            // alone is set to 0 the range is mixed and the call gives false.
            Assert.True(control.GetFontColor(1, 1, 2, 2, ref color));
            Assert.Equal(255, color);
            control.SetFontColor(1, 1, 1, 1, 0);
            Assert.False(control.GetFontColor(1, 1, 2, 2, ref color));
        }

        [Fact]
        public void PickedRangeGivesZeroBasedBoundsAndCancelGivesFalse()
        {
            // The range is read from redirected standard input: B3:D7 gives zero-based column 1,
            // row 2, column 3, row 6, and the empty next line counts as a cancel.
            Console.SetIn(new StringReader("B3:D7\n\n"));
            Int32 left = 0, top = 0, right = 0, bottom = 0;
            Assert.True(control.GetExternalExcelRange(ref left, ref top, ref right, ref bottom));
            Assert.Equal(new[] { 1, 2, 3, 6 }, new[] { left, top, right, bottom });
            Assert.False(control.GetExternalExcelRange(ref left, ref top, ref right, ref bottom));
        }

        [Fact]
        public void AddressesAndRanges()
        {
            // The corners row 3, column 4 and row 1, column 2 are given bottom-right first and
            // still give B1:D3; GetCellAddress gives the absolute form.
            Range range = control.GetRange(3, 4, 1, 2);
            Assert.Equal("B1:D3", range.get_Address(false, false, XlReferenceStyle.xlA1, false, false));
            Assert.Equal("$B$3", control.GetCellAddress(3, 2));
        }

        [Fact]
        public void WorkbookStateAndNothingConnected()
        {
            // EnableScreenUpdate writes straight through to Excel's ScreenUpdating flag.
            control.EnableScreenUpdate(false);
            Assert.False(ExternalExcelControl.externalXl.ScreenUpdating);
            Assert.True(control.IsValidateWorkSheet());
            Assert.Same(ExternalExcelControl.externalWorkBook, control.GetMyWorkBook());

            // With the three statics cleared, each call below gives an empty string, null or false
            // instead of throwing.
            ExternalExcelControl.externalXl = null;
            ExternalExcelControl.externalWorkBook = null;
            ExternalExcelControl.externalWorkSheet = null;
            Int32 left = 0, top = 0, right = 0, bottom = 0;
            Assert.Equal("", control.GetCurrentWorkbookFullFileName());
            Assert.Null(control.Read(1, 1, null));
            Assert.False(control.Write(1, 1, "x", 0, 0, null));
            Assert.False(control.IsValidateWorkBook());
            Assert.False(control.GetExternalExcelRange(ref left, ref top, ref right, ref bottom));
        }

        [Fact]
        public void ExcelUtilWithNoExcelRunning()
        {
            ArrayList books = new ArrayList { "old" };
            ArrayList sheets = new ArrayList { "old" };
            // With no Excel running, the lookup fails and empties both lists, dropping their
            // earlier entries; Minimize is then called in the same state and must not throw.
            Assert.False(ExcelUtil.GetInstance().GetAllWorkBookNameAndActiveSheetName(ref books, ref sheets));
            Assert.Empty(books);
            Assert.Empty(sheets);
            ExcelUtil.GetInstance().Minimize();
        }
    }
}
