/*
 * Builds one connector's drawing entities from the source records. _draw_wire keeps the wire
 * records for this position and work code and parses their colors when colorDict is set. It then
 * makes two TorbeliaWireFix objects per record, one for color rings and one for pin text, keeping
 * each in _wires and its entities in entitys. _draw_attachment adds one inserted block per
 * attachment record to the same entitys list, placed at _shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class TorbeliaConnectorFix : ConnectorFix
    {
        public TorbeliaConnectorFix(string WorkCode, string Posit, Fenbevia.StringTable SourceContent, Fenbevia.StringPair TilesContent, Autodesk.AutoCAD.Geometry.Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
        protected override void _draw_wire()
        {
            StringTable st = sourceContent + new StringTable();
            // Only records that carry a 线号 key stay, because the empty-color warning below reads
            // that key from each remaining record.
            st.RemoveAll(p => !p.Keys.Contains("线号"));
            StringPair postDict = new Fenbevia.StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            StringTable filterST = st ^ postDict;

            // Gathers the 线号 values of records with an empty 颜色 field, separated by spaces, so
            // that one alert after the loop lists them all.
            string nullColor = "";
            if (colorDict != null)
            {
                WireColor wireColor = new WireColor(colorDict);
                for (int i = 0; i < filterST.Count; i++)
                {
                    if (filterST[i]["颜色"] != "")
                    {
                        // Only records with a color are replaced by their parsed form; records
                        // with an empty color stay unchanged and are still drawn below.
                        filterST[i] = wireColor.RecordColorParse(filterST[i]);
                    }
                    else
                    {
                        nullColor += filterST[i]["线号"] + " ";
                    }
                }
                if (nullColor != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + nullColor + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            // 电线的色环
            foreach (StringPair item in filterST)
            {
                // Ring objects get no colorDict or curys, unlike the text objects built in the
                // next loop.
                WireFix wirefix = new TorbeliaWireFix(item, _shift);
                wirefix.DrawSeHuan();
                _wires.Add(wirefix);
                entitys.AddRange(wirefix.entitys);
            }
            // 电线的引脚文字
            foreach (StringPair item in filterST)
            {
                WireFix wirefix = new TorbeliaWireFix(item, _shift);
                wirefix.colorDict = colorDict;
                wirefix.curys = curys;
                wirefix.DrawText();
                _wires.Add(wirefix);
                entitys.AddRange(wirefix.entitys);
            }
        }

        protected override void _draw_attachment()
        {
            StringPair postDict = new Fenbevia.StringPair(new string[] { "块名", "位置" }, new string[] { "附件", gx });
            StringTable attachments = sourceContent ^ postDict;
            if (attachments.Count() > 0)
            {
                for (int i = 0; i < attachments.Count(); i++)
                {
                    StringPair sp = attachments[i];
                    // Each attachment record becomes one block inserted at _shift; an empty table
                    // adds nothing.
                    entitys.Add(AttribBlock.InsertBlock(sp, _shift));
                }
            }
        }
    }
}
