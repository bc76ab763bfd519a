/*
 * Stand-in for Excel's API (Microsoft.Office.Interop.Excel and Microsoft.Office.Core.MsoTriState).
 * No registry serves it and Excel cannot run here, so this is a small in-memory Excel with only
 * the types and members that ZALTANIA calls. Each sheet keeps its cells, formats, fonts, border
 * lines, merges, widths and heights in one store; the enums' numbers are this stand-in's own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse, msoTrue }
}

namespace Microsoft.Office.Interop.Excel
{
    using Microsoft.Office.Core;

    public enum XlHAlign { xlHAlignGeneral, xlHAlignLeft, xlHAlignCenter, xlHAlignRight }
    public enum XlVAlign { xlVAlignBottom, xlVAlignTop, xlVAlignCenter }
    public enum XlLineStyle { xlLineStyleNone, xlContinuous, xlDouble, xlDot, xlDash, xlDashDot, xlDashDotDot, xlSlantDashDot }
    public enum XlBorderWeight { xlThin, xlHairline, xlMedium, xlThick }
    public enum XlBordersIndex { xlEdgeLeft, xlEdgeTop, xlEdgeBottom, xlEdgeRight, xlInsideVertical, xlInsideHorizontal, xlDiagonalDown, xlDiagonalUp }
    public enum XlReferenceStyle { xlA1 }
    public enum XlWindowState { xlNormal, xlMinimized }

    public class Application
    {
        public Boolean Visible { get; set; }
        public Boolean ScreenUpdating { get; set; } = true;
        public Workbooks Workbooks { get; private set; }
        public Workbook ActiveWorkbook { get; internal set; }

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Sheets Worksheets
        {
            get { return ActiveWorkbook == null ? null : ActiveWorkbook.Worksheets; }
        }

        // Type 8: the address is read from standard input, as a user types or picks it, and its
        // Range on the active sheet comes back; an empty line or the end of input is Cancel.
        public Object InputBox(String Prompt, Object Title, Object Default, Object Left, Object Top,
                               Object HelpFile, Object HelpContextID, Object Type)
        {
            // Prompt, Title, Default, the position and Type are all ignored here, and every answer
            // is read as an address, while Excel shows a dialog with the prompt and default and,
            // for other Type values, gives back a number, text or formula.
            String line = Console.In.ReadLine();
            if (String.IsNullOrWhiteSpace(line))
            {
                return false;
            }
            // A line that is not an address throws ArgumentException here, where Excel's dialog
            // says the reference is not valid and stays open.
            return ((Worksheet)ActiveWorkbook.ActiveSheet).get_Range(line.Trim(), System.Type.Missing);
        }
    }

    /// <summary>
    /// A List, so indexes start at 0 here, while Excel's Workbooks collection counts from 1.
    /// </summary>
    public class Workbooks : List<Workbook>
    {
        private Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        // A blank workbook, Book1, Book2 and so on, becomes the active one
        public Workbook Add(Object Template)
        {
            // Template is ignored here, while Excel builds the new workbook from a template path
            // or sheet type when one is given.
            Workbook workbook = new Workbook(application, "Book" + (Count + 1));
            base.Add(workbook);
            application.ActiveWorkbook = workbook;
            return workbook;
        }
    }

    public class Workbook
    {
        public Application Application { get; private set; }
        public String Name { get; private set; }
        public Sheets Worksheets { get; private set; } = new Sheets();
        public List<Window> Windows { get; private set; } = new List<Window>();
        public Object ActiveSheet { get; internal set; }

        internal Workbook(Application application, String name)
        {
            Application = application;
            Name = name;
            for (Int32 i = 1; i <= 3; i++)
            {
                Worksheets.Add(new Worksheet(this, "Sheet" + i));
            }
            ActiveSheet = Worksheets[0];
            Windows.Add(new Window());
        }

        // Name and path once saved; a workbook here is never saved
        public String FullName
        {
            get { return Name; }
        }
    }

    /// <summary>
    /// Indexes start at 0 here, so Worksheets[0] is the first sheet, while Excel's Sheets counts
    /// from 1 and rejects 0.
    /// </summary>
    public class Sheets : List<Worksheet>
    {
    }

    public class Window
    {
        public XlWindowState WindowState { get; set; }
    }

    public class Worksheet
    {
        // Every property of a cell, row, column or border line, keyed like "2,3.Value2"
        private Dictionary<String, Object> store = new Dictionary<String, Object>();
        internal List<Range> merges = new List<Range>();
        private Workbook workbook;

        public String Name { get; set; }
        public Shapes Shapes { get; private set; } = new Shapes();

        internal Worksheet(Workbook workbook, String name)
        {
            this.workbook = workbook;
            Name = name;
        }

        public Range Cells
        {
            get { return new Range(this, 1, 1, 1048576, 16384); }
        }

        // A1 addresses, "$" allowed, "B2:D5" or two corners in any order
        public Range get_Range(Object Cell1, Object Cell2)
        {
            List<Int32> rows = new List<Int32>();
            List<Int32> columns = new List<Int32>();
            foreach (Object cell in new Object[] { Cell1, Cell2 })
            {
                foreach (String part in (cell as String ?? "").Split(new Char[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Only single cells and two-corner areas are read here. Names, comma unions
                    // and whole columns such as A:A throw, where Excel resolves them. Columns past
                    // XFD and rows past 1048576 are accepted, where Excel refuses them.
                    Match match = Regex.Match(part.Trim(), @"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");
                    if (!match.Success)
                    {
                        // Excel reports a bad address through a COMException, not an
                        // ArgumentException.
                        throw new ArgumentException("Not an A1 address: " + part);
                    }
                    Int32 column = 0;
                    foreach (Char letter in match.Groups[1].Value.ToUpper())
                    {
                        column = column * 26 + letter - 'A' + 1;
                    }
                    rows.Add(Int32.Parse(match.Groups[2].Value));
                    columns.Add(column);
                }
            }
            rows.Sort();
            columns.Sort();
            return new Range(this, rows[0], columns[0], rows[rows.Count - 1], columns[columns.Count - 1]);
        }

        public Object Select(Object Replace)
        {
            workbook.ActiveSheet = this;
            return true;
        }

        // The value all keys share, or DBNull when they differ, as Excel gives for a mixed range
        internal Object Get(IEnumerable<String> keys, String property, Object initial)
        {
            Object result = null;
            Boolean first = true;
            foreach (String key in keys)
            {
                Object value;
                if (!store.TryGetValue(key + "." + property, out value))
                {
                    value = initial;
                }
                if (first)
                {
                    result = value;
                    first = false;
                }
                else if (!Object.Equals(result, value))
                {
                    return DBNull.Value;
                }
            }
            return result;
        }

        internal void Set(IEnumerable<String> keys, String property, Object value)
        {
            foreach (String key in keys)
            {
                store[key + "." + property] = value;
            }
        }

        // The cells that hold a value
        internal List<Range> UsedCells()
        {
            List<Range> cells = new List<Range>();
            foreach (KeyValuePair<String, Object> entry in store)
            {
                if (entry.Value != null && entry.Key.EndsWith(".Value2"))
                {
                    String[] position = entry.Key.Substring(0, entry.Key.Length - 7).Split(',');
                    Int32 row = Int32.Parse(position[0]);
                    Int32 column = Int32.Parse(position[1]);
                    cells.Add(new Range(this, row, column, row, column));
                }
            }
            return cells;
        }
    }

    public class Range : IEnumerable
    {
        internal Worksheet sheet;
        internal Int32 row1, col1, row2, col2;
        // What Count and AutoFit go by: 'c' cells, 'r' rows, 'l' columns
        private Char unit;

        internal Range(Worksheet sheet, Int32 row1, Int32 col1, Int32 row2, Int32 col2, Char unit = 'c')
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.col1 = col1;
            this.row2 = row2;
            this.col2 = col2;
            this.unit = unit;
        }

        public Object this[Object RowIndex, Object ColumnIndex]
        {
            get
            {
                Int32 row = row1 + Convert.ToInt32(RowIndex) - 1;
                Int32 column = col1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(sheet, row, column, row, column);
            }
        }

        public Int32 Row { get { return row1; } }
        public Int32 Column { get { return col1; } }
        public Range Rows { get { return new Range(sheet, row1, col1, row2, col2, 'r'); } }
        public Range Columns { get { return new Range(sheet, row1, col1, row2, col2, 'l'); } }
        public Font Font { get { return new Font(this); } }
        public Borders Borders { get { return new Borders(this); } }

        public Int32 Count
        {
            get { return unit == 'r' ? row2 - row1 + 1 : unit == 'l' ? col2 - col1 + 1 : (row2 - row1 + 1) * (col2 - col1 + 1); }
        }

        // A string becomes a number when it reads as one, unless the cell's format is text "@"
        public Object Value2
        {
            // For a range of more than one cell this gives the one shared value or DBNull, while
            // Excel gives a two-dimensional array holding every cell's value.
            get { return Get("Value2", null); }
            set
            {
                // An array value is stored whole in each cell here, while Excel spreads an array's
                // items over the cells.
                foreach (Range cell in this)
                {
                    Double number = 0;
                    // Only invariant-culture numbers are turned into numbers here. Excel also
                    // reads dates, percentages and currency, and does so by the user's locale.
                    Boolean isNumber = value is String && !"@".Equals(cell.NumberFormatLocal) &&
                        Double.TryParse((String)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    cell.Set("Value2", isNumber ? number : value);
                }
            }
        }

        // What the top-left cell shows: its value through its number format
        public Object Text
        {
            get
            {
                Range cell = new Range(sheet, row1, col1, row1, col1);
                Object value = cell.Value2;
                String format = Convert.ToString(cell.NumberFormatLocal);
                if (value is Double && format != "General" && format != "@")
                {
                    // The format is applied as a .NET numeric format, so Excel codes with colours,
                    // dates or several sections come out differently. A column too narrow never
                    // gives "####" here, as it does in Excel.
                    return ((Double)value).ToString(format, CultureInfo.InvariantCulture);
                }
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public Object NumberFormatLocal
        {
            get { return Get("NumberFormatLocal", "General"); }
            set { Set("NumberFormatLocal", value); }
        }

        public Object HorizontalAlignment
        {
            get { return Get("HorizontalAlignment", XlHAlign.xlHAlignGeneral); }
            set { Set("HorizontalAlignment", value); }
        }

        public Object VerticalAlignment
        {
            get { return Get("VerticalAlignment", XlVAlign.xlVAlignBottom); }
            set { Set("VerticalAlignment", value); }
        }

        // Widths are in characters, heights in points
        public Object ColumnWidth
        {
            get { return sheet.Get(Lines('C', col1, col2), "Width", 8.43); }
            set { sheet.Set(Lines('C', col1, col2), "Width", Convert.ToDouble(value)); }
        }

        public Object RowHeight
        {
            get { return sheet.Get(Lines('R', row1, row2), "Height", 15.0); }
            set { sheet.Set(Lines('R', row1, row2), "Height", Convert.ToDouble(value)); }
        }

        public Object Height { get { return Points('R', row1, row2); } }
        public Object Left { get { return Points('C', 1, col1 - 1); } }
        public Object Top { get { return Points('R', 1, row1 - 1); } }

        // Fits the columns' widths, or the rows' heights, to the text their cells show
        public Object AutoFit()
        {
            // Widths come from character counts scaled by font size, not from measured glyphs.
            // Merged cells count here, though Excel leaves them out. A plain cell range fits by
            // columns here, where Excel needs whole rows or columns.
            Dictionary<Int32, Double> fit = new Dictionary<Int32, Double>();
            Boolean byRow = unit == 'r';
            for (Int32 row = row1; byRow && row <= row2; row++)
            {
                fit[row] = 15.0;
            }
            foreach (Range cell in sheet.UsedCells())
            {
                Int32 line = byRow ? cell.row1 : cell.col1;
                if (line < (byRow ? row1 : col1) || line > (byRow ? row2 : col2))
                {
                    continue;
                }
                Double scale = Convert.ToDouble(cell.Font.Size) / 11;
                String[] texts = Convert.ToString(cell.Text).Split('\n');
                Double size = 0;
                foreach (String text in texts)
                {
                    size = Math.Max(size, text.Length * scale);
                }
                size = byRow ? texts.Length * 15.0 * scale : size;
                fit[line] = fit.ContainsKey(line) ? Math.Max(fit[line], size) : size;
            }
            foreach (KeyValuePair<Int32, Double> entry in fit)
            {
                sheet.Set(Lines(byRow ? 'R' : 'C', entry.Key, entry.Key), byRow ? "Height" : "Width", entry.Value);
            }
            return true;
        }

        public void Merge(Object Across)
        {
            // Across is ignored here, while Excel merges each row on its own when it is true.
            sheet.merges.RemoveAll(area => area.row1 <= row2 && row1 <= area.row2 && area.col1 <= col2 && col1 <= area.col2);
            sheet.merges.Add(new Range(sheet, row1, col1, row2, col2));
            // Only the top-left cell keeps its value, as in Excel
            foreach (Range cell in this)
            {
                if (cell.row1 != row1 || cell.col1 != col1)
                {
                    cell.Value2 = null;
                }
            }
        }

        // True when every cell is merged, false when none is, DBNull when only some are
        public Object MergeCells
        {
            get
            {
                Int32 merged = 0;
                foreach (Range cell in this)
                {
                    if (cell.MergeArea.Count > 1)
                    {
                        merged++;
                    }
                }
                return merged == 0 ? false : merged == (row2 - row1 + 1) * (col2 - col1 + 1) ? true : (Object)DBNull.Value;
            }
        }

        // The merged block that holds the top-left cell, or that cell alone
        public Range MergeArea
        {
            get
            {
                Range area = sheet.merges.Find(a => a.row1 <= row1 && row1 <= a.row2 && a.col1 <= col1 && col1 <= a.col2);
                return area ?? new Range(sheet, row1, col1, row1, col1);
            }
        }

        // A flag left Missing gives an absolute address, as in Excel
        public String get_Address(Object RowAbsolute, Object ColumnAbsolute, XlReferenceStyle ReferenceStyle,
                                  Object External, Object RelativeTo)
        {
            String rowMark = RowAbsolute is Boolean && !(Boolean)RowAbsolute ? "" : "$";
            String columnMark = ColumnAbsolute is Boolean && !(Boolean)ColumnAbsolute ? "" : "$";
            String address = columnMark + ColumnName(col1) + rowMark + row1;
            if (row1 != row2 || col1 != col2)
            {
                address += ":" + columnMark + ColumnName(col2) + rowMark + row2;
            }
            return address;
        }

        public Object Select()
        {
            return sheet.Select(System.Type.Missing);
        }

        public IEnumerator GetEnumerator()
        {
            for (Int32 row = row1; row <= row2; row++)
            {
                for (Int32 column = col1; column <= col2; column++)
                {
                    yield return new Range(sheet, row, column, row, column);
                }
            }
        }

        internal Object Get(String property, Object initial)
        {
            return sheet.Get(CellKeys(), property, initial);
        }

        internal void Set(String property, Object value)
        {
            sheet.Set(CellKeys(), property, value);
        }

        // A cell's edge is shared with its neighbour's: a vertical line is keyed by the column on
        // its right, a horizontal one by the row below it
        internal List<String> BorderKeys(XlBordersIndex index)
        {
            List<String> keys = new List<String>();
            foreach (Range cell in this)
            {
                Int32 row = cell.row1;
                Int32 column = cell.col1;
                if (index == XlBordersIndex.xlEdgeLeft && column == col1 || index == XlBordersIndex.xlInsideVertical && column > col1)
                {
                    keys.Add("V" + row + "," + column);
                }
                if (index == XlBordersIndex.xlEdgeRight && column == col2)
                {
                    keys.Add("V" + row + "," + (column + 1));
                }
                if (index == XlBordersIndex.xlEdgeTop && row == row1 || index == XlBordersIndex.xlInsideHorizontal && row > row1)
                {
                    keys.Add("H" + row + "," + column);
                }
                if (index == XlBordersIndex.xlEdgeBottom && row == row2)
                {
                    keys.Add("H" + (row + 1) + "," + column);
                }
                if (index == XlBordersIndex.xlDiagonalUp || index == XlBordersIndex.xlDiagonalDown)
                {
                    keys.Add(index + " " + row + "," + column);
                }
            }
            return keys;
        }

        private IEnumerable<String> CellKeys()
        {
            foreach (Range cell in this)
            {
                yield return cell.row1 + "," + cell.col1;
            }
        }

        private static IEnumerable<String> Lines(Char kind, Int32 first, Int32 last)
        {
            for (Int32 i = first; i <= last; i++)
            {
                yield return kind.ToString() + i;
            }
        }

        // Row heights are points; a column is 7 pixels a character plus 5, at 0.75 points a pixel
        private Double Points(Char kind, Int32 first, Int32 last)
        {
            Double points = 0;
            for (Int32 i = first; i <= last; i++)
            {
                points += kind == 'R' ? Convert.ToDouble(new Range(sheet, i, 1, i, 1).RowHeight)
                    : (Math.Round(Convert.ToDouble(new Range(sheet, 1, i, 1, i).ColumnWidth) * 7) + 5) * 0.75;
            }
            return points;
        }

        private static String ColumnName(Int32 column)
        {
            String name = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                name = (Char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }
    }

    public class Font
    {
        private Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public Object Size
        {
            get { return range.Get("Font.Size", 11.0); }
            set { range.Set("Font.Size", Convert.ToDouble(value)); }
        }

        // Red + green * 256 + blue * 65536, given back as a double
        public Object Color
        {
            get { return range.Get("Font.Color", 0.0); }
            set { range.Set("Font.Color", Convert.ToDouble(value)); }
        }
    }

    public class Borders
    {
        private Range range;

        internal Borders(Range range)
        {
            this.range = range;
        }

        public Border this[XlBordersIndex Index]
        {
            get { return new Border(range.sheet, range.BorderKeys(Index)); }
        }
    }

    public class Border
    {
        private Worksheet sheet;
        private List<String> keys;

        internal Border(Worksheet sheet, List<String> keys)
        {
            this.sheet = sheet;
            this.keys = keys;
        }

        public Object LineStyle
        {
            get { return sheet.Get(keys, "LineStyle", XlLineStyle.xlLineStyleNone); }
            set { sheet.Set(keys, "LineStyle", value); }
        }

        public Object Color
        {
            get { return sheet.Get(keys, "Color", 0.0); }
            set { sheet.Set(keys, "Color", Convert.ToDouble(value)); }
        }

        public Object Weight
        {
            get { return sheet.Get(keys, "Weight", XlBorderWeight.xlThin); }
            set { sheet.Set(keys, "Weight", value); }
        }
    }

    public class Shapes : List<Shape>
    {
        // Refuses a missing file, as Excel does
        public Shape AddPicture(String Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument,
                                Single Left, Single Top, Single Width, Single Height)
        {
            if (!File.Exists(Filename))
            {
                throw new FileNotFoundException("The picture file was not found.", Filename);
            }
            // A width or height of -1 is stored as it is here, while Excel takes it to mean the
            // picture's own size. LinkToFile and SaveWithDocument are ignored.
            Shape shape = new Shape { Left = Left, Top = Top, Width = Width, Height = Height };
            Add(shape);
            return shape;
        }
    }

    public class Shape
    {
        public Single Left { get; set; }
        public Single Top { get; set; }
        public Single Width { get; set; }
        public Single Height { get; set; }
    }
}
