/*
 * Draws one connector view for a station: the wires at one position are drawn twice, once as
 * color-band pieces and once as text, and a column of information texts goes beside them. Draw
 * fixes the order: skitch placement, wires, mirroring, info texts, then scaling. So the info texts
 * are placed from the mirrored extents, are not mirrored themselves, and are scaled with
 * everything else. allinfors has to be filled before Draw, because _draw_connector reads it.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    public class SelveraConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Lines for the info column in display order; the first two get the larger text height.
        /// </summary>
        public List<String> allinfors { get; set; }

        public SelveraConnectorFix(String WorkCode, String Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            allinfors = new List<string>();
        }

        protected override void _draw_wire()
        {
            //剔除skitchdict
            var dd = sourceContent + new StringTable();
            // Only rows that carry a wire number (线号) are treated as wires.
            dd.RemoveAll(p => !p.Keys.Contains("线号"));
            var other = new StringPair(new[] { "位置", "工位" }, new[] { gx, workCode });
            var wires = dd ^ other;
            String emptyfind = "";

            if (colorDict != null)
            {
                var wirecolor = new WireColor(colorDict);

                // Colors are parsed only when a color table is present; without one the records
                // are drawn as they come. A record with an empty 颜色 is left unparsed, and its wire
                // number is collected so that one alert lists them all.
                for (int i = 0; i < wires.Count; i++)
                {
                    if (wires[i]["颜色"] != "")
                    {
                        wires[i] = wirecolor.RecordColorParse(wires[i]);
                    }
                    else
                    {
                        emptyfind = emptyfind + wires[i]["线号"] + " ";
                    }
                }

                if (emptyfind != "")
                {
                   Application.ShowAlertDialog("图纸上\"" + emptyfind + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            //画逆向图
            foreach (var wiresrecord in wires)
            {
                // Each color-band piece is placed 2 units below _shift; the text pass below uses
                // _shift itself and also gets the color table and curys.
                var po = new Point3d(_shift.X, _shift.Y - 2, 0);
                WireFix x = new SelveraWireFix(wiresrecord, po);
                x.DrawSeHuan();
                _wires.Add(x);
                entitys.AddRange(x.entitys);
            }

            //画顺向图
            foreach (var wiresrecord in wires)
            {
                WireFix x = new SelveraWireFix(wiresrecord, _shift);
                x.colorDict = this.colorDict;
                x.curys = curys;
                x.DrawText();
                _wires.Add(x);
                entitys.AddRange(x.entitys);
            }
        }

        protected override void _draw_connector()
        {
            var max = entitys.MaxCorner();

            // The info column starts 15 units right of and 5 units below the top-right corner of
            // everything drawn so far.
            Point2d insert = new Point2d(max.X + 15, max.Y - 5);
            int count = 0;

            #region 画信息框

            if (allinfors.Count() > 0)
            {
                foreach (var infor in allinfors)
                {
                    count++;
                    Point2d ins = new Point2d(insert.X, insert.Y);
                    if (count < 3)
                    {
                        _draw_squre_text(ins, infor, 'L', 5);
                    }
                    else
                    {
                        _draw_squre_text(ins, infor, 'L', 4);
                    }

                    // The first two texts share a row, and later ones stack 8 units apart below
                    // the first. E.g. with the first insert at (115,45) the texts land at
                    // (115,45), (125,45), (115,37) and (115,29). A circle of radius 5 is drawn
                    // around the first text only.
                    if (count == 1)
                    {
                        var insert1 = ins;
                        CadSimpleSkitch wptcad = new CadSimpleSkitch();
                        entitys.Add(wptcad.DrawCircle(new Point3d(insert1.X + 4.5, insert1.Y + 2, 0.0), 5.0));
                        wptcad.Commit();
                        insert = new Point2d(ins.X + 10, ins.Y);
                    }
                    else if (count == 2)
                    {
                        insert = new Point2d(ins.X - 10, ins.Y - 8);
                    }
                    else
                    {
                        insert = new Point2d(ins.X , ins.Y - 8);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Draws one text at insert with height h and alignment al, commits it, and records its id
        /// in entitys so that the later scaling and the caller's entity list include it.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, String infor, Char al, double h)
        {
            ObjectId AttributeTextId = new ObjectId();
            char adjust = al;

            CadSimpleSkitch wptcad = new CadSimpleSkitch();
            AttributeTextId = wptcad.DrawText(infor, insert, insert, h, 0.8, adjust);
            entitys.Add(AttributeTextId);
            wptcad.Commit();
        }

        public override void Draw()
        {
            _auto_locate_skitchs();

            _draw_wire(); //16各工位统一调用连接器线束块采用Wire色条模式

            _mirror();

            _draw_connector();

            _scale(basePoint, factor);
        }
    }
}
