/*
 * Turns the wire table into a processing card and a crimping card for each sheathed-cable group,
 * then packs each kind into numbered, framed pages. Draw groups wireContent with SpinSheathWire,
 * and for every group creates two TalvolorSheathCard objects that share the group's wires and the
 * lookup tables, draws them and keeps them in cards1 and cards2. Pack must run after Draw: it
 * hands the entities of those cards to PackOperating, which fills EntityPack pages one below
 * another and numbers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Cable 加工/压着 工艺卡片组
    /// </summary>
    public class TalvolorSheathCards : SheathCards
    {
        /// <summary>
        /// Processing cards (Draw1) and crimping cards (Draw2), added in group order.
        /// </summary>
        public List<SheathCard> cards1 { get; set; }
        public List<SheathCard> cards2 { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TalvolorSheathCards()
        {
            cards1 = new List<SheathCard>();
            cards2 = new List<SheathCard>();
        }

        /// <summary>
        /// 预检查函数
        /// </summary>
        protected override string _precheck()
        {
            // No checks beyond the base class; any non-empty message stops drawing.
            string result = base._precheck();
            if (result != "")
            {
                return result;
            }
            return "";
        }

        /// <summary>
        /// 绘制函数
        /// </summary>
        public override void Draw()
        {
            //预检查
            string check = _precheck();
            // A failed pre-check is written to the command line, and drawing stops.
            if (check != "")
            {
                ed.WriteMessage("\n" + check);
                return;
            }
            // Wires are grouped by SpinSheathWire with the prefixes 'ht' and 'HT', and each
            // resulting table becomes one pair of cards.
            SpinSheathWire sw = new SpinSheathWire();
            sw.wireContent = wireContent;
            sw.prefix = new string[] { "ht", "HT" }.ToList();
            sw.SpinSheathGroup();

            // An exception from any card, such as an empty group, ends the loop with a message
            // box; cards drawn before it stay in cards1 and cards2.
            try
            {
                foreach (StringTable wp in sw.wireGroups)
                {
                    // card1 and card2 get the same wire table and lookup tables, plus the
                    // eight-key base list by whose positions _get_wire_info reads each wire's
                    // values.
                    SheathCard card1 = new TalvolorSheathCard();
                    card1.SheathWire = wp;
                    card1.tilesContent = tilesContent;
                    ((TalvolorSheathCard)card1).dwgterminalData = dwgterminalData;
                    ((TalvolorSheathCard)card1).sourceContent = sourceContent;
                    ((TalvolorSheathCard)card1).xxfxContent = xxfxContent;
                    ((TalvolorSheathCard)card1).wireInfo = new string[] { "线号", "外被剥皮1", "端子1", "位置1", "外被剥皮2", "端子2", "位置2", "颜色" }.ToList();
                    Point3d pt1 = startPoint + new Vector3d(0, 0, 0);
                    // Processing cards are inserted at startPoint and crimping cards 400 units to
                    // the right; every group uses these same two points.
                    card1.insertPoint = pt1 + new Vector3d(0, 0, 0);
                    pt1 = pt1 - new Vector3d(0, 100, 0);
                    ((TalvolorSheathCard)card1).Draw1();
                    cards1.Add(card1);

                    SheathCard card2 = new TalvolorSheathCard();
                    card2.SheathWire = wp;
                    card2.tilesContent = tilesContent;
                    ((TalvolorSheathCard)card2).dwgterminalData = dwgterminalData;
                    ((TalvolorSheathCard)card2).sourceContent = sourceContent;
                    ((TalvolorSheathCard)card2).xxfxContent = xxfxContent;
                    ((TalvolorSheathCard)card2).wireInfo = new string[] { "线号", "外被剥皮1", "端子1", "位置1", "外被剥皮2", "端子2", "位置2", "颜色" }.ToList();
                    Point3d pt2 = startPoint + new Vector3d(0, 0, 0);
                    card2.insertPoint = pt2 + new Vector3d(400, 0, 0);
                    pt2 = pt2 - new Vector3d(0, 100, 0);
                    ((TalvolorSheathCard)card2).Draw2();
                    cards2.Add(card2);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        /// <summary>
        /// 打包函数
        /// </summary>
        public override void Pack()
        {
            //配置插入点中 X值
            Point3d insertPoint1 = startPoint;
            //实例化插入点
            Point3d insert1 = new Point3d(insertPoint1.X + 230, startPoint.Y, startPoint.Z);
            // Pages are placed to the right of startPoint: processing pages 230 units over and
            // crimping pages 460; with startPoint (0,0), they start at (230,0) and (460,0). Empty
            // card lists are not packed.
            if (cards1.Count() > 0)
            {
                PackOperating(cards1, "Cable加工工艺卡外", insert1);
            }

            //配置插入点中 X值
            Point3d insertPoint2 = insert1;
            //实例化插入点
            Point3d insert2 = new Point3d(insertPoint2.X + 230, startPoint.Y, startPoint.Z);
            if (cards2.Count() > 0)
            {
                PackOperating(cards2, "Cable压着工艺卡外", insert2);
            }
        }

        /// <summary>
        /// 打包操作
        /// </summary>
        /// <param name="cards">需要被打包的卡片组</param>
        /// <param name="name">外框中的块名</param>
        /// <param name="insert">外框的插入点</param>
        public void PackOperating(List<SheathCard> cards, string name, Point3d insert)
        {
            // Each card contributes its inserted entities as one group to pack.
            List<List<ObjectId>> list = new List<List<ObjectId>>();
            foreach (SheathCard sheath in cards)
            {
                list.Add(sheath.entitys);
            }
            StringPair outFrame;
            // With title data, the frame takes all of its fields except block name and insertion
            // values, then gets the given block name; otherwise the frame has only the block name.
            if (tilesContent != null)
            {
                outFrame = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", name);
            }
            else
            {
                outFrame = new StringPair(new string[] { "块名" }, new string[] { name });
            }
            int page = 0;
            List<EntityPack> list1 = new List<EntityPack>();
            Point3d ptt = new Point3d(insert.X, insert.Y, insert.Z);
            // The loop ends only when list is empty or Pack fails; each new page sits 230 units
            // below the previous one, e.g. at Y 0, -230, -460.
            while (list.Count > 0)
            {
                EntityPack ep = new EntityPack();
                ep.outFrame = outFrame;
                ep.minShift = new Point2d(5.9, -260.7);
                ep.maxShift = new Point2d(203.4, -17.2);
                ep.insertPoint = new Point2d(ptt.X, ptt.Y);
                // On failure an alert is shown and packing stops, but pages already filled are
                // still numbered.
                if (!ep.Pack(list))
                {
                    Application.ShowAlertDialog("当前护套线超出护套线/Cable压着工艺卡外框，请核查！");
                    break;
                }
                list1.Add(ep);
                ptt = ptt - new Vector3d(0, 230, 0);
            }

            // Pages are numbered from 1, and each page gets the total page count.
            for (page = 0; page < list1.Count(); page++)
            {
                list1[page].SetPage(1 + page);
                list1[page].TotalPage(list1.Count());
            }
        }
    }
}
