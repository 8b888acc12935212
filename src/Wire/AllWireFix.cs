/*
 * Wire drawn by AllConnectorFix; it only forwards its description and insert point to WireFix.
 */
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class AllWireFix : WireFix
    {
        public AllWireFix(Fenbevia.StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
        }


    }
}
