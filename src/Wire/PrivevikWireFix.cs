/*
 * Wire drawing that adds nothing to WireFix; the constructor hands the record and insertion point
 * straight to the base.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    public class PrivevikWireFix : WireFix
    {
        public PrivevikWireFix(StringPair Describ, Point3d InsertPoint) :
            base(Describ, InsertPoint)
        { }
    }
}
