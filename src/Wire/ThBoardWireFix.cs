/*
 * Board wire drawing that differs from BoardWireFix only in the block name, set to "工装预装" after
 * the base constructor has run.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

using Fenbevia;

namespace Wire
{
    public class ThBoardWireFix : BoardWireFix
    {
        public ThBoardWireFix(StringPair Describ, Point3d InsertPoint) :
            base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }
    }

}
