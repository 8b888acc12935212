// Stand-in for the CAD program's API (Autodesk.AutoCAD.Colors): only what Wire calls.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByAci = 195, ByBlock = 193, ByLayer = 192, ByColor = 194, None = 200 }

    /// <summary>An index colour (1-255, 0 by block, 256 by layer) or a true colour.</summary>
    public sealed class Color
    {
        private Color(ColorMethod method, short index, byte red, byte green, byte blue)
        {
            ColorMethod = method; ColorIndex = index; Red = red; Green = green; Blue = blue;
        }

        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
        public bool IsByLayer { get { return ColorMethod == ColorMethod.ByLayer; } }
        public bool IsByBlock { get { return ColorMethod == ColorMethod.ByBlock; } }
        public System.Drawing.Color ColorValue { get { return System.Drawing.Color.FromArgb(Red, Green, Blue); } }

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByAci && index == 256) method = ColorMethod.ByLayer;
            if (method == ColorMethod.ByAci && index == 0) method = ColorMethod.ByBlock;
            if (method == ColorMethod.ByLayer) index = 256;
            if (method == ColorMethod.ByBlock) index = 0;
            return new Color(method, index, 0, 0, 0);
        }

        public static Color FromRgb(byte red, byte green, byte blue) { return new Color(ColorMethod.ByColor, -1, red, green, blue); }

        public override string ToString()
        {
            return ColorMethod == ColorMethod.ByColor ? Red + "," + Green + "," + Blue : ColorMethod == ColorMethod.ByAci ? ColorIndex.ToString() : ColorMethod.ToString();
        }
    }
}
