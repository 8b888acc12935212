/*
 * Draws the shorting-strip parts of a wiring diagram in one horizontal row. Draw splits the short
 * descriptions into two groups: ordinary ones, and those whose 对应簧片 mentions 超声波焊接. It draws the
 * ordinary ones first, then the merge descriptions, then the ultrasonic ones, each as a
 * ShortCutBelnevia placed 150 units right of the previous. Each group goes into its own list. Pack
 * then passes each non-empty list to PackOperating with a process name. Draw must run before Pack,
 * because the merge and ultrasonic lists are only created in Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using App = Autodesk.AutoCAD.ApplicationServices.Application;
using Fenbevia;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Wire
{
    /// <summary>
    /// 排线图AllShortCut类
    /// 
    /// WorkCode是工位名, DocCode是文档编号
    /// WireContent是 WHIRE 的图纸表格信息, SourceContent是阵列到一个工位的图纸表格信息
    /// TilesContent是结构属性, MaterialsContent是材料表结构属性
    /// 
    /// Operators是操作单位数组
    /// _wireEnds是端子材料表
    /// </summary>
    /// 
    public class AllShortCutBelnevia : AllShortCut
    {
        public WireColor colorDict { get; set; }    //增加的颜色字典
        protected List<ShortCut> _mshortCuts { get; set; }  //增加的并线短接簧片
        protected List<ShortCut> _csbshortCuts { get; set; } //增加的超声波短接簧片
        /// <summary>
        /// Set in Draw to the start point from _get_point, before any strip is placed, so it
        /// records where the row begins.
        /// </summary>
        public Point3d curinsertpoint{ get; set; }       //短接簧片起始位置
        /// <summary>
        /// Creates a ShortCutBelnevia centred at insertPoint; Draw casts every result to
        /// ShortCutBelnevia, so an override returning another ShortCut type would make those casts
        /// throw InvalidCastException.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent,
            StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut shortCut = new ShortCutBelnevia();
            shortCut.wireContent = wireContent;
            shortCut.sourceContent = sourceContent;
            shortCut.wireEnds = _wireEnds;
            shortCut.shortDescrib = shortDescrib;
            shortCut.center = insertPoint;
            return shortCut;
        }
        /// <summary>
        /// 绘图方法
        /// </summary>
        public override void Draw()
        {
            _extract_wire_ends();
            StringTable shortContent = _extract_short_describ();
            StringTable mergecontent = _extract_merge_describ();          //合并bom内容     
            StringTable chesbcontent = new StringTable();
            // All strips of the three groups are laid out from this one point.
            Point3d pst = _get_point();
            curinsertpoint = pst;

            Point2d insertPoint = new Point2d(pst.X, pst.Y);
            // Ultrasonic rows are only collected here and drawn after the merge strips; rows
            // without a 对应簧片 key always count as ordinary strips.
            if (shortContent.Count() > 0)
            {
                // Sorting happens before the split, so the held-back ultrasonic rows keep this
                // sorted order when they are drawn later.
                shortsSort(ref shortContent);
                foreach (StringPair sp in shortContent)
                {
                    if (sp.Keys.Contains("对应簧片") && sp["对应簧片"].IndexOf("超声波焊接") != -1)
                        chesbcontent.Add(sp);
                    else
                    {
                        // The shared tables, colour dictionary and curys are assigned before
                        // shortCut.Draw so the strip has them when it draws.
                        ShortCut shortCut = _init_one_short(wireContent, sourceContent, _wireEnds, sp, insertPoint);
                        ((ShortCutBelnevia)shortCut).colorDict = colorDict;       //增加字典
                        ((ShortCutBelnevia)shortCut).curys = curys;               //增加版本
                        ((ShortCutBelnevia)shortCut).tilesContent = tilesContent;
                        ((ShortCutBelnevia)shortCut).wireContent = wireContent;
                        ((ShortCutBelnevia)shortCut).sourceContent = sourceContent;
                        ((ShortCutBelnevia)shortCut).dwgterminalData = dwgterminalData;
                        ((ShortCutBelnevia)shortCut).dwgfssData = dwgfssData;
                        shortCut.Draw();
                        _shortCuts.Add(shortCut);
                        // The same insertPoint carries on through all three loops; e.g. two
                        // ordinary strips and one merge strip starting at X=0 sit at X=0, 150 and
                        // 300, and the first ultrasonic strip at 450.
                        insertPoint = insertPoint + new Vector2d(150.0, 0.0);
                    }
                }
            }
            // Created even when there is no merge content, so Pack can read Count on an empty list
            // instead of null.
            _mshortCuts = new List<ShortCut>();
            if (mergecontent.Count() > 0)
            {
                shortsSort(ref mergecontent);
                foreach (StringPair sp in mergecontent)
                {
                    ShortCut shortCut = _init_one_short(wireContent, sourceContent, _wireEnds, sp, insertPoint);
                    ((ShortCutBelnevia)shortCut).colorDict = colorDict;       //增加字典
                    ((ShortCutBelnevia)shortCut).curys = curys;               //增加版本
                    ((ShortCutBelnevia)shortCut).tilesContent = tilesContent;
                    ((ShortCutBelnevia)shortCut).wireContent = wireContent;
                    ((ShortCutBelnevia)shortCut).sourceContent = sourceContent;
                    ((ShortCutBelnevia)shortCut).dwgterminalData = dwgterminalData;
                    ((ShortCutBelnevia)shortCut).dwgfssData = dwgfssData;
                    shortCut.Draw();
                    _mshortCuts.Add(shortCut);
                    insertPoint = insertPoint + new Vector2d(150.0, 0.0);
                }
            }
            // Like the merge list, always created here so Pack finds an empty list rather than
            // null.
            _csbshortCuts = new List<ShortCut>();
            // Not sorted again; these rows keep the order they had after shortsSort on
            // shortContent.
            if (chesbcontent.Count() > 0)
            {
                foreach (StringPair sp in chesbcontent)
                {
                    ShortCut shortCut = _init_one_short(wireContent, sourceContent, _wireEnds, sp, insertPoint);
                    ((ShortCutBelnevia)shortCut).colorDict = colorDict;       //增加字典
                    ((ShortCutBelnevia)shortCut).curys = curys;               //增加版本
                    ((ShortCutBelnevia)shortCut).tilesContent = tilesContent;
                    ((ShortCutBelnevia)shortCut).wireContent = wireContent;
                    ((ShortCutBelnevia)shortCut).sourceContent = sourceContent;
                    ((ShortCutBelnevia)shortCut).dwgterminalData = dwgterminalData;
                    ((ShortCutBelnevia)shortCut).dwgfssData = dwgfssData;
                    shortCut.Draw();
                    _csbshortCuts.Add(shortCut);
                    insertPoint = insertPoint + new Vector2d(150.0, 0.0);
                }
            }
        }
        /// <summary>
        /// 整理
        /// </summary>
        public override void Pack()
        {
            // Groups are packed as U-crimp, ultrasonic welding and then merge crimp, which differs
            // from the drawing order; empty groups are skipped.
            if (_shortCuts.Count() > 0)
            {
                PackOperating(_shortCuts, "U形件压接");
            }
            if (_csbshortCuts.Count() > 0)
            {
                PackOperating(_csbshortCuts, "超声波焊接");
            }
            if (_mshortCuts.Count() > 0)
            {
                PackOperating(_mshortCuts, "并线压接");  
            }
            
        }

        public void PackOperating(List<ShortCut> _shortCuts,string name)
        {
        }
    }
}
