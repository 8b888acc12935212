/*
 * Builds the same wire-fix block as WireFix from a description and an insertion point, except that
 * the constructor sets blockName to one fixed block name.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Newtonsoft.Json;
using Wire;
using Fenbevia;


namespace Wire
{
    public class FenvotoWireFix:WireFix
    {
        public FenvotoWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            blockName = "鑫美达预装";
        }

    }
}
