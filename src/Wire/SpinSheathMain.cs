/*
 * Exposes one AutoLISP function that parses its arguments into rows, sorts the rows into tables by
 * the keys they carry, and hands them to a drawing class chosen by the company code read from
 * LISP. The first row becomes tilesContent for whichever drawer runs, while the other tables go
 * only to the codes that take them. Every failure, including an empty argument list, ends in a
 * message box rather than reaching LISP.
 */
using System;
using System.Linq;

using System.Windows.Forms;

using Fenbevia;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class SpinSheathMain
    {
        /// <summary>
        /// The attribute registers the method under the LISP name wire:sharp-gykjh, so it runs when
        /// a LISP program calls that name.
        /// </summary>
        [LispFunction("wire:sharp-gykjh")]
        public static ResultBuffer LispDrawShortCuts(ResultBuffer resbuf)
        {
            try
            {
                // Each row is a StringPair keyed by name; the filters below test keys
                // independently, so one row can land in several tables.
                StringTable lispData = LispData.ParseParam(resbuf);
                StringPair tilesContent = new StringPair();
                // The throw lands in the catch at the end, so the user sees this text and LISP
                // still gets its arguments back.
                if (lispData.Count == 0)
                    throw new System.Exception("没有向导出绞线，护套线工艺卡的lisp函数传入有效的参数，退出！");
                else
                    tilesContent = lispData[0];
                // Rows carrying "ACI色码值"; each drawer given a colorDict gets a new WireColor built
                // from these rows.
                StringTable wireColor = new StringTable();
                foreach (StringPair wire in lispData)
                {
                    if (wire.Keys.Contains("ACI色码值"))
                        wireColor.Add(wire);
                }
                // Rows with "品番"; only the code "34" drawer receives them, as stpp.
                StringTable wireContent = new StringTable();
                foreach (StringPair wire in lispData)
                {
                    if (wire.Keys.Contains("品番"))
                        wireContent.Add(wire);
                }
                // Rows whose "数据来源" equals "接线表"; only the code "41" drawer receives them, as
                // wireContent.
                StringTable goldenWire = new StringTable();
                foreach (StringPair wire in lispData)
                {
                    if (wire.Keys.Contains("数据来源") && wire["数据来源"] == "接线表")
                        goldenWire.Add(wire);
                }
                // Rows that have all three of "客户", "正公差" and "负公差"; only the code "37" drawer
                // receives them.
                StringTable wcpgcTable = new StringTable();
                foreach (StringPair key in lispData)
                {
                    if (key.Keys.Contains("客户") && key.Keys.Contains("正公差") && key.Keys.Contains("负公差"))
                        wcpgcTable.Add(key);
                }
                string companyCode = "";
                string colorCurveStr = "";
                // Both values are read from LISP on every call, though only the "36", "39" and
                // "40" drawers receive the color string, as curys.
                companyCode = CallLisp.GetCompanyCode();
                colorCurveStr = CallLisp.GetColor();

                // Code "10" is tested by its own if, and the else-if chain begins at "11"; the
                // codes are distinct, so at most one drawer runs, and a code matching none draws
                // nothing and shows no message.
                if (companyCode == "10")
                {
                    // This drawer and those for "11", "14" and "16" receive only tilesContent
                    // before Draw.
                    ZalvevanSpinSheathMain zalvevan = new ZalvevanSpinSheathMain();
                    zalvevan.tilesContent = tilesContent;
                    zalvevan.Draw();
                }
                if (companyCode == "11")
                {
                    ZentadorSpinSheathMain zentador = new ZentadorSpinSheathMain();
                    zentador.tilesContent = tilesContent;
                    zentador.Draw();
                }
                else if (companyCode == "13")
                {
                    PrinemexSpinSheathMain prinemex = new PrinemexSpinSheathMain();
                    prinemex.tilesContent = tilesContent;
                    prinemex.colorDict = new WireColor(wireColor);
                    prinemex.Draw();
                }
                else if (companyCode == "14")
                {
                    RaldazoSpinSheathMain raldazo = new RaldazoSpinSheathMain();
                    raldazo.tilesContent = tilesContent;
                    raldazo.Draw();
                }
                else if (companyCode == "16")
                {
                    BrabetorSpinSheathMain brabetor = new BrabetorSpinSheathMain();
                    brabetor.tilesContent = tilesContent;
                    brabetor.Draw();
                }
                else if (companyCode == "17")
                {
                    IxtetoSpinSheathMain ixteto = new IxtetoSpinSheathMain();
                    ixteto.tilesContent = tilesContent;
                    ixteto.colorDict = new WireColor(wireColor);
                    ixteto.Draw();
                }
                else if (companyCode == "18")
                {
                    PelvolioSpinSheathMain pelvolio = new PelvolioSpinSheathMain();
                    pelvolio.tilesContent = tilesContent;
                    pelvolio.colorDict = new WireColor(wireColor);
                    pelvolio.Draw();
                }
                else if (companyCode == "19")
                {
                    DrabezaSpinSheathMain drabeza = new DrabezaSpinSheathMain();
                    drabeza.tilesContent = tilesContent;
                    drabeza.colorDict = new WireColor(wireColor);
                    drabeza.Draw();
                }
                else if (companyCode == "20")
                {
                    VelvitroSpinSheathMain velvitro = new VelvitroSpinSheathMain();
                    velvitro.tilesContent = tilesContent;
                    velvitro.colorDict = new WireColor(wireColor);
                    velvitro.Draw();
                }
                else if (companyCode == "22")
                {
                    SolmeniaSpinSheathMain solmenia = new SolmeniaSpinSheathMain();
                    solmenia.tilesContent = tilesContent;
                    solmenia.colorDict = new WireColor(wireColor);
                    solmenia.Draw();
                }
                else if (companyCode == "23")
                {
                    PelrinexSpinSheathMain pelrinex = new PelrinexSpinSheathMain();
                    pelrinex.tilesContent = tilesContent;
                    pelrinex.colorDict = new WireColor(wireColor);
                    pelrinex.Draw();
                }
                else if (companyCode == "29")
                {
                    PririrexSpinSheathMain pririrex = new PririrexSpinSheathMain();
                    pririrex.tilesContent = tilesContent;
                    pririrex.colorDict = new WireColor(wireColor);
                    pririrex.Draw();
                }
                else if (companyCode == "31")
                {
                    // Only this branch collects rows with "线号"; when there are none, the drawer's
                    // wireContent is not assigned.
                    StringTable wire_cl = new StringTable();
                    foreach (StringPair p in lispData)
                    {
                        if (p.Keys.Contains("线号"))
                            wire_cl.Add(p);
                    }
                    IxnotixSpinSheathMain ixnotix = new IxnotixSpinSheathMain();
                    if (wire_cl.Count() > 0) ixnotix.wireContent = wire_cl;
                    ixnotix.tilesContent = tilesContent;
                    if (tilesContent.Keys.Contains("起始点X") && tilesContent["起始点X"] != "" && tilesContent.Keys.Contains("起始点Y") && tilesContent["起始点Y"] != "" )
                        ixnotix.startPoint = new Point3d(Convert.ToDouble(tilesContent["起始点X"]), Convert.ToDouble(tilesContent["起始点Y"]),0);
                    ixnotix.colorDict = new WireColor(wireColor);
                    ixnotix.Draw();
                }
                else if (companyCode == "32")
                {
                    SeldanorSpinSheathMain seldanor = new SeldanorSpinSheathMain();
                    seldanor.tilesContent = tilesContent;
                    seldanor.colorDict = new WireColor(wireColor);
                    seldanor.Draw();
                }
                else if (companyCode == "33")
                {
                    TorbeliaSpinSheathMain torbelia = new TorbeliaSpinSheathMain();
                    torbelia.tilesContent = tilesContent;
                    torbelia.colorDict = new WireColor(wireColor);
                    torbelia.Draw();
                }
                else if (companyCode == "34")
                {
                    BrarenixSpinSheathMain brarenix = new BrarenixSpinSheathMain();
                    brarenix.tilesContent = tilesContent;
                    brarenix.colorDict = new WireColor(wireColor);
                    // stpp gets the "品番" rows gathered above, in input order.
                    brarenix.stpp = wireContent;
                    brarenix.Draw();
                }
                else if (companyCode == "36")
                {
                    QuadafenSpinSheathMain quadafen = new QuadafenSpinSheathMain();
                    quadafen.tilesContent = tilesContent;
                    quadafen.colorDict = new WireColor(wireColor);
                    quadafen.curys = colorCurveStr;
                    quadafen.Draw();
                }
                else if (companyCode == "37")
                {
                    TalvolorSpinSheathMain talvolor = new TalvolorSpinSheathMain();
                    talvolor.tilesContent = tilesContent;
                    talvolor.colorDict = new WireColor(wireColor);
                    // wcpgcContent gets the rows with customer and tolerance keys gathered above.
                    talvolor.wcpgcContent = wcpgcTable;
                    talvolor.Draw();
                }
                else if (companyCode == "39")
                {
                    BelneviaSpinSheathMain belnevia = new BelneviaSpinSheathMain();
                    belnevia.tilesContent = tilesContent;
                    belnevia.colorDict = new WireColor(wireColor);
                    belnevia.curys = colorCurveStr;
                    belnevia.Draw();
                }
                else if (companyCode == "40")
                {
                    PelnozaSpinSheathMain pelnoza = new PelnozaSpinSheathMain();
                    pelnoza.tilesContent = tilesContent;
                    pelnoza.colorDict = new WireColor(wireColor);
                    pelnoza.curys = colorCurveStr;
                    pelnoza.Draw();
                }
                else if (companyCode == "41")
                {
                    LordevexSpinSheathMain lordevex = new LordevexSpinSheathMain();
                    lordevex.tilesContent = tilesContent;
                    lordevex.colorDict = new WireColor(wireColor);
                    lordevex.wireContent = goldenWire;
                    lordevex.Draw();
                }
                else if (companyCode == "43")
                {
                    WelnomexSpinSheathMain welnomex = new WelnomexSpinSheathMain();
                    welnomex.tilesContent = tilesContent;
                    // Same start-point rule as the code "31" branch: both coordinates must be
                    // present and non-empty, otherwise startPoint is left unset.
                    if (tilesContent.Keys.Contains("起始点X") && tilesContent["起始点X"] != "" && tilesContent.Keys.Contains("起始点Y") && tilesContent["起始点Y"] != "" )
                        welnomex.startPoint = new Point3d(Convert.ToDouble(tilesContent["起始点X"]), Convert.ToDouble(tilesContent["起始点Y"]),0);
                    welnomex.colorDict = new WireColor(wireColor);
                    welnomex.Draw();
                }
            }
            catch (System.Exception ex)
            {
                // Shows the message of a failure from parsing, the LISP lookups, building a
                // WireColor or any drawer's Draw.
                MessageBox.Show(ex.Message);
            }
            // The input buffer is returned as received, whether drawing succeeded or failed.
            return resbuf;
        }
    }
}
