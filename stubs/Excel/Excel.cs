// Stand-in for Microsoft.Office.Interop.Excel, which needs Excel over COM: the workbook is read once with
// ExcelDataReader (.xls, .xlsx, .xlsm; .csv and .txt as comma-separated UTF-8). Only the members the import pages call.
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlWindows = 2 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class ApplicationClass : Application { }

    public class Workbooks
    {
        /// <summary>
        /// Only Filename is used. ReadOnly, Password, Delimiter, Format and every other argument
        /// are ignored, while Excel's Open honours them.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            var sheets = new List<Worksheet>();
            using (var stream = File.OpenRead(Filename))
            using (var reader = Path.GetExtension(Filename).ToLower() is ".csv" or ".txt"
                ? ExcelReaderFactory.CreateCsvReader(stream, new ExcelReaderConfiguration { FallbackEncoding = Encoding.UTF8 })
                : ExcelReaderFactory.CreateReader(stream))
                do
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets.Add(new Worksheet(rows));
                } while (reader.NextResult());
            return new Workbook(sheets);
        }
    }

    public class Workbook
    {
        readonly List<Worksheet> sheets;
        internal Workbook(List<Worksheet> sheets) { this.sheets = sheets; }

        public Sheets Sheets { get { return new Sheets(sheets); } }
        /// <summary>
        /// Empty here, while Excel's Close closes the workbook. This stub keeps no file open once
        /// Open returns.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    // 1-based, as in Excel
    public class Sheets
    {
        readonly List<Worksheet> sheets;
        internal Sheets(List<Worksheet> sheets) { this.sheets = sheets; }
        /// <summary>
        /// Takes only a sheet number, such as 1 for the first sheet. Excel also accepts a sheet
        /// name, which fails the int cast here.
        /// </summary>
        public object this[object index] { get { return sheets[(int)index - 1]; } }
    }

    public class Worksheet
    {
        readonly List<object[]> rows;
        internal Worksheet(List<object[]> rows) { this.rows = rows; }

        // rows and columns from A1 to the last one read
        public Range UsedRange
        {
            get
            {
                int cols = 0;
                foreach (var r in rows) cols = System.Math.Max(cols, r.Length);
                return new Range { Rows = new Range { Count = rows.Count }, Columns = new Range { Count = cols } };
            }
        }

        public Range Cells { get { return new Range { sheet = this }; } }

        internal object Value(int row, int col)
        {
            return row <= rows.Count && col <= rows[row - 1].Length ? rows[row - 1][col - 1] : null;
        }
    }

    public class Range
    {
        internal Worksheet sheet;

        public Range Rows { get; internal set; }
        public Range Columns { get; internal set; }
        public int Count { get; internal set; }
        public object Value { get; internal set; }
        public object get_Value(object RangeValueDataType) { return Value; }

        // a cell of Cells, 1-based
        public object this[object row, object col] { get { return new Range { Value = sheet.Value((int)row, (int)col) }; } }
    }
}
