/*
 * Wire fixer whose only change is setting blockName to 瑞润预装 on construction.
 */
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ObvobexWireFix : WireFix
    {
        public ObvobexWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "瑞润预装";
        }
    }
}
