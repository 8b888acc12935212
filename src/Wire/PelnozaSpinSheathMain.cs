/*
 * Collects drawing data for a sheathed-wire run and hands it to PelnozaSpinCards. The constructor
 * reads the selected blocks and puts terminal and 防水栓 rows that carry a supplier code into their
 * own tables. It then asks the user to box the wire table and the construct table, and asks for a
 * start point. Draw passes these tables, the title fields, colorDict and curys to the cards
 * object, then calls its Draw and Pack in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fenbevia;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class PelnozaSpinSheathMain
    {
        private Document doc;
        private Editor ed;
        #region 静态区
        public StringTable wireContent { get; set; }
        public StringTable wireConstruct { get; set; }
        public StringTable dwgterminalData { get; set; }
        public StringTable dwgfssData { get; set; }
        public List<ObjectId> dwgContent { get; set; }
        public StringTable dwgSourceContent { get; set; }

        public StringTable dwgWireData { get; set; }

        public WireColor colorDict { get; set; }
        #endregion

        #region 动态区
        public StringPair tilesContent { get; set; }
        public Point3d startPoint { get; set; }
        private StringTable mergedWire { get; set; }
        public string curys { get; set; }
        #endregion
        public PelnozaSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            this.tilesContent = new StringPair();
            this.dwgContent = AttribBlock.SelectDwg();
            this.dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(this.dwgContent));
            this.dwgterminalData = new StringTable();
            this.dwgfssData = new StringTable();
            // Only rows named 端子 or 防水栓 with a non-empty 供方编码 are kept, and only their 名称, 编码 and
            // 供方编码 fields are carried over.
            foreach (var dict in this.dwgSourceContent)
            {
                if (dict.Keys.Contains("名称") && dict["名称"] == "端子")
                {
                    List<string> ListKey = new List<string>() { "名称", "编码", "供方编码" };
                    StringPair terminal = new StringPair(ListKey, dict ^ ListKey);
                    if (terminal["供方编码"] != "")
                        this.dwgterminalData.Add(terminal);

                }

                if (dict.Keys.Contains("名称") && dict["名称"] == "防水栓")
                {
                    List<string> ListKey = new List<string>() { "名称", "编码", "供方编码" };
                    StringPair terminal = new StringPair(ListKey, dict ^ ListKey);
                    if (terminal["供方编码"] != "")
                        this.dwgfssData.Add(terminal);

                }
            }
            try
            {
                // The wire table is required: any failure here is rethrown with a fixed message,
                // and construction stops.
                this.wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch (Exception)
            {
                throw new Exception("没有框选接线表");
            }
            try
            {
                // The construct table is optional; on failure an empty table is used, so no wire
                // gets a 构成号 from it.
                this.wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch (Exception)
            {
                this.wireConstruct = new StringTable();
            }
            // startPoint still holds the default origin here, so the prompt always runs. A
            // cancelled prompt leaves the origin in place.
            if (this.startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult ppr = ed.GetPoint("\n请点选绘图起点:");
                if (ppr.Status != PromptStatus.OK)
                {
                    this.startPoint = new Point3d(0, 0, 0);
                    return;
                }
                this.startPoint = ppr.Value;
            }
        }

        /// <summary>
        /// The constructor never sets colorDict or curys, so they carry whatever the caller
        /// assigned before Draw.
        /// </summary>
        public void Draw()
        {
            this.mergedWire = new StringTable();
            var cards = new PelnozaSpinCards();
            cards.wireContent = this.wireContent;
            cards.tilesContent =  this.tilesContent;
            cards.startPoint = this.startPoint;
            cards.sourceContent = this.dwgSourceContent;
            cards.dwgterminalData = this.dwgterminalData;
            cards.dwgfssData = this.dwgfssData;
            cards.wireConstruct = this.wireConstruct;
            cards.colorDict = this.colorDict;
            cards.curys = this.curys;
            cards.Draw();
            cards.Pack();
        }
    }
}
