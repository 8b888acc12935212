/*
 * Draws Prinemex short circuits. AllShortCutPrinemex builds a ShortCutPrinemex for each short and
 * hands it the shared colorDict. ShortCutPrinemex writes the cut lengths above a wire, the 辅助 text
 * below the square and three labels at each wire end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class AllShortCutPrinemex : AllShortCut
    {
        public WireColor colorDict { get; set; }

        protected override ShortCut _init_one_short(Fenbevia.StringTable wireContent, Fenbevia.StringTable sourceContent, Fenbevia.StringTable wireEnds, Fenbevia.StringPair shortDescrib, Point2d insertPoint)
        {
            var scd = new ShortCutPrinemex();
            scd.wireContent = wireContent;
            scd.sourceContent = sourceContent;
            scd.wireEnds = _wireEnds;
            scd.shortDescrib = shortDescrib;
            scd.center = insertPoint;
            scd.colorDict = colorDict;
            return scd;
        }

        public override void Pack()
        {

        }
    }

    public class ShortCutPrinemex : ShortCut
    {

        public WireColor colorDict { get; set; }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            var wire_info = _get_side_wire(side, num);

            // The cut lengths are joined in reverse, e.g. ["a","b","c"] gives "c b a", because
            // each step puts the new value in front. Aggregate without a seed needs at least one
            // value.
            List<string> tmp = wire_info ^ new string[] { "裁线长度" };
            char dir = 'C';
            Fenbevia.CadSimpleSkitch toDo = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(toDo.DrawText(tmp.Aggregate((p, n) => n = n + " " + p), insert, insert, 1.5,dir));
            toDo.Commit();
        }
        protected override void _draw_text_below_squre(Point2d insert)
        {
            string sub = "";
            if (shortDescrib.Keys.Contains("辅助"))
            {
                sub = shortDescrib["辅助"];
            }

            char dir = 'C';
            Fenbevia.CadSimpleSkitch toDo = new Fenbevia.CadSimpleSkitch();
            _short_ents.Add(toDo.DrawText(sub, insert, insert, 1.5,dir));
            toDo.Commit();
        }
        /// <summary>
        /// Writes three labels 2 units apart: the wire number above the end point, the translated
        /// colour on it and the terminal below it. The terminal column is 端子1 when 位置 equals 位置1,
        /// else 端子2. The list returned by ^ is read in that order, and colorDict must be set.
        /// </summary>
        protected override void _draw_text_at_end(Point2d endPoint, string side, int num)
        {
            var wire_info = _get_side_wire(side,num);
            string duanzi = "";
            if (wire_info["位置"] == wire_info["位置1"])
            {
                duanzi = "端子1";
            }
            else
            {
                duanzi = "端子2";
            }

            List<string> tmp = wire_info ^ new string[] { "线号","颜色",duanzi};

            tmp[1] = colorDict.ecColorTrans(tmp[1]);

            List<Point2d> joins = new List<Point2d>();
            joins.Add(endPoint + new Vector2d(0, 2));
            joins.Add(endPoint);
            joins.Add(endPoint - new Vector2d(0, 2));
            char dir;
            // Passes 'R' for the left side and 'L' for any other side.
            if(side=="left"){dir='R';}
            else{dir='L';}
            Fenbevia.CadSimpleSkitch toDo = new Fenbevia.CadSimpleSkitch();
            for (int i = 0; i < 3;i++ )
            {
                _short_ents.Add(toDo.DrawText(tmp[i], joins[i], joins[i], 1.5,dir));
            }
            toDo.Commit();
        }
        
        public override void Pack()
        {
        }
    }
}
