/*
 * Builds and draws one node of a splice tree: a box at its coordinate, its name inside, and, once
 * linked to a parent, a bent leader from the parent's box to its own. Nodes are built from a
 * string array holding name, parent name and X, Y, Z, and TryParent links a node to the node named
 * as its parent. Draw then runs _split_back, the box, the name and, only when the node is linked,
 * the leader. _split_back reads the shared SpliceSpliter rows to pick this node's source and
 * splice descriptions. Each drawn ObjectId goes into allEntity, and every step draws through its
 * own batch styled by create_css.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class ShortNode : Archtec
    {
        public string _name;
        public string _parent;
        public Point3d _coord;
        public Point3d _parentCoord;
        /// <summary>
        /// Set only by TryParent; _parentCoord and _parentNode are meaningful only once this is
        /// true.
        /// </summary>
        public bool _hasParent;
        public ShortNode _parentNode;
        public double _node_width, _node_height;
        public double _this_hor, _slop_width;
        /// <summary>
        /// Supplies the sourceContent and pseudoWireContent rows; _draw_node reads it without a
        /// null check, so it must be set before Draw.
        /// </summary>
        public SpliceSpliter spliter;
        public StringPair nodeDescribe;
        public StringPair spliceDescribe;
        public StringTable dwgterminalData { get; set; }
        public StringTable dwgfssData { get; set; }
        public int textcolor { get; set; }
        public double textheight { get; set; }
        public double textwidth { get; set; }
        public int linecolor { get; set; }
        /// <summary>
        /// Collects every source row that has a "短路线号" key; _split_back appends to it on each call.
        /// </summary>
        public StringTable allshortDescribs { get; set; }
        public List<ObjectId> allEntity { get; set; }

        /// <summary>
        /// Leaves name, parent, coordinates and geometry sizes at their defaults, because _init_geo
        /// is not called. loadConfig runs only when the exact type is ShortNode, so subclasses skip
        /// it here.
        /// </summary>
        public ShortNode()
        {
            this.allEntity = new List<ObjectId>();
            this.dwgterminalData = new StringTable();
            this.dwgfssData = new StringTable();
            this.allshortDescribs = new StringTable();
            this.textcolor = 0;
            this.textheight = 2.5;
            this.textwidth = 0.8;
            this.linecolor = 0;
            if (this.GetType() == typeof(ShortNode))
            {
                this.loadConfig();
            }
        }
        /// <summary>
        /// st[0] is the name, st[1] the parent name and st[2] to st[4] are X, Y and Z, parsed with
        /// double.Parse, which throws on text that is not a number in the current culture.
        /// </summary>
        public ShortNode(string[] st)
        {
            this._name = st[0];
            this._parent = st[1];
            this._coord = new Point3d(double.Parse(st[2]), double.Parse(st[3]), double.Parse(st[4]));
            this._hasParent = false;
            // _init_geo is virtual, so a subclass override runs here before the subclass
            // constructor's own body.
            this._init_geo();
            this.allEntity = new List<ObjectId>();
            this.dwgterminalData = new StringTable();
            this.dwgfssData = new StringTable();
            this.allshortDescribs = new StringTable();
            this.textcolor = 0;
            this.textheight = 2.5;
            this.textwidth = 0.8;
            this.linecolor = 0;
            if (this.GetType() == typeof(ShortNode))
            {
                this.loadConfig();
            }
        }
        public virtual CadSimpleSkitch create_css()
        {
            return new CadSimpleSkitch { textcolor = this.textcolor, textheight = this.textheight, textwidth = this.textwidth, linecolor = this.linecolor };
        }
        //  设置短路线对应的短路描述
        public void _split_back()
        {
            if (spliter == null)
                return;
            // A pseudo wire whose "线号" equals this name becomes spliceDescribe only if it carries
            // "原线号".
            StringPair spliceTmp = this.spliter.pseudoWireContent.Find(p => p.Keys.Contains("线号") && p["线号"] == this._name);
            if (spliceTmp != null)
            {
                if (spliceTmp.Keys.Contains("原线号"))
                {
                    var spliceTwoDashPart = spliceTmp["原线号"];
                    this.spliceDescribe = spliceTmp;
                }
            }
            // A source row can match by "线号", by "E1", or by "位置" and "孔位" joined with '-', so
            // "X3" and "2" match the name "X3-2"; the first match wins.
            StringPair nodeDesTmp = this.spliter.sourceContent.Find(p => (p.Keys.Contains("线号") && p["线号"] == this._name) ||
                (p.Keys.Contains("E1") && p["E1"] == this._name) ||
                (p.Keys.Contains("位置") && p.Keys.Contains("孔位") && p["位置"] + "-" + p["孔位"] == this._name));
            if (nodeDesTmp != null)
                this.nodeDescribe = nodeDesTmp;
            this.allshortDescribs.AddRange(this.spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            List<string> shortEnds = new List<string>();
            if (this.allshortDescribs.Count() > 0)
            {
                foreach (StringPair i in this.allshortDescribs)
                {
                    if (i.Keys.Contains("E1") && i["E1"] != "")
                    {
                        shortEnds.Add(i["E1"]);
                    }
                }
            }
            if (shortEnds.Count() > 0)
                shortEnds.Distinct();
            // Takes the part before the first '-', or the whole name if there is none, so "K5-3"
            // gives "K5"; a node without a parent stops here.
            var this_end = this._name.Split('-')[0];
            if (this._parent == null)
                return;
            var other_end = this._parent.Split('-')[0];
            // When both this end and the parent's end are short ends, the pseudo wire joining the
            // two positions is looked up in either order.
            if (shortEnds.Contains(this_end) && shortEnds.Contains(other_end))
            {
                spliceTmp = this.spliter.pseudoWireContent.Find(p => (p["位置1"] == this_end && p["位置2"] == other_end) ||
                    (p["位置2"] == this_end && p["位置1"] == other_end));
            }
            // If the pair check did not run, spliceTmp still holds the "线号" match from the start,
            // so that row is assigned here even without "原线号".
            if (spliceTmp != null)
                this.spliceDescribe = spliceTmp;
        }
        public bool TryParent(ShortNode node)
        {
            // Links only to the node named as this node's parent; Point3d is a struct, so the
            // parent's coordinate is copied at this moment.
            if (this._parent == node._name)
            {
                this._parentCoord = node._coord;
                this._hasParent = true;
                this._parentNode = node;
                return true;
            }
            return false;
        }
        public virtual void _init_geo()
        {
            // Makes the box 20 wide and 7 high; _slop_width is the horizontal run from the
            // parent's edge to the leader's bend.
            this._node_width = 20; this._node_height = 7;
            this._this_hor = 15; this._slop_width = 15;
        }

        public virtual void _draw_node()
        {
            // The box is centred on _coord, so a coordinate of (100, 50) gives corners from (90,
            // 46.5) to (110, 53.5), drawn as a closed polyline.
            double left = this._coord.X - this._node_width / 2;
            double right = this._coord.X + this._node_width / 2;
            double up = this._coord.Y + this._node_height / 2;
            double bottom = this._coord.Y - this._node_height / 2;
            Point2d ul = new Point2d(left, up);
            Point2d ll = new Point2d(left, bottom);
            Point2d lr = new Point2d(right, bottom);
            Point2d ur = new Point2d(right, up);
            CadSimpleSkitch css = this.create_css();
            List<Point2d> linelist = new List<Point2d>();
            linelist.Add(ul);
            linelist.Add(ll);
            linelist.Add(lr);
            linelist.Add(ur);
            var ent = css.DrawPolyLine(linelist, true);
            css.Commit();
            this.allEntity.Add(ent);

            // A short row whose "E1" equals this name and whose "搭接" is non-empty adds a
            // horizontal line through the middle of the box; only the first such row is checked.
            var shortList = new StringTable();
            shortList.AddRange(this.spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            if (shortList.Count() > 0 && this._name != null)
            {
                StringPair tmp = new StringPair(new string[] { "E1" }, new string[] { this._name });
                var shortListTmp = shortList ^ tmp;
                if (shortListTmp.Count() > 0)
                {
                    StringPair tmp1 = shortListTmp[0];
                    if (tmp1.Keys.Contains("搭接") && tmp1["搭接"] != "")
                    {
                        Point3d start = new Point3d(left, this._coord.Y, 0.0);
                        Point3d end = new Point3d(right, this._coord.Y, 0.0);
                        CadSimpleSkitch css1 = this.create_css();
                        this.allEntity.Add(css1.DrawLine(start, end));
                        css1.Commit();
                    }
                }
            }
        }
        public virtual void _draw_name()
        {
            Point2d middle = new Point2d(this._coord.X, this._coord.Y - 1);
            CadSimpleSkitch css = this.create_css();
            char flag = 'C';
            var entTmp = css.DrawText(this._name, middle, middle, 2.5, 0.8, flag);
            css.Commit();
            this.allEntity.Add(entTmp);
        }
        public virtual List<Point2d> _get_align_coord()
        {
            double left = this._coord.X - this._node_width / 2;
            double right = this._coord.X + this._node_width / 2;
            Point2d left1 = new Point2d(left, this._coord.Y);
            Point2d right1 = new Point2d(right, this._coord.Y);
            // The parent's box edges are computed with this node's _node_width.
            double _left = this._parentCoord.X - this._node_width / 2;
            double _right = this._parentCoord.X + this._node_width / 2;
            Point2d left2 = new Point2d(_left, this._parentCoord.Y);
            Point2d right2 = new Point2d(_right, this._parentCoord.Y);
            // A parent at or left of this node gives the parent's right edge, a bend _slop_width
            // further right at this node's height, then this node's left edge. For example, parent
            // (0, 0), this (50, -20), width 20 and slope 15 give (10, 0), (25, -20), (40, -20);
            // otherwise the path is mirrored.
            bool issideparent = this._parentCoord.X > this._coord.X ? false : true;
            List<Point2d> list = new List<Point2d>();
            if (issideparent)
            {
                list.Add(right2);
                list.Add(new Point2d(right2.X + this._slop_width, left1.Y));
                list.Add(left1);
            }
            else
            {
                list.Add(left2);
                list.Add(new Point2d(left2.X - this._slop_width, right1.Y));
                list.Add(right1);
            }
            return list;
        }
        public virtual void _draw_line()
        {
            List<Point2d> points = this._get_align_coord();
            CadSimpleSkitch css = this.create_css();
            ObjectId ent = css.DrawPolyLine(points, false);
            css.Commit();
            this.allEntity.Add(ent);
        }
        /// <summary>
        /// Returns the "供方编码" for infor from dwgterminalData when flag is "端子", otherwise from
        /// dwgfssData. An empty infor, no matching "编码" row or a blank code all return "".
        /// </summary>
        protected string _get_dwgterminalcode(string flag, string infor)
        {
            string ret = "";
            StringTable tabTmp = new StringTable();
            if (infor != "")
            {
                if (flag == "端子")
                    tabTmp = this.dwgterminalData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                else
                    tabTmp = this.dwgfssData ^ new StringPair(new string[] { "编码" }, new string[] { infor });
                if (tabTmp.Count() > 0)
                {
                    StringPair info = tabTmp[0];
                    if (info.Keys.Contains("供方编码") && info["供方编码"] != "")
                    {
                        ret = info["供方编码"];
                    }
                }
            }
            return ret;
        }
        public virtual void Draw()
        {
            // _split_back runs first so nodeDescribe and spliceDescribe are filled before drawing;
            // the leader is drawn only after a successful TryParent.
            if (spliter != null)
                this._split_back();
            this._draw_node();
            this._draw_name();
            if (this._hasParent)
                this._draw_line();
        }
    }
}
