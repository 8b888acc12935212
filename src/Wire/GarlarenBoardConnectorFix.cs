/*
 * Draws the wires and attachment blocks at position gx of a board connector. _draw_wire keeps the
 * source rows that carry a 线号 and whose 位置 matches gx, normalises their colours through WireColor
 * when colorDict is set, and then gives each row to a BoardWireFix that draws its text.
 * _draw_attachment inserts every 附件 block at gx. Both methods place their output at _shift and add
 * it to entitys.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    /// <summary>
    /// 工装板 连接器绘图
    /// </summary>
    public class GarlarenBoardConnectorFix : BoardConnectorFix
    {

        public GarlarenBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
        protected override void _draw_wire()
        {

            var sc = sourceContent + new StringTable();
            // Only rows with a 线号 key are wire rows; any other row would reach BoardWireFix
            // without a wire number.
            sc.RemoveAll((StringPair p) => !p.Keys.Contains("线号"));
            StringTable wires = sc ^ new StringPair(new[] { "位置" }, new[] { gx });
            string err = "";
            if (colorDict != null)
            {
                WireColor wireColor = new WireColor(colorDict); //规范颜色

                for (int i = 0; i < wires.Count; i++)
                {
                    if (wires[i]["颜色"] != "") //120网线接线表上有线号无颜色出问题
                                              {
                        wires[i] = wireColor.RecordColorParse(wires[i]);
                    }
                    else
                    {
                        // Wires with an empty colour skip parsing and are only listed, separated
                        // by spaces (for example "W1 W3 "), so one alert names them all and
                        // drawing still goes on.
                        err += wires[i]["线号"] + " ";
                    }
                }
                if (err != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("图纸上\"" + err + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            foreach (var wire in wires)
            {
                var workplate = new BoardWireFix(wire, _shift);            //处理工装板线的绘制
                // colorDict, tilesContent and curys are assigned before DrawText, which runs next.
                workplate.colorDict = colorDict;
                workplate.tilesContent = tilesContent;
                workplate.curys = curys;
                workplate.DrawText();

                _wires.Add(workplate);
                entitys.AddRange(workplate.entitys);
            }
        }

        protected override void _draw_attachment()
        {
            StringPair description = new StringPair(new[] { "块名", "位置" }, new[] { "附件", gx });
            StringTable RequirementContent = sourceContent ^ description;   //根据块名为附件 且 位置坐标相同查找工装板上的附件子属性
            if (RequirementContent.Count() > 0)
            {
                for (int j = 0; j < RequirementContent.Count(); j++)
                {
                    StringPair Irow = RequirementContent[j];
                    entitys.Add(AttribBlock.InsertBlock(Irow, _shift));
                }
            }
        }
    }
}
