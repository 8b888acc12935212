/*
 * Draws one connector's terminal blocks and wires by overriding the drawing steps of ConnectorFix.
 * _draw_attachment inserts an attribute block for each 端子 row at position gx. _draw_wire keeps the
 * wire rows for the position and this work code, resolves their colors when colorDict is set, and
 * draws each row with IxnotixWireFix. The color ring is drawn first, with mirroring, and the text
 * after it. Every created ObjectId is collected in entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;

using Fenbevia;
using _AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using _Db = Autodesk.AutoCAD.DatabaseServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices;

using System.Runtime.Remoting.Messaging;

using Autodesk.AutoCAD.Windows;
using Aspose.Cells;

namespace Wire
{
    public class IxnotixConnectorFix : ConnectorFix
    {
        public IxnotixConnectorFix(
            string WorkCode,
            string Posit,
            StringTable SourceContent,
            StringPair TilesContent,
            Point3d StartPoint,
            List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }

        protected override void _draw_attachment()
        {
            // The rows are tied to block name 端子 and position gx. Unlike the board variant,
            // nothing here is added to allentitys.
            StringTable temp = sourceContent ^ new StringPair(new[] { "块名", "位置" }, new[] { "端子", gx });
            int N = temp.Count();
            if (N > 0)
            {
                for (int i = 0; i < N; i++)
                {
                    StringPair TempData = temp[i];
                    // Blocks are placed relative to _shift, so every terminal moves together with
                    // the connector.
                    entitys.Add(AttribBlock.InsertBlock(TempData, _shift));
                }
            }
        }

        protected override void _draw_wire()
        {
            StringTable draw_data = sourceContent + new StringTable();
            // Dropping rows without a 线号 key keeps the 颜色 and 线号 lookups below from failing.
            draw_data.RemoveAll(p => !(p.Keys.Contains("线号")));
            // The rows are tied to both position gx and work code, so the same wire under another
            // station stays out.
            draw_data ^= new StringPair(new[] { "位置", "工位" }, new[] { gx, workCode });
            string Errorwiretitle = "";

            if (colorDict != null)
            {
                WireColor wirecolor = new WireColor(colorDict);

                for (int j = 0; j < draw_data.Count; j++)
                {
                    // A row with an empty color is not parsed. Its wire number joins the
                    // space-separated list used in the alert.
                    if (draw_data[j]["颜色"] != "")
                    {
                        draw_data[j] = wirecolor.RecordColorParse(draw_data[j]);
                    }
                    else
                    {
                        Errorwiretitle += draw_data[j]["线号"] + " ";
                    }
                }
                if (Errorwiretitle != "")
                {
                    // The alert only warns, and the rows with no color are still drawn.
                    Application.ShowAlertDialog("图纸上\"" + Errorwiretitle + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // IxnotixWireFix overrides DrawSeHuan, so the ring block can be mirrored around its
            // own insert X when mirror is set.
            foreach (var item in draw_data)
            {
                var wire = new IxnotixWireFix(item, _shift);
                wire.mirror = mirror;
                wire.DrawSeHuan();
                _wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
            // The text pass gets colorDict and curys but, unlike the board variant, not
            // tilesContent.
            foreach (var item in draw_data)
            {
                var wire = new IxnotixWireFix(item, _shift);
                wire.colorDict = this.colorDict;
                wire.curys = this.curys;
                wire.DrawText();
                _wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
        }
    }
}
