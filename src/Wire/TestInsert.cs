/*
 * Registers the AutoCAD command atb. It inserts the block 电线 at the origin with fixed attribute
 * values built from parallel key and value arrays, matched by index.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class TestInsert
    {

        [CommandMethod("atb")]
        public static void attrib_block()
        {
            string[] str = { "插入点X", "插入点Y", "块名", "线号" };
            string[] value = { "40.0", "40.0", "电线", "45A" };
            DotPair<string, string> info = new DotPair<string, string>(str, value, "");
            AttribBlock.InsertBlock(info, new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0));
        }        

    }
}
