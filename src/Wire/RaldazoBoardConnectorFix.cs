/*
 * Draws the wires of one board connector position. It selects rows that have a 线号 key and a 位置
 * equal to gx, whatever their workstation, and resolves their colours. Each row is then drawn
 * twice, once with DrawSeHuan and once with DrawText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;

namespace Wire
{
    public class RaldazoBoardConnectorFix : BoardConnectorFix
    {
        public RaldazoBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent,
            StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        { }
        protected override void _draw_wire()
        {
            //生成对应连接器的连线
            StringTable dataTmp = sourceContent + new StringTable();
            dataTmp.RemoveAll(p => !p.Keys.Contains("线号"));
            StringTable data = dataTmp ^ new StringPair(new string[] { "位置" }, new string[] { gx });
            string linename = "";
            // Colours are resolved only when a colour dictionary is set; rows with an empty 颜色 are
            // left unchanged, and their wire numbers are collected into one alert.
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
            // The DrawSeHuan pass sits 5.5 units above _shift; both passes add to _wires and
            // entitys, so _wires holds two entries per row.
            foreach (var item in data)
            {
                WireFix _wire1 = new BoardWireFix(item, _shift+new Vector3d(0,5.5,0));
                _wire1.DrawSeHuan();
                _wires.Add(_wire1);
                entitys.AddRange(_wire1.entitys);
            }
            foreach (var item in data)
            {
                // Only the DrawText pass is given colorDict, tilesContent and curys.
                WireFix _wire1 = new BoardWireFix(item, _shift);
                _wire1.colorDict = colorDict;
                ((BoardWireFix)_wire1).tilesContent = tilesContent;
                _wire1.curys = curys;
                _wire1.DrawText();
                _wires.Add(_wire1);
                entitys.AddRange(_wire1.entitys);
            }
        }
    }
}
