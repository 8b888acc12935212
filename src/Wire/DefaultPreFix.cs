/*
 * Exposes AutoLISP functions that turn data passed from Lisp into pre-assembly drawings, plus a
 * regex helper. Each drawing entry point parses its ResultBuffer into Fenbevia tables and
 * separates out colour records and a title-block record. It then uses the code from
 * CallLisp.GetCompanyCode to pick a PreFix or AllPreFix subclass, and codes without a branch get a
 * base class. The chosen object is filled with the tables and CallLisp values before Draw, and
 * exceptions are shown in a message box rather than passed to Lisp. Each drawing entry point
 * returns the buffer it received.
 */
using System;
using System.Linq;
using Fenbevia;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    public class DefaultPreFix
    {

        /// <summary>
        /// Returns the value of every group of the first match of the second text argument (the
        /// pattern) in the first (the input), with group 0 being the whole match. For input "AB-12"
        /// and pattern "(\w+)-(\d+)" the buffer holds "AB-12", "AB", "12". Any text-argument count
        /// other than two gives an empty buffer, and an invalid pattern makes Regex.Match throw out
        /// of this function.
        /// </summary>
        [LispFunction("wire:sharp-regexp-group")]//"正则表达式获取组"
        public static ResultBuffer SharpRegextGroup(ResultBuffer rbArgs)
        {
            
            List<string> args = new List<string>();
            if (rbArgs != null)
            {
                // Only Text items are kept, so numbers or symbols between the two strings are
                // skipped and do not change which string is the input and which is the pattern.
                foreach (TypedValue arg in rbArgs)
                {
                    if (arg.TypeCode == (int)LispDataType.Text)
                    {
                        args.Add(arg.Value.ToString());
                    }
                }
            }

            ResultBuffer rb_Return = new ResultBuffer();
            if (args.Count == 2)
            {
                string str = args[0];
                string pattern = args[1];
                Match m = Regex.Match(str, pattern);
                // Testing m.Success in the condition stops a failed match from adding anything. A
                // successful match adds Groups.Count strings in group-number order, and an
                // optional group that did not take part adds an empty string.
                for (int i = 0; m.Success && i < m.Groups.Count; i++)
                {
                    rb_Return.Add(new TypedValue((int)LispDataType.Text, m.Groups[i].Value));
                }

            }
            return rb_Return;
        }

        /// <summary>
        /// Draws the pre-assembly drawing for the current code. The branch chain, the work-code
        /// check and Draw all run inside one try, so a failure anywhere only surfaces as a message
        /// box.
        /// </summary>
        [LispFunction("wire:sharp-prefix")]
        public static ResultBuffer SharpPrefix(ResultBuffer rbArgs)
        {
            List<string> args = new List<string>();
            if (rbArgs != null)
            {
                foreach (TypedValue arg in rbArgs)
                {
                    if (arg.TypeCode == (int)LispDataType.Text)
                    {
                        args.Add(arg.Value.ToString());
                    }
                }
            }
            // With no text arguments nothing is drawn, and the input buffer, which may be null, is
            // returned unchanged.
            if (args.Count == 0)
            {
                return rbArgs;
            }
            StringTable Source = LispData.ParseParam(args);

            // The title-block record defaults to the first parsed record, so when no record
            // carries 图框内容 the first record still reaches the drawer.
            StringPair tilesContent = new StringPair();
            if (Source.Count() > 0)
            {
                tilesContent = Source[0];
            }

            StringTable colorDict = new StringTable();
            foreach (StringPair sp in Source)
            {
                if (sp.Keys.Contains("ACI色码值"))
                {
                    colorDict.Add(sp);
                }
                // This is checked separately from the colour test, so one record can be both a
                // colour entry and the title block. When several records carry 图框内容, the last one
                // wins.
                if (sp.Keys.Contains("图框内容"))
                {
                    tilesContent = sp;
                }
            }
            string COMPANY_CODE = "";
            try
            {
                // Comparisons with this value are exact string matches, so a code with leading
                // zeros or spaces, such as " 2", matches no branch and gets the base PreFix.
                COMPANY_CODE = CallLisp.GetCompanyCode();
                    PreFix prf;
                    if (COMPANY_CODE == "2")
                    {

                        prf = new PrivevikAllPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "9")
                    {
                        prf = new TalladexPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "12")
                    {
                        // Unlike its neighbours, this branch does not assign tilesContent.
                        prf = new DraranexPreFix();
                    }
                    else if (COMPANY_CODE == "13")
                    {
                        prf = new PrinemexPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "14")
                    {
                        prf = new RaldazoPreFix();
                        prf.tilesContent = tilesContent;

                    }
                    else if (COMPANY_CODE == "16")
                    {
                        prf = new BrabetorPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "18")
                    {
                        prf = new PelvolioPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "19")
                    {
                        prf = new DrabezaPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "20")
                    {
                        prf = new VelvitroPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "21")
                    {
                        prf = new ZenverelPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "22")
                    {
                        prf = new SolmeniaPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "23")
                    {
                        prf = new PelrinexPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "25"|| COMPANY_CODE == "43")
                    {
                        // Codes 25 and 43 share one drawing class.
                        prf = new AlvotroPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "26")
                    {
                        prf = new BelratiaPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "27")
                    {
                        prf = new CyderelPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "29")
                    {
                        prf = new PririrexPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "31")
                    {
                        prf = new IxnotixPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "32")
                    {
                        prf = new SeldanorPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "33")
                    {
                        prf = new TorbeliaPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "34")
                    {
                        prf = new BrarenixPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "35")
                    {
                        prf = new FenvotoPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "36")
                    {
                        prf = new QuadafenPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "39")
                    {
                        prf = new BelneviaPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "41")
                    {
                        prf = new LordevexPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "42")
                    {
                        prf = new TeltadorPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "44")
                    {
                        prf = new SolvitiaPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "46")
                    {
                        prf = new SelveraPreFix();
                        prf.tilesContent = tilesContent;
                    }
                    else if (COMPANY_CODE == "47")
                    {
                        prf = new MitaTo();
                        prf.tilesContent = tilesContent;
                    }
                    else
                    {
                        // Any other code gets the base PreFix, which receives no tilesContent.
                        prf = new PreFix();
                    }
                    // Both lists are read from the drawer before anything is drawn. If either is
                    // empty, the alert tells the user to assign workstations with the pgw command,
                    // and Draw is skipped.
                    List<string> workCodes = prf.workCodes;
                    List<string> wireworkCodes = prf.wireworkCodes;
                    if (workCodes.Count() == 0 || wireworkCodes.Count() == 0)
                    {
                        Application.ShowAlertDialog("全图“连接器”或者“电线”属性块没有工位信息,导出预装图之前请先用pgw命令指派工位！");
                    }
                    else
                    {
                        // colorDict and curys are set only on this path, just before Draw. Draw
                        // therefore sees the ACI色码值 records filtered above and the colour from
                        // CallLisp.GetColor.
                        prf.colorDict = colorDict;
                        string color=CallLisp.GetColor();
                        prf.curys=color;
                        prf.Draw();
                    }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // The same buffer is returned whether drawing succeeded, was skipped or threw.
            return rbArgs;
        }

        /// <summary>
        /// Draws with no work-code precondition and no current colour. Code 20 has its own class,
        /// and every other code uses AllPreFix.
        /// </summary>
        [LispFunction("wire:sharp-all-prefix")]
        public static ResultBuffer SharpAllPrefix(ResultBuffer rbArgs)
        {
            List<string> args = new List<string>();
            if (rbArgs != null)
            {
                foreach (TypedValue arg in rbArgs)
                {
                    if (arg.TypeCode == (int)LispDataType.Text)
                    {
                        args.Add(arg.Value.ToString());
                    }
                }
            }
            if (args.Count == 0)
            {
                return rbArgs;
            }
            StringTable Source = LispData.ParseParam(args);
            StringPair tilesContent = new StringPair();
            // Unlike SharpPrefix, this tests the first record's own pair count and never looks for
            // 图框内容. An empty first record therefore leaves tilesContent as a new empty StringPair.
            if (Source[0].Count() > 0)
            {
                tilesContent = Source[0];
            }
            StringTable colorDict = new StringTable();
            foreach (StringPair sp in Source)
            {
                if (sp.Keys.Contains("ACI色码值"))
                {
                    colorDict.Add(sp);
                }
            }
            string COMPANY_CODE = "";
            try
            {
                COMPANY_CODE = CallLisp.GetCompanyCode();
                    // Both branches set only tilesContent and colorDict before Draw.
                    if (COMPANY_CODE == "20")
                    {
                        VelvitroAllPreFix prf = new VelvitroAllPreFix();
                        prf.tilesContent = tilesContent;
                        prf.colorDict = colorDict;

                        prf.Draw();

                    }
                    else
                    {
                        AllPreFix prf = new AllPreFix();
                        prf.tilesContent = tilesContent;
                        prf.colorDict = colorDict;

                        prf.Draw();
                    }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);

            }

            return rbArgs;
        }

        /// <summary>
        /// Draws from a buffer that ParseResultBuffer turns into positional record lists. The first
        /// list supplies the title block, the second the colour table, and the third the records
        /// split into ljqtable and tsljqtable. Only codes 15, 17, 24 and 40 get dedicated classes.
        /// </summary>
        [LispFunction("wire:sharp-prefix-download")]//绘制下载的预装图
        public static ResultBuffer SharpPrefix_Download(ResultBuffer rbf)
        {
            List<List<Dictionary<string, string>>> allContents = new List<List<Dictionary<string, string>>>();

            StringTable sp_allContent_1 = new StringTable();
            StringPair sp_allContent_1_0 = new StringPair();

            StringTable sp_allContent_2 = new StringTable();

            StringTable sp_allContent_3 = new StringTable();

            StringTable ljqtable = new StringTable();
            StringTable tsljqtable = new StringTable();
            if (rbf != null)
            {
                // The outer list is read by position, so the order of lists in the incoming buffer
                // decides which one becomes the title block, the colour table and the split
                // records.
                allContents = LispData.ParseResultBuffer(rbf);
                if (allContents.Count() > 0)//只对图框有效
                {
                    if (allContents[0].Count() > 0)
                    {
                        sp_allContent_1 = new StringTable(allContents[0]);
                        if (sp_allContent_1.Count() > 0)
                        {
                            // Only the first title-block record is used, and later ones are
                            // ignored.
                            sp_allContent_1_0 = sp_allContent_1[0];
                        }
                    }
                    if (allContents[1].Count() > 0)
                    {
                        sp_allContent_2 = new StringTable(allContents[1]);

                    }
                    if (allContents[2].Count() > 0)
                    {
                        sp_allContent_3 = new StringTable(allContents[2]);
                        if (sp_allContent_3.Count() > 0)
                        {
                            foreach (StringPair sp in sp_allContent_3)
                            {
                                // Records with a 类型 key go to ljqtable and all others to
                                // tsljqtable, so each record in the third list lands in exactly
                                // one of the two.
                                if (sp.Keys.Contains("类型"))
                                {
                                    ljqtable.Add(sp);
                                }
                                else
                                {
                                    tsljqtable.Add(sp);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null buffer draws nothing and returns null.
                return rbf;
            }
            string CurrentCompanyCode = "";
            string curColor = "";
            string curyztx = "";
            
            try
            {
                CurrentCompanyCode = CallLisp.GetCompanyCode();
                curColor = CallLisp.GetColor();
                // The value from GetYuZhuangType reaches the drawer only on the Draw path below.
                curyztx = CallLisp.GetYuZhuangType();
                PreFix prf;
                if (CurrentCompanyCode == "15")
                {
                    prf = new MelnedexPreFix();
                    prf.tilesContent = sp_allContent_1_0;
                    prf.ljqtable = ljqtable;
                    // Code 15 is the only branch that receives tsljqtable.
                    prf.tsljqtable = tsljqtable;
                }
                else if (CurrentCompanyCode == "17")
                {
                    prf = new IxtetoPreFix();
                    prf.tilesContent = sp_allContent_1_0;
                    // Code 17 gets the whole third list unsplit, including records without 类型.
                    prf.ljqtable = sp_allContent_3;
                }
                else if (CurrentCompanyCode == "24")
                {
                    prf = new ObvobexPreFix();
                    prf.tilesContent = sp_allContent_1_0;
                    prf.ljqtable = ljqtable;
                }
                else if (CurrentCompanyCode == "40")
                {
                    prf = new PelnozaPreFix();
                    prf.tilesContent = sp_allContent_1_0;
                    prf.ljqtable = ljqtable;
                }
                else
                {
                    // The base PreFix gets nothing from the buffer except the colour table
                    // assigned before Draw.
                    prf = new PreFix();
                }
                List<string> workCodes = prf.workCodes;
                List<string> wireworkCodes = prf.wireworkCodes;
                if (workCodes.Count() == 0 || wireworkCodes.Count() == 0)
                {
                    Application.ShowAlertDialog("全图“连接器”或者“电线”属性块没有工位信息,导出预装图之前请先用pgw命令指派工位！");
                }
                else
                {
                    // The colour table here is the whole second list, not records filtered by the
                    // ACI色码值 key as in SharpPrefix.
                    prf.colorDict = sp_allContent_2;
                    prf.curys=curColor;
                    prf.curyztx=curyztx;

                    prf.Draw();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);

            }
            return rbf;
        }
    }

}
