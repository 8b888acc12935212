/*
 * Draws one connector's wire annotations and a block of information text beside them. _draw_wire
 * takes the source rows that have a 线号 key, matches them with ^ against this position (gx) and
 * work code, and parses colours when colorDict is set. It then builds a QuadafenWireFix for each
 * row, which draws colour rings and text, and collects that wire's entities. Draw sets the order:
 * locate, draw wires, mirror, place the allinfors text, then scale. Because of this order the text
 * is positioned from the mirrored wires and is scaled together with them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class QuadafenConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Text lines drawn top to bottom beside the wires. The creator assigns this list before
        /// Draw; an empty list draws no text.
        /// </summary>
        public List<string> allinfors { get; set; }
        public bool fsdflag { get; set; }
        public QuadafenConnectorFix(
            string WorkCode, string Posit,
            StringTable SourceContent, StringPair TilesContent,
            Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            allinfors = new List<string>();
            fsdflag = false;
        }

        protected override void _draw_wire()
        {
            StringTable temp = sourceContent + new StringTable();
            // Rows without a 线号 key are dropped before matching, because the loops below index 线号
            // directly.
            temp.RemoveAll(p => !p.Keys.Contains("线号"));
            var ttile = new StringPair(new string[] { "位置", "工位" },
                                       new string[] { gx, workCode });
            StringTable wires = temp ^ ttile;

            #region 颜色表达信息预处理

            string noinfo = "";
            WireColor wc;
            if (colorDict != null)
            {

                wc = new WireColor(colorDict);
                for (int i = 0; i < wires.Count; i++)
                {
                    // A row with an empty 颜色 is left unparsed, and its wire number is appended
                    // with a trailing space to one list that raises a single alert after the loop.
                    if (wires[i]["颜色"] != "")
                        wires[i] = wc.RecordColorParse(wires[i]);
                    else
                        noinfo += wires[i]["线号"] + " ";
                }
                if (noinfo != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + noinfo + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            #endregion //处理

            #region 绘图
            WireFix wire;
            foreach (var p in wires)
            {
                wire = new QuadafenWireFix(p, _shift);
                wire.colorDict = colorDict;
                wire.curys = curys;
                wire.DrawSeHuan();
                wire.DrawText();
                _wires.Add(wire);
                entitys.AddRange(wire.entitys);
            }
            #endregion //绘图
        }

        protected override void _draw_connector()
        {
            #region 设置标志位置

            Point3d pointt = EntityQuery.MaxCorner(entitys);
            // Text starts 5 right of and 5 below the top-right corner of everything drawn so far.
            // Each later line drops 3.5; a corner at (100,50) gives lines at (105,45), (105,41.5)
            // and (105,38).
            Point2d flag_insert = new Point2d(pointt.X + 5, pointt.Y - 5);
            if (allinfors.Count() > 0)
                foreach (var info in allinfors)
                {
                    Point2d currInfo = new Point2d(flag_insert.X, flag_insert.Y);
                    _draw_squre_text(currInfo, info, 'L');
                    flag_insert = new Point2d(currInfo.X, currInfo.Y - 3.5);//线头显示位置
                }
            #endregion

        }

        protected void _draw_squre_text(Point2d insert, string infor, char al)
        {
            ObjectId entityid = new ObjectId();
            char a = al;
            CadSimpleSkitch skitch_s = new CadSimpleSkitch();
            //绘制插头信息文本
            entityid = skitch_s.DrawText(infor, insert, insert, 2.5, 0.8, a);
            // The text id goes into entitys so the later scale step moves it together with the
            // wires.
            entitys.Add(entityid);
            skitch_s.Commit();
        }

        public override void Draw()
        {
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _draw_connector();
            _scale(basePoint, factor);
        }

    }
}
