/*
 * Exposes the LISP function wire:sharp-dlz, which turns its LISP arguments into key/value pairs
 * and sorts them into colour, frame-content and in-house colour/code tables. It then picks a
 * ShortGroupBase subclass by the code from CallLisp.GetCompanyCode and attaches only the tables
 * that branch assigns. Finally it runs ProcessShortCut followed by Pack. Exceptions raised from
 * the company lookup onwards are shown in a message box instead of being passed to the LISP
 * caller.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.EditorInput;

using System.Windows.Forms;


namespace Wire
{
    public class DrawShortGroup
    {
        [LispFunction("wire:sharp-dlz")]
        public static ResultBuffer LispDrawShortGroups(ResultBuffer resbuff)
        {
            // Parsing sits outside the try block, so a failure here propagates to the LISP caller
            // rather than reaching the message box.
            StringTable Arguments = LispData.ParseParam(resbuff);
           

			// Fallback frame content is the first pair, or an empty pair when no arguments
			// arrived. The loop replaces it with any pair that carries the 图框内容 key, and the last
			// such pair wins.
			StringPair sp2 = new StringPair();
			if (Arguments.Count() > 0)
				sp2 = Arguments[0];

			// curys1 takes pairs with the ACI色码值 key, curys2 those with a non-empty 社内线色 value,
			// and curys3 those with a non-empty 社内编码 value. The checks are independent, so one
			// pair can land in several tables.
			StringTable curys1 = new StringTable();
			StringTable curys2 = new StringTable();
			StringTable curys3 = new StringTable();
			foreach (StringPair a in Arguments)
			{
				if (a.Keys.Contains("ACI色码值"))
				{
					curys1.Add(a);
				}
				if (a.Keys.Contains("图框内容"))
				{
                    sp2 = a;
				}
				if (a.Keys.Contains("社内线色") && a["社内线色"] != "")
				{
					curys2.Add(a);
				}
				if (a.Keys.Contains("社内编码") && a["社内编码"] != "")
				{
					curys3.Add(a);
				}
			}

            try
            {                
                // The code is compared exactly against string literals below, so any other form,
                // such as one with spaces, matches no branch and falls to the plain
                // ShortGroupBase.
                string companyCode = CallLisp.GetCompanyCode();//添加了单位代码
                string curys = CallLisp.GetColor();
                ShortGroupBase shortGroupBase;
                if (companyCode == "9")
                {
                    shortGroupBase = new ShortGroupBaseTalladex();
                    // colorDict is assigned only when colour pairs arrived; with none, the
                    // subclass keeps its starting colorDict. Every company branch repeats this
                    // guard.
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseTalladex)shortGroupBase).colorDict = wireColor;
                    }
                }
                else if (companyCode == "32")
                {
                    shortGroupBase = new ShortGroupBaseSeldanor();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseSeldanor)shortGroupBase).colorDict = wireColor;
                    }
                }
                else if (companyCode == "36")
                {
                    // This branch and those for 38, 39, 42 and 44 also receive the frame-content
                    // pair and the GetColor result; the other branches do not.
                    shortGroupBase = new ShortGroupBaseQuadafen();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseQuadafen)shortGroupBase).colorDict = wireColor;
                    }
                    ((ShortGroupBaseQuadafen)shortGroupBase).tilesContent = sp2;
                    ((ShortGroupBaseQuadafen)shortGroupBase).curys = curys;

                }
                else if(companyCode == "37")
                {
                    shortGroupBase = new ShortGroupBaseTalvolor();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseTalvolor)shortGroupBase).colorDict = wireColor;
                    }
                }
                else if (companyCode == "38")//添加了sp2、curys属性
                {
                    shortGroupBase = new ShortGroupBaseEldevo();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseEldevo)shortGroupBase).colorDict = wireColor;
                    }
					// Only the 38 branch takes the in-house colour and code tables, and each is
					// set only when non-empty.
					if (curys2.Count != 0)
					{
						((ShortGroupBaseEldevo)shortGroupBase).colorchange = curys2;
					}
					if (curys3.Count != 0)
					{
						((ShortGroupBaseEldevo)shortGroupBase).gfbmchange = curys3;
					}
					((ShortGroupBaseEldevo)shortGroupBase).tilesContent = sp2;
					((ShortGroupBaseEldevo)shortGroupBase).curys = curys;
				}
				else if (companyCode == "39")//添加了sp2、curys属性
                {
                    shortGroupBase = new ShortGroupBaseBelnevia();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseBelnevia)shortGroupBase).colorDict = wireColor;
                    }
                    
                    ((ShortGroupBaseBelnevia)shortGroupBase).tilesContent= sp2;
                    ((ShortGroupBaseBelnevia)shortGroupBase).curys= curys;
                }
                else if (companyCode == "42")//添加了sp2、curys属性
                {
                    shortGroupBase = new ShortGroupBaseTeltador();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseTeltador)shortGroupBase).colorDict = wireColor;
                    }
                    
                    ((ShortGroupBaseTeltador)shortGroupBase).tilesContent=sp2;
                    ((ShortGroupBaseTeltador)shortGroupBase).curys=curys;
                }
                else if (companyCode == "2" || companyCode == "7" || companyCode == "10" || companyCode == "13"
                    || companyCode == "11" || companyCode == "19" || companyCode == "20" || companyCode == "22" ||
                    companyCode == "25" || companyCode == "26" || companyCode == "35" || companyCode == "40" || companyCode == "41"
                    || companyCode == "43" || companyCode== "47")
                {
                    // Fifteen codes share this subclass, which receives at most the colour table.
                    shortGroupBase = new ShortGroupBaseSolmenia();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseSolmenia)shortGroupBase).colorDict = wireColor;
                    }                 
                }
                else if (companyCode == "44")//添加了sp2、curys属性
                {
                    shortGroupBase = new ShortGroupBaseSolvitia();
                    if (curys1.Count != 0)
                    {
                        WireColor wireColor = new WireColor(curys1);
                        ((ShortGroupBaseSolvitia)shortGroupBase).colorDict = wireColor;
                    }
                    
                    ((ShortGroupBaseSolvitia)shortGroupBase).tilesContent = sp2;
                    ((ShortGroupBaseSolvitia)shortGroupBase).curys = curys;
                }
                else
                {
                    // Unlisted codes get the base class with none of the parsed tables attached.
                    shortGroupBase = new ShortGroupBase();
                }
                // All configuration above must be done before this call, since this is where the
                // object is first used; ProcessShortCut always precedes Pack.
                shortGroupBase.ProcessShortCut();
                shortGroupBase.Pack();

            }
            catch (System.Exception ex)
            {
                // The error is only displayed and execution continues to the return, so the LISP
                // side gets no signal of the failure.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
            // The same buffer object that came in is returned, both on success and after a caught
            // exception.
            return resbuff;
        }
        
    }
}
