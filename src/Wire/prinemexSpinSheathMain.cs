/*
 * Gathers the inputs for both card kinds from the active AutoCAD drawing, then draws the cards.
 * The constructor asks the user, in order, to select the wiring table, the analysis table and the
 * drawing entities, and then to pick a start point. From the entity data it builds a terminal
 * table and a copy of each wiring row enriched with per-end data. Draw runs the twisted-wire cards
 * at startPoint with the raw wiring rows, then the sheath cards to the right with the enriched
 * rows. colorDict is not set here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    public class PrinemexSpinSheathMain
    {
        #region "属性"
        private Document doc;
        private Editor ed;
        public Fenbevia.StringTable wireContent { get; set; }                           //接线表内容
        public Fenbevia.StringTable xxfxContent { get; set; }                           //选线分析内容
        public List<ObjectId> dwgContent { get; set; }                              //图纸内容
        public Fenbevia.StringTable dwgSourceContent { get; set; }                      //源数据
        public Fenbevia.StringTable dwgWireData { get; set; }                           //图上线数据
        public Fenbevia.StringTable dwgterminalData { get; set; }                       //图上端子数据
        public Fenbevia.StringPair tilesContent { get; set; }                           //工艺卡头部信息
        public WireColor colorDict { get; set; }                                    //用以进行颜色转换

        
        public Point3d startPoint { get; set; }                                     //绘图起始点   
        #endregion

        #region "函数"
        /// <summary>
        /// 构造函数，用以读取表格，作一些初始化工作
        /// </summary>
        public PrinemexSpinSheathMain()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new Fenbevia.StringPair();
           
            
            //读取接线表
            wireContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选接线表");
            xxfxContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选下线分析表");

            //读取图纸
            dwgContent = Fenbevia.AttribBlock.SelectDwg();
            // Holds the attribute data of the selected entities; both the terminal table and the
            // per-end lookups below search it.
            dwgSourceContent = new Fenbevia.StringTable(Fenbevia.AttribBlock.DataSourceFromEntitys(dwgContent));
          

            dwgterminalData = new Fenbevia.StringTable();

            //在这里取出
            foreach (Fenbevia.StringPair sp in dwgSourceContent)
            {
                //首先获取端子信息
                if (sp.Keys.Contains("名称") && sp["名称"] == "端子"
                    && sp.Keys.Contains("供方编码") && sp["供方编码"] != "")
                {
                    var terminalKeys = new List<string> { "名称", "编码", "供方编码" };
                    Fenbevia.StringPair sp1 = new Fenbevia.StringPair(terminalKeys,sp ^ terminalKeys);
                    dwgterminalData.Add(sp1);
                }
            }

            //在这里获取线的信息
            dwgWireData = new Fenbevia.StringTable();
            foreach(Fenbevia.StringPair sp in wireContent)
            {
                Fenbevia.StringPair _sp = sp;

                // Each end gets a lookup pair of 线号 plus its 位置 and 孔位, stored under unnumbered
                // names. Empty values are left out, so a row with 线号 W1, 位置1 X1 and an empty 孔位1
                // searches on 线号 and 位置 only.
                var keys1 = new List<string> { "线号", "位置1", "孔位1" };
                var keys2 = new List<string> { "线号", "位置2", "孔位2" };
                var keys3 = new List<string> { "剪短尺寸", "外被剥皮", "供方编码", "外被颜色", "父编码" };
                Fenbevia.StringPair main = new Fenbevia.StringPair(keys1, sp ^ keys1);
                Fenbevia.StringPair main1 = new Fenbevia.StringPair(keys2, sp ^ keys2);

                Fenbevia.StringPair k1 = new Fenbevia.StringPair();
                Fenbevia.StringPair k2 = new Fenbevia.StringPair();
                foreach(KeyValuePair<string,string> v in main)
                {
                    if(v.Value=="")
                    {
                        continue;
                    }

                    if (v.Key=="线号")
                    {
                        k1.Add(v.Key, v.Value);
                    }else if(v.Key == "位置1")
                    {
                        k1.Add("位置", v.Value);
                    }else if(v.Key == "孔位1")
                    {
                        k1.Add("孔位", v.Value);
                    }
                }
                foreach (KeyValuePair<string, string> v in main1)
                {
                    if (v.Value == "")
                    {
                        continue;
                    }

                    if (v.Key == "线号")
                    {
                        k2.Add(v.Key, v.Value);
                    }
                    else if (v.Key == "位置2")
                    {
                        k2.Add("位置", v.Value);
                    }
                    else if (v.Key == "孔位2")
                    {
                        k2.Add("孔位", v.Value);
                    }
                }
                // The keys3 values of the first matching source row are copied under names ending
                // in the end number, such as 剪短尺寸1, which PrinemexSheathCard reads for the length
                // after cutting. An end with no match adds nothing.
                Fenbevia.StringTable _st = dwgSourceContent ^ (k1);
                if(_st.Count>0)
                {
                    Fenbevia.StringPair found1 = _st[0];
                    found1 = new Fenbevia.StringPair(keys3.Select(p => p + "1").ToList(), found1 ^ keys3);
                    _sp += found1;
                }
                _st = dwgSourceContent ^ (k2);
                if(_st.Count>0)
                {
                    Fenbevia.StringPair found2 = _st[0];
                    found2 = new Fenbevia.StringPair(keys3.Select(p => p + "2").ToList(), found2 ^ keys3);
                    _sp += found2;
                }
                dwgWireData.Add(_sp);
            }

            //为绘图选取起始点，如果构造函数已经给出起始点了则无须再为选取起始点
            if (startPoint == new Point3d(0, 0, 0))
            {
                PromptPointResult pr = ed.GetPoint("\n请点选绘图起点:");
                if (pr.Status != PromptStatus.OK)
                {
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                startPoint = pr.Value;
            }
        }

        /// <summary>
        /// 绘图部分
        /// </summary>
        public  void Draw()
        {
            // Twisted-wire cards run before the sheath run adds 页码 and 总页 to the shared
            // tilesContent, so they do not get those keys from it.
            SpinCards spinCards = new PrinemexSpinCards();
            spinCards.wireContent = wireContent;
            spinCards.tilesContent = tilesContent;
            spinCards.sourceContent = dwgSourceContent;
            spinCards.startPoint = startPoint;
            spinCards.Draw();


            SheathCards sheathCards = new PrinemexSheathCards();
            sheathCards.wireContent = dwgWireData;
            sheathCards.xxfxContent = xxfxContent;
            sheathCards.dwgterminalData = dwgterminalData;
            sheathCards.sourceContent = dwgSourceContent;
            sheathCards.tilesContent = tilesContent;
            sheathCards.colorDict = colorDict;
            // Sheath cards start 300 units to the right of the twisted-wire column.
            sheathCards.startPoint = startPoint + new Vector3d(300, 0, 0);
            sheathCards.Draw();
        }
        #endregion

    }
}
