/*
 * Draws one connector position for a workstation, in order: locating, the connector body, the
 * wires, then _mirror, with mirror set to false in the constructor. Wire rows are those that carry
 * 线号, whose 位置 equals gx and whose 工位 equals this workstation. Each of them is drawn as a
 * RaldazoWireFix at _shift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class RaldazoConnectorFix : ConnectorFix
    {
        public RaldazoConnectorFix(string WorkCode, string Posit, StringTable SourceContent,
            StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            mirror = false;
        }
        public override void Draw()
        {
            // _mirror runs last, after the connector and all its wires have been drawn.
            _auto_locate_skitchs();
            _draw_connector();
            _draw_wire();
            _mirror();
        }
        protected override void _draw_wire()
        {
             //生成对应连接器的连线
            StringTable dataTmp = sourceContent + new StringTable();
            dataTmp.RemoveAll(p => !p.Keys.Contains("线号"));
            // Unlike the board variant, rows are also filtered by 工位, so the same position at
            // another workstation adds no wires here.
            StringTable data = dataTmp ^ new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            string linename = "";
            // Without a colour dictionary, no colours are resolved and no empty-colour alert is
            // raised.
            if (colorDict != null)
            {
                WireColor _wp = new WireColor(colorDict);
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i]["颜色"] != "")
                    {
                        data[i] = _wp.RecordColorParse(data[i]);
                    }
                    else
                    {
                        linename = linename + data[i]["线号"] + " ";
                    }
                }
                if (linename != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + linename + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            foreach (var item in data)
            {
                WireFix _wire1 = new RaldazoWireFix(item, _shift);
                _wire1.colorDict = colorDict;
                _wire1.curys = curys;
                _wire1.Draw();
                _wires.Add(_wire1);
                entitys.AddRange(_wire1.entitys);
            }
        }
    }
}
