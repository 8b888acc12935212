/*
 * Sets blockName to "工装预装" and otherwise uses BoardWireFix as it is.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    public class PelnozaBoardWireFix : BoardWireFix
    {
        public PelnozaBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }


    }
}
