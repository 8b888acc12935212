using Fenbevia;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    /// <summary>
    /// 用来专门绘制一根线，以及一根线相对于连接器的位置
    /// </summary>
    public class RaldazoWireFix : WireFix
    {
        /// <summary>
        /// 构造函数，设置预装图块名
        /// </summary>
        /// <param name="Describ">导线属性集</param>
        /// <param name="InsertPoint">插入点</param>
        public RaldazoWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            // Sets the block inserted for each wire in this pre-assembly style.
            blockName = "鄞州恒通预装";
        }
    }
}
