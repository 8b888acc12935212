/*
 * Draws a board-connector preassembly sketch for one position: wire rings and texts, then a column
 * of extra text lines, then the base class's scaling, packing and grouping. Draw sets the order.
 * Sketches are located, wires are drawn and mirrored, and only then is the text column placed from
 * the top-right corner of everything drawn so far. That puts it beside the mirrored wires, and the
 * later scaling covers it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class QuadafenBoardConnectorFix : BoardConnectorFix
    {
        /// <summary>
        /// Value matched against each row's 位置 column in _draw_wire.
        /// </summary>
        public string posit { get; set; }
        /// <summary>
        /// Text lines that _draw_connector draws one per row. The list starts empty, so nothing is
        /// drawn unless a caller fills it.
        /// </summary>
        public List<string> allinfors { get; set; }

        public QuadafenBoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)            
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            this.allinfors = new List<string>();
        }

        protected override void _draw_wire()
        {
            StringTable tmp = this.sourceContent + new StringTable();
            // Keeps only rows that have a 线号 key, then narrows them to rows whose 位置 equals posit.
            tmp.RemoveAll(q => !q.Keys.Contains("线号"));
            StringPair conPair = new StringPair(new[] { "位置" }, new[] { this.posit });
            StringTable wires = tmp ^ conPair;
            string colorNull = "";
            // Colours are parsed only when a colour table is present. Rows with an empty 颜色 are
            // collected by wire number into a single alert rather than parsed.
            if (this.colorDict != null)
            {
                WireColor dict = new WireColor(this.colorDict);
                for (int i = 0; i < wires.Count(); i++)
                {
                    if (wires[i]["颜色"] != "")
                    {
                        wires[i] = dict.RecordColorParse(wires[i]);
                    }
                    else
                    {
                        colorNull = colorNull + wires[i]["线号"]+ " ";
                    }
                }
                if (colorNull != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog
                        ("图纸上\"" + colorNull + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            foreach (StringPair wire in wires)
            {
                // Each wire draws its colour ring and text at the shared _shift offset. Its
                // entities join this.entitys so that the later mirror and scale steps include
                // them.
                BoardWireFix pre = new BoardWireFix(wire, this._shift);
                pre.colorDict = this.colorDict;
                pre.tilesContent = this.tilesContent;
                pre.curys = this.curys;
                pre.DrawSeHuan();
                pre.DrawText();
                this._wires.Add(pre);
                this.entitys.AddRange(pre.entitys);
            }
        }
        protected override void _draw_connector()
        {
            Point3d max = EntityQuery.MaxCorner(this.entitys);
            // The column starts 5 right of and 5 below the maximum corner, and each line sits 3.5
            // lower. Three lines land at Y−5, −8.5 and −12 from max.Y.
            Point2d insert2d = new Point2d(max.X + 5, max.Y - 5);
            if (this.allinfors.Count() > 0)
            {
                foreach (string infor in this.allinfors)
                {
                    Point2d insert2dNew = new Point2d(insert2d.X, insert2d.Y);
                    _draw_squre_text(insert2dNew, infor, 'L');
                    insert2d = new Point2d(insert2dNew.X, insert2dNew.Y - 3.5);
                }
            }
        }
       
        /// <summary>
        /// Draws one text at insert with the given alignment code, adds it to entitys and commits
        /// it straight away.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, string infor, char al)
        {
            ObjectId cn = ObjectId.Null;
            Char direct;
            direct = al;
            CadSimpleSkitch cs = new CadSimpleSkitch();
            cn = cs.DrawText(infor, insert, insert, 2.5, 0.8, direct);
            this.entitys.Add(cn);
            cs.Commit();
        }

        public override void Draw()
        {
            this._auto_locate_skitchs();
            this._draw_wire();
            this._mirror();
            this._draw_connector();
      
            this._scale(this.basePoint, this.factor);
            this.pack();
            this._group_entitys();
        }
    }
}
