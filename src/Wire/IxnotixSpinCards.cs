/*
 * Drives twisted-wire card production for a whole harness. Draw first runs the precheck, then
 * groups wireContent into twisted sets by the jx/JX prefix. For each group it draws an
 * IxnotixSpinCard, stacking the cards 100 units apart downward from startPoint. Pack collects each
 * card's entity list and fits the lists into outer frames spaced 320 units apart, then numbers the
 * pages once all frames are known. tilesContent and colorDict are passed to every card and frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class IxnotixSpinCards : SpinCards
    {
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Any non-empty result is reported by Draw as a message, and drawing stops.
        /// </summary>
        protected override string _precheck()
        {
            // Adds no checks beyond those of the base class and returns the base result as it is.
            string preCheckResult = base._precheck();
            if (preCheckResult != "")
            {
                return preCheckResult;
            }
            return "";
        }


        public override void Draw()
        {
            string needlePrecheck = _precheck();
            if (needlePrecheck != "")
            {
                // A failed precheck is only written to the editor, and no cards are drawn.
                ed.WriteMessage("\n" + needlePrecheck);
                return;
            }

            // SpinSheathGroup splits wireContent into wireGroups using the prefixes jx and JX.
            // Each group becomes one card.
            SpinSheathWire spinsh = new SpinSheathWire();
            spinsh.wireContent = wireContent;
            spinsh.prefix = new List<string>() { "jx", "JX" };
            spinsh.SpinSheathGroup();

            Point3d groupinsert = startPoint + new Vector3d(0, 0, 0);
            try
            {
                foreach (Fenbevia.StringTable spinWireGroup in spinsh.wireGroups)
                {
                    SpinCard spinSegCard = new IxnotixSpinCard();
                    spinSegCard.spinWire = spinWireGroup;
                    spinSegCard.tilesContent = tilesContent;
                    ((IxnotixSpinCard)spinSegCard).colorDict = colorDict;
                    spinSegCard.insertPoint = groupinsert;
                    // Every card is placed 100 units below the one before it.
                    groupinsert += new Vector3d(0, -100, 0);
                    spinSegCard.Draw();
                    cards.Add(spinSegCard);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> entityGroups = new List<List<ObjectId>>();
            foreach (SpinCard spinSegCard in cards)
            {
                entityGroups.Add(spinSegCard.entitys);
            }

            Point3d basePoint = startPoint;         //初始化工艺卡图框的插入点
            //绘制工艺卡图框及其字段
            Point3d insertPoint = new Point3d(basePoint.X, startPoint.Y, startPoint.Z);
            Fenbevia.StringPair outFrame;
            if (tilesContent != null)
            {
                // As with the short-circuit frames, the title fields are reused without their own
                // block name and insertion coordinates, and the frame block name is set here.
                outFrame = new Fenbevia.StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "绞线工艺卡外框");
            }
            else
            {
                outFrame = new Fenbevia.StringPair(new string[] { "块名" }, new string[] { "绞线工艺卡外框" });
            }

            List<Fenbevia.EntityPack> processCards = new List<Fenbevia.EntityPack>();
            while (entityGroups.Count > 0)
            {
                Fenbevia.EntityPack processCard = new Fenbevia.EntityPack();
                processCard.outFrame = outFrame;
                // The usable area runs from 0.5 to 210 across and from 30.5 to 290 below the
                // insert point, which keeps the top 30.5 units clear of cards.
                processCard.minShift = new Point2d(0.5, -290); //确定左下角坐标和右上角坐标
                processCard.maxShift = new Point2d(210, -30.5);
                processCard.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);
                // On the first frame that cannot take the remaining groups, packing stops after
                // the alert. Any groups still left are not placed, and the frames already packed
                // keep their pages.
                if (!processCard.Pack(entityGroups))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                else
                {
                    processCards.Add(processCard);
                    // Frames are 320 units apart vertically.
                    insertPoint -= new Vector3d(0, 320, 0);
                }
            }

            // Pages are numbered 1 to n with total n after packing, so every frame shows the same
            // total.
            for (int iP = 0; iP < processCards.Count; iP++)
            {
                processCards[iP].SetPage(1 + iP);
                processCards[iP].TotalPage(processCards.Count);
            }
        }
    }
}
