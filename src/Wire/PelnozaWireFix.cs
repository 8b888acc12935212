/*
 * Behaves as WireFix, except that every instance sets blockName to 万润预装 in its constructor.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Fenbevia;

namespace Wire
{
    public class PelnozaWireFix : WireFix
    {
        public PelnozaWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            blockName = "万润预装";

        }
    }
}
