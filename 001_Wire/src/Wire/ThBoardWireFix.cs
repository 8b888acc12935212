/*
 * Subclass of BoardWireFix whose constructor only sets blockName to "工装预装" after the base
 * constructor runs.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// "工装预装"接线图元素
    /// </summary>
    public class ThBoardWireFix : BoardWireFix
    {
        public ThBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) 
        {
            blockName = "工装预装";
        }
    }
}
