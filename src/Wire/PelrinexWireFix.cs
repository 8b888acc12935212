/*
 * A WireFix whose only change is setting blockName to 友星预装 on construction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    public class PelrinexWireFix : WireFix
    {
        public PelrinexWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) { blockName = "友星预装"; }
    }
}
