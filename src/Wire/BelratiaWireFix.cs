/*
 * Wire drawing identical to WireFix, except that blockName is set to a fixed preinstall block
 * after the base constructor runs.
 */
using System.Linq.Expressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;


namespace Wire
{
    /// <summary>
    /// 康木预装图线束绘制
    /// </summary>
    public class BelratiaWireFix : WireFix
    {
        public BelratiaWireFix(StringPair Describ, Point3d InsertPoint) :
            base(Describ, InsertPoint)
        {
            blockName = "康木预装";
        }
    }
}
