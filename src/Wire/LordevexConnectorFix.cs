/*
 * Draws one connector's preassembly label. Wire rows matching this position and work code get
 * their colour parsed, and each wire is drawn twice through LordevexWireFix, first as a colour
 * ring and then as text. The lines in allinfors are then stacked as text to the right of the
 * result. Draw fixes the order as locate, wires, mirror, info text, scale, so the text is placed
 * from the extents after mirroring and is scaled with the wires. Every drawn id goes into entitys,
 * which the caller reads after Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 插接件标识。
    /// </summary>
    public class LordevexConnectorFix : ConnectorFix
    {

        /// <summary>
        /// 插接件标识构造函数
        /// </summary>
        /// <param name="WorkCode">工位</param>
        /// <param name="Posit">插接件位置</param>
        /// <param name="SourceContent">线路描述表</param>
        /// <param name="StartPoint">起始点</param>
        /// <param name="AllDwg">导出时识别图面所有实体的列表</param>
        public LordevexConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            // Starts empty, so _draw_connector draws no text unless the caller assigns lines
            // before Draw.
            allinfors = new List<string>();
        }

        /// <summary>
        /// 插接件的显示信息
        /// </summary>
        public List<string> allinfors { get; set; }

        protected override void _draw_wire()
        {
            StringTable newSourceContent = sourceContent + new StringTable();
            // Only rows carrying a 线号 key are wire rows; all others are dropped before selection.
            newSourceContent.RemoveAll((StringPair p) => { return !p.Keys.Contains("线号"); });
            string[] keys = { "位置", "工位" };
            string[] values = { gx, workCode };
            StringPair selector = new StringPair(keys, values);
            StringTable wire_applicable = newSourceContent ^ selector;

            string wires = "";

            // Colour parsing runs only when colorDict is set. A row with an empty 颜色 stays
            // unparsed and its wire number is gathered, space-separated, so wires "W1" and "W2"
            // give one alert listing "W1 W2 ".
            if (colorDict != null)
            {
                WireColor wc = new WireColor(colorDict);
                for (int p = 0; p < wire_applicable.Count; p++)
                {
                    if (wire_applicable[p]["颜色"] != "")
                    {
                        wire_applicable[p] = wc.RecordColorParse(wire_applicable[p]);
                    }
                    else
                    {
                        wires = wires + wire_applicable[p]["线号"] + " ";
                    }
                }

                //进行弹框提示
                if (wires != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("图纸上\"" + wires + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }


            // Each wire gets two LordevexWireFix instances, one for the colour ring and one for the
            // text, and both are added to _wires and entitys.
            foreach (StringPair Item in wire_applicable)
            {
                WireFix Instance = new LordevexWireFix(Item, _shift);
                Instance.DrawSeHuan();
                _wires.Add(Instance);
                entitys.AddRange(Instance.entitys);
            }



            foreach (StringPair Item in wire_applicable)
            {
                WireFix Instance = new LordevexWireFix(Item, _shift);

                // Only the text pass receives colorDict and curys; the ring pass above draws
                // without them.
                Instance.colorDict = this.colorDict;
                Instance.curys = this.curys;
                Instance.DrawText();
                _wires.Add(Instance);
                entitys.AddRange(Instance.entitys);
            }


        }
        protected override void _draw_connector()
        {
            Point3d maxPoint = EntityQuery.MaxCorner(entitys);
            // Text starts 5 right of and 5 below the top-right corner of everything drawn so far,
            // and each further line drops 3.5. With a corner at (100, 50), lines sit at y 45, 41.5
            // and 38.
            Point2d Inser_Point = new Point2d(maxPoint.X+5, maxPoint.Y-5);

            if (allinfors.Count() > 0)
            {
                //要画的内容
                foreach(string MyStr in allinfors)
                {
                    Point2d starterP = new Point2d(Inser_Point.X, Inser_Point.Y);
                    _draw_squre_text(starterP, MyStr, 'L');
                    Inser_Point = new Point2d(starterP.X, starterP.Y-3.5);
                }
            }
        }

        /// <summary>
        /// 插入文字的方法
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="infor"></param>
        protected void _draw_squre_text(Point2d insert, string infor, char al)
        {
            ObjectId insetrId = new ObjectId();
            char position = al;

            CadSimpleSkitch mycad = new CadSimpleSkitch();
            insetrId = mycad.DrawText(infor, insert, insert, 2.5, 0.8, position);
            // Text height is 2.5 with width factor 0.8. The id joins entitys so the later scale
            // and the caller's grouping include it.
            entitys.Add(insetrId);
            mycad.Commit();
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
