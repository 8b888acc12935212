/*
 * Collects the input for spin and sheath cards and draws both. The constructor works on the active
 * document: it selects drawing entities and extracts terminal rows and UL wire-gauge rows from
 * them. It then prompts for the wiring table, the cut table, the split length and a start point.
 * Draw passes these to TalvolorSpinCards at startPoint and to TalvolorSheathCards 400 units to the
 * right, calling Draw and then Pack on each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class TalvolorSpinSheathMain
    {

        public Fenbevia.StringTable wireContent { get; set; }
        public Fenbevia.StringTable xxfxContent { get; set; }
        public Fenbevia.StringTable dwgterminalData { get; set; }
        public List<ObjectId> dwgContent { get; set; }
        public Fenbevia.StringTable dwgSourceContent { get; set; }
        public WireColor colorDict { get; set; }
        public Fenbevia.StringTable wcpgcContent { get; set; }
        public Fenbevia.StringTable dwgdxData { get; set; }
        public Fenbevia.StringPair tilesContent { get; set; }
        public Point3d startPoint { get; set; }
        public double fccd { get; set; }

        private Autodesk.AutoCAD.ApplicationServices.Document doc;
        private Editor ed;

        public TalvolorSpinSheathMain()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new Fenbevia.StringPair();
            wcpgcContent = new Fenbevia.StringTable();

            dwgContent = Fenbevia.AttribBlock.SelectDwg();
            dwgSourceContent = new Fenbevia.StringTable(Fenbevia.AttribBlock.DataSourceFromEntitys(dwgContent));

            //筛选端子
            dwgterminalData = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair sp in dwgSourceContent)
            {
                // Terminal rows are those with 名称 端子 and a non-empty 供方编码, reduced to 名称, 编码 and
                // 供方编码.
                if ((sp.Keys.Contains("名称")) && (sp["名称"] == "端子") && (sp.Keys.Contains("供方编码")) && (sp["供方编码"] != ""))
                {
                    List<string> v = new string[] { "名称", "编码", "供方编码" }.ToList();
                    var pair = new Fenbevia.StringPair(v, (sp ^ v));
                    dwgterminalData.Add(pair);
                }
            }

            //筛选线的线径
            dwgdxData = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair sp in dwgSourceContent)
            {
                // Only 电线3-UL blocks with a non-empty UL线径 are kept, reduced to 线号, 线径 and UL线径.
                if (sp.Keys.Contains("块名") && sp["块名"] == "电线3-UL" && sp.Keys.Contains("UL线径") && sp["UL线径"] != "")
                {
                    List<string> v = new string[] { "线号", "线径", "UL线径" }.ToList();
                    var pair = new Fenbevia.StringPair(v, (sp ^ v));
                    dwgdxData.Add(pair);
                }
            }

            try
            {
                // A failed selection of either table is rethrown as an exception naming the
                // missing table, which ends the constructor.
                wireContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch (System.Exception) { throw new System.Exception("没有框选接线表"); }
            try
            {
                xxfxContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选下线表");
            }
            catch (System.Exception) { throw new System.Exception("没有框选下线表"); }

            // Any exception while reading the split length leaves fccd at 0.
            try
            {
                PromptDoubleResult pd = ed.GetDouble("请输入开叉长度:");
                fccd = Convert.ToDouble(pd.Value.ToString());
            }
            catch (System.Exception)
            {
                fccd = 0;
            }

            // startPoint still holds the default origin here, so the prompt always runs;
            // cancelling it keeps the origin and returns from the constructor.
            if (startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult pr = ed.GetPoint("\n请点选绘图起点:");
                if (pr.Status != PromptStatus.OK)
                {
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                startPoint = pr.Value;
            }
        }

        /// <summary>
        /// The constructor never sets colorDict, so the spin cards get a colour dictionary only if
        /// the caller assigns one before Draw.
        /// </summary>
        public void Draw()
        {
            // Several properties exist only on the Talvolor subtype, hence the casts. The cast is
            // valid because the instance is created right here.
            SpinCards sc = new TalvolorSpinCards();
            sc.wireContent = wireContent;
            sc.tilesContent = tilesContent;
            sc.startPoint = startPoint;
            sc.dwgterminalData = dwgterminalData;
            ((TalvolorSpinCards)sc).dwgdxData = dwgdxData;
            ((TalvolorSpinCards)sc).colorDict = colorDict;
            ((TalvolorSpinCards)sc).sourceContent = dwgSourceContent;
            ((TalvolorSpinCards)sc).xxfxContent = xxfxContent;
            ((TalvolorSpinCards)sc).fccd = fccd;
            ((TalvolorSpinCards)sc).wcpgcContent = wcpgcContent;
            sc.Draw();
            sc.Pack();

            SheathCards ssc = new TalvolorSheathCards();
            ssc.wireContent = wireContent;
            ssc.tilesContent = tilesContent;
            ssc.xxfxContent = xxfxContent;
            ssc.dwgterminalData = dwgterminalData;
            ssc.sourceContent = dwgSourceContent;
            ssc.startPoint = startPoint + new Vector3d(400, 0, 0);
            ssc.Draw();
            ssc.Pack();
        }

    }
}
