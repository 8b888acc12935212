/*
 * Gathers the inputs for one run of spin cards and sheath cards and hands them to both card
 * drawers. The constructor asks the user, in order, to select drawing blocks, box the wiring table
 * and box the lower-line analysis table. From these it derives terminal and seal lists and a wire
 * table enriched with cut sizes, then asks for a start point. Draw then runs the spin cards at
 * that point and the sheath cards beside them. Both drawers share the same analysis table, title
 * data and terminal and seal lists. colorDict and curys are not set in this class; whatever a
 * caller assigns before Draw is passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    public class BelneviaSpinSheathMain
    {
        Document doc;
        Editor ed;

        public StringTable wireContent { get; set; }
        public StringTable wireConstruct { get; set; }
        public StringTable xxfxContent { get; set; }
        public List<ObjectId> dwgContent { get; set; }
        public StringTable dwgSourceContent { get; set; }
        /// <summary>
        /// Starts empty in the constructor and is passed on as it is to both card drawers.
        /// </summary>
        public StringPair tilesContent { get; set; }
        public WireColor colorDict { get; set; }
        public Point3d startPoint { get; set; }
        public string curys { get; set; }
        /// <summary>
        /// Wire table rows with each end's cut size added where the drawing has it; only the sheath
        /// cards use this table.
        /// </summary>
        public StringTable dwgWireData { get; set; }
        /// <summary>
        /// Terminal blocks from the drawing, reduced to 名称, 编码 and 供方编码, and kept only when 供方编码 is
        /// not empty.
        /// </summary>
        public StringTable dwgterminalData { get; set; }
        /// <summary>
        /// Same as dwgterminalData, but for 防水栓 blocks.
        /// </summary>
        public StringTable dwgfssData { get; set; }

        public BelneviaSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new StringPair();

            // The drawing blocks are selected first; their attribute rows become dwgSourceContent,
            // the table that every later lookup in the constructor searches.
            dwgContent = AttribBlock.SelectDwg();
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));

            try
            {
                // Any failure while boxing the table is replaced by a new exception that carries
                // only a message, so the original cause is lost; construction stops here and
                // nothing after it runs.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new Exception("没有框选接线表");
            }

            try
            {
                xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线分析表");
            }
            catch
            {
                throw new Exception("请框选下线分析表");
            }

            dwgterminalData = new StringTable();
            dwgfssData = new StringTable();

            // A row is tested against both 端子 and 防水栓, but since it has one 名称 value it lands in
            // at most one of the two lists.
            foreach (var item in dwgSourceContent)
            {
                if (item.Keys.Contains("名称") && item["名称"] == "端子")
                {
                    var tempKeys = new List<string>() { "名称", "编码", "供方编码" }.ToList();
                    var newSP = new StringPair(tempKeys, item ^ tempKeys);
                    if (newSP["供方编码"] != "")
                    {
                        dwgterminalData.Add(newSP);
                    }
                }
                if (item.Keys.Contains("名称") && item["名称"] == "防水栓")
                {
                    var tempKeys = new List<string>() { "名称", "编码", "供方编码" }.ToList();
                    var newSP = new StringPair(tempKeys, item ^ tempKeys);
                    if (newSP["供方编码"] != "")
                    {
                        dwgfssData.Add(newSP);
                    }
                }
            }

            dwgWireData = new StringTable();
            foreach (var item in wireContent)
            {
                StringPair temp = item;

                // Each end of a wire gets its own lookup key, built from the wire number plus that
                // end's position and hole columns. Those are renamed to 位置 and 孔位 so they can be
                // matched against the drawing rows.
                var tempKey = new List<string>() { "线号", "位置1", "孔位1" }.ToList();
                var new1Key = new List<string>() { "线号", "位置2", "孔位2" }.ToList();
                var new2Key = new List<string>() { "剪短尺寸" }.ToList();
                var sp1 = new StringPair(tempKey, item ^ tempKey);
                var sp2 = new StringPair(new1Key, item ^ new1Key);
                StringPair newkey1 = new StringPair();
                StringPair newkey2 = new StringPair();
                foreach (var p in sp1)
                {
                    // Empty cells are left out of the key, so an end with no hole number is looked
                    // up by wire number and position only.
                    if (p.Value == "")
                    {
                        continue;
                    }
                    if (p.Key == "线号")
                    {
                        newkey1.Add(p.Key, p.Value);
                        continue;
                    }
                    if (p.Key == "位置1")
                    {
                        newkey1.Add("位置", p.Value);
                        continue;
                    }
                    if (p.Key == "孔位1")
                    {
                        newkey1.Add("孔位", p.Value);
                        continue;
                    }
                }
                foreach (var p in sp2)
                {
                    if (p.Value == "")
                    {
                        continue;
                    }
                    if (p.Key == "线号")
                    {
                        newkey2.Add(p.Key, p.Value);
                        continue;
                    }
                    if (p.Key == "位置2")
                    {
                        newkey2.Add("位置", p.Value);
                        continue;
                    }
                    if (p.Key == "孔位2")
                    {
                        newkey2.Add("孔位", p.Value);
                        continue;
                    }
                }
                // Only the first row of the result is used, and its 剪短尺寸 joins the wire row as
                // 剪短尺寸1. Example: a row with 线号 W1, 位置1 X1 and 孔位1 3 looks up {线号 W1, 位置 X1, 孔位
                // 3}. With no match, the row gets no cut size for that end.
                var searchResult1 = dwgSourceContent ^ newkey1;
                if (searchResult1.Count > 0)
                {
                    StringPair end1 = searchResult1[0];
                    end1 = new StringPair(new2Key.Select(p => p + "1"), end1 ^ new2Key);
                    temp = temp + end1;
                }
                var searchResult2 = dwgSourceContent ^ newkey2;
                if (searchResult2.Count > 0)
                {
                    StringPair end2 = searchResult2[0];
                    end2 = new StringPair(new2Key.Select(p => p + "2"), end2 ^ new2Key);
                    temp = temp + end2;
                }
                // Every wire row is added, whether or not either end was found.
                dwgWireData.Add(temp);
            }

            // startPoint has not been assigned before this point, so it is still the origin and
            // the user is asked for a point; cancelling leaves it at the origin.
            if (startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult PPRSetInsertPoint = ed.GetPoint("\n请点选绘图起点:");
                if (PPRSetInsertPoint.Status != PromptStatus.OK) { startPoint = new Point3d(0, 0, 0); return; }
                this.startPoint = PPRSetInsertPoint.Value;
            }
        }

        /// <summary>
        /// The spin cards use the raw wiring table and the sheath cards use the enriched table. The
        /// 300-unit X offset places the sheath set to the right of the spin set.
        /// </summary>
        public void Draw()
        {
            // colorDict and curys are set through the Belnevia-typed reference, and the other
            // inputs through the base type.
            SpinCards spinCard = new BelneviaSpinCards();
            spinCard.wireContent = wireContent;
            spinCard.xxfxContent = xxfxContent;
            spinCard.tilesContent = tilesContent;
            ((BelneviaSpinCards)spinCard).colorDict = colorDict;
            ((BelneviaSpinCards)spinCard).curys = curys;
            spinCard.dwgterminalData = dwgterminalData;
            spinCard.dwgfssData = dwgfssData;
            spinCard.startPoint = startPoint;
            spinCard.Draw();

            SheathCards sheathCard = new BelneviaSheathCards();
            sheathCard.wireContent = dwgWireData;
            sheathCard.xxfxContent = xxfxContent;
            sheathCard.tilesContent = tilesContent;
            ((BelneviaSheathCards)sheathCard).colorDict = colorDict;
            ((BelneviaSheathCards)sheathCard).curys = curys;
            sheathCard.dwgterminalData = dwgterminalData;
            sheathCard.dwgfssData = dwgfssData;
            sheathCard.startPoint = startPoint + new Vector3d(300, 0, 0);
            sheathCard.Draw();
        }
    }
}
