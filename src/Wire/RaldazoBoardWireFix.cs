/*
 * A board wire whose only change is the block name 工装预装 set in its constructor.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;

namespace Wire
{
    public class RaldazoBoardWireFix : BoardWireFix
    {
        public RaldazoBoardWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }
    }
}
