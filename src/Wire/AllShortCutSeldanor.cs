/*
 * Builds short-cut drawings from the parsed tables and lays them out on process-card frames. Draw
 * sorts the short descriptions into three groups: ordinary items, items whose "对应簧片" value is
 * "超声波", and the separately extracted merge descriptions. It creates and draws a ShortCutSeldanor
 * for each, in one row to the right of a picked point. Pack then hands each non-empty group to
 * PackOperating, which fills as many framed pages as needed and numbers them. Draw must run before
 * Pack, because the merge and ultrasonic lists are only created in Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using PickfirstSelection = Autodesk.AutoCAD.EditorInput.PromptSelectionResult;

namespace Wire
{
    /// <summary>
    /// 按照AHFM要求的短路。短路放到一起
    /// </summary>
    public class AllShortCutSeldanor:AllShortCut
    {
        /// <summary>
        /// 函数重写，以便创建ShortCutAhfm类型的短路
        /// </summary>
        /// <param name="wireContent"></param>
        /// <param name="sourceContent"></param>
        /// <param name="wireEnds"></param>
        /// <param name="shortDescrib"></param>
        /// <returns></returns>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            // This only copies references. The caller assigns colorDict, wireConstruct and
            // dwgterminalData afterwards, before calling Draw on the result.
            ShortCut ret = new ShortCutSeldanor();
            ret.wireContent = wireContent;
            ret.sourceContent = sourceContent;
            ret.wireEnds = _wireEnds;
            ret.shortDescrib = shortDescrib;
            ret.center = insertPoint;
            return ret;
        }

        /// <summary>
        /// 按照AHFM的短路工艺标准，解析短路描述
        /// </summary>
        /// <returns></returns>
        public override void Draw()
        {
            try
            {
                // If selecting the table throws, an empty table is used so drawing still goes on
                // without construct numbers.
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch (System.Exception ex)
            {
                wireConstruct = new StringTable();
            }

            // This runs before the loops below, which pass _wireEnds into every new short.
            _extract_wire_ends();
            StringTable shortDescrib = _extract_short_describ();
            StringTable mergeDescrib = _extract_merge_describ();

            StringTable csbDescrib = new StringTable();

            // 获取起始点
            Point3d insertPoint = _get_point();
            // Only X and Y of the picked point are used. Each drawn short moves this point 150
            // units right, and the offset carries on through all three loops. With a pick at (0,0)
            // and one ordinary, one merge and one ultrasonic item, they land at x = 0, 150 and
            // 300.
            Point2d progressPoint = new Point2d(insertPoint.X, insertPoint.Y);
            if (shortDescrib.Count() > 0)
            {
                foreach (StringPair item in shortDescrib)
                {
                    // Ultrasonic items are held back here and drawn last, after the merge items,
                    // so that Pack gets them as their own group.
                    if(item.Keys.Contains("对应簧片") && item["对应簧片"] == "超声波")
                    {
                        csbDescrib.Add(item);
                        continue;
                    }
                    // The cast relies on _init_one_short always returning a ShortCutSeldanor.
                    ShortCutSeldanor tempShort = ((ShortCutSeldanor)_init_one_short(this.wireContent, this.sourceContent, this._wireEnds, item, progressPoint));
                    tempShort.colorDict = this.colorDict;
                    tempShort.wireConstruct = wireConstruct;
                    tempShort.dwgterminalData = dwgterminalData;
                    tempShort.Draw();
                    this._shortCuts.Add(tempShort);

                    progressPoint += new Vector2d(150, 0);
                }
            }

            // Recreated on every Draw; Pack depends on Draw having created this list and the
            // ultrasonic one below.
            this._mshortCuts = new List<ShortCut>();
            if (mergeDescrib.Count() > 0)
            {
                foreach (StringPair item in mergeDescrib)
                {
                    ShortCutSeldanor tempShort = ((ShortCutSeldanor)_init_one_short(this.wireContent, this.sourceContent, this._wireEnds, item, progressPoint));
                    tempShort.colorDict = this.colorDict;
                    tempShort.wireConstruct = wireConstruct;
                    tempShort.dwgterminalData = dwgterminalData;
                    tempShort.Draw();
                    this._mshortCuts.Add(tempShort);

                    progressPoint += new Vector2d(150, 0);
                }
            }

            this._csbshortCuts = new List<ShortCut>();
            if (csbDescrib.Count() > 0)
            {
                foreach (StringPair item in csbDescrib)
                {
                    ShortCutSeldanor tempShort = ((ShortCutSeldanor)_init_one_short(this.wireContent, this.sourceContent, this._wireEnds, item, progressPoint));
                    tempShort.colorDict = this.colorDict;
                    tempShort.wireConstruct = wireConstruct;
                    tempShort.dwgterminalData = dwgterminalData;
                    tempShort.Draw();
                    this._csbshortCuts.Add(tempShort);

                    progressPoint += new Vector2d(150, 0);
                }
            }

        }

        /// <summary>
        /// 按照AHFM的短路工艺卡标准
        /// 安排批量图纸的摆放
        /// </summary>
        public override void Pack()
        {
            /*****将批量短路的第一步骤全部放到一致的地方******/

            if(this._shortCuts.Count() > 0)
            {
                // Each group is packed onto its own pages, and the second argument is written as
                // the card name on every frame of that group.
                this.PackOperating(_shortCuts,"卡点压接示意图");
            }
            if(this._mshortCuts.Count() > 0)
            {
                this.PackOperating(_mshortCuts,"共压示意图");
            }
            if(this._csbshortCuts.Count() > 0)
            {
                this.PackOperating(_csbshortCuts,"超声波焊接示意图");
            }            
        }

        public StringTable wireConstruct = null;     /// 单线构成号
        public WireColor colorDict{get;set;}   /// 颜色字典
        protected List<ShortCut> _mshortCuts{get;set;}  /// 共压的短路点
        protected List<ShortCut> _csbshortCuts {get;set;}   /// 超声波焊接的

        public void PackOperating(List<ShortCut> _shortCuts,string name)
        {
            // One entity-id list per short, so each short is handled as a unit when packing.
            List<List<ObjectId>> obs = new List<List<ObjectId>>();
            foreach (var item in _shortCuts)
            {
                obs.Add(item.entitys);
            }

            // A new insertion point is picked for each group; later pages of the same group go
            // below it.
            Point3d insertPoint = _get_point();
            // The frame attributes come from the first sourceContent row holding any of the four
            // header keys. The rebuilt pair below drops its block name and insertion coordinates
            // and sets the frame block name instead.
            StringPair outFrame = this.sourceContent.Find(p => (p.Keys.Contains("客户编码") 
                            || p.Keys.Contains("线束名称")
                            || p.Keys.Contains("产品编码")
                            || p.Keys.Contains("车型"))
                            );
            if(outFrame != null)
            {
                outFrame = new StringPair(outFrame.Keys, outFrame ^ outFrame.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");   
                outFrame.Add("块名","打卡共压工艺卡外框");
            }
            else
            {
                // With no header row found, the frame carries only its block name.
                outFrame = new StringPair(new string[]{"块名"},new string[]{"打卡共压工艺卡外框"});
            }
            
            // 正常逻辑，在得到一种图之后，应该有一个工艺卡名称
            if(name != "")
            {
                // Removed before adding, so any card name taken from the source row gives way to
                // this group's name.
                outFrame.Remove("工艺卡名称");
                outFrame.Add("工艺卡名称", name);
            }

            int page = 0;
            List<EntityPack> packs = new List<EntityPack>();
            // The loop ends only when obs is empty or Pack returns false; each pass makes one
            // page.
            while (obs.Count > 0)
            {
                EntityPack pack = new EntityPack();

                // 设置图签外框
                pack.outFrame = outFrame;

                // 设置模型空间和图签的对齐关系
                pack.minShift = new Point2d(25, -245); // 单位毫米
                pack.maxShift = new Point2d(205, -20); // 单位毫米

                pack.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);

                if (!pack.Pack(obs))
                {
                    // On failure the alert is shown and packing stops, but the pages already
                    // filled are still numbered below.
                    Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    break;
                }

                packs.Add(pack);

                // Each following page is placed 300 units lower than the previous one.
                insertPoint -= new Vector3d(0, 300, 0);
            }

            // 设置页数
            for (page = 0; page < packs.Count; page++)
            {
                // Numbers start at 1 and every page gets the final count, e.g. three packs become
                // 1/3, 2/3 and 3/3.
                packs[page].SetPage(1 + page);
                packs[page].TotalPage(packs.Count);
            }
        }
    }
}
