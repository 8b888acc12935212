/*
 * Produces both twisted-wire and sheathed-wire process cards from drawing tables. Draw first makes
 * sure it has a connection table and a cut-analysis table, either from the properties or picked by
 * the user in the drawing. It then runs the twisted-wire cards and the sheathed-wire cards, in
 * that order. Both share startPoint, the title-block values and the full wireContent, and the
 * sheathed cards are shifted 300 units to the right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using Fenbevia;

using Point = Autodesk.AutoCAD.Geometry.Point3d;

namespace Wire
{
    public class IxnotixSpinSheathMain
    {
        public StringTable wireContent { get; set; }
        public WireColor colorDict { get; set; }
        public StringTable xxfxContent { get; set; }
        public StringPair tilesContent { get; set; }
        public Point startPoint { get; set; }
        private StringTable mergedWire { get; set; }
        private Autodesk.AutoCAD.ApplicationServices.Document doc;
        private Editor ed;
        /// <summary>
        /// Binds to whichever document is active when the object is created, and its editor is used
        /// later for start-point prompts. The tables start empty so Draw can tell whether data was
        /// supplied.
        /// </summary>
        public IxnotixSpinSheathMain()
        {
            // 版本初始化
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            // 初始化字段
            tilesContent = new StringPair();
            wireContent = new StringTable();
            xxfxContent = new StringTable();
        }
        public void Draw()
        {
            #region 信息准备
            // 1. 读取接线表
            if (wireContent.Count() == 0) { wireContent = TableProcess.ParseDrawingTable("\n请框选接线表"); }
            else
            {
                // 2. 更新下线表
                List<string> cleanItems = new string[] { "线号", "外刀高度1", "内刀高度1", "内刀宽度1", "外刀宽度1",
                        "外刀高度2", "内刀高度2", "内刀宽度2", "外刀宽度2" }.ToList<string>();
                // When a connection table is supplied, each of its rows also yields a cut-analysis
                // row holding the wire number and the eight blade dimensions, which is appended to
                // xxfxContent.
                foreach (StringPair singleWire in this.wireContent)
                {
                    List<string> cleanInfo = singleWire ^ cleanItems;
                    this.xxfxContent.Add(new StringPair(cleanItems, cleanInfo));
                }
            }


            // 3. 读取下线表
            if (xxfxContent.Count() == 0) { xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线分析表"); } else { };
            #endregion

            // 处理绞线电线
            {
                // The twisted-wire cards receive the whole wireContent; the jx/JX filter below
                // only decides whether they are drawn at all.
                SpinCards spincards = new IxnotixSpinCards();
                spincards.wireContent = this.wireContent;
                StringTable jxSheaths = new StringTable();
                foreach (StringPair eachWire in wireContent)
                {
                    if (eachWire.Keys.Contains("线号"))
                    {
                        // A match anywhere in the wire number counts, but only in all-lower or
                        // all-upper case, so a mixed-case Jx does not match.
                        if ((eachWire["线号"].IndexOf("jx") != -1) || (eachWire["线号"].IndexOf("JX") != -1))
                        { jxSheaths.Add(eachWire); }
                    }
                }
                if (jxSheaths.Count() > 0)
                {
                    #region processing_jx_ixnotix
                    Autodesk.AutoCAD.EditorInput.PromptPointResult ptRes;
                    // The user is asked for a start point only while it is still the origin.
                    // Cancelling leaves it at the origin, and so does picking the origin itself,
                    // which means the next section asks again.
                    if (this.startPoint == new Point(0, 0, 0))
                    {
                        ptRes = this.ed.GetPoint("\n请点选绘图起点:");
                        if (ptRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) { this.startPoint = new Point(0, 0, 0); }
                        else { this.startPoint = ptRes.Value; }
                    }
                    #endregion

                    spincards.tilesContent = this.tilesContent;
                    spincards.startPoint = this.startPoint;
                    ((IxnotixSpinCards)spincards).colorDict = this.colorDict;
                    spincards.Draw(); spincards.Pack();
                }
                else { Application.ShowAlertDialog("接线表中没有绞线信息,无法导出绞线工艺卡！"); }

                // The same pattern is used for sheathed wires, selected by ht/HT in the wire
                // number; the cards again get the whole wireContent and do their own grouping.
                SheathCards sheathcards = new IxnotixSheathCards();
                sheathcards.wireContent = this.wireContent;
                StringTable sheathlines = new StringTable();
                foreach (StringPair eachWire in wireContent)
                {//挑出下线表和接线表中护套
                    if (eachWire.Keys.Contains("线号"))
                    {
                        if ((eachWire["线号"].IndexOf("ht") != -1) || (eachWire["线号"].IndexOf("HT") != -1))
                        { sheathlines.Add(eachWire); }
                    }
                }
                if (sheathlines.Count() > 0)
                {
                #region processing_ht_ixnotix
                Autodesk.AutoCAD.EditorInput.PromptPointResult ptRes;
                // A point chosen in the twisted-wire step is reused here, so normally the user is
                // prompted only once.
                if (this.startPoint == new Point(0, 0, 0))
                {//起点选择
                    ptRes = this.ed.GetPoint("\n请点选绘图起点:");
                    if (ptRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) { this.startPoint = new Point(0, 0, 0); }
                    else { this.startPoint = ptRes.Value; }
                }
                #endregion
                sheathcards.xxfxContent = this.xxfxContent;
                sheathcards.tilesContent = this.tilesContent;
                // Sheathed cards start 300 units to the right of the start point.
                sheathcards.startPoint = this.startPoint + new Autodesk.AutoCAD.Geometry.Vector3d(300, 0, 0);
                sheathcards.Draw(); sheathcards.Pack();
                }
                else { Application.ShowAlertDialog("接线表中没有护套线信息,无法导出护套工艺卡！"); }
            }
        }
    }
}
