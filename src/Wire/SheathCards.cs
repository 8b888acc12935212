/*
 * Builds sheathed-wire cards in the active AutoCAD drawing from a wiring table. Draw runs
 * _precheck first, and any non-empty message is written to the editor and ends the run. Otherwise
 * a SpinSheathWire receives the wiring table, the prefixes and the drawing's source data, and each
 * group it returns becomes a SheathCard. Each card gets the title-block pairs, a fixed list of
 * exported columns and its own insertion point, then is drawn and kept in cards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json.Linq;  
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Base driver that groups sheathed wires and draws one card per group, stacking them downward.
    /// </summary>
    public class SheathCards
    {
        /// <summary>
        /// Set once in the constructor from the document active at that moment, so later messages
        /// go to that document's editor.
        /// </summary>
        protected Editor ed;
        public Fenbevia.StringTable wireContent { get; set; }  // 接线表内容
        public WireColor colorDict { get; set; }
        public Fenbevia.StringTable xxfxContent { get; set; }
        public Fenbevia.StringTable dwgterminalData { get; set; }  // 从图纸上检索的端子数据
        public Fenbevia.StringTable dwgfssData { get; set; } // 从图纸上检索的防水栓数据
        public Fenbevia.StringPair tilesContent { get; set; }  // 图签信息
        public Fenbevia.StringTable sourceContent { get; set; }  // 整张图的数据源
        /// <summary>
        /// Draw only appends to this list, so calling Draw twice keeps the first set of cards as
        /// well.
        /// </summary>
        public List<SheathCard> cards { get; set; }  // 所有护套卡片

        /// <summary>
        /// Left unset, this is the origin, so the first card is placed at (0,0,0).
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Point3d startPoint { get; set; }  // 生成护套卡片的起始坐标

        /// <summary>
        /// colorDict and sourceContent are not created here and stay null until a caller assigns
        /// them.
        /// </summary>
        public SheathCards()
        {
            this.wireContent = new Fenbevia.StringTable();
            this.xxfxContent = new Fenbevia.StringTable();
            this.dwgterminalData = new StringTable();
            this.dwgfssData = new StringTable();
            this.tilesContent = new StringPair();
            this.cards = new List<SheathCard>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            this.ed = doc.Editor;
        }

        /// <summary>
        /// An empty string means the checks passed; overrides can add checks, and any other text
        /// stops Draw.
        /// </summary>
        protected virtual string _precheck()
        {
            if (this.wireContent == null || wireContent.Count == 0)
            {
                return "接线表内无内容";
            }
            return "";
        }

        /// <summary>
        /// Groups with an empty wiring table are reported and skipped.
        /// </summary>
        public virtual void Draw()
        {
            string mseg = this._precheck();
            if (mseg != "")
            {
                this.ed.WriteMessage("\n" + mseg);
                return;
            }
            SpinSheathWire spinSheathWire = new SpinSheathWire();
            spinSheathWire.wireContent = this.wireContent;
            spinSheathWire.prefix = new string[] { "ht", "HT" }.ToList();
            spinSheathWire.sourceContent = this.sourceContent;
            // Prefix "ht"/"HT" selects which wire numbers form sheathed groups.
            spinSheathWire.SpinSheathGroup();
            // With no groups, Draw returns without a message and cards is unchanged.
            if (spinSheathWire.wireGroups.Count < 1)
            {
                return;
            }


            // With startPoint (10,50,0), cards land at y=50, -50, -150 and so on.
            Autodesk.AutoCAD.Geometry.Point3d insertPoint = this.startPoint + new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 0);
            // An exception from any card ends the loop; cards drawn before it stay in cards, and
            // the error goes to a dialog instead of the editor.
            try
            {
                foreach (StringTable sw in spinSheathWire.wireGroups)
                {
                    SheathCard sheathCard = new SheathCard();
                    sheathCard.SheathWire = sw;
                    sheathCard.tilesContent = this.tilesContent;
                    // A new list is built for each card, so one card changing its columns cannot
                    // affect another.
                    sheathCard.wireInfo = new string[] { "构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内刀高度1", "内刀高度2",  "剥皮2", "端子2" }.ToList();//导出线信息
                    sheathCard.insertPoint = insertPoint + new Vector3d(0, 0, 0);
                    // Each next card is placed 100 units below the previous one.
                    insertPoint = insertPoint + new Autodesk.AutoCAD.Geometry.Vector3d(0, -100, 0);
                    sheathCard.Draw();
                    this.cards.Add(sheathCard);
                }

            }
            catch (System.Exception videException)
            {
                MessageBox.Show("应用程序发生异常:" + videException.Message);
            }
        }


        /// <summary>
        /// Does nothing in this class; subclasses can override it.
        /// </summary>
        public virtual void Pack() // 把卡片程序包
        {
        }

       
    }
}
