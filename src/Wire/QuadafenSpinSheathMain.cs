/*
 * Sets up sheath-card drawing through user prompts. The constructor asks the user to select
 * drawing blocks and reads their attributes. From them it builds part-code rows (dwgterminalData)
 * and wire-supplier rows (dwgwireData). It then prompts for the wiring table, the xxfxContent
 * table and the start point, in that order. Draw passes this data, together with colorDict and
 * curys as set by the caller, to QuadafenSheathCards, draws the cards and calls Pack.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;

namespace Wire
{
    public class QuadafenSpinSheathMain
    {
        private Document doc;
        private Editor ed;

        /// <summary>
        /// 护套线工艺卡知识库
        /// </summary>
        public StringTable wireContent { get; set; }
        public StringTable xxfxContent { get;set; }
        public WireColor colorDict { get;set; }
        public string curys { get; set; }
        /// <summary>
        /// 图纸上的所有实体
        /// </summary>
        public List<ObjectId> dwgContent { get; set; }
        public StringTable dwgSourceContent { get; set; }
        public StringTable dwgterminalData { get; set; }
        public StringTable dwgwireData { get; set; }

        public StringPair tilesContent { get; set; }

        /// <summary>
        /// 绘图插入点
        /// </summary>
        public Point3d startPoint { get; set; }

        #region Main (绘图)
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuadafenSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            //选择块及数据提取
            try
            {
                // A failed selection is rethrown with only its message, so the constructor ends
                // without an instance.
                dwgContent = AttribBlock.SelectDwg();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(e.Message);
            }
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));
            dwgterminalData = new StringTable();
            dwgwireData = new StringTable();

            var allWireNumbers = new List<string>();
            foreach (var wire in dwgSourceContent)
            {
                var terminal_keys = new List<string> { "名称", "供应商", "编码", "供方编码" };
                var terminal_record = new StringPair();

                if (wire.Keys.Contains("名称"))
                {
                    // Part rows are terminals, seals, or any name containing 管, and only when they
                    // have a non-empty 供方编码. Each is reduced to the four lookup keys.
                    if (wire["名称"] == "端子" || wire["名称"] == "防水栓" || wire["名称"].IndexOf("管") != -1)
                    {
                        if (wire.Keys.Contains("供方编码") && wire["供方编码"] != "")
                        {
                            terminal_record = new StringPair(terminal_keys, wire ^ terminal_keys);
                            dwgterminalData.Add(terminal_record);  // dwgterminalData代表端子、硅胶管和防水栓
                        }
                    }
                }
                // Only the first row for each wire number that has a non-empty supplier is kept;
                // later duplicates are skipped.
                if (wire.Keys.Contains("线号") && wire["线号"] != "" && wire.Keys.Contains("供应商") && wire["供应商"] != "" && !allWireNumbers.Contains(wire["线号"]))
                {
                    allWireNumbers.Add(wire["线号"]);
                    dwgwireData.Add(new StringPair(new[] { "线号", "供应商" }, new[] { wire["线号"], wire["供应商"] }));
                }
            }

            //接线表自动化
            try
            {
                //框选接线表框
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch (System.Exception)
            {
                throw new System.Exception("没有框选接线表");
            }

            //下线分析表自动化
            try
            {
                //框选下线分析表
                xxfxContent = TableProcess.ParseDrawingTable("\n请框选下线分析表");

            }
            catch
            {
                throw new System.Exception("请框选下线分析表");
            }


            //指定对话框起点
            if (startPoint == new Point3d(0, 0, 0))
            {
                // startPoint is still the origin here, so the user is always asked for a start
                // point.
                var dr = ed.GetPoint("\n请点选绘图起点:");
                if (dr.Status != PromptStatus.OK)
                {
                    // On cancel the start point stays at the origin and the constructor returns.
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                else
                {
                    startPoint = dr.Value;
                }
            }
        }
        #endregion


        public void Draw()
        {
            var cards = new QuadafenSheathCards()
            {
                wireContent = wireContent,
                xxfxContent = xxfxContent,
                tilesContent = tilesContent,
                dwgterminalData = dwgterminalData,
                dwgwireData = dwgwireData,
                colorDict = colorDict,
                curys = curys,
                startPoint = startPoint
            };

            //解析接线表转为属性数据
            cards.Draw();
            // Pack runs only after all cards have been drawn.
            cards.Pack();
            //绘图

        }
    }
}
