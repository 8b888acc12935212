/*
 * Builds sheath-wire process cards from a selected wiring table, and through RaldazoSpinSheathMain
 * draws spin cards and sheath cards side by side. The main class's constructor asks the user to
 * pick the table and a start point. Its Draw then passes the same wire rows, title fields and
 * construct lists to a RaldazoSpinCards instance at the start point. It passes them again to a
 * RaldazoSheathCards instance 300 units to the right, which fills in construct numbers, groups the
 * wires and draws one RaldazoSheathCard per group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acad = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Wire
{
    public class RaldazoSheathCards : SheathCards
    {
        /// <summary>
        /// Rows looked up by their 线号 value to supply a 构成号 to wire rows in _merge_wire_construct.
        /// </summary>
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<String, String>>> spinConstruct { get; set; }
        protected override string _precheck()
        {
            var result = base._precheck();
            if (result != "")
                return result;
            return "";
        }
        /// <summary>
        /// Copies 构成号 from the first wireConstruct row whose 线号 equals the wire row's 线号. A row
        /// that already has 构成号 keeps its own value, and a row with no match is left unchanged.
        /// </summary>
        private void _merge_wire_construct()
        {
            IEnumerator<StringPair> wc = wireContent.GetEnumerator();
            while (wc.MoveNext())
            {
                String Code = wc.Current["线号"];
                StringPair find = wireConstruct.Find(p =>
                    p.Keys.Contains("线号") &&
                    p["线号"] == Code);
                if (find != null)
                    if (!(wc.Current.Keys.Contains("构成号")))
                        wc.Current.Add("构成号", find["构成号"]);
            }
        }
        public override void Draw()
        {
            // A non-empty message from the base check stops drawing before any construct merging
            // or grouping.
            var result = _precheck();
            if (result != "")
            {
                ed.WriteMessage("\n" + result);
                return;
            }
            _merge_wire_construct();
            SpinSheathWire sg = new SpinSheathWire();
            sg.wireContent = wireContent;
            sg.prefix = new string[] { "ht", "HT" }.ToList();
            sg.SpinSheathGroup();
            if (sg.wireGroups.Count < 1)
                return;
            // Cards are stacked downward, each 100 units below the one before; for example, the
            // third card's insert point is startPoint + (0, -200, 0).
            Point3d pt = startPoint + new Vector3d(0, 0, 0);
            // 页码 and 总页 are added only when missing, so a total set by the caller is kept. 页码 is
            // then overwritten for each card.
            if (!tilesContent.Keys.Contains("页码"))
                tilesContent.Add("页码", "");
            if (!tilesContent.Keys.Contains("总页"))
                tilesContent.Add("总页", sg.wireGroups.Count.ToString());
            int pn = 0;
            foreach (StringTable w in sg.wireGroups)
            {
                // pn is raised before the draw is tried, so a card that fails still uses up its
                // page number and the next card gets the following one.
                pn++;
                tilesContent["页码"] = pn.ToString();
                SheathCard card = new RaldazoSheathCard();
                card.SheathWire = w;
                card.tilesContent = tilesContent;
                (card as RaldazoSheathCard).spinConstruct = spinConstruct;
                card.wireInfo = new string[]{
                    "构成号","线号","颜色","线径","裁线长度",
                    "剥皮1","端子1","内刀高度1","内刀宽度1",
                    "外刀高度1","外刀宽度1","剥皮2","端子2",
                    "内刀高度2","内刀宽度2","外刀高度2","外刀宽度2"}.ToList();
                card.insertPoint = pt + new Vector3d(0, 0, 0);
                pt = pt + new Vector3d(0, -100, 0);
                try
                {
                    card.Draw();
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage("\n" + ex.Message);
                    continue;
                }
                // A card whose Draw threw is reported and left out of cards.
                cards.Add(card);
            }
        }
    }
    public class RaldazoSpinSheathMain
    {
        Acad.Document doc;
        Editor ed;
        public StringTable wireContent { get; set; }
        public StringTable wireConstruct { get; set; }
        public StringPair tilesContent { get; set; }
        public Point3d startPoint { get; set; }
        public List<List<KeyValuePair<String, String>>> spinConstruct { get; set; }
        private StringTable mergedWire { get; set; }

        public RaldazoSpinSheathMain()
        {
            doc = Acad.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

            tilesContent = new StringPair();

            // Any failure while picking the table surfaces as a plain exception with a fixed
            // message.
            try
            {
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new System.Exception("没有框选接线表");
            }
            wireConstruct = new StringTable();
            spinConstruct = new List<List<KeyValuePair<string, string>>>();

            // startPoint still holds its default origin at this step, so the user is asked for a
            // point; a cancelled prompt keeps the origin.
            if (startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult ptr = ed.GetPoint("\n请点选绘图起点:");
                if (ptr.Status != PromptStatus.OK)
                {
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                startPoint = ptr.Value;
            }
        }
        public void Draw()
        {
            mergedWire = new StringTable();

            SpinCards spc = new RaldazoSpinCards();
            spc.wireContent = wireContent;
            spc.tilesContent = tilesContent;
            spc.startPoint = startPoint;
            (spc as RaldazoSpinCards).spinConstruct = spinConstruct;
            (spc as RaldazoSpinCards).wireConstruct = wireConstruct;
            spc.Draw();
            SheathCards shc = new RaldazoSheathCards();
            shc.wireContent = wireContent;
            shc.tilesContent = tilesContent;
            shc.startPoint = startPoint + new Vector3d(300,0,0);
            (shc as RaldazoSheathCards).spinConstruct = spinConstruct;
            (shc as RaldazoSheathCards).wireConstruct = wireConstruct;
            shc.Draw();
        }
    }
}
