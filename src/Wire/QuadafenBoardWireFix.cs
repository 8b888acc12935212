/*
 * Board wire fix whose constructor replaces the base block name with 工装预装; it otherwise behaves as
 * BoardWireFix.
 */
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class QuadafenBoardWireFix : BoardWireFix
    {
        public QuadafenBoardWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            this.blockName = "工装预装";
        }

    }
}
