/*
 * Wire fixture drawing that behaves like WireFix except that it always inserts with its own fixed
 * block name.
 */
using Fenbevia;
using Point = Autodesk.AutoCAD.Geometry.Point3d;
using Point2 = Autodesk.AutoCAD.Geometry.Point2d;


namespace Wire
{
    public class PririrexWireFix : WireFix
    {
        public PririrexWireFix(StringPair Describ, Point InsertPoint) 
                : base(Describ, InsertPoint)
        {
            this.blockName = "辽宁天海预装";
        }
    }
}
