// Stand-in for ExcelLibrary (ExcelLibrary.SpreadSheet), written from this program's calls:
// FFImport/WizardControls/FileOpen.xaml.cs lists a .xls workbook's sheets (Workbook.Load,
// Worksheets, Worksheet.Name) and reads one sheet (Cells.Rows[int], Rows.Count,
// Cells.FirstRowIndex/LastRowIndex, Row.FirstColIndex/LastColIndex, Row.GetCell(int).StringValue).
// The reading is handed on to the ExcelDataReader package (NuGet ExcelDataReader 3.6.0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ExcelDataReader;

namespace ExcelLibrary.SpreadSheet
{
    public class Workbook
    {
        private readonly List<Worksheet> _worksheets = new List<Worksheet>();

        public Workbook()
        {
        }

        /// <summary>The sheets in workbook order.</summary>
        public List<Worksheet> Worksheets
        {
            get { return _worksheets; }
        }

        /// <summary>
        /// Reads the whole workbook into memory and closes the file. The file is opened for
        /// reading with others allowed to read only, so a workbook another program holds open for
        /// writing gives an IOException ("... used by another process") on Windows.
        /// </summary>
        public static Workbook Load(string file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            Workbook book = new Workbook();
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    Worksheet sheet = new Worksheet(reader.Name);
                    int rowIndex = 0;
                    while (reader.Read())
                    {
                        for (int col = 0; col < reader.FieldCount; col++)
                        {
                            object value = reader.GetValue(col);
                            if (value != null && !(value is DBNull))
                                sheet.Cells.Set(rowIndex, col, value);
                        }
                        rowIndex++;
                    }
                    sheet.Cells.FillGaps();
                    book._worksheets.Add(sheet);
                }
                while (reader.NextResult());
            }
            return book;
        }
    }

    public class Worksheet
    {
        private readonly CellCollection _cells = new CellCollection();

        internal Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public CellCollection Cells
        {
            get { return _cells; }
        }
    }

    /// <summary>
    /// A sheet's cells by row. Rows holds every row from FirstRowIndex to LastRowIndex (rows
    /// with no values in between are there, empty); an empty sheet has no rows. Indexes count
    /// from 0.
    /// </summary>
    public class CellCollection
    {
        private readonly Dictionary<int, Row> _rows = new Dictionary<int, Row>();
        private int _firstRow = -1;
        private int _lastRow = -1;

        public Dictionary<int, Row> Rows
        {
            get { return _rows; }
        }

        /// <summary>The first row that has a value; 0 for an empty sheet.</summary>
        public int FirstRowIndex
        {
            get { return _firstRow < 0 ? 0 : _firstRow; }
        }

        /// <summary>The last row that has a value; -1 for an empty sheet.</summary>
        public int LastRowIndex
        {
            get { return _lastRow; }
        }

        internal void Set(int row, int col, object value)
        {
            Row r;
            if (!_rows.TryGetValue(row, out r))
            {
                r = new Row();
                _rows.Add(row, r);
            }
            r.Set(col, value);
            if (_firstRow < 0 || row < _firstRow) _firstRow = row;
            if (row > _lastRow) _lastRow = row;
        }

        internal void FillGaps()
        {
            for (int i = FirstRowIndex; i <= _lastRow; i++)
            {
                if (!_rows.ContainsKey(i))
                    _rows.Add(i, new Row());
            }
        }
    }

    public class Row
    {
        private readonly Dictionary<int, Cell> _cells = new Dictionary<int, Cell>();
        private int _firstCol = -1;
        private int _lastCol = -1;

        /// <summary>The first column with a value; 0 for a row without values.</summary>
        public int FirstColIndex
        {
            get { return _firstCol < 0 ? 0 : _firstCol; }
        }

        /// <summary>The last column with a value; -1 for a row without values.</summary>
        public int LastColIndex
        {
            get { return _lastCol; }
        }

        /// <summary>The cell in that column; a column without a value gives an empty cell ("").</summary>
        public Cell GetCell(int colIndex)
        {
            Cell c;
            return _cells.TryGetValue(colIndex, out c) ? c : Cell.EmptyCell;
        }

        internal void Set(int col, object value)
        {
            _cells[col] = new Cell(value);
            if (_firstCol < 0 || col < _firstCol) _firstCol = col;
            if (col > _lastCol) _lastCol = col;
        }
    }

    public class Cell
    {
        internal static readonly Cell EmptyCell = new Cell(null);

        private readonly object _value;

        internal Cell(object value)
        {
            _value = value;
        }

        /// <summary>
        /// The value as text, in the current culture: text as it is, numbers such as 42 or 3.5,
        /// dates and times as DateTime.ToString() gives them, "" for an empty cell.
        /// </summary>
        public string StringValue
        {
            get { return _value == null ? "" : Convert.ToString(_value, CultureInfo.CurrentCulture); }
        }
    }
}
