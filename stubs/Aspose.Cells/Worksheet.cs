// A replacement for the members of Aspose.Cells that Wire calls, handing on to EPPlus 4.5.3.3.
// Rows, columns and sheets are zero-based here, as Wire counts them; EPPlus counts from 1.
using OfficeOpenXml;

namespace Aspose.Cells
{
    public class Worksheet
    {
        private readonly Workbook _book;
        private readonly int _index;

        internal Worksheet(Workbook book, int index)
        {
            _book = book;
            _index = index;
            Cells = new Cells(this);
            Protection = new Protection(this);
        }

        internal ExcelWorksheet Sheet
        {
            get { return _book.Package.Workbook.Worksheets[_index + 1]; }
        }

        public Cells Cells { get; }

        public Protection Protection { get; }
    }

    /// <summary>What a protected sheet still allows; setting it does not protect the sheet.</summary>
    public class Protection
    {
        private readonly Worksheet _sheet;

        internal Protection(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public bool AllowFormattingColumn
        {
            get { return _sheet.Sheet.Protection.AllowFormatColumns; }
            set { _sheet.Sheet.Protection.AllowFormatColumns = value; }
        }
    }

    public class Cells
    {
        private readonly Worksheet _sheet;

        internal Cells(Worksheet sheet)
        {
            _sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get { return new Cell(_sheet, row, column); }
        }

        /// <summary>Height of a row in points.</summary>
        public void SetRowHeight(int row, double height)
        {
            _sheet.Sheet.Row(row + 1).Height = height;
        }

        /// <summary>
        /// Merges totalRows x totalColumns cells from (firstRow, firstColumn). A one-cell area
        /// changes nothing, so it is not written as a merge.
        /// </summary>
        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            if (totalRows * totalColumns <= 1)
                return;
            _sheet.Sheet.Cells[firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns].Merge = true;
        }
    }

    public class Cell
    {
        private readonly Worksheet _sheet;
        private readonly int _row, _column;

        internal Cell(Worksheet sheet, int row, int column)
        {
            _sheet = sheet;
            _row = row;
            _column = column;
        }

        private ExcelRange Range
        {
            get { return _sheet.Sheet.Cells[_row + 1, _column + 1]; }
        }

        /// <summary>Puts the text as it is, as a string cell.</summary>
        public void PutValue(string stringValue)
        {
            Range.Value = stringValue;
        }

        /// <summary>Gives the cell the style as it is now; later changes to style do not reach it.</summary>
        public void SetStyle(Style style)
        {
            style.ApplyTo(Range.Style);
        }
    }
}
