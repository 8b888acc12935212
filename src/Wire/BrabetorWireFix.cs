/*
 * A WireFix that differs from its base only in the fixed block name its constructor sets.
 */
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
namespace Wire
{
    public class BrabetorWireFix : WireFix
    {
        public BrabetorWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            this.blockName = "山东时风预装";
        }
    }
}
