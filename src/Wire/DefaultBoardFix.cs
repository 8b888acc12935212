/*
 * Connects the board-prefix drawing step to AutoCAD. One command reads its parameters from a
 * support file, and two LISP functions take them from their arguments. Each path splits the parsed
 * rows into a title-block row and a color table, picks a board-prefix class, sets tilesContent,
 * colorDict and curys on it, and calls Draw. The LISP paths choose the class from
 * CallLisp.GetCompanyCode, catch any exception into a message box, and return their argument
 * buffer unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    public class DefaultBoardFix
    {
        [CommandMethod("sharp-gzyz")]
        public static void DrawPrifix()
        {

            Document doc = Application.DocumentManager.MdiActiveDocument;

            string filename = "dcyz-xml.txt";
            // FindFile searches AutoCAD's support paths for the file name, using the active
            // drawing's database.
            string unc = HostApplicationServices.Current.FindFile(filename, doc.Database, FindFileHint.Default);

            StringTable sty = LispData.ParseParam(unc);

            StringPair spr = new StringPair();
            // The first parsed row is the title-block row. An empty first row leaves spr as an
            // empty StringPair.
            if (sty[0].Count() > 0)
            {
                spr = sty[0];
            }

            StringTable tcolorDict = new StringTable();

            // Any row with an ACI色码值 key goes into the color table, including the first row.
            foreach (StringPair item in sty)
            {
                if (item.Keys.Contains("ACI色码值"))
                {
                    tcolorDict.Add(item);
                }
            }

            if (spr.Keys.Contains("公司名称"))
            {
                string mm = spr["公司名称"];
            }

            // This path always uses the base BoardPrefix, sets no curys and has no try/catch. A
            // failure such as finding no common position therefore surfaces as an exception from
            // the command.
            BoardPrefix sp = new BoardPrefix();
            sp.colorDict = tcolorDict;
            sp.tilesContent = spr;
            sp.Draw();

        }

        [LispFunction("wire:sharp-board-prefix")]
        public static ResultBuffer SharpAllPrefix(ResultBuffer rbArgs)
        {
            List<string> result = new List<string>();
            // Only text arguments are kept and other LISP types are ignored. A call with no text
            // values returns before any parsing or drawing.
            if (rbArgs != null)
            {
                // Create an enumerator from the result buffer
                ResultBufferEnumerator enumerator = rbArgs.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Get the current TypedValue in each loop interation
                    TypedValue tv = enumerator.Current;
                    if (tv.TypeCode == (int)LispDataType.Text)
                    {
                        string cadLayer = tv.Value.ToString();
                        result.Add(cadLayer);
                    }
                }
            }
            if (result.Count == 0)
            {
                return rbArgs;
            }
            //格式0 标题栏参数列表  格式1 色码值对照  格式2 底部连接箭头
            StringTable sty = LispData.ParseParam(result);

            //标题栏参数收集
            StringPair tilesContent = new StringPair();
            if (sty[0].Count() > 0)
            {
                tilesContent = sty[0];
            }
            //色码值对照
            StringTable colorDict = new StringTable();
            // Same color-table rule as the command path: every row holding an ACI色码值 key is
            // collected.
            foreach (StringPair item in sty)
            {
                if (item.Keys.Contains("ACI色码值"))
                {
                    colorDict.Add(item);
                }
            }


            string companyStr = "";
            string colorStr = "";

            try
            {

                //角标定义改为根据接口进行调整
                companyStr = CallLisp.GetCompanyCode();
                colorStr = CallLisp.GetColor();

                // Codes 2 and 29 are tested by a separate if, so the chain below still runs after
                // that draw. None of the chain's codes match those values, so at most one class
                // draws for any code.
                if (companyStr == "2" || companyStr == "29")
                {
                    ThBoardPrefix ps = new ThBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();
                }
                if (companyStr == "5")
                {
                    // Each branch creates a new prefix instance. Its constructor already loads the
                    // drawing selection and the board before these properties are assigned.
                    BoardPrefix ps = new BoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();
                }
                else if (companyStr == "7")
                {

                    GarlarenBoardPrefix ps = new GarlarenBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();
                }
                else if (companyStr == "10")
                {

                    ZalvevanBoardPrefix ps = new ZalvevanBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();
                }
                else if (companyStr == "11")
                {
                    ZentadorBoardPrefix ps = new ZentadorBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();

                }
                else if (companyStr == "12")
                {
                    DraranexBoardPrefix ps = new DraranexBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();

                }
                else if (companyStr == "14")
                {
                    RaldazoBoardPrefix ps = new RaldazoBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();

                }
                else if (companyStr == "31")
                {
                    IxnotixBoardPrefix ps = new IxnotixBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();

                }
                else if (companyStr == "36")
                {
                    QuadafenBoardPrefix ps = new QuadafenBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();

                }
                else if (companyStr == "39")
                {
                    BelneviaBoardPrefix ps = new BelneviaBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.Draw();

                }
                else if (companyStr == "4" || companyStr == "18" || companyStr == "19"
                    || companyStr == "20" || companyStr == "23" || companyStr == "25"
                    || companyStr == "26" || companyStr == "28" || companyStr == "32"
                    || companyStr == "33" || companyStr == "34" || companyStr == "41"
                    || companyStr == "42" || companyStr == "43")
                {

                    // This group is the only branch that also passes companyno, so one class
                    // serves all of these codes and can tell them apart. Codes matching no branch
                    // draw nothing and still return normally.
                    PelrinexBoardPrefix ps = new PelrinexBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.curys = colorStr;
                    ps.companyno = companyStr;
                    ps.Draw();

                }


            }
            catch (System.Exception ex)
            {
                // Catches failures from the company and color lookups and from Draw, such as
                // BoardPrefix's exception when no position is shared. The function still returns
                // rbArgs afterwards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }





            return rbArgs;
        }

        [LispFunction("wire:sharp-board-prefix-download")]
        public static ResultBuffer SharpAllPrefix_Download(ResultBuffer rbArgs)
        {

            // Unlike SharpAllPrefix, the buffer is parsed into groups of rows rather than text
            // items. Group 0 holds title rows, group 1 color rows and group 2 connector rows.
            List<List<Dictionary<string, string>>> xms = new List<List<Dictionary<string, string>>>();
            //格式0 标题栏参数列表  格式1 色码值对照  格式2 底部连接箭头
            StringTable bzlc = new StringTable();
            StringPair tilesContent = new StringPair();
            StringTable colorDict = new StringTable();
            StringTable allljj = new StringTable();

            StringTable ljq = new StringTable();
            StringTable ljq_c = new StringTable();

            if (rbArgs != null)
            {
                xms = LispData.ParseResultBuffer(rbArgs);
                if (xms.Count() > 0)
                {
                    if (xms[0].Count() > 0)
                    {
                        bzlc = new StringTable(xms[0]);
                        if (bzlc.Count() > 0)
                        {
                            tilesContent = bzlc[0];
                        }
                    }
                    // xms[1] and xms[2] are indexed after only checking that xms has some group,
                    // so the buffer must yield at least three groups.
                    if (xms[1].Count() > 0)
                    {
                        colorDict = new StringTable(xms[1]);
                    }
                    if (xms[2].Count() > 0)
                    {
                        allljj = new StringTable(xms[2]);
                        if (allljj.Count() > 0)
                        {
                            // Connector rows are split by whether they have a 类型 key. Only rows
                            // with that key reach the drawing class, as ljqtable.
                            foreach (var item in allljj)
                            {
                                if (item.Keys.Contains("类型"))
                                {
                                    ljq.Add(item);
                                }
                                else
                                {
                                    ljq_c.Add(item);
                                }
                            }
                        }
                    }



                }
            }
            else
            {
                // A null argument returns at once, before any lookup or drawing.
                return rbArgs;
            }





            string companyStr = "";
            string colorStr = "";
            string xylxStr = "";

            try
            {

                //角标定义改为根据接口进行调整
                companyStr = CallLisp.GetCompanyCode();
                colorStr = CallLisp.GetColor();
                // The extra value from CallLisp.GetYuZhuangType is passed on only for code 40, as
                // curyztx.
                xylxStr = CallLisp.GetYuZhuangType();

                // Only codes 24 and 40 draw here; any other code leaves the drawing untouched.
                if (companyStr == "24")
                {

                    ObvobexBoardPrefix ps = new ObvobexBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.ljqtable = ljq;
                    ps.curys = colorStr;
                    ps.Draw();
                }
                else if (companyStr == "40")
                {

                    PelnozaBoardPrefix ps = new PelnozaBoardPrefix();
                    ps.tilesContent = tilesContent;
                    ps.colorDict = colorDict;
                    ps.ljqtable = ljq;
                    ps.curys = colorStr;
                    ps.curyztx = xylxStr;
                    ps.Draw();
                }

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }





            return rbArgs;
        }
    }
}
