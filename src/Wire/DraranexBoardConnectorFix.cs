/*
 * Draws a sub-board connector's preassembly wires by filtering the source records to those at the
 * current position, then drawing each filtered wire twice. Records without a wire number are
 * dropped, and the rest are kept only when their 位置 equals gx. When a color map is set, each
 * record's color is converted, and the user is warned about records with an empty color. Each kept
 * record yields two BoardWireFix objects, one for the twisted segments and one for the text. Both
 * are appended to _wires and entitys, so _wires grows by two per record.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Fenbevia;

using cadSimple = Fenbevia.CadSimpleSkitch;

namespace Wire
{
    //工装预装
    public class DraranexBoardWireFix : BoardWireFix
    {
        //构造函数
        public DraranexBoardWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) 
        {
            // The 工装预装 block name replaces whatever the base constructor set, so this must stay
            // after the base call.
            blockName = "工装预装";
        }
    }

    //工装预装 副板接插件
    public class DraranexBoardConnectorFix : BoardConnectorFix
    {
        public DraranexBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }

        //绘制电线
        protected override void _draw_wire()
        {
            // Removes every record whose keys lack 线号, so later lookups of res[i]["线号"] in the
            // alert text have a key to read.
            StringTable ringSolder = sourceContent + new StringTable();
            ringSolder.RemoveAll(p => { if (p.Keys.Contains("线号")) { return false; } else { return true; } });
            // The condition pairs 位置 with gx; applying it with ^ keeps only records whose position
            // matches this connector.
            StringPair cond = new StringPair(new string[] { "位置" }, new string[] { gx });
            StringTable res = ringSolder ^ cond;
            string notColor = "";
            if (colorDict != null)
            {
                //颜色转换
                WireColor workcolot= new WireColor(colorDict); 
                // Records with a non-empty color are rewritten in place by the parser. Empty ones
                // are left as they are, and their wire numbers are collected space-separated for
                // one combined warning.
                for (int i = 0; i < res.Count; i++)
                {
                    if (res[i]["颜色"] != "")
                    {
                        res[i] = workcolot.RecordColorParse(res[i]);
                    }
                    else { notColor += res[i]["线号"]+" "; }
                }
                if (notColor!="")
                {
                    // This is a warning only: drawing continues afterwards, with the uncolored
                    // records still included.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + notColor + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }                
            }
            //绘制两侧的扭线线段
            foreach (StringPair it in res)
            {
                // The first pass draws only the twisted end segments at the shared offset _shift.
                WireFix f = new BoardWireFix(it, _shift);
                f.DrawSeHuan2();
                _wires.Add(f);
                entitys.AddRange(f.entitys);
            }
            //绘制文本信息
            foreach (StringPair it in res)
            {
                // The second pass creates a fresh object for the same record to draw its text. It
                // is given the color map, title content and curys, which the first pass does not
                // need.
                WireFix f = new BoardWireFix(it, _shift);
                f.colorDict = colorDict;
                ((BoardWireFix)f).tilesContent = tilesContent;
                f.curys = curys;
                f.DrawText();
                _wires.Add(f);
                entitys.AddRange(f.entitys);
            }
        }
    }

}
