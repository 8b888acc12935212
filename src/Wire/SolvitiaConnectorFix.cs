/*
 * Draws one connector's prewiring picture. It picks the wire rows for this position and station,
 * parses their colours and draws each wire with SolvitiaWireFix, then stacks extra text lines
 * beside the result. Draw fixes the order: place symbol boxes, draw wires, mirror, add text, then
 * scale everything in entitys, so the text is scaled but not mirrored.
 */
namespace Wire
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Fenbevia;
    using Autodesk.AutoCAD.Windows;
    using WinForm = System.Windows.Forms;

    public class SolvitiaConnectorFix : ConnectorFix
    {
        public List<string> allinfors { get; set; }

        public Boolean fsdflag { get; set; }

        public SolvitiaConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent,
                       Point3d StartPoint, List<ObjectId> AllDwg)
            :base(WorkCode,Posit,SourceContent,TilesContent,StartPoint,AllDwg)
        {
            this.allinfors = new List<string>();
            this.fsdflag = false;
        }

        protected override void _draw_wire()
        {
            StringTable TS = this.sourceContent + new StringTable();
            // Only rows carrying a "线号" key take part in drawing.
            TS.RemoveAll(p => !(p.Keys.Contains("线号")));
            StringPair PT = new StringPair(new string[] { "位置", "工位" }, new string[] { this.gx, this.workCode });
            // Combines the numbered rows with the pair "位置" = gx and "工位" = workCode; the
            // resulting FS holds the rows that are coloured and drawn below.
            StringTable FS = TS ^ PT;
            string errorcolors = "";
            // Colours are parsed only when a colour dictionary is set. Rows with an empty "颜色" are
            // left unparsed but still drawn, and their wire numbers are joined with spaces, e.g.
            // "A1 B2 ", into a single alert.
            if (this.colorDict != null)
            {                
                WireColor WC = new WireColor(this.colorDict);
                for (int k = 0; k < FS.Count; k++)
                {
                    if (FS[k]["颜色"] != "")
                    {
                        FS[k] = WC.RecordColorParse(FS[k]);
                    }
                    else
                    {
                        errorcolors += FS[k]["线号"] + " ";
                    }
                }
                if (errorcolors != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + errorcolors + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            foreach (StringPair wire in FS)
            {
                // Every wire gets the same _shift insertion point. Its entities are added to
                // entitys so _draw_connector can find the drawing's corner and _scale can resize
                // them.
                SolvitiaWireFix wirefix = new SolvitiaWireFix(wire,this._shift);
                wirefix.colorDict = this.colorDict;
                wirefix.curys = this.curys;
                wirefix.DrawSeHuan();
                wirefix.DrawText();
                this._wires.Add(wirefix);
                this.entitys.AddRange(wirefix.entitys);
            }
            return;
        }

        protected override void _draw_connector()
        {
            // Text starts 5 units right of and 5 below the top-right corner of everything drawn so
            // far, and each further line goes 3.5 lower. For example, a corner of (100, 50) gives
            // lines at (105, 45), (105, 41.5) and (105, 38). An empty allinfors draws nothing.
            Point3d MaxC = EntityQuery.MaxCorner(this.entitys);
            Point2d MaxC2 = new Point2d(Convert.ToDouble(MaxC.X) + 5, Convert.ToDouble(MaxC.Y) - 5);
            if ((allinfors).Count() > 0)
            {
                Point2d inspt;
                int num = 0;
                foreach (var item in allinfors)
                {
                    inspt = new Point2d(MaxC2.X, MaxC2.Y);
                    if (num == 0)
                    {
                        _draw_squre_text(inspt, item, 'L', 3);
                    }
                    else
                    {
                        _draw_squre_text(inspt, item, 'L', 2.5);
                    }
                    num += 1;
                    MaxC2 = new Point2d(inspt.X, inspt.Y - 3.5);
                }              
            }
            return;
        }

        /// <summary>
        /// Draws one text line with its own sketch and commits it, recording the id in entitys so
        /// the later scaling includes it.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, string infor, char al, double h)
        {
            ObjectId Ctwi = new ObjectId();
            char ep = al;
            CadSimpleSkitch Ctw = new CadSimpleSkitch();
            Ctwi = Ctw.DrawText(infor, insert, insert, h, 0.8, ep);
            this.entitys.Add(Ctwi);
            Ctw.Commit();
        }

        public override void Draw()
        {
            _auto_locate_skitchs(); //自动定位符号框
            _draw_wire();
            _mirror(); //对称处理
            _draw_connector();
            _scale(basePoint, factor);
        }
        
    }

}
