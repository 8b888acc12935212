/*
 * A WireFix whose only change is a fixed blockName; drawing stays with the base class.
 */
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    public class ZenverelWireFix : WireFix
    {
        public ZenverelWireFix(Fenbevia.StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            this.blockName = "嘉晨预装";
        }
    }
}
