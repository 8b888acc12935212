/*
 * Draws the wire-end entities for one connector position on a pre-assembly wiring sheet.
 * DrabezaConnectorFix copies its source records, keeps those for the current position and work
 * code, and colours them when a colour table is present. It then makes two DrabezaWireFix objects
 * per record: one calls DrawSeHuan and one calls DrawText. DrabezaWireFix differs from its base
 * only in the block name it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    // 泛华预装接线表线头绘制类
    public class DrabezaWireFix : WireFix
    {
        public DrabezaWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint)
        {
            blockName = "泛华预装";
        }
    }
}


/******************接线端子绘制******************/
namespace Wire
{
    // 端子绘制类
    public class DrabezaConnectorFix : ConnectorFix
    {
        public DrabezaConnectorFix(String WorkCode, String Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }

        protected override void _draw_wire()
        {
            StringTable table_rm_workCode = sourceContent + new StringTable();    // 构造深复制副本
            // 本助手只绘制线号属性非空的电线
            table_rm_workCode.RemoveAll(p => !p.Keys.Contains("线号"));
            var kk = new StringPair(new[] { "位置", "工位" }, new[] { gx, workCode });
            // Narrows the copy to the records whose 位置 equals gx and 工位 equals workCode, so only
            // this connector's wires are drawn.
            StringTable table = table_rm_workCode ^ kk;

            // 颜色为空的线号
            String cur_pos_black_band_wire = "";

            // 颜色配置表存在, 先注色
            if (colorDict != null)
            {
                WireColor colorhelper = new WireColor(colorDict);
                // A record that has a colour is replaced in place by RecordColorParse's result. A
                // record with an empty colour has its wire number added to a space-separated list,
                // and that list is reported in a single dialog after the loop.
                for (int i = 0; i < table.Count; i++)
                {
                    // 为黑色Band类型补色
                    if (table[i]["颜色"] != "")
                    {
                        table[i] = colorhelper.RecordColorParse(table[i]);
                    } 
                    else
                    {
                        cur_pos_black_band_wire += table[i]["线号"] + " ";
                    }
                }
                if (cur_pos_black_band_wire != "")
                {
                    acadApp.ShowAlertDialog("图纸上\"" + cur_pos_black_band_wire + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // There are two full passes, so every DrawSeHuan entity enters entitys before any
            // DrawText entity. Each record adds two objects to _wires.
            foreach (StringPair p in table)
            {
                WireFix wf = new DrabezaWireFix(p, _shift);
                wf.DrawSeHuan();
                _wires.Add(wf);
                entitys.AddRange(wf.entitys);
            }
            foreach (StringPair p in table)
            {
                WireFix wf = new DrabezaWireFix(p, _shift);
                // Only the text pass passes colorDict and curys to the wire objects.
                wf.colorDict = colorDict;
                wf.curys = curys;
                wf.DrawText();
                _wires.Add(wf);
                entitys.AddRange(wf.entitys);
            }
        }
    }
}
