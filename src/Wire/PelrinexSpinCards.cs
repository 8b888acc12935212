/*
 * Builds and packs the twisted-wire process cards. Draw groups the wire table by the jx/JX prefix
 * through SpinSheathWire. It draws a PelrinexSpinCard for each group of at most four wires, in a
 * column 100 units apart, and stores the cards in cards. Pack gathers their entities into framed
 * pages 300 units apart and numbers the pages at the end.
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
    public class PelrinexSpinCards : SpinCards
    {
        protected override string _precheck()
        {
            // The base message is returned when it is non-empty; otherwise the result is an empty
            // string.
            string inspinmessage = base._precheck();//绞线前的检查内容
            if (inspinmessage != "")
            {
                return inspinmessage;
            }
            return "";
        }

        public override void Draw()
        {
            string preCheck = _precheck();
            // When the check fails, the message goes to the command line and no card is drawn.
            if (preCheck != "")
            {
                ed.WriteMessage("\n" + preCheck);
                return;
            }
            //从电线表里面抽取绞线组，绞线前缀是“jx”
            SpinSheathWire wtemp = new SpinSheathWire();
            wtemp.wireContent = this.wireContent;
            wtemp.prefix = new List<string>() { "jx", "JX" };
            wtemp.sourceContent = this.sourceContent;
            wtemp.SpinSheathGroup();

            Point3d nextInsert = startPoint + new Vector3d(0, 0, 0);//工艺卡的插入点是从电线表的左上脚开始依次向下
            int index = 0;
            try
            {
                foreach (StringTable group in wtemp.wireGroups)
                {
                    // Groups of five or more wires get no card and do not move nextInsert, so the
                    // next drawable group takes their slot. With groups of 2, 6 and 3 wires, the
                    // 3-wire card is drawn 100 units below the 2-wire card.
                    if (group.Count() < 5)
                    {
                        index++;
                        SpinCard spinCard = new PelrinexSpinCard();
                        spinCard.spinWire = group;
                        spinCard.tilesContent = tilesContent;
                        spinCard.insertPoint = nextInsert + new Vector3d(0, 0, 0);//文字左对齐
                        nextInsert = nextInsert + new Vector3d(0, -100, 0);
                        spinCard.Draw();
                        cards.Add(spinCard);
                    }
                    else
                    {
                        // The alert names the group by the first three characters of its first
                        // wire's 线号.
                        string outWhat = group[0]["线号"].ToString().Substring(0, 3);
                        AcAp.Application.ShowAlertDialog("当前绞线组“" + outWhat + "”超过4根芯线，绘制工艺卡失败，请核查！");
                    }
                }

            }
            catch (System.Exception ex)
            {
                // An exception stops drawing the remaining groups; cards already added stay in
                // cards for Pack.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        public override void Pack()
        {
            //工艺卡纵向放置，一页一夹打印
            List<List<ObjectId>> entitys = new List<List<ObjectId>>();
            foreach (SpinCard s in this.cards)
            {
                entitys.Add(s.entitys);
            }

            //取得外框的数据
            StringPair frame;
            if (tilesContent != null)
            {
                // The frame takes every title attribute, with the block name and insertion point
                // replaced by the 绞线工艺卡外框 block. Without title data, only the block name is set.
                frame = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                frame.Remove("块名");
                frame.Remove("插入点X");
                frame.Remove("插入点Y");
                frame.Add("块名", "绞线工艺卡外框");
            }
            else
            {
                string[] keys1 = new string[] { "块名" };
                frame = new StringPair(keys1, new string[] { "绞线工艺卡外框" });
            }

            List<EntityPack> packs = new List<EntityPack>(); 
            Point3d nextInsert;
            nextInsert = new Point3d(this.startPoint.X, this.startPoint.Y, this.startPoint.Z);

            // The loop relies on each successful Pack removing what it placed. The first failure
            // breaks out and leaves the remaining cards unpacked.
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
                    AcAp.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                packs.Add(oneOne);

                // Each page starts 300 units below the previous one.
                nextInsert = nextInsert - new Vector3d(0, 300, 0);
            }
            // Numbering runs after packing so that each page can carry the final total.
            for (int i = 0; i < packs.Count; i++)
            {
                packs[i].SetPage(1 + i);
                packs[i].TotalPage(packs.Count);
            }

        }

    }
}
