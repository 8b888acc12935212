/*
 * Draws pre-assembly sheets for a set of work codes. TalladexPreFix places one TalladexWorkFix per
 * work code, 200 units apart horizontally. Each work fix draws its connectors through
 * TalladexConnectorFix. That class selects the wires at one position and work code, resolves their
 * colors, draws rings and labels with TalladexWireFix, then mirrors and scales the result. Around
 * each connector the work fix draws a frame and a tag holding the position and the connector and
 * accessory codes, then moves its insertion point below the connector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Wire drawing with its own block name; all other behaviour comes from WireFix.
    /// </summary>
    public class TalladexWireFix: WireFix
    {
        public TalladexWireFix(StringPair Describ, Point3d InsertPoint): base(Describ, InsertPoint)
        {
            blockName = "合肥得润预装";
        }
    }
    
    public class TalladexConnectorFix: ConnectorFix
    {
        public TalladexConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg): base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) { }
        /// <summary>
        /// Selects the wire rows for this position (gx) and work code, parses their colors when a
        /// color dictionary is set, then draws them in two passes.
        /// </summary>
        protected override void _draw_wire()
        {
            StringTable __wire_data = this.sourceContent +  new StringTable();
            // Only rows with a 线号 field are treated as wires.
            __wire_data.RemoveAll(p => !p.Keys.Contains("线号"));
            StringTable __sourceContent = __wire_data ^ new StringPair(
            new string[] { "位置", "工位" }, new string[] { this.gx, this.workCode });

            string __check = "";
            if (this.colorDict != null)
            {
                WireColor wire_clr = new WireColor(this.colorDict);
                // Rows with a color are rewritten by RecordColorParse. Rows with a blank color are
                // left as they are, and their 线号 values are collected into one warning that lists
                // them all.
                for (int __i = 0; __i < __sourceContent.Count; __i++)
                {
                    if (__sourceContent[__i]["颜色"] != "")
                    {
                        __sourceContent[__i] = wire_clr.RecordColorParse( __sourceContent[__i] );
                    }
                    else
                    {
                        __check += __sourceContent[__i]["线号"] + " ";
                    }
                }
                if (__check != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + __check + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            

            // The first pass draws only the color rings; these wire objects get no colorDict or
            // curys.
            foreach (StringPair __SP in __sourceContent)
            {
                WireFix __wire = new TalladexWireFix(__SP, this._shift);
                __wire.DrawSeHuan();
                this._wires.Add(__wire);
                this.entitys.AddRange(__wire.entitys);
            }

            // The second pass builds fresh wire objects for the text. As a result, _wires ends
            // with two entries per wire, and entitys holds the entities from both passes.
            foreach (StringPair __SP in __sourceContent)
            {
                WireFix __wire = new TalladexWireFix(__SP, this._shift);
                __wire.colorDict = this.colorDict;
                __wire.curys = this.curys;
                __wire.DrawText();
                this._wires.Add(__wire);
                this.entitys.AddRange(__wire.entitys);
            }
        }

        /// <summary>
        /// Order matters: sketches are placed and wires drawn, and only then are all entities
        /// mirrored and scaled about basePoint.
        /// </summary>
        public override void Draw()
        {
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _scale(this.basePoint, this.factor);
        }
    }

    public class TalladexWorkFix : WorkFix
    {
        public List<Point2d> interpoint = new List<Point2d>();

        public TalladexWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { }
        
        protected override void DrawTable()
        {

        }

        /// <summary>
        /// Builds the connector's info lines, draws the connector at the current insertion point,
        /// frames it, and moves the insertion point down for the next connector.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            List<string> ljqinfor = new List<string>();
            StringPair dict_vl = new StringPair(
            new string[] { "块名", "位置" }, new string[] { "连接器", posit });
            StringPair dict_vcnn = new StringPair(
            new string[] { "块名", "位置" }, new string[] { "虚拟连接器", posit });
            // Rows at this position whose block is 连接器 or 虚拟连接器; only the first one is used.
            StringTable sourceContent20160106 = (this.sourceContent ^ dict_vl) + (this.sourceContent ^ dict_vcnn);
            if (sourceContent20160106.Count() > 0)
            {
                var dict = sourceContent20160106[0];                
                // A connector with a code gives one line, "名称:编码", or "护套:编码" when it has no name.
                // Without a code it gives no line.
                if (dict.Keys.Contains("编码") && dict["编码"] != "")
                {
                    if (dict.Keys.Contains("名称") && dict["名称"] != "")
                        ljqinfor.Add(dict["名称"] + ":" + dict["编码"]);
                    else
                        ljqinfor.Add("护套:" + dict["编码"]);
                }

            }

            StringPair dict_fss = new StringPair(
            new string[] { "块名", "位置" }, new string[] { "附件", posit });
            StringTable sourceContent20160107 = this.sourceContent ^ dict_fss;
            // Every 附件 row at this position that has both a name and a code adds one line.
            if (sourceContent20160107.Count() > 0)
            {
                for (int i = 0; i < sourceContent20160107.Count(); i++)
                {
                    StringPair dict = sourceContent20160107[i];
                    if (dict.Keys.Contains("编码") && dict["编码"] != "" && dict.Keys.Contains("名称") && dict["名称"] != "")
                    {
                        ljqinfor.Add(dict["名称"] + ":" + dict["编码"]);
                    }
                }
            }



            ConnectorFix connector = new TalladexConnectorFix(this.workCode, posit, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
            if (this.colorDict != null)
            {
                connector.colorDict = this.colorDict;
            }
            connector.curys = curys;
            connector.Draw();
            _draw_boundingbox(connector, posit, ljqinfor);

            // The next connector starts 80 units below this one's lowest point; for example, a min
            // Y of -120 gives -200. If nothing was drawn, the point is unchanged.
            if (connector.entitys.Count() > 0)
            this._current_insert_point = connector.MinCorner() - new Vector3d(0, 80, 0);
        }

        /// <summary>
        /// Frames the connector and draws a tag on the frame's top edge: a cell holding posit on
        /// the left, with the info lines beside it. The tag is 5 units tall per info line, or 10
        /// with none. Example: extents (0,0) to (100,50) with three lines give a tag from Y 60 up
        /// to 75, a divider at X -2, posit near (-6, 66.7), and lines at Y 71.5, 68 and 64.5.
        /// </summary>
        protected void _draw_boundingbox(ConnectorFix connector, string posit, List<string> ljqinfor)
        {
            Point2d p_center = new Point2d();
            if (connector.entitys.Count() == 0)
                return;
            Point3d b_min = EntityQuery.MinCorner(connector.entitys);
            Point3d b_max = EntityQuery.MaxCorner(connector.entitys);
            p_center = new Point2d(b_min.X + (b_max.X - b_min.X) / 2, b_min.Y + (b_max.Y - b_min.Y) / 2);
            // Half the width and half the height, each plus a 10-unit margin, passed to DrawSqure
            // together with the center.
            Point2d p_extra = new Point2d((b_max.X - b_min.X) / 2 + 10, (b_max.Y - b_min.Y) / 2 + 10);
            CadSimpleSkitch skitch = new CadSimpleSkitch();
            skitch.DrawSqure(p_center, p_extra);
            skitch.Commit();
            
            int extraHight = 0;
            if (ljqinfor.Count() > 0)
                extraHight = ljqinfor.Count();
            Point3d p_tr = new Point3d(b_max.X + 10, b_max.Y + 10, 0);
            Point3d p_rt = new Point3d(); 
            if (extraHight > 0)
                p_rt = new Point3d(b_max.X + 10, p_tr.Y + 5 * extraHight, 0);
            else
                p_rt = new Point3d(b_max.X + 10, p_tr.Y + 10, 0);
            Point3d p_lt = new Point3d(b_min.X - 10, b_max.Y + 10, 0);
            Point3d p_tl = new Point3d();
            if (extraHight > 0)
                p_tl = new Point3d(p_lt.X, p_lt.Y + 5 * extraHight, 0);
            else
                p_tl = new Point3d(p_lt.X, p_lt.Y + 10, 0);
            Point3d p_l1 = new Point3d(p_tl.X + 8, p_tl.Y, 0);
            Point3d p_2l = new Point3d();
            if (extraHight > 0)
                p_2l = new Point3d(p_l1.X, p_l1.Y - 5 * extraHight, 0);
            else
                p_2l = new Point3d(p_l1.X, p_l1.Y - 10, 0);

            // Draws the tag's right edge, top edge and left edge, then the divider 8 units in from
            // its left side.
            this._draw_interline(p_tr, p_rt);
            this._draw_interline(p_rt, p_tl);
            this._draw_interline(p_lt, p_tl);
            this._draw_interline(p_l1, p_2l);
            // Centered in the 8-unit cell and lowered by 0.8.
            Point2d p_mid = new Point2d(p_tl.X + (p_l1.X - p_tl.X) / 2, p_2l.Y + (p_l1.Y - p_2l.Y) / 2 - 0.8);
            this._draw_squre_text(p_mid, posit, 'C');
            // Info lines start 1 unit right of the divider and 3.5 below the top; each following
            // line sits 3.5 lower.
            Point2d p_loc = new Point2d(p_l1.X + 1, p_l1.Y - 3.5);
            if (ljqinfor.Count() > 0)
            {
                foreach (string _p_mid in ljqinfor)
                {
                    Point2d mid_p = new Point2d(p_loc.X, p_loc.Y);
                    this._draw_squre_text(mid_p, _p_mid, 'L');
                    p_loc = new Point2d(mid_p.X, mid_p.Y - 3.5);
                }
            }
        }

        protected void _draw_interline(Point3d start, Point3d end)
        {
            CadSimpleSkitch sksmal = new CadSimpleSkitch();
            sksmal.DrawLine(start, end);
            sksmal.Commit();
        }

        protected void _draw_squre_text(Point2d insert, string infor, char al)
        {
            // Every label uses size 2.5; the alignment character comes from the caller, 'C' for
            // posit and 'L' for the info lines.
            const double column = 2.5;
            char __al = al;
            CadSimpleSkitch skigtext = new CadSimpleSkitch();
            skigtext.DrawText(infor, insert, insert, column, 0.8, __al);
            skigtext.Commit();
        }

        protected override void pack()
        {

        }
    }

    public class TalladexPreFix: PreFix
    {
        /// <summary>
        /// Work fixes are laid out left to right, 200 units apart, numbered page 1 to n of n. For
        /// example, three codes starting from X 0 are placed at 0, 200 and 400.
        /// </summary>
        public override void Draw()
        {
            this.startPoint = this._get_point();
            this._current_insert_point = this.startPoint;
            this.stride = 200.0;
            int __i = 0;
            foreach (string wc in this.workCodes)
            {
                __i += 1;
                WorkFix wf = new TalladexWorkFix(wc, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
                if (this.colorDict != null)
                {
                    wf.colorDict = this.colorDict;
                }
                wf.totalPage = this.workCodes.Count();
                wf.currentPage = __i;
                wf.curys = curys;
                wf.Draw();
                this._current_insert_point += new Vector3d(stride, 0, 0);
            }
        }
    }
}
