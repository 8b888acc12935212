using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 工纸卡人装配图
    /// </summary>
    public class IxnotixBoardWireFix : BoardWireFix
    {
        /// <summary>
        /// 构造函数，父类构造函数的调用
        /// </summary>
        /// <param name="Describ">需要绘制的工纸卡人的描述文本</param>
        /// <param name="InsertPoint">需要绘制的起始位置</param>
        public IxnotixBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            //块属性块名称不同
            blockName = "工装预装";
        }
    }
}
