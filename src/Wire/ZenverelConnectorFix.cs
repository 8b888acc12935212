/*
 * Draws one connector position of a work station for the pre-assembly sheet. _draw_attachment
 * inserts, at _shift, each 端子 row whose 位置 equals gx. _draw_wire takes the rows that carry a 线号
 * and whose 位置 and 工位 match gx and workCode, and resolves their colors. It then makes two passes
 * of ZenverelWireFix: all color rings first, then all texts. Every inserted id goes into entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    public class ZenverelConnectorFix : ConnectorFix
    {

        public ZenverelConnectorFix(string WorkCode, string Posit,
          StringTable SourceContent, StringPair TilesContent,
                Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode,Posit, SourceContent,TilesContent,StartPoint, AllDwg)
        {

        }
        protected override void _draw_attachment()
        {
            //辅助属性，打标属性块按名称和位置联查，两项结果若为多条的话可能错乱，获取该点位的信息然后再进行联查
            string[] neededkey = (new string[] { "块名", "位置" });
            StringPair pair = new StringPair(neededkey, new string[] { "端子", gx });
            StringTable temp = sourceContent ^ pair;
            if (temp.Count() > 0)
            {//如何走到这一步证明有嵌线块
                //遍历结果绘制嵌线块
                for (int i=0;i<temp.Count();i++)
                {
                    StringPair item = temp[i];
                    ObjectId entity = AttribBlock.InsertBlock(item, _shift);
                    entitys.Add(entity);
                }
            }
        }
        protected override void _draw_wire()
        {
            //排除没有线号的块
            StringTable allPointMat = this.sourceContent + (new StringTable());
            // Rows without 线号 are dropped before the 位置/工位 filter, so only wire rows are drawn.
            allPointMat.RemoveAll(p => !p.Keys.Contains("线号"));
            string[] neededkey = (new string[] { "位置", "工位" });

            StringPair pair = new StringPair(neededkey, new string[] { gx, workCode }); 
            StringTable temp = allPointMat ^ pair;
            string str = "";
            WireColor wirecolor;
            // Colors are parsed only when colorDict is set; without it, rows keep their raw values
            // and no alert is shown.
            if (colorDict != null)
            {

                wirecolor = new WireColor(colorDict);
                for (int i = 0; i < temp.Count; i++)
                {

                    // A row with an empty 颜色 is left unparsed and its 线号 is collected; if W1 and
                    // W3 both have blank colors, the single alert lists "W1 W3 ".
                    if (temp[i]["颜色"]!="")
                    {
                        temp[i] = wirecolor.RecordColorParse(temp[i]);//新集成线才有线颜色信息
                    }
                    else
                    {
                        str += temp[i]["线号"] + " ";
                    }
                }

                if (str != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + str + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // All rings are drawn before any text, so each wire row adds two WireFix objects to
            // _wires and two sets of ids to entitys.
            foreach (StringPair stringPair in temp)
            {
                WireFix wirefix = new ZenverelWireFix(stringPair, this._shift);
                wirefix.DrawSeHuan();
                this._wires.Add(wirefix);
                entitys.AddRange(wirefix.entitys);
            }
            
            foreach (StringPair stringPair in temp)
            {
                WireFix wirefix = new ZenverelWireFix(stringPair, this._shift);
                // Only the text pass receives colorDict and curys.
                wirefix.colorDict = colorDict;
                wirefix.curys = curys;
               wirefix.DrawText();
                this._wires.Add(wirefix);
                entitys.AddRange(wirefix.entitys);
            }

        }
    }
}
