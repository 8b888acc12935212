/*
 * Draws every sheathed-wire group as its own IxnotixSheathCard and then frames the results into
 * pages. Draw groups wireContent by the ht/HT wire-number prefix and fills the shared title-block
 * page fields. It draws one card per group, stacked 300 units downward from startPoint. Pack must
 * run afterwards, because it reads the cards list that Draw fills; it places frames 320 units
 * apart and numbers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Drawing;
using System.Windows.Forms;
using Point = Autodesk.AutoCAD.Geometry.Point3d;

namespace Wire
{
    // 群组护套卡集类,负责绘制组内所有电线
    public class IxnotixSheathCards : SheathCards
    {
        /// <summary>
        /// Adds no checks of its own; any non-empty message from the base check is passed straight
        /// through.
        /// </summary>
        protected override string _precheck()
        {
            string baseString = base._precheck();
            if (baseString != "") { return baseString; }
            return "";
        }

        /// <summary>
        /// A failing precheck is only echoed to the command line, and drawing still goes ahead.
        /// </summary>
        public override void Draw()
        {
            // 前置检查
            string preCheck = this._precheck(); if (preCheck != "") { ed.WriteMessage("\n" + preCheck); }
            //生成护套线组表
            SpinSheathWire spinsheathWire = new SpinSheathWire();
            spinsheathWire.wireContent = this.wireContent;
            // Only wires whose numbers carry the ht or HT prefix are grouped, and each resulting
            // group becomes one card and one page number.
            spinsheathWire.prefix = new List<string> { "ht", "HT" }; spinsheathWire.SpinSheathGroup();
            // 绘制组位置移动
            Point pointShift = startPoint + new Vector3d(0, 0, 0);
            //绘制前调整标题栏内容
            if (!this.tilesContent.Keys.Contains("页码"))
            { this.tilesContent.Add("页码", ""); }
            // Existing page fields are kept; otherwise total pages defaults to the group count,
            // e.g. 3 groups give 总页 = 3.
            if (!this.tilesContent.Keys.Contains("总页"))
            { this.tilesContent.Add("总页", spinsheathWire.wireGroups.Count.ToString()); }

            // 开始逐组数据并绘制
            int pageNo = 0;
            try
            {
                foreach (var SheathWire in spinsheathWire.wireGroups)
                {
                    pageNo = pageNo + 1;
                    // Every card shares this same tilesContent object, so the page number has to
                    // be set before that card's Draw merges it in.
                    this.tilesContent["页码"] = pageNo.ToString();
                    SheathCard sheathCard = new IxnotixSheathCard();
                    sheathCard.SheathWire = SheathWire;
                    sheathCard.tilesContent = this.tilesContent;
                    ((IxnotixSheathCard)sheathCard).xxfxContent = this.xxfxContent;
                    sheathCard.insertPoint = pointShift+ new Vector3d(0, 0, 0);
                    // Cards step 300 units down, so the second card sits at startPoint.Y − 300.
                    pointShift = pointShift + new Vector3d(0, -300, 0);

                    sheathCard.Draw();
                    cards.Add(sheathCard);
                }
            }
            catch (Exception ex)
            {
                // Any exception shows a message box and skips the remaining groups; cards already
                // drawn stay in cards.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }




        }
        // 将工艺卡本身的实体依次用外框包括起来
        public override void Pack()
        {
            #region PACK组装
            // 获取工艺卡实体清单
            List<List<ObjectId>> ixnotixCardEntity = new List<List<ObjectId>>();
            foreach (SheathCard ixnotixCard in cards)
            {
                ixnotixCardEntity.Add(ixnotixCard.entitys);
            }
            // 获取工艺卡盒子,盒子的标题栏要恰当
            StringPair ixnotixCardBox;

            if (tilesContent != null)
            {
                // The frame carries the title-block values except the card's own block name and
                // insertion point, and the block name is replaced by the frame block name.
                ixnotixCardBox = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                ixnotixCardBox.Remove("块名");
                ixnotixCardBox.Remove("插入点X");
                ixnotixCardBox.Remove("插入点Y");
                ixnotixCardBox.Add("块名", "护套线工艺卡外框");
            }
            else
            {
                ixnotixCardBox = new StringPair(new string[] { "块名" }, new string[] { "护套线工艺卡外框" });
            }

            // 生成pack
            int pageNo = 0;
            List<EntityPack> ixnotixCardPackage = new List<EntityPack>();


            // This loop ends only when ixnotixCardEntity has been emptied, which has to happen
            // inside Pack, or when Pack returns false. Each pass makes one frame 320 units below
            // the previous one.
            while (ixnotixCardEntity.Count > 0)
            {
                Point pt = new Point(startPoint.X, (startPoint.Y - 320 * pageNo), startPoint.Z);
                EntityPack ixnotixCardPack = new EntityPack();
                ixnotixCardPack.outFrame = ixnotixCardBox;
                // The frame's content area spans 0.5 to 210 horizontally and −290 to −0.5
                // vertically from its insertion point.
                ixnotixCardPack.minShift = new Point2d(0.5, -290);
                ixnotixCardPack.maxShift = new Point2d(210, -0.5);
                ixnotixCardPack.insertPoint = new Point2d(pt.X, pt.Y);
                if (!ixnotixCardPack.Pack(ixnotixCardEntity))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前芯线根数超出护套线工艺卡外框，请核查！");
                    // On overflow the alert is shown and packing stops, but the frames already
                    // made are still numbered below.
                    break;
                }
                ixnotixCardPackage.Add(ixnotixCardPack);
                pageNo += 1;
            }

            // Page numbers are 1-based and each frame gets the final total, e.g. two frames are
            // labelled 1 of 2 and 2 of 2.
            for (int i = 0; i < ixnotixCardPackage.Count; i++)
            {
                ixnotixCardPackage[i].SetPage(1 + i);
                ixnotixCardPackage[i].TotalPage(ixnotixCardPackage.Count);
            }
            #endregion
        }
    }
}
