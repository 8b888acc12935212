/*
 * Gathers inputs for a spin-card and sheath-card drawing by prompting the user, then draws both
 * card sets side by side. The constructor asks in turn for drawing entities, the wiring table, the
 * down-line analysis table and a start point. Draw hands the shared tables to VelvitroSpinCards
 * and VelvitroSheathCards.
 */
using System;
using System.Collections.Generic;
using Fenbevia;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Windows;

namespace Wire {
    public class VelvitroSpinSheathMain {
        Document doc;
        Editor ed;
        public StringTable wireContent { get; set; }
        public StringTable xxfxContent { get; set; }
        public List<ObjectId> dwgContent { get; set; }
        public StringTable dwgSourceContent { get; set; }
        public StringPair tilesContent { get; set; }
        public WireColor colorDict { get; set; }
        public Point3d startPoint { get; set; }
        public VelvitroSpinSheathMain() {
            this.doc = Application.DocumentManager.MdiActiveDocument;
            this.ed = this.doc.Editor;


            this.tilesContent = new StringPair();

            // The selected entities' block attributes become dwgSourceContent, which only the spin
            // cards receive.
            this.dwgContent = AttribBlock.SelectDwg();
            this.dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(this.dwgContent));
            // Any failure reading a table is replaced by an exception naming the table the user
            // must select.
            try {
                this.wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            } catch {
                throw new System.Exception("没有框选接线表");
            }
            try {
                this.xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线分析表");
            } catch {
                throw new System.Exception("请框选下线分析表");
            }

            // startPoint is not set before this test, so its default origin always triggers the
            // prompt; on cancel it stays at the origin and the constructor returns early.
            if (this.startPoint == new Point3d(0, 0, 0)) {
                PromptPointResult ppr = this.ed.GetPoint("\n请点选绘图起点:");
                if (ppr.Status != PromptStatus.OK) {
                    this.startPoint = new Point3d(0, 0, 0);
                    return;
                }
                this.startPoint = ppr.Value;
            }
        }

        public void Draw() {
            // 绘制绑扎
            SpinCards sp = new VelvitroSpinCards();
            sp.wireContent = this.wireContent;
            sp.xxfxContent = this.xxfxContent;
            sp.sourceContent = this.dwgSourceContent;
            sp.tilesContent = this.tilesContent;
            sp.startPoint = this.startPoint;
            sp.Draw();

            // 绘制护套卡片
            SheathCards sh = new VelvitroSheathCards();
            sh.wireContent = this.wireContent;
            sh.xxfxContent = this.xxfxContent;
            sh.tilesContent = this.tilesContent;
            sh.colorDict = this.colorDict;
            // Sheath cards start 300 units right of the spin cards; colorDict is whatever the
            // caller set, null by default.
            sh.startPoint = this.startPoint+ new Vector3d(300,0,0);
            sh.Draw();
        }
    }
}
