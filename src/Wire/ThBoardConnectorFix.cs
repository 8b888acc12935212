/*
 * Draws one board connector position in two passes and places its attachments. Wire records at
 * position gx are colour-parsed when a colour dictionary exists. Each record is then drawn once
 * via DrawSeHuan 0.4 units lower and once in place via DrawText2. Attachment records at gx, except
 * those named "端子" or "防水栓", are inserted as blocks at _shift.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Fenbevia;

namespace Wire
{
    public class ThBoardConnectorFix : BoardConnectorFix
    {
        public ThBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent,
                                 StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) :
            base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        { }

        protected override void _draw_wire()
        {
            var st = sourceContent + new StringTable();
            st.RemoveAll(p => !p.Keys.Contains("线号"));
            StringPair sp = new StringPair(new[] { "位置" }, new[] { gx });
            var data = st ^ sp;

            // Rows with an empty "颜色" skip parsing and their "线号" values collect here, space
            // separated; e.g. blank colours on W1 and W3 give "W1 W3 " and one alert after the
            // loop.
            var missNoColorLi = "";
            WireColor wirecolor;
            #region 设置线颜色

            if (colorDict != null)
            {
                wirecolor = new WireColor(colorDict);
                for (int i = 0; i < data.Count; i++)
                {
                    if ("" != data[i]["颜色"])
                    {
                        data[i] = wirecolor.RecordColorParse(data[i]);
                    }
                    else
                    {
                        missNoColorLi += data[i]["线号"] + " ";
                    }
                }
                if ("" != missNoColorLi)
                {
                    Application.ShowAlertDialog("图纸上\"" + missNoColorLi + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            #endregion

            //绘制一份移位的
            WireFix wired;
            foreach (var d in data)
            {
                // This pass gets only the record and the shifted point; colorDict, tilesContent
                // and curys are set only for the in-place pass below.
                wired =
                    new BoardWireFix(d, _shift + new Vector3d(0, -0.4, 0));
                wired.DrawSeHuan();
                _wires.Add(wired);
                entitys.AddRange(wired.entitys);
            }

            //原位置绘制一份（块）
            WireFix wire;
            foreach (var d in data)
            {
                wire = new BoardWireFix(d, _shift);
                wire.colorDict = colorDict;
                ((BoardWireFix)wire).tilesContent = tilesContent;
                wire.curys = curys;
                wire.DrawText2();
                _wires.Add(wire);
                entitys.AddRange(wire.entitys);
            }
        }

        protected override void _draw_attachment()
        {
            var st = sourceContent ^ new StringPair(new[] { "块名", "位置" }, new[] { "附件", gx });
            st.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
            st.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");

            if (st.Count() > 0)
            {
                for (var i = 0; i < st.Count(); i++)
                {
                    var s = st[i];
                    // Every attachment is inserted at the same _shift; its id goes both to entitys
                    // and, as its own one-item list, to allentitys.
                    var add = AttribBlock.InsertBlock(s, _shift);
                    entitys.Add(add);
                    allentitys.Add(new List<ObjectId> { add });
                }
            }


        }
    }
}
