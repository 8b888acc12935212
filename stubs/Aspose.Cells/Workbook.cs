// A replacement for the members of Aspose.Cells that Wire calls, handing on to EPPlus 4.5.3.3.
// Wire's caller is Fenbevia.SimpleExcel.ToFile (the bill of materials).
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;

namespace Aspose.Cells
{
    /// <summary>A workbook; a new one has one empty sheet, "Sheet1".</summary>
    public class Workbook
    {
        public Workbook()
        {
            Package = new ExcelPackage();
            Package.Workbook.Worksheets.Add("Sheet1");
            Worksheets = new WorksheetCollection(this);
        }

        // EPPlus closes a package's stream when it saves, so each save reopens the package
        // from what it wrote; the wrappers below always reach the sheets through this property.
        internal ExcelPackage Package { get; private set; }

        public WorksheetCollection Worksheets { get; }

        public StyleCollection Styles { get; } = new StyleCollection();

        /// <summary>The workbook as xlsx bytes.</summary>
        public MemoryStream SaveToStream()
        {
            return new MemoryStream(ToBytes());
        }

        /// <summary>
        /// Writes the workbook to fileName, overwriting it. The content is always xlsx (Office Open
        /// XML), whatever the extension: Wire saves under a ".xls" name, and Excel and EPPlus open
        /// that file as the xlsx it is (Excel may first warn that the extension does not match).
        /// </summary>
        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, ToBytes());
        }

        private byte[] ToBytes()
        {
            byte[] bytes = Package.GetAsByteArray();
            Package.Dispose();
            Package = new ExcelPackage(new MemoryStream(bytes));
            return bytes;
        }
    }

    public class WorksheetCollection
    {
        private readonly Workbook _book;

        internal WorksheetCollection(Workbook book)
        {
            _book = book;
        }

        /// <summary>The sheet at a zero-based index.</summary>
        public Worksheet this[int index]
        {
            get
            {
                if (index < 0 || index >= _book.Package.Workbook.Worksheets.Count)
                    throw new System.ArgumentOutOfRangeException(nameof(index));
                return new Worksheet(_book, index);
            }
        }
    }

    /// <summary>The workbook's named styles: Add makes one and gives its index.</summary>
    public class StyleCollection
    {
        private readonly List<Style> _styles = new List<Style>();

        public int Add()
        {
            _styles.Add(new Style());
            return _styles.Count - 1;
        }

        public Style this[int index]
        {
            get { return _styles[index]; }
        }
    }
}
