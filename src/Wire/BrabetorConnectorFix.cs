/*
 * Draws the wires of one connector. _draw_wire keeps only the source rows that describe wires and
 * converts their position into the station. When colorDict is set, it resolves each wire's colour
 * and warns once about wires that have none. Each wire is then drawn in two passes with
 * BrabetorWireFix objects, first DrawSeHuan and then DrawText, and the objects and entities from
 * both passes are collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
namespace Wire
{
    public class BrabetorConnectorFix : ConnectorFix
    {
        public BrabetorConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) { }
        protected override void _draw_wire()
        {
            var sourceTemp = sourceContent + new StringTable();
            // Only rows that carry a wire-number key are drawn as wires.
            sourceTemp.RemoveAll(p => !p.Keys.Contains("线号"));

            //对位置进行转化，位置转为工位
            StringTable wireDescribs = sourceTemp ^ new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            //对绘制的每一根线检查颜色，如果为空，则提示该线的颜色为空
            string noColor = "";
            if (colorDict != null)
            {
                var wireColor = new WireColor(colorDict);
                for (int i = 0; i < wireDescribs.Count; i++)
                {
                    if (wireDescribs[i]["颜色"] != "")
                    {
                        wireDescribs[i] = wireColor.RecordColorParse(wireDescribs[i]);
                    }
                    else
                    {
                        // Wire numbers with an empty colour are joined with spaces, for example
                        // "W1 W3 ", and reported in a single alert after the loop instead of one
                        // alert per wire.
                        noColor = noColor + wireDescribs[i]["线号"] + " ";
                    }
                }
                if (noColor != "") Application.ShowAlertDialog("图纸上\"" + noColor + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }

            foreach (var Describ in wireDescribs)
            {
                WireFix wf = new BrabetorWireFix(Describ, this._shift);
                wf.DrawSeHuan();
                this._wires.Add(wf);
                this.entitys.AddRange(wf.entitys);
            }
            // Only this text pass gets colorDict and curys, and each wire adds two objects to
            // _wires, one from each pass.
            foreach (var Describ in wireDescribs)
            {
                WireFix wf = new BrabetorWireFix(Describ, this._shift);
                wf.colorDict = this.colorDict;
                wf.curys = this.curys;
                wf.DrawText();
                this._wires.Add(wf);
                this.entitys.AddRange(wf.entitys);
            }              
        }
    }
}
