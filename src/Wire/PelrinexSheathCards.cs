/*
 * Builds and packs the sheathed-wire process cards. Draw groups the wire table rows by the ht/HT
 * prefix through SpinSheathWire. It draws one PelrinexSheathCard per group in a column stepping
 * 100 units down from startPoint and stores the cards in cards. Pack then gathers each card's
 * entities into framed pages 300 units apart and numbers the pages once all are placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Forms;
using Fenbevia;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core;

namespace Wire
{
    public class PelrinexSheathCards : SheathCards
    {
        /// <summary>
        /// The base check's message is passed on when it is non-empty; otherwise an empty string is
        /// returned.
        /// </summary>
        protected override string _precheck()
        {
            string inspinmessage = base._precheck();
            if (inspinmessage != "")
            {
                return inspinmessage;
            }

            return "";
        }

        public override void Draw()
        {
            // A failed check is written to the command line and nothing is drawn.
            string preCheck = _precheck();
            if (preCheck != "")
            {
                ed.WriteMessage("\n" + preCheck);
                return;
            }

            SpinSheathWire wtemp = new SpinSheathWire();
            wtemp.wireContent = this.wireContent;
            wtemp.prefix = new List<string>() { "ht", "HT" };
            wtemp.sourceContent = this.sourceContent;
            wtemp.SpinSheathGroup();
            Point3d nextInsert = startPoint + new Vector3d(0, 0, 0);//工艺卡的插入点是从电线表的左上脚开始依次向下
            int index = 0;
            // An exception stops the loop and shows a message box. Cards drawn before it stay in
            // cards and are still packed by Pack.
            try
            {
                foreach (StringTable group in wtemp.wireGroups)
                {
                    index++;
                    SheathCard sheathCard = new PelrinexSheathCard();
                    sheathCard.SheathWire = group;
                    sheathCard.tilesContent = tilesContent;
                    sheathCard.insertPoint = nextInsert + new Vector3d(0, 0, 0);//文字左对齐
                    nextInsert = nextInsert + new Vector3d(0, -100, 0);
                    sheathCard.Draw();
                    cards.Add(sheathCard);
                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }


        public override void Pack()
        {
            //工艺卡纵向放置，一页一夹打印
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (SheathCard s in this.cards)
            {
                entitys.Add(s.entitys);
            }

            //取得外框的数据
            StringPair frame;
            if (tilesContent != null)
            {
                // The frame takes every title attribute, with the block name and insertion
                // coordinates replaced by the 屏蔽线工艺卡外框 block. Without title data, only the block
                // name is set.
                frame = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                frame.Remove("块名");
                frame.Remove("插入点X");
                frame.Remove("插入点Y");
                frame.Add("块名", "屏蔽线工艺卡外框");
            }
            else
            {
                string[] keys1 = new string[] { "块名" };
                frame = new StringPair(keys1, new string[] { "屏蔽线工艺卡外框" });
            }

            List<EntityPack> packs = new List<EntityPack>();
            Point3d nextInsert;
            nextInsert = new Point3d(this.startPoint.X, this.startPoint.Y, this.startPoint.Z);

            // The loop runs until entitys is empty, so each successful Pack must remove what it
            // placed. A failed Pack ends packing and leaves that card and all later cards
            // unpacked, unlike AllShortCutPelrinex.Pack, which drops the card and goes on.
            while (entitys.Count > 0)
            {
                //根据坐标放置这些图元，如果越界，弹出窗口，并跳出循环
                EntityPack oneOne = new EntityPack();
                oneOne.outFrame = frame;
                oneOne.minShift = new Point2d(5, -245);
                oneOne.maxShift = new Point2d(205, -5);
                oneOne.vertShift = new Point2d(0, 5);                   //这是工艺卡的纵向偏移，不然就太靠近上面的工艺卡了
                oneOne.insertPoint = new Point2d(nextInsert.X, nextInsert.Y);
                if (oneOne.Pack(entitys) == false)
                {
                    AcAp.Application.ShowAlertDialog("当前绞线超出屏蔽线工艺卡外框，请核查！");
                    break;
                }
                packs.Add(oneOne);

                nextInsert = nextInsert - new Vector3d(0, 300, 0);
            }
            // Page numbers cover only the pages packed before any failure.
            for (int i = 0; i < packs.Count; i++)
            {
                packs[i].SetPage(1 + i);
                packs[i].TotalPage(packs.Count);
            }

        }

    }
}
