using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 电线标识
    /// </summary>
    public class LordevexWireFix : WireFix
    {
        /// <summary>
        /// 导线标识构造函数
        /// </summary>
        /// <param name="Describ"></param>
        /// <param name="InsertPoint"></param>
        public LordevexWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            // Wire markers use this block definition, so the drawing must contain a block of this
            // name.
            blockName="威海锦腾预装";
        }

        
    }
}
