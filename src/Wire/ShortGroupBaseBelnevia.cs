/*
 * Draws the short-circuit groups of a wire table and lays them out on process-card frames.
 * ProcessShortCut sorts single-row groups into three categories by their "孔位" and "对应簧片" values
 * and adds multi-row groups to the third category. It then draws each group 500 units apart
 * through DrawOneGroup, which reads the Flag field to file the group into mShortGroup,
 * csbShortGroup or uxjShortGroup. Packdlz then packs each non-empty category into framed cards
 * with PackOperating. PackOperating moves curinsertpoint right after each category, so the
 * categories sit side by side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;



namespace Wire
{
    public class ShortGroupBaseBelnevia : ShortGroupBase
    {
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Drawn groups per category, filled by DrawOneGroup according to Flag and consumed by
        /// PackOperating.
        /// </summary>
        public List<ShortGroupBelnevia> mShortGroup { get; set; }
        public List<ShortGroupBelnevia>  csbShortGroup { get; set; }
        public List<ShortGroupBelnevia> uxjShortGroup { get; set; }
        public StringPair tilesContent { get; set; }
       
        protected StringTable constructContent;
        protected StringTable shortConstruct;

        public string curys { get; set; }
        /// <summary>
        /// Raw tables per category, filled by ProcessShortCut. They are only appended to in this
        /// class, so a second run still holds earlier tables.
        /// </summary>
        protected List<StringTable> _mshortGroups { get; set; }
        protected List<StringTable> _csbshortGroups { get; set; }
        protected List<StringTable> _uxjshortGroups { get; set; }
        /// <summary>
        /// Left edge for the next category's cards; it is set to the start point in ProcessShortCut
        /// and advanced by PackOperating.
        /// </summary>
        public Point3d curinsertpoint { get; set; }
        /// <summary>
        /// Category of the group being drawn. It must be set before DrawOneGroup, which reads it to
        /// choose the target list; any other value leaves the group out of packing.
        /// </summary>
        public  string Flag = "";
        




        public ShortGroupBaseBelnevia()
            : base()
        {
            tilesContent = new StringPair();
            mShortGroup = new List<ShortGroupBelnevia>();
            csbShortGroup = new List<ShortGroupBelnevia>();
            uxjShortGroup = new List<ShortGroupBelnevia>();
            _mshortGroups = new List<StringTable>();
            _csbshortGroups = new List<StringTable>();
            _uxjshortGroups = new List<StringTable>();
        }
        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            SpliceSpliter spliter = new SpliceSpliter(wireTable, oneGroup);
            spliter.sourceContent = this.sourceContent;
            // _one_group_info returns one string list per node and may replace spliter through
            // ref, so the group receives the spliter only after this call.
            List<List<string>> shortCuts = _one_group_info(oneGroup, wireTable, middlePoint, ref spliter); 
            ShortGroup shortGroup = new ShortGroupBelnevia(wireTable);
            shortGroup.spliter = spliter;
            foreach (List<string> oneNode in shortCuts)
            {
                // Each node is a ShortNodeBelnevia carrying the shared colour, terminal, seal and
                // style settings plus its source group table.
                ShortNode temp = new ShortNodeBelnevia(oneNode.ToArray());
                (temp as ShortNodeBelnevia).colorDict = this.colorDict;
                (temp as ShortNodeBelnevia).dwgterminalData = this.dwgterminalData;
                (temp as ShortNodeBelnevia).dwgfssData = this.dwgfssData;
                (temp as ShortNodeBelnevia).curys = this.curys;
                (temp as ShortNodeBelnevia).onegroup = oneGroup;
                shortGroup.Add(temp);
            }
            // Groups that yield no nodes are neither drawn nor filed.
            if (shortCuts.Count() > 0)
            {
                // TryParent must come first because it gives each node the wire table and extracts
                // its rows, which Draw needs; Draw then fills spentitys.
                shortGroup.TryParent();
                shortGroup.Draw();

                if(Flag== "并压")
                {
                    this.mShortGroup.Add(shortGroup as ShortGroupBelnevia);
                }
                else if(Flag == "超声波")
                {
                    this.csbShortGroup.Add(shortGroup as ShortGroupBelnevia);
                }
                else if(Flag=="U型件")
                {
                    this.uxjShortGroup.Add(shortGroup as ShortGroupBelnevia);
                }

                shortGroup.Shift(middlePoint);
            }
        }
        public override void ProcessShortCut()
        {
            List<StringTable> tables = _get_short_group();
            //开始特殊处理工件拼合


            //分割工件拼合
            List<StringTable> mShortGroupx = tables.FindAll(p => p.Count() == 1);
            // Single-row tables are classified below. Tables with several rows always join the
            // U-shaped category, after the single-row ones.
            List<StringTable> modelshortGRoupContent = tables.FindAll(p => p.Count() > 1);
            Point3d _middlePoint = _get_point();


            curinsertpoint = _middlePoint;
            foreach (var oneGroup in mShortGroupx)
            {
                StringPair group = oneGroup[0];
                // Classification order matters. A row with a non-empty "孔位" is a parallel crimp
                // even if "对应簧片" mentions ultrasonic welding. "对应簧片" is checked for "超声波焊接" only
                // when "孔位" is missing or empty, and everything else becomes U-shaped.
                if(group.Keys.Contains("孔位") && group["孔位"] != "")
                {
                    _mshortGroups.Add(oneGroup);
                }
                else if (group.Keys.Contains("对应簧片") && group["对应簧片"].IndexOf("超声波焊接")!= -1)
                {
                    _csbshortGroups.Add(oneGroup);
                }
                else
                {
                    _uxjshortGroups.Add(oneGroup);
                }
            }

            // Categories are drawn in a fixed order, each group 500 units right of the previous
            // one. With two crimp groups and one welded group, the welded group starts at the
            // start point plus (1000, 0, 0).
            foreach (var oneGroup in _mshortGroups)
            {
                this.Flag = "并压";
                this.DrawOneGroup(oneGroup, wireContent, _middlePoint);
                _middlePoint += new Vector3d(500, 0, 0);
            }

            foreach (var oneGroup in _csbshortGroups)
            {
                this.Flag = "超声波";
                this.DrawOneGroup(oneGroup, wireContent, _middlePoint);
                _middlePoint += new Vector3d(500, 0, 0);
            }



            _uxjshortGroups.AddRange(modelshortGRoupContent);
            foreach (StringTable oneT in _uxjshortGroups)
            {
                this.Flag = "U型件";
                this.DrawOneGroup(oneT, wireContent, _middlePoint);
                _middlePoint += new Vector3d(500, 0, 0);
            }

            // Packing runs only after every group is drawn, so all spentitys lists are complete.
            Packdlz();

        }
        /// <summary>
        /// 自定义排版
        /// </summary>
        public void Packdlz()
        {
            // Each non-empty category gets its own cards with its process name; empty categories
            // leave curinsertpoint unchanged.
            if (mShortGroup.Count() > 0)
            {
                PackOperating(mShortGroup, "并线压接");
            }
            if (csbShortGroup.Count() > 0)
            {
                PackOperating(csbShortGroup, "超声波焊接");
            }
            if (uxjShortGroup.Count() > 0)
            {
                PackOperating(uxjShortGroup, "U形件压接");
            }
        }
        /// <summary>
        /// Width is the X span of the bounding box over all of the group's entities; a group with
        /// no entities measures 0.
        /// </summary>
        public double GroupGetWidth(ShortGroupBelnevia ShortGroup)
        {
            double retValue = 0;
            List<ObjectId> entityids = ShortGroup.spentitys;
            if(entityids.Count() >0)
            {
                Point3d minPoint = EntityQuery.MinCorner(entityids);
                Point3d maxPoint = EntityQuery.MaxCorner(entityids);
                retValue = maxPoint.X - minPoint.X;
            }
            return retValue;
        }

        public void PackOperating(List<ShortGroupBelnevia> ShortGroups, string name)
        {
            //先按宽度进行排序
            ShortGroups.Sort((Comparison<ShortGroupBelnevia>)((p, q) =>
            {
                double v1 = this.GroupGetWidth(p);
                if (v1.CompareTo(this.GroupGetWidth(q)) > 0)
                {
                    return 1;
                }
                if (this.GroupGetWidth(p).CompareTo(this.GroupGetWidth(q)) < 0)
                {
                    return -1;
                }
                return 0;

            }));
            List<List<ObjectId>> bag = new List<List<ObjectId>>();
            foreach(var item in ShortGroups)
            {
                bag.Add(item.spentitys);
            }
            // All cards of this category start at curinsertpoint and stack downward from there.
            Point3d endP = this.curinsertpoint;

            #region ____底部表格____
            StringPair srcPair = new StringPair();
            if (tilesContent != null)
            {
                StringPair t1 = new StringPair();
                // The frame attributes are a copy of the title-block fields with "块名" replaced by
                // the frame block name and the insertion-point keys dropped. With no title block,
                // only "块名" is set.
                t1 = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                t1.Remove("块名");
                t1.Remove("插入点X");
                t1.Remove("插入点Y");
                t1.Add("块名", "短路工艺卡外框");
                srcPair = t1;
            }
            else
            {
                string[] temp = new string[] { "块名" };
                StringPair t2 = new StringPair(temp, new string[] { "短路工艺卡外框" });
                srcPair = t2;
            }
            // "工序名称" is overwritten with the category name whenever one is given.
            if (name != "")
            {
                srcPair.Remove("工序名称");
                srcPair.Add("工序名称", name);
            }

            #endregion 
            List<List<ObjectId>> flagduct = new List<List<ObjectId>>();
            List<List<ObjectId>> overflowduct3 = new List<List<ObjectId>>();
            List<List<ObjectId>> overflowduct = new List<List<ObjectId>>();
            // Each group is trial-packed alone in a frameless region whose top limit is -30
            // instead of the framed -20. Groups that do not fit even alone go to overflowduct; the
            // rest go to overflowduct3.
            for (int x = 0; x < bag.Count(); x++)
            {
                flagduct.Add(bag[x]);

                EntityPack entityPack = new EntityPack();
                entityPack.minShift = new Point2d(40, -207.3);
                entityPack.maxShift = new Point2d(232 + 60, -30);
                entityPack.vertical = true;
                entityPack.vertShift = new Point2d(0.0, 15);
                entityPack.insertPoint = new Point2d(endP.X, endP.Y);

                bool retvaluex = entityPack.Pack(flagduct);
                if (retvaluex == false)
                {
                    overflowduct.Add(bag[x]);
                }
                else
                {
                    overflowduct3.Add(bag[x]);
                }
                flagduct.Clear();
            }
            List<EntityPack> entityPacks = new List<EntityPack>();
            // Each pass packs the remaining groups into one framed card and moves the next card
            // 240 units down. The loop ends only when overflowduct3 is empty, so it relies on Pack
            // taking placed groups out of that list.
            while (overflowduct3.Count > 0)
            {
                EntityPack entityPack = new EntityPack();
                entityPack.outFrame = srcPair;
                entityPack.minShift = new Point2d(40, -207.3);
                entityPack.maxShift = new Point2d(232 + 60, -20);
                entityPack.vertical = true;
                entityPack.vertShift = new Point2d(0.0, 15);
                entityPack.insertPoint = new Point2d(endP.X, endP.Y);
                entityPack.vertical = true;
                if (entityPack.Pack(overflowduct3) == false)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (bag.Count > 0)
                    {
                        bag.RemoveAt(0);
                    }
                }
                else
                {
                    entityPacks.Add(entityPack);//把函数输出的对象entityPack；存到EntityPack当中

                    endP -= new Vector3d(0, 240, 0);

                }

            }
            #region ____设置页码(若存在多页的时候)____

            // Pages are numbered after all cards exist so each frame knows the total; three cards
            // read 1/3, 2/3 and 3/3.
            for (int i = 0; i < entityPacks.Count; i++)
            {
                entityPacks[i].SetPage(1 + i);
                entityPacks[i].TotalPage(entityPacks.Count);
            }
            #endregion
            // Groups too large for a card are placed by Packall, 10 units below the last card
            // position.
            if (overflowduct.Count() > 0)
            {
                // Because of the ascending sort, the last overflow group is the widest, and its
                // width sets how far the next category moves right.
                List<ObjectId> modelstart = overflowduct[overflowduct.Count() - 1];//导在最后一个边
                int min_val = 0;

                endP -= new Vector3d(0, 10, 0);
                Packall(overflowduct, endP);
                if (modelstart.Count() > 0)
                {
                    Point3d _model_up_Line_point = EntityQuery.MinCorner(modelstart);//前导线/最小边//获取eid对象边的最小边角点
                    Point3d _model_down_Line_point = EntityQuery.MaxCorner(modelstart);//后导线/最大边

                    double _model_up_Line = _model_up_Line_point.X;
                    double _model_down_Line = _model_down_Line_point.X;

                    // Convert.ToInt32 rounds the width to the nearest integer. A width of 150.6
                    // becomes 151, so curinsertpoint then moves 181 units.
                    min_val = Convert.ToInt32(_model_down_Line - _model_up_Line);
                }

                curinsertpoint += new Vector3d(min_val + 30, 0, 0);
            }
            else
            {
                // Without oversize groups, the next category starts a fixed 320 units to the
                // right.
                curinsertpoint += new Vector3d(320, 0, 0);
            }

        }
    }
}
