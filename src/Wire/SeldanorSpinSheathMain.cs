/*
 * Drives the twisted-wire and sheath-wire card export for the active AutoCAD document. The
 * constructor asks the user to box-select the wiring table, the single-wire construct table, the
 * twisted/sheath construct table and the drawing blocks. It then extracts terminal and accessory
 * supplier data from those blocks. Draw runs SeldanorSpinCards when any wire number contains jx or
 * JX, and SeldanorSheathCards when any contains ht or HT, handing both the same tables, title data
 * and start point.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    public class SeldanorSpinSheathMain
    {
        /// <summary>
        /// doc and ed are taken from the active document when the object is created; ed is used for
        /// the start-point prompt.
        /// </summary>
        private Document doc;
        private Editor ed;

        public Fenbevia.StringTable wireContent { get; set; }

        public Fenbevia.StringTable wireConstruct { get; set; }   // 单线构成号与护套线构成号的对应表

        public List< ObjectId> dwgContent { get; set; }
        public Fenbevia.StringTable dwgSourceContent { get; set; }
        public Fenbevia.StringTable dwgterminalData { get; set; } // 从图纸上检索的端子数据
        public Fenbevia.StringPair tilesContent { get; set; }  // 图签信息
        public Point3d startPoint { get; set; }

        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; } // 绞线构成
        public WireColor colorDict { get; set; }  // 颜色字典

        public SeldanorSpinSheathMain()
        {
            this.doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            this.ed = doc.Editor;
            this.tilesContent = new StringPair();
            #region 选择接线表
            try
            {
                // A failed wiring-table selection aborts construction with an exception.
                this.wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new Exception("没有框选接线表");
            }
            #endregion

            #region 选择单线构成与护套卡片构成转换
            try
            {
                // The construct table is optional; if selection fails, an empty table is used.
                this.wireConstruct = TableProcess.ParseDrawingTable("\n请框选单支线构成号表");
            }
            catch
            {
                this.wireConstruct = new StringTable();
            }
            #endregion

            #region 选择绞线表
            try
            {
                // The twisted/sheath construct table is optional too; if selection fails, an empty
                // list is used.
                this.spinConstruct = TableProcess.ParseMultiKeyTable("\n请框选\"绞线、护套线构成号表");
            }
            catch
            {
                this.spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            #endregion

            #region 选择端子
            try
            {
                this.dwgContent = AttribBlock.SelectDwg(); // 选择所有的块
            }
            catch (System.Exception videException)
            {
                // A failed block selection aborts construction, passing on only the original
                // message.
                throw (new Exception(videException.Message));
            }
            this.dwgSourceContent = new Fenbevia.StringTable(AttribBlock.DataSourceFromEntitys(this.dwgContent));
            this.dwgterminalData = new StringTable();
            foreach (Fenbevia.StringPair data in dwgSourceContent)
            {
                // Each kept record holds only 名称, 编码 and 供方编码.
                List<string> parameterName = new string[] { "名称", "编码", "供方编码" }.ToList();
                Fenbevia.StringPair sp = new StringPair();
                //检索端子
                if (data.Keys.Contains("名称") && data["名称"] == "端子" && data.Keys.Contains("供方编码") && data["供方编码"] != "")
                {
                    // Terminals are kept only when their 供方编码 is non-empty.
                    sp = new Fenbevia.StringPair(parameterName, data ^ parameterName);
                    this.dwgterminalData.Add(sp);
                }
                //检索附件中 取 供方编码属性不为空的数据
                if (data.Keys.Contains("块名"))
                {
                    // Blocks named 附件 or 管 with a non-empty 供方编码 are kept as well; a record that
                    // passes both tests is added twice.
                    if (data["块名"] == "附件" || data["块名"] == "管")
                    {
                        if (data.Keys.Contains("供方编码") && data["供方编码"] != "")
                        {
                            sp = new Fenbevia.StringPair(parameterName, data ^ parameterName);
                            this.dwgterminalData.Add(sp);
                        }
                    }
                }
            }
            #endregion
        }

        public void Draw()
        {
            //绘制绞线预装图
            SeldanorSpinCards cards = new SeldanorSpinCards();
            // The twisted-wire cards receive the whole wiring table; temp only decides whether
            // they are drawn at all.
            cards.wireContent = this.wireContent;
            Fenbevia.StringTable temp = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair p in this.wireContent) // 将该作业指导书的绞线数据赋给绞线卡
            {
                if (p.Keys.Contains("线号"))
                {
                    // The test is a substring match, so any 线号 containing jx or JX counts, e.g.
                    // W-JX2, while mixed case such as Jx does not.
                    if (p["线号"].IndexOf("jx") != -1 || p["线号"].IndexOf("JX") != -1)
                    {//包含绞线的，都加入temp
                        temp.Add(p);
                    }
                }
            }

            if (temp.Count() > 0)
            {
                // The user is asked for a start point only while it is still the origin.
                if (this.startPoint == new Point3d(0, 0, 0))
                {
                    PromptPointResult v = this.ed.GetPoint("\n请点选绘图起点:");
                    if (v.Status != PromptStatus.OK)
                    { this.startPoint = new Point3d(0, 0, 0); } // 如果取消了选点，那么起点就用原点
                    else
                    {
                        this.startPoint = v.Value;
                    }
                }

                cards.tilesContent = this.tilesContent;
                cards.startPoint = startPoint;
                cards.dwgterminalData = this.dwgterminalData;

                cards.spinConstruct = this.spinConstruct;
                cards.wireConstruct = this.wireConstruct;
                cards.Draw();
                // Pack runs after Draw for the twisted-wire cards; the sheath cards below have no
                // such step.
                cards.Pack();
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("接线表中没有绞线信息,无法导出绞线工艺卡！");
            }

            //绘制护套预装图
            SeldanorSheathCards cards2 = new SeldanorSheathCards();
            cards2.wireContent = this.wireContent;

            Fenbevia.StringTable temp2 = new Fenbevia.StringTable();
            foreach (Fenbevia.StringPair p in this.wireContent) // 将该作业指导书的护套线数据赋给护套卡
            {
                if (p.Keys.Contains("线号"))
                {
                    if (p["线号"].IndexOf("ht") != -1 || p["线号"].IndexOf("HT") != -1)
                    {//包含ht或HT的，都加入护套卡片
                        temp2.Add(p);
                    }
                }
            }
            if (temp2.Count() > 0)
            {
                // A point chosen during the twisted-wire step is reused here; the prompt appears
                // again only if that step was skipped or the point is still the origin.
                if (this.startPoint == new Point3d(0, 0, 0))
                {
                    PromptPointResult v = this.ed.GetPoint("\n请点选绘图起点:");
                    if (v.Status != PromptStatus.OK)
                    { this.startPoint = new Point3d(0, 0, 0); } // 如果取消了选点，那么起点就用原点
                    else
                    {
                        this.startPoint = v.Value;
                    }
                }

                cards2.tilesContent = this.tilesContent;
                // Sheath cards start 300 units to the right of the twisted-wire cards.
                cards2.startPoint = this.startPoint + new Vector3d(300, 0, 0);

                cards2.dwgterminalData = this.dwgterminalData;
                cards2.spinConstruct = this.spinConstruct;
                cards2.wireConstruct = this.wireConstruct;
                cards2.Draw();

            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("接线表中没有护套线信息,无法导出护套工艺卡！");
            }
        }
    }
}
