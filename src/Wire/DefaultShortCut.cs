/*
 * Collects a wiring table, two optional construct tables, terminal blocks and a start point by
 * prompting the user, then draws spin cards and sheath cards next to each other. Before drawing,
 * each wiring row gets the outer-sheath strip and colour of the terminal block at each of its two
 * ends. The constructor asks in a fixed order: wiring table, single-wire construct table, twisted
 * and sheathed construct table, terminal blocks, then start point. DefaultShortCut starts the
 * short-circuit drawing in two ways. One is a command that takes no input. The other is a Lisp
 * function that reads title and colour rows and picks a drawer by company code.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenbevia;
namespace Wire
{
	/// <summary>
	/// All user interaction happens in the constructor; Draw only renders what the constructor
	/// collected, so construction must finish before Draw is called.
	/// </summary>
	public class BrabetorSpinSheathMain
	{
		Document doc;
        Editor ed;
		private static Func<string,string> bch;
        private static Func<string,string> bci;
        public StringTable wireContent{ get; set; }
        public StringTable wireConstruct { get; set; }
        public List<ObjectId> dwgContent{ get; set; } //接线端子图块内容
        public StringTable dwgSourceContent{ get; set; }//接线端子图块内容
        public StringTable dwgWireData{ get; set; } //与导线关联的接线端子
        public StringPair tilesContent { get; set; } //首页信息
        public Point3d startPoint { get; set; } //绘图插入基本点
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        private StringTable mergedWire { get; set; }
        public BrabetorSpinSheathMain()
        {
            // Prompts and messages go to the active document's editor, so an open document is
            // needed.
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            try
            {
                // The wiring table is required: any failure while parsing it is replaced by an
                // exception with its own message, and construction ends there.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new System.Exception("没有框选接线表");
            }

            try
            {
                // The two construct tables are optional; a failed selection or parse leaves an
                // empty table or list, so later lookups find nothing instead of failing.
                wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                wireConstruct = new StringTable();
            }
            try
            {
                spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }


            // The selected terminal blocks are turned into dwgSourceContent, the table searched
            // below for each end of each wire.
            dwgContent = AttribBlock.SelectDwg();
            dwgSourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));
            // dwgWireData gets exactly one entry per wiring row, whether or not a block matched
            // either end.
            dwgWireData = new StringTable();
            //按接线表两端的位置和孔位查找端子图块，补充两端的外被剥皮与外被颜色。
            foreach (StringPair item in wireContent)
            {
                StringPair tempPair = item;
                var eleWire1 = new List<string>{"线号","位置1","孔位1"};
                var eleWire2 = new List<string>{"线号","位置2","孔位2"};
                var eleSheath = new List<string> {"外被剥皮","外被颜色" };
                // pair1 holds the wire number and the end-1 position and hole, with values from
                // item ^ eleWire1; pair2 is the same for end 2.
                StringPair pair1 = new StringPair(eleWire1,item ^ eleWire1);
                StringPair pair2 = new StringPair(eleWire2,item ^ eleWire2);
                StringPair key1 = new StringPair();
                StringPair key2 = new StringPair();
                // Builds key1 with unsuffixed names: 位置1 becomes 位置 and 孔位1 becomes 孔位. Both ends
                // are then looked up under the same field names. Empty values are left out of the
                // key.
                foreach (KeyValuePair<string, string> item1 in pair1)
                {
                    if (item1.Value == "")
                        continue;
                    switch(item1.Key)
                    {
                        case "线号":
                            key1.Add(item1.Key, item1.Value);
                            break;
                        case "位置1":
                            key1.Add("位置", item1.Value);
                            break;
                        case "孔位1":
                            key1.Add("孔位",item1.Value);
                            break;
                        default:
                            break;
                    }
                }
                // Same mapping for end 2: 位置2 becomes 位置 and 孔位2 becomes 孔位.
                foreach (KeyValuePair<string, string> item2 in pair2)
                {
                    if (item2.Value == "")
                        continue;
                    switch(item2.Key)
                    {
                        case "线号":
                            key2.Add(item2.Key, item2.Value);
                            break;
                        case "位置2":
                            key2.Add("位置", item2.Value);
                            break;
                        case "孔位2":
                            key2.Add("孔位", item2.Value);
                            break;
                        default:
                            break;
                    }
                }
                // Only the first matching block row is used; with no match the row gets no end-1
                // sheath fields.
                StringTable tempList = dwgSourceContent ^ key1;
                if (tempList.Count > 0)
                {
                    StringPair temp = tempList[0];
                    // The sheath fields are renamed with the end number. 外被剥皮 and 外被颜色 become
                    // 外被剥皮1 and 外被颜色1 here, and 外被剥皮2 and 外被颜色2 below, so both ends fit in one
                    // row.
                    var retpair = new StringPair(eleSheath.Select(p=>p+"1"), temp ^ eleSheath);
                    tempPair += retpair;
                }
                tempList = dwgSourceContent ^ key2;
                if (tempList.Count > 0)
                {
                    StringPair temp = tempList[0];
                    var retpair = new StringPair(eleSheath.Select(p=>p+"2"), temp ^ eleSheath);
                    tempPair += retpair;
                }
                dwgWireData.Add(tempPair);
            }
            //判断是否提取首页绘图基准点
            if(startPoint == new Point3d(0,0,0))
            {
                var startPointRes = ed.GetPoint("\n请点选绘图起点:");
                if (startPointRes.Status != PromptStatus.OK) //如果没有
                {
                    startPoint = new Point3d(0,0,0);
                }
                else
                    startPoint = startPointRes.Value;
            }                       
        }

        /// <summary>
        /// Draws the spin cards at startPoint, then the sheath cards 300 units to the right of it.
        /// Both card sets get the same tilesContent object, spinConstruct and wireConstruct.
        /// </summary>
        public void Draw()
        {
            mergedWire = new StringTable();
            SpinCards tileCards = new BrabetorSpinCards();
            tileCards.wireContent = this.wireContent;
            tileCards.tilesContent = this.tilesContent;
            tileCards.startPoint = this.startPoint;
            ((BrabetorSpinCards)tileCards).spinConstruct = this.spinConstruct;
            ((BrabetorSpinCards) tileCards).wireConstruct = this.wireConstruct;
            tileCards.Draw();
            // Pack follows Draw for the spin cards only; the sheath cards are drawn without a Pack
            // call here.
            tileCards.Pack();
            var sheathCards = new BrabetorSheathCards();
            // Sheath cards read dwgWireData, the rows with the 外被剥皮1/2 and 外被颜色1/2 fields added.
            // The spin cards read the plain wiring table.
            sheathCards.wireContent = dwgWireData;
            sheathCards.tilesContent = this.tilesContent;
            sheathCards.startPoint = this.startPoint + new Vector3d(300, 0, 0);
            ((BrabetorSheathCards)sheathCards).spinConstruct = this.spinConstruct;
            ((BrabetorSheathCards) sheathCards).wireConstruct = this.wireConstruct;
            sheathCards.Draw();
        }
	}
    /// <summary>
    /// Entry points for the short-circuit drawing: a command with no input and a Lisp function that
    /// passes title and colour rows.
    /// </summary>
    public class DefaultShortCut{
        /// <summary>
        /// 向导方法
        /// </summary>
        [CommandMethod("sharp-dcdl")]
        public static void DrawShortCuts()
        {
            // The command path sets none of colorDict, tilesContent or curys before drawing.
            AllShortCut cuts;
            string company = "";
            if (company == "示例线束公司")
            {
                cuts = new AllShortCutDraranex();
            }
            else
            {
                cuts  = new AllShortCut();
            }
            cuts.Draw();
            cuts.Pack();
        }
        /// <summary>
        /// 短路向导lisp方法
        /// </summary>
        [LispFunction("wire:sharp-dcdl")]
        public static ResultBuffer LispDrawShortCuts(ResultBuffer resbuf)
        {
            try
            {
                StringTable paramList = LispData.ParseParam(resbuf);
                StringPair tilesContent = new StringPair();
                // An empty parameter list is refused; otherwise row 0 becomes the title data for
                // drawers that take it.
                if (paramList.Count == 0)
                {
                    throw new System.Exception("\n没有向导出短路的lisp函数传入有效的参数，退出");
                }
                else
                {
                    tilesContent = paramList[0];
                }            
                //获取线色对照表
                StringTable colorInfo = new StringTable();

                // Every row that has an ACI色码值 key goes into the colour table, row 0 too if it has
                // one.
                foreach (var item in paramList)
                {
                    if (item.Keys.Contains("ACI色码值"))
                    {
                        colorInfo.Add(item);
                    }
                }

                //判断公司编码，调用数据标定规则
                string company = CallLisp.GetCompanyCode();
                AllShortCut cuts;
                // curys is read for every code but only handed to the drawers for codes 15, 39 and
                // 40.
                string curys = CallLisp.GetColor();
                // Each listed company code picks its own drawer subclass. colorDict is replaced
                // only when colour rows were passed, so an empty colour table leaves the drawer's
                // own value in place. Codes 12 to 15 get no tilesContent, while every listed code
                // from 16 up gets it. For example, code 16 gives AllShortCutBrabetor with the
                // colour table if one was given and row 0 as title data.
                switch(company)
                {
                    case "12":
                        cuts = new AllShortCutDraranex();
                        if(colorInfo.Count!=0)
                        {
                            WireColor crs = new WireColor(colorInfo);
                            ((AllShortCutDraranex)cuts).colorDict = crs;
                        }
                        break;
                    case "13":
                        cuts = new AllShortCutPrinemex();
                        if (colorInfo.Count != 0)
                        {
                            ((AllShortCutPrinemex)cuts).colorDict = new WireColor(colorInfo);
                        }
                        break;
                    case "14":
                        // Code 14 is given neither a colour table nor title data.
                        cuts = new AllShortCutRaldazo();
                        break;
                    case "15":
                        cuts = new AllShortCutMelnedex();
                        if(colorInfo.Count != 0)
                        {
                            WireColor c2 = new WireColor(colorInfo);
                            ((AllShortCutMelnedex)cuts).colorDict = c2;
                        }
                        // Code 15 gets curys but no tilesContent.
                        cuts.curys = curys;
                        break;
                    case "16":
                        cuts = new AllShortCutBrabetor();
                        if (colorInfo.Count != 0)
                        {
                            WireColor ele16 = new WireColor(colorInfo);
                            ((AllShortCutBrabetor)cuts).colorDict = ele16;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "17":
                        cuts= new AllShortCutIxteto();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs17 = new WireColor(colorInfo);
                            ((AllShortCutIxteto)cuts).colorDict = crs17;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "18":
                        cuts = new AllShortCutPelvolio();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs18 = new WireColor(colorInfo);
                            ((AllShortCutPelvolio)cuts).colorDict = crs18;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "19":
                        cuts= new AllShortCutDrabeza();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs19 = new WireColor(colorInfo);
                            ((AllShortCutDrabeza)cuts).colorDict = crs19;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "20":
                        cuts= new AllShortCutVelvitro();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs20 = new WireColor(colorInfo);
                            ((AllShortCutVelvitro)cuts).colorDict = crs20;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "21":
                        cuts= new AllShortCutZenverel();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs21 = new WireColor(colorInfo);
                            ((AllShortCutZenverel)cuts).colorDict = crs21;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "22":
                        cuts= new AllShortCutSolmenia();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs22 = new WireColor(colorInfo);
                            ((AllShortCutSolmenia)cuts).colorDict = crs22;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "23":
                        cuts= new AllShortCutPelrinex();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs23 = new WireColor(colorInfo);
                            ((AllShortCutPelrinex)cuts).colorDict = crs23;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "24":
                        cuts= new AllShortCutObvobex();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs24 = new WireColor(colorInfo);
                            ((AllShortCutObvobex)cuts).colorDict = crs24;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "26":
                        cuts= new AllShortCutBelratia();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs26 = new WireColor(colorInfo);
                            ((AllShortCutBelratia)cuts).colorDict = crs26;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "27":
                        cuts= new AllShortCutCyderel();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs27 = new WireColor(colorInfo);
                            ((AllShortCutCyderel)cuts).colorDict = crs27;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "29":
                        cuts= new AllShortCutPririrex();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs29 = new WireColor(colorInfo);
                            ((AllShortCutPririrex)cuts).colorDict = crs29;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "31":
                        cuts= new AllShortCutIxnotix();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs31 = new WireColor(colorInfo);
                            ((AllShortCutIxnotix)cuts).colorDict = crs31;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "32":
                        cuts= new AllShortCutSeldanor();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs32 = new WireColor(colorInfo);
                            ((AllShortCutSeldanor)cuts).colorDict = crs32;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "33":
                        cuts= new AllShortCutTorbelia();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs33 = new WireColor(colorInfo);
                            ((AllShortCutTorbelia)cuts).colorDict = crs33;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    case "39":
                        cuts= new AllShortCutBelnevia();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs39 = new WireColor(colorInfo);
                            ((AllShortCutBelnevia)cuts).colorDict = crs39;
                        }
                        cuts.tilesContent = tilesContent;
                        // Codes 39 and 40 get both the title data and curys.
                        cuts.curys = curys;
                        break;
                    case "40":
                        cuts= new AllShortCutPelnoza();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs40 = new WireColor(colorInfo);
                            ((AllShortCutPelnoza)cuts).colorDict = crs40;
                        }
                        cuts.tilesContent = tilesContent;
                        cuts.curys = curys;
                        break;
                    case "41":
                        cuts = new AllShortCutLordevex();
                        if (colorInfo.Count != 0)
                        {
                            WireColor crs41 = new WireColor(colorInfo);
                            ((AllShortCutLordevex)cuts).colorDict = crs41;
                        }
                        cuts.tilesContent = tilesContent;
                        break;
                    // Any other code, including gaps in the list such as 25 or 28, uses the base
                    // AllShortCut with no colours, title data or curys.
                    default :
                        cuts = new AllShortCut();
                        break;

                }

                // Draw runs before Pack, in the same order as the command path.
                cuts.Draw();
                cuts.Pack();

            }
            catch (System.Exception ex)
            {
                // Any failure, the refusal above too, is reported. In either case the input buffer
                // is returned unchanged to the Lisp caller.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
            return resbuf;
        }
    }
}
