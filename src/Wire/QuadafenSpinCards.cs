/*
 * Draws and paginates the twisted-wire cards for a whole wire list. Draw splits wireContent into
 * twisted groups using the jx/JX prefixes, then makes one QuadafenSpinCard per group that shares
 * the title, colour and terminal data. Each card is drawn 100 units below the previous one and
 * kept in cards. Pack then hands the cards' entity lists to successive EntityPack pages under a
 * 绞线工艺卡外 frame and numbers the pages, so it relies on Draw having filled cards.
 */
using Fenbevia;
using Wire;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using AppException = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Linq;

namespace Wire
{
    //下小孔绞线卡片组
    /// <summary>
    /// 专门用于绞线的处理
    /// </summary>
    public class QuadafenSpinCards : SpinCards
    {
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Passes the base check's message on unchanged. An empty string means there is nothing to
        /// report.
        /// </summary>
        protected override string _precheck()
        {
            //检查是否有未放置的绞线
            var ans = base._precheck();
            if (ans != "")
            {
                return ans;
            }

            return "";
        }
        public override void Draw()
        {
            // Check problems are reported and drawing stops.
            var check_errs = this._precheck();
            // Any precheck message is written to the editor on a new line, and nothing is drawn or
            // added to cards.
            if (check_errs != "")
            {
                ed.WriteMessage("\n"+check_errs);
                return;
            }
            //按绞线间隔将wireContent细分
            var spin_group = new SpinSheathWire();
            spin_group.wireContent = this.wireContent;
            spin_group.prefix = (new[] { "jx", "JX" }).ToList();
            // Splits wireContent into wireGroups, one StringTable per twisted group, based on the
            // jx/JX prefixes set above.
            spin_group.SpinSheathGroup();

            var startPoint = this.startPoint + new Vector3d(0, 0, 0);

            // An exception from any card is shown in a message box and ends the loop. Cards drawn
            // before it stay in cards and are still packed by Pack.
            try
            {
                foreach (Fenbevia.StringTable p in spin_group.wireGroups)
                {
                    SpinCard spin = new QuadafenSpinCard();
                    spin.spinWire = p;
                    spin.tilesContent = this.tilesContent;
                    ((QuadafenSpinCard)spin).colorDict = this.colorDict;
                    ((QuadafenSpinCard)spin).dwgterminalData = this.dwgterminalData;
                    // Each card takes the current point, and the next card starts 100 units lower.
                    spin.insertPoint = startPoint + new Vector3d(0, 0, 0);
                    startPoint += new Vector3d(0, -100, 0);
                    spin.Draw();

                    this.cards.Add(spin);
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> resources = new List<List<ObjectId>>();
            foreach (SpinCard card in this.cards)
            {
                resources.Add(card.entitys);
            }
            {
                StringPair outframe = new StringPair();
                if (this.tilesContent != null)
                {
                    // The frame takes the title attributes but drops 块名 and the insert-point keys.
                    // 块名 is set to the outer frame block, and the insert point comes from each
                    // EntityPack instead.
                    outframe = new StringPair(this.tilesContent.Keys, this.tilesContent ^ this.tilesContent.Keys);
                    outframe.Remove("块名");
                    outframe.Remove("插入点X");
                    outframe.Remove("插入点Y");
                    outframe.Add("块名", "绞线工艺卡外");

                }
                else
                {
                    outframe = new StringPair(new string[] { "块名" }, new string[] { "绞线工艺卡外" });
                }

                int page = 0;
                //自适应代码
                var cur_startPoint = startPoint;
                List<EntityPack> entpackers = new List<EntityPack>();
                // Each pass opens a new page that packs into the area between minShift and
                // maxShift. A failed Pack alerts and stops, so pages packed so far are kept and
                // numbered.
                while(resources.Count()>0)
                {
                    EntityPack entpack = new EntityPack(){
                        outFrame = outframe,
                        minShift = new Point2d(30, -289.7),
                        maxShift = new Point2d(210, -59.7),
                        insertPoint = new Point2d(cur_startPoint.X, cur_startPoint.Y)
                    };
                    if (!entpack.Pack(resources))
                    {
                        AcadApp.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                        break;
                    }
                    entpackers.Add(entpack);
                    // Each further page is placed 300 units below the previous one.
                    cur_startPoint = cur_startPoint - new Vector3d(0, 300, 0);
                    
                }
                // Pages are numbered from 1, and every page is told the final page count.
                for (page = 0; page < entpackers.Count; page++)
                {
                    entpackers[page].SetPage(1 + page);
                    entpackers[page].TotalPage(entpackers.Count);
                }
            }
        }
    }
}
