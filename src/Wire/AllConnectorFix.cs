/*
 * Draws a connector's outline and its wires for the whole-drawing layout. The connector's sketch
 * entities are copied from the drawing and shifted to the base class start point. One AllWireFix
 * is then drawn at that same shift for each remaining wiring-table row, and its entities are
 * appended to the connector's entity list. Mirroring is set from the title-block value 镜像.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    public class AllConnectorFix : ConnectorFix
    {
        //上边提到ConnectorFix中的插入点在连接器左下角，但在全图预装时代码要将连接器统一的放到那个接近接线表左侧的地方， 
        //在这里，这个地方就是作为基类的ConnectorFix的startPoint
        //而ConnectorFix中的startpoint 被这里代码都置为0。0点， 方便只绘动构建。
        //因为连接器是从属位置件， 所有放到这里，使得与接标处的操作一致。
        //从代码的角度来说是未统一的规范， 但从现场服务的角度 比较符合理解。 ---属于历史遗留代码

        public AllConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            this.mirror = false;
            // Any exception from reading 镜像, for example when the title block has no such key, is
            // swallowed, so mirror stays false; only the exact values 是 and 否 set it.
            try
            {
                if (TilesContent["镜像"] == "是") { this.mirror = true; }
                if (TilesContent["镜像"] == "否") { this.mirror = false; }
            }
            catch { }
        }

        protected override void _auto_locate_skitchs()
        {
            List<ObjectId> alltext = _get_end_skitchs(this.gx, this.allDwg);

            // With no sketch entities for this position nothing can be placed, so drawing stops
            // with an exception that names the position.
            if (alltext.Count() == 0)
            {
                throw (new Exception("程序没有发现护套外形图有位置 " + this.gx + "归属， 请确认已经将护套位置的图元赋位置值了，请务必修正该错误后再重新导出。"));
            }

            EntityQuery.MinCorner(alltext);
            // The shift is the start point flattened to Z = 0. The copied sketch and every wire in
            // _draw_wire both use it, which keeps the wires aligned with the outline.
            this._shift = new Point3d(startPoint.X, startPoint.Y, 0);
            this.entitys = _copy_end_skitchs(this.gx, _shift, alltext);  // 因为连接器 绘制时，原始点在插入点左下角，需要复制时就修正连接器的坐标图元集是一个属性块加上顶点的直线图元集

        }

        protected override void _draw_wire()
        {
            StringTable cv = this.sourceContent + new StringTable();

            // Only rows that carry a 线号 key are wires; all other rows are dropped.
            cv.RemoveAll(p => !p.Keys.Contains("线号"));
            Fenbevia.StringPair param;
            string noColor = "";
            // param holds only the position when workCode is empty; otherwise it also holds 工位 set
            // to workCode.
            if (this.workCode != "")
            {
                param = new StringPair(new string[] {"位置", "工位" }, new string[] { this.gx, this.workCode });
            }
            else
            {
                param = new StringPair(new string[] { "位置" }, new string[] { this.gx });
            }
            
            Fenbevia.StringTable cv1 = cv ^ param;
            // Color parsing and the missing-color check run only when a color dictionary is set.
            if (this.colorDict != null)
            {
                WireColor wireColor = new WireColor(this.colorDict);
                for (int i = 0; i < cv1.Count; i++)
                {
                    if (cv1[i]["颜色"] != "")
                    {
                        cv1[i] = wireColor.RecordColorParse(cv1[i]); // 把缩写的颜色解析/RecordColorParse
                    }
                    else
                    {
                        // Wire numbers with an empty color are joined with trailing spaces, e.g.
                        // W1 and W2 give "W1 W2 ", and reported in one alert after the loop; those
                        // rows are still drawn.
                        noColor += cv1[i]["线号"] + " ";
                    }
                }
                if (noColor != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + noColor + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            foreach (StringPair sp in cv1)
            {
                WireFix wf = new AllWireFix(sp, this._shift);
                wf.colorDict = this.colorDict;
                // The title-block value 电线块名 picks the wire block; without it the block 全图预装 is
                // used.
                if (this.tilesContent.Keys.Contains("电线块名"))
                { wf.blockName = this.tilesContent["电线块名"]; }
                else
                { wf.blockName = "全图预装"; } // 全图预装，电线块默认为全图预装电线块
                wf.Draw();
                this._wires.Add(wf);
                this.entitys.AddRange(wf.entitys);
            }
        }
    }
}
