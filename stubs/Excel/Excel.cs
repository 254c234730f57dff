// Stand-in for Microsoft.Office.Interop.Excel, the spreadsheet program's interop assembly, which no
// registry serves; the spreadsheet program itself is a host that is not here. It holds only the
// members that CPComboBox.cs calls. Workbooks.Open reads the whole workbook file through the
// ExcelDataReader package, so every value comes from the file. Sheets, rows and columns are
// 1-based, as in the spreadsheet program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform
    {
        xlWindows
    }

    public class Application
    {
        readonly Workbooks m_workbooks = new Workbooks();

        public Workbooks Workbooks
        {
            get { return m_workbooks; }
        }

        /// <summary>
        /// Nothing stays open: each workbook was read whole when it was opened.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        /// <summary>
        /// Reads every sheet of the file; only Filename is used, the file is opened read-only.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            List<Worksheet> sheets = new List<Worksheet>();
            using (FileStream stream = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets.Add(new Worksheet(rows));
                } while (reader.NextResult());
            }
            return new Workbook(new Sheets(sheets));
        }
    }

    public class Workbook
    {
        readonly Sheets m_sheets;

        internal Workbook(Sheets sheets)
        {
            m_sheets = sheets;
        }

        public Sheets Worksheets
        {
            get { return m_sheets; }
        }
    }

    public class Sheets
    {
        readonly List<Worksheet> m_sheets;

        internal Sheets(List<Worksheet> sheets)
        {
            m_sheets = sheets;
        }

        public object get_Item(object Index)
        {
            return m_sheets[Convert.ToInt32(Index) - 1];
        }
    }

    public class Worksheet
    {
        readonly List<object[]> m_rows;

        internal Worksheet(List<object[]> rows)
        {
            m_rows = rows;
        }

        /// <summary>
        /// Starts at A1, so Cells[row, col] is the cell at that row and column.
        /// </summary>
        public Range Cells
        {
            get { return new Range(this, 1, 1, 1, 1); }
        }

        /// <summary>
        /// Cell1 is "B4", "B4:D9" or one corner with Cell2 the other; a "$" is ignored.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            string text = Cell1.ToString();
            if (Cell2 != null)
                text += ":" + Cell2.ToString();
            string[] corners = text.Replace("$", "").Split(':');
            int row1, col1, row2, col2;
            parseCell(corners[0], out row1, out col1);
            parseCell(corners[corners.Length - 1], out row2, out col2);
            return new Range(this, Math.Min(row1, row2), Math.Min(col1, col2),
                Math.Abs(row2 - row1) + 1, Math.Abs(col2 - col1) + 1);
        }

        static void parseCell(string cell, out int row, out int col)
        {
            int i = 0;
            col = 0;
            for (; i < cell.Length && char.IsLetter(cell[i]); i++)
                col = col * 26 + char.ToUpperInvariant(cell[i]) - 'A' + 1;
            row = int.Parse(cell.Substring(i));
        }

        /// <summary>
        /// Value2 of one cell: empty cells give null, dates their serial number.
        /// </summary>
        internal object valueAt(int row, int col)
        {
            if (row > m_rows.Count || col > m_rows[row - 1].Length)
                return null;
            object value = m_rows[row - 1][col - 1];
            if (value is DateTime)
                return ((DateTime)value).ToOADate();
            return value;
        }
    }

    public class Range : IEnumerable
    {
        readonly Worksheet m_sheet;
        readonly int m_row;
        readonly int m_col;
        readonly int m_rows;
        readonly int m_cols;

        internal Range(Worksheet sheet, int row, int col, int rows, int cols)
        {
            m_sheet = sheet;
            m_row = row;
            m_col = col;
            m_rows = rows;
            m_cols = cols;
        }

        /// <summary>
        /// One cell gives its value; several give a 1-based object[rows, cols].
        /// </summary>
        public object Value2
        {
            get
            {
                if (m_rows == 1 && m_cols == 1)
                    return m_sheet.valueAt(m_row, m_col);
                object[,] values = (object[,])Array.CreateInstance(typeof(object), new int[] { m_rows, m_cols }, new int[] { 1, 1 });
                for (int r = 1; r <= m_rows; r++)
                    for (int c = 1; c <= m_cols; c++)
                        values[r, c] = m_sheet.valueAt(m_row + r - 1, m_col + c - 1);
                return values;
            }
        }

        public Range Cells
        {
            get { return this; }
        }

        /// <summary>
        /// The cell at a 1-based row and column counted from this range's first cell.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(m_sheet, m_row + Convert.ToInt32(RowIndex) - 1, m_col + Convert.ToInt32(ColumnIndex) - 1, 1, 1); }
        }

        /// <summary>
        /// Resize[rows, cols]: the range of that size that starts at this range's first cell.
        /// </summary>
        public Resizer Resize
        {
            get { return new Resizer(this); }
        }

        public class Resizer
        {
            readonly Range m_range;

            internal Resizer(Range range)
            {
                m_range = range;
            }

            public Range this[object RowSize, object ColumnSize]
            {
                get { return new Range(m_range.m_sheet, m_range.m_row, m_range.m_col, Convert.ToInt32(RowSize), Convert.ToInt32(ColumnSize)); }
            }
        }

        /// <summary>
        /// Each cell as a one-cell range, row by row.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int r = 0; r < m_rows; r++)
                for (int c = 0; c < m_cols; c++)
                    yield return new Range(m_sheet, m_row + r, m_col + c, 1, 1);
        }
    }
}
