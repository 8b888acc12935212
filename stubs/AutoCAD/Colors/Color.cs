// Stand-in for the CAD program's API (Autodesk.AutoCAD.Colors): only what Wire calls.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByAci = 195, ByBlock = 193, ByLayer = 192, ByColor = 194, None = 200 }

    /// <summary>An index colour: 1-255, 0 by block, 256 by layer.</summary>
    public sealed class Color
    {
        private Color(ColorMethod method, short index)
        {
            ColorMethod = method; ColorIndex = index;
        }

        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByAci && index == 256) method = ColorMethod.ByLayer;
            if (method == ColorMethod.ByAci && index == 0) method = ColorMethod.ByBlock;
            if (method == ColorMethod.ByLayer) index = 256;
            if (method == ColorMethod.ByBlock) index = 0;
            return new Color(method, index);
        }

        /// <summary>
        /// A ByColor colour keeps no RGB here and prints as ByColor, where AutoCAD prints its red,
        /// green and blue values.
        /// </summary>
        public override string ToString()
        {
            return ColorMethod == ColorMethod.ByAci ? ColorIndex.ToString() : ColorMethod.ToString();
        }
    }
}
