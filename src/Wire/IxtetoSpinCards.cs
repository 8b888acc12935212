/*
 * Draws the twisted-wire cards for a whole wire table. Draw runs the precheck, copies construct
 * numbers into the wire rows, and has SpinSheathWire split wireContent into groups using the jx/JX
 * prefixes. It then draws one IxtetoSpinCard per group, each 100 units below the previous one.
 * Pack places the cards' entity lists into outer frames page by page, 300 units apart, and numbers
 * the pages. Draw must run before Pack, because Pack reads the cards list that Draw fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace Wire
{
    public class IxtetoSpinCards : SpinCards
    {
        /// <summary>
        /// Rows keyed by 线号 whose 构成号 _merge_wire_construct copies into the wire rows.
        /// </summary>
        public Fenbevia.StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public WireColor colorDict { get; set; }

        protected override string _precheck() 
        {
            // Passes the base check's message through; an empty string means the checks passed.
            string retStr = base._precheck();
            if (retStr != "")
                return retStr;
            return "";
        }
        //得到每一根电线的构成号，方便在下面的流程中分组
        private void _merge_wire_construct()
        {
            // Rows are updated in place through the enumerator's Current, so no new table is
            // built.
            var wires = wireContent.GetEnumerator();
            StringPair findLine;
            while (wires.MoveNext())
            {
                // Every wire row is expected to have 线号, and the first wireConstruct row with the
                // same 线号 supplies the value.
                string Code = wires.Current["线号"];
                findLine = wireConstruct.Find((p) => p.Keys.Contains("线号") && p["线号"] == Code);
                // A row that already has 构成号 keeps it.
                if(findLine!=null && !wires.Current.Keys.Contains("构成号"))
                {
                    wires.Current.Add("构成号", findLine["构成号"]);
                }
            }
        }
        public override void Draw()
        {
            string checkStr = _precheck();
            if (checkStr != "")
            {
                // A failed precheck is reported and drawing stops.
                ed.WriteMessage("\n" + checkStr);
                return;
            }
            #region 得到每个绞线的电线的序号
            _merge_wire_construct();
            #endregion
            #region 按线号前缀分组绞线组和护套线组
            SpinSheathWire spinsheath = new SpinSheathWire();
            //传入绞线表格
            spinsheath.wireContent = wireContent;
            List<string> prefixes = new List<string>{"jx", "JX" };
            // Both letter cases of the prefix are handed to SpinSheathGroup.
            spinsheath.prefix = prefixes;
            spinsheath.SpinSheathGroup();
            #endregion
            #region 绘制绞线组工艺卡
            Point3d cardInsert = startPoint+new Vector3d(0, 0, 0);
            try
            {
                foreach (StringTable spinWire in spinsheath.wireGroups)
                {
                    // Each card shares this object's spinConstruct, colorDict, dwgterminalData and
                    // tilesContent. The wireInfo list set below is replaced inside the card's
                    // _get_wire_info.
                    SpinCard card = new IxtetoSpinCard() { spinWire = spinWire };
                    card.tilesContent = tilesContent;
                    ((IxtetoSpinCard)card).spinConstruct = spinConstruct;
                    ((IxtetoSpinCard)card).colorDict = colorDict;
                    card.dwgterminalData = dwgterminalData;
                    card.wireInfo= new List<string> 
                        {
                            "线号", "端子1", "端子2",
                            "颜色1", "颜色2", "构成号"
                        };
                    card.insertPoint= cardInsert + new Vector3d(0, 0, 0);
                    // Cards stack downward: the first at startPoint, the next 100 lower in Y, and
                    // so on.
                    cardInsert = cardInsert + new Vector3d(0, -100, 0);
                    card.Draw();
                    cards.Add(card);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an empty group rejected by IxtetoSpinCard.Draw, ends the
                // loop. Cards drawn before it stay in cards for Pack.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
            #endregion
        }
        public override void Pack()
        {
            //放到图框指定区域
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (SpinCard card in cards)
            {
                entitys.Add(card.entitys);
            }
            StringPair outFrame ;
            if (tilesContent != null)
            {
                // The outer frame reuses the title attributes but drops the insertion offsets and
                // always names the 绞线工艺卡外 block.
                outFrame = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名","绞线工艺卡外");
            }
            else
            {
                outFrame = new StringPair(new string[] { "块名" }, new string[] { "绞线工艺卡外" });
            }
            int page = 0;
            List<EntityPack> packs = new List<EntityPack>();
            Point3d insertPoint = new Point3d(this.startPoint.X,startPoint.Y,startPoint.Z);
            // Each pass fills one page. The loop ends only when entitys is empty, so it relies on
            // pack.Pack taking the lists it places out of entitys, or on the failure branch.
            while(entitys.Count>0)
            {
                page = page + 1;
                EntityPack pack = new EntityPack()
                {
                    outFrame = outFrame,
                    minShift = new Point2d(30, -289.7),
                    maxShift = new Point2d(210,-59.7),
                    insertPoint = new Point2d(insertPoint.X,insertPoint.Y)
                };
                if (!pack.Pack(entitys))
                {
                    // When a page cannot take what remains, the user is alerted and packing stops.
                    // Pages already filled are still numbered below.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                packs.Add(pack);
                // Each following page is placed 300 units lower.
                insertPoint = insertPoint - new Vector3d(0, 300, 0);
            }
            for (int i = 0; i < packs.Count; i++)
            {
                // Pages are numbered from 1 and each one is given the final count, so numbering
                // waits until all pages exist.
                packs[i].SetPage(i+1);
                packs[i].TotalPage(packs.Count);
            }
        }
    }
}
