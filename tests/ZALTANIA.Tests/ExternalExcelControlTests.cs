using System;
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

        [Fact]
        public void ConnectStartsANewExcelWithABlankWorkbook()
        {
            Assert.True(control.ConnectExternalExcel());
            Assert.Equal("Book1", control.GetCurrentWorkbookFullFileName());
            Assert.False(control.ConnectExternalExcel(""));
        }

        [Fact]
        public void WriteThenReadACell()
        {
            Assert.True(control.Write(2, 3, "12.5", 3, 1, "Sheet2"));

            String format = "";
            Assert.Equal("12.5", control.Read(2, 3, ref format, null));
            Assert.Equal("General", format);
            Assert.Equal("12.5", control.Read(2, 3, "sheet2"));

            Double size = 0;
            Int32 hAlign = 0, vAlign = 0;
            String value = "";
            Assert.True(control.GetCellData(2, 3, ref size, ref hAlign, ref vAlign, ref value));
            Assert.Equal(new Object[] { 11.0, 3, 1, "12.5" }, new Object[] { size, hAlign, vAlign, value });
        }
    }
}
