/*
 * Board wire fixture that differs from BoardWireFix only by setting blockName to "工装预装".
 */
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class ObvobexBoardWireFix : BoardWireFix
    {
        public ObvobexBoardWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }
    }
}
