/*
 * Draws the twisted-wire cards for every wire group. Draw runs the base precheck and, if it
 * returns a message, writes it and stops. It then copies construction numbers from wireConstruct
 * into wireContent and groups the wires with SpinSheathWire. One PelnozaSpinCard is drawn per
 * group, each 100 units below the previous. Any exception while drawing is shown in a message box,
 * and cards finished before it stay in cards.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Forms;
using System.Linq;

namespace Wire
{
    public class PelnozaSpinCards : SpinCards
    {
        public Fenbevia.StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string,string>>> spinConstruct { get; set; }
        public WireColor colorDict { get; set; }
        public string curys { get; set; }
        #region 类内检测预处理
        /// <summary>
        /// 预检数据
        /// </summary>
        /// <returns></returns>
        protected override string _precheck()
        {
            //1.0 基本检测
            string ret = base._precheck();
            // Precheck errors are returned to Draw, which reports them and stops drawing.
            if (ret != "")
            {
                return ret;
            }

            return "";
        }
        /// <summary>
        /// Wires are matched to wireConstruct rows by 线号, and a wire with no matching row gets no
        /// 构成号. Rows are changed in place, so the wireContent rows that later reach the cards carry
        /// the added 构成号.
        /// </summary>
        private void _merge_wire_construct()
        {
          
            var en = this.wireContent.GetEnumerator();
            while (en.MoveNext())
            {
                string Code = en.Current["线号"];
                var sp = this.wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                // A wire row that already holds a construction number keeps it.
                if (sp != null && !en.Current.Keys.Contains("构成号"))
                {
                    en.Current.Add("构成号", sp["构成号"]);
                }
            }
        }

        #endregion
        #region 类内方法

        #region 卡片绘图

        public override void Draw()
        {
            //1.0 检测信息
            string ret = this._precheck();
            if (ret != "")
            {
                this.ed.WriteMessage("\n" + ret);
                return;
            }
            //2.0 重构wirecontent中电线规格信息
            this._merge_wire_construct();
            //3.0 得到绞线、护套线名称列表
            SpinSheathWire sswire = new SpinSheathWire();
            sswire.wireContent = this.wireContent;
            // Grouping uses the prefixes jx and JX, both cases listed; SpinSheathGroup fills
            // wireGroups from wireContent.
            sswire.prefix = new List<string>(new string[]{"jx", "JX"});
            sswire.SpinSheathGroup();
            //4.0 绞线、护套线绘图
            Point3d curPoint = this.startPoint + new Vector3d(0, 0, 0);
            try
            {
                foreach (Fenbevia.StringTable table in sswire.wireGroups)
                {
                    SpinCard card = new PelnozaSpinCard();
                    card.spinWire = table;
                    card.tilesContent = this.tilesContent;
                    card.sourceContent = this.sourceContent;
                    ((PelnozaSpinCard)card).colorDict = this.colorDict;
                    ((PelnozaSpinCard)card).dwgterminalData = this.dwgterminalData;
                    ((PelnozaSpinCard)card).dwgfssData = this.dwgfssData;
                    ((PelnozaSpinCard)card).curys = this.curys;
                    // Each card takes the current point and moves it down 100, so three groups
                    // from (0,0,0) sit at y 0, -100 and -200.
                    card.insertPoint = curPoint + new Vector3d(0, 0, 0);
                    curPoint = curPoint + new Vector3d(0, -100, 0);
                    card.Draw();
                    this.cards.Add(card);
                }
            }
            catch (System.Exception p)
            {
                MessageBox.Show("应用程序发生异常:" + p.Message);
            }
        }
        #endregion

        #endregion
        public override void Pack()
        {
            
        }
    }
}
