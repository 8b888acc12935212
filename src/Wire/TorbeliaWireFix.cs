/*
 * Wire drawing that adds nothing to WireFix except setting a fixed block name in its constructor,
 * so the inherited drawing uses that block.
 */
using Fenbevia;
using Newtonsoft.Json;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class TorbeliaWireFix : WireFix
    {
        public TorbeliaWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "长春正扬预装";
        }
    }
}
