/*
 * Board wire drawer that is the same as BoardWireFix except that it uses the 工装预装 block.
 */
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 工装板 线 绘图
    /// </summary>
    public class GarlarenBoardWireFix : BoardWireFix
    {
        public GarlarenBoardWireFix(StringPair Describ, Autodesk.AutoCAD.Geometry.Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "工装预装";
        }
    }
}
