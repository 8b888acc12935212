// A replacement for the members of Aspose.Cells that Wire calls, handing on to EPPlus 4.5.3.3.
using System.Drawing;
using OfficeOpenXml.Style;

namespace Aspose.Cells
{
    /// <summary>Only the member Wire sets; the default (0) is general alignment.</summary>
    public enum TextAlignmentType
    {
        Center = 1,
    }

    /// <summary>Only the member Wire sets; the default (0) is no fill.</summary>
    public enum BackgroundType
    {
        Solid = 1,
    }

    public class Font
    {
        /// <summary>Null keeps the workbook's default font.</summary>
        public string Name { get; set; }

        /// <summary>In points; 0 keeps the workbook's default size.</summary>
        public int Size { get; set; }

        public bool IsBold { get; set; }
    }

    /// <summary>A cell style, applied by Cell.SetStyle.</summary>
    public class Style
    {
        public TextAlignmentType HorizontalAlignment { get; set; }

        public Font Font { get; } = new Font();

        /// <summary>The fill colour; shown only with Pattern = Solid.</summary>
        public Color ForegroundColor { get; set; }

        public BackgroundType Pattern { get; set; }

        public bool IsTextWrapped { get; set; }

        internal void ApplyTo(ExcelStyle target)
        {
            target.HorizontalAlignment = HorizontalAlignment == TextAlignmentType.Center
                ? ExcelHorizontalAlignment.Center
                : ExcelHorizontalAlignment.General;
            if (Font.Name != null)
                target.Font.Name = Font.Name;
            if (Font.Size > 0)
                target.Font.Size = Font.Size;
            target.Font.Bold = Font.IsBold;
            target.WrapText = IsTextWrapped;
            if (Pattern == BackgroundType.Solid)
            {
                // EPPlus calls the solid fill's colour (the file's fgColor) BackgroundColor.
                target.Fill.PatternType = ExcelFillStyle.Solid;
                target.Fill.BackgroundColor.SetColor(ForegroundColor);
            }
            else
            {
                target.Fill.PatternType = ExcelFillStyle.None;
            }
        }
    }
}
