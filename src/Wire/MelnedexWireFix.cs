/*
 * Sets a fixed block name after the base constructor runs, so it replaces whatever the base
 * assigned.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class MelnedexWireFix:WireFix
    {
        public MelnedexWireFix(Fenbevia.StringPair Describ, Point3d InsertPoint):base(Describ, InsertPoint)
        {
            blockName = "重庆天海预装";
        }
    }
}
