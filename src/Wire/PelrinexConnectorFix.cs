/*
 * Draws the wire entries of one connector in a station's pre-assembly card. _draw_wire keeps the
 * source rows that carry a wire number and passes them through the position and station filter.
 * When colorDict is set, it rewrites their colour attributes through a copy of it. It then draws
 * every remaining row twice with PelrinexWireFix, collecting the wires in _wires and their
 * entities in entitys.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core;

using System.Linq;
using System;
using System.Collections.Generic;

namespace Wire
{
    public class PelrinexConnectorFix : ConnectorFix
    {
        public PelrinexConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }

        protected override void _draw_wire()
        {
            StringTable temp = this.sourceContent + new StringTable();
            // Rows without a 线号 key are removed before the position and station filter is applied.
            temp.RemoveAll(p => !p.Keys.Contains("线号"));
            string[] strs = new string[] { "位置", "工位" };
            StringPair delta = new StringPair(strs, new string[] { gx, workCode });
            // delta pairs 位置 with gx and 工位 with workCode. Only the rows in the ^ result are
            // coloured and drawn below.
            StringTable subSource = temp ^ delta;
            //解析颜色信息

            if (colorDict != null)
            {
                // Parsing runs on a new WireColor built from colorDict. Rows with an empty 颜色 keep
                // their values, and their wire numbers are gathered for a single alert, e.g. "W1
                // W7 ".
                WireColor colorDictTemp = new WireColor(colorDict);
                //检查srcSet的"颜色"键是否为空，如果为空则线号保存进emptyMessage
                string emptyMessage = "";
                for (int i = 0; i < subSource.Count; i++)
                {
                    if (subSource[i]["颜色"] != "")
                    {
                        subSource[i] = colorDictTemp.RecordColorParse(subSource[i]);     //属性块里面写入颜色的时候需要额外做解析，保证其与绘制导通线的颜色方案一致
                    }
                    else
                    {
                        emptyMessage = emptyMessage + subSource[i]["线号"] + " ";
                    }
                }
                if (emptyMessage != "")
                {
                    AcAp.Application.ShowAlertDialog("图纸上\"" + emptyMessage + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // The first pass draws each row with only _shift, without colorDict or curys.
            foreach (StringPair st in subSource)
            {
                //绘图并保存source里面的实体
                WireFix temp1 = new PelrinexWireFix(st, _shift);
                temp1.DrawSeHuan();
                _wires.Add(temp1);
                entitys.AddRange(temp1.entitys);
            }

            // Second pass: text for every wire, with the colour table and curys. Each wire
            // therefore gets two PelrinexWireFix entries in _wires and two sets of entities.
            foreach (StringPair st in subSource)
            {
                WireFix temp1 = new PelrinexWireFix(st, _shift);
                temp1.colorDict = colorDict;
                temp1.curys = curys;
                temp1.DrawText();
                _wires.Add(temp1);
                entitys.AddRange(temp1.entitys);
            }

        }
    }
}
