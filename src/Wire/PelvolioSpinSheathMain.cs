/*
 * Collects all inputs for the material cards of one harness and then draws spin cards and sheath
 * cards side by side. The constructor does all input work at once. It selects the drawing entities
 * and reads their attribute data, then asks the user to pick the wire table, the down-line
 * analysis table and two construct tables, and finally asks for a start point. It also builds
 * dwgWireData by adding two parent fields, found by 线号 in the selected drawing, to the wire rows.
 * Draw places the spin cards at the start point and the sheath cards 300 units to the right, with
 * each set drawn and then packed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    //配料卡主程序
    public class PelvolioSpinSheathMain
    {
        private Document doc;
        private Editor ed;
        //线束配料卡
        public StringTable wireContent { get; set; }
        //单芯线构成的字典
        public StringTable wireConstruct { get; set; }
        //绞线的构成字典列表
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        //芯线方向定义表
        public StringTable xxfxContent { get; set; }
        //所有框选的CAD外围图元
        public List<ObjectId> dwgContent { get; set; }
        //所有CAD外围图元的数据源
        public StringTable dwgSourceContent { get; set; }
        //所有CAD外围图元的电线数据
        public StringTable dwgWireData { get; set; }
        //图幅信息
        public StringPair tilesContent { get; set; }
        //图纸颜色表
        public WireColor colorDict{get;set;}
        //图纸起始点
        public Point3d startPoint { get; set; }

        public PelvolioSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            // When a current configuration string exists, it is passed to the data-source reader.
            // Otherwise the reader's own default is used.
            string buffer = MultiConfig.CurrentConfig();

            dwgContent = AttribBlock.SelectDwg();
            if (buffer != "")
                dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent, buffer));
            else
                dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));

            //接线表读取
            try
            {
                // The wire table and the analysis table are required, so a failed selection is
                // rethrown as a plain message and construction stops.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch (System.Exception)
            {
                throw new System.Exception("没有框选接线表");
            }

            //下线分析表读取
            try
            {
                xxfxContent = TableProcess.ParseDrawingTable("\n框选下线分析表");
            }
            catch (System.Exception)
            {
                throw new System.Exception("没有框选下线分析表");
            }
            //单支线构成表
            try
            {
                // The two construct tables are optional, so a failed selection falls back to an
                // empty table and the cards are drawn without construct numbers.
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch (System.Exception)
            {
                wireConstruct = new StringTable();
            }
            //绞线构成表
            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch (System.Exception)
            {
                spinConstruct = new List<List<KeyValuePair<string,string>>>();
            }
            

            dwgWireData = new StringTable();
            foreach (StringPair item in wireContent)
            {
                var oneWire = item;
                string wireCode = "";
                // From the matching drawing row only the parent wire type and parent supplier code
                // are merged into the wire row, and only the first match is used.
                List<string> adds = new List<string> { "父级线种", "父级供方编码" };
                if (oneWire.Keys.Contains("线号") && (oneWire["线号"] != ""))
                {
                    wireCode = oneWire["线号"];
                    var wireData = (dwgSourceContent ^ new StringPair(new[] { "线号" }, new[] { wireCode }));
                    if (wireData.Count > 0)
                    {
                        var extraData = wireData[0];
                        extraData = new StringPair(adds, extraData ^ adds);
                        oneWire += extraData;
                    }
                    // A row is added even when the drawing has no match. Rows with a missing or
                    // empty 线号 are left out of dwgWireData.
                    dwgWireData.Add(oneWire);
                }             
            }
            //起点
            if (startPoint == new Point3d(0, 0, 0))
            {
                // startPoint is still the default origin inside the constructor, so this prompt is
                // always shown.
                var pos = ed.GetPoint("\n请点选绘图起点:");
                if (pos.Status != PromptStatus.OK)
                {
                    // Cancelling the prompt leaves the origin as the start point, and Draw would
                    // then place the cards there.
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                else
                    startPoint = pos.Value;
            }
        }
        /// <summary>
        /// Draw and Pack are called in this order for each card set, because Pack only handles what
        /// Draw created.
        /// </summary>
        public void Draw()
        {
            //标签卡生成
            SpinCards spinCard = new PelvolioSpinCards();
            spinCard.wireContent = wireContent;
            spinCard.xxfxContent = xxfxContent;
            spinCard.tilesContent = tilesContent;
            spinCard.startPoint = startPoint;
            ((PelvolioSpinCards)spinCard).spinConstruct = spinConstruct;
            ((PelvolioSpinCards)spinCard).wireConstruct = wireConstruct;
            spinCard.Draw();
            spinCard.Pack();

            //护套卡生成
            SheathCards sheathCard = new PelvolioSheathCards();
            sheathCard.wireContent = wireContent;
            // The sheath cards end up working on dwgWireData, the rows that carry the merged
            // parent fields, and they also get colorDict, which the spin cards do not.
            sheathCard.wireContent = dwgWireData;
            sheathCard.xxfxContent = xxfxContent;
            sheathCard.tilesContent = tilesContent;
            sheathCard.colorDict = colorDict;
            // The sheath cards start 300 units to the right of the spin cards so that the two sets
            // of frames sit side by side.
            sheathCard.startPoint = startPoint + new Vector3d(300, 0, 0);
            ((PelvolioSheathCards)sheathCard).spinConstruct = spinConstruct;
            ((PelvolioSheathCards)sheathCard).wireConstruct = wireConstruct;           
            sheathCard.Draw();
            sheathCard.Pack();
        }
    }
}
