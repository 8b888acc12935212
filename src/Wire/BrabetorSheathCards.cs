/*
 * Fills in each wire row's 构成号 from the single-wire construct table, then groups sheathed wires
 * through SpinSheathWire and draws one BrabetorSheathCard per group, stacked down the drawing. All
 * cards share one title StringPair, whose 页码 entry is rewritten before each card draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Wire
{
	/// <summary>
    /// 护套线起工艺卡板类
	/// </summary>
	public class BrabetorSheathCards:SheathCards
	{
		public StringTable wireConstruct { get; set; }
		public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
		/// <summary>
        /// 检测导线信息和工艺卡信息是否合法
        /// </summary>
		protected override string _precheck()
        {
            // An empty string means the checks passed; any other text is the message Draw prints
            // before it stops.
            string result = base._precheck();
            if (result != "")
                return result;
            return "";
        }
		private void _merge_wire_construct()
        {
            var iter = wireContent.GetEnumerator();
            while (iter.MoveNext())
            {
                string Code = iter.Current["线号"];
                // Takes the first construct row with the same 线号; a wire row that already holds
                // 构成号 keeps its own value.
                var eleWire = wireConstruct.Find((p) => p.Keys.Contains("线号") && (p["线号"] == Code));
                if (eleWire != null && !iter.Current.Keys.Contains("构成号"))
                {
                    iter.Current.Add("构成号", eleWire["构成号"]);
                }
            }
        }
		/// <summary>
		/// 合并构成号后按护套线分组绘制工艺卡
		/// </summary>
		public  override void Draw()
		{
			// A failed precheck prints its message and drawing stops.
			string precheckInfo = _precheck();
			if (precheckInfo != "")
			{
				ed.WriteMessage("\n"+precheckInfo);
				return;
			}
            this._merge_wire_construct();
			var spin = new SpinSheathWire();
			spin.wireContent = this.wireContent;
			spin.prefix =new List<string> { "ht","HT"};
			spin.SpinSheathGroup();
			Point3d pt = startPoint + new Vector3d(0,0,0);
			if(!tilesContent.Keys.Contains("页码"))
			   tilesContent.Add("页码","");
            if (!tilesContent.Keys.Contains("总页"))
                tilesContent.Add("总页", spin.wireGroups.Count.ToString());
			int numPage = 0;
			try
			{
				foreach (var subWire in spin.wireGroups)
				{
					numPage++;
					// Every card gets this same tilesContent, so box.Draw below must run before
					// the next pass changes 页码.
					tilesContent["页码"] = numPage.ToString();
					SheathCard box = new BrabetorSheathCard();
					box.SheathWire = subWire;
					box.tilesContent = this.tilesContent;
					((BrabetorSheathCard)box).spinConstruct = spinConstruct;
					box.wireInfo = new List<string> { "构成号", "线号", "颜色", "线径", "裁线长度","剥皮1", "端子1", "内刀高度1", "内刀宽度1", "外刀高度1", "外刀宽度1",
							                                "剥皮2", "端子2", "内刀高度2", "内刀宽度2", "外刀高度2", "外刀宽度2"};
					box.insertPoint =pt + new Vector3d(0,0,0);
					// Each card sits 100 units below the one before: the first at startPoint, the
					// second at Y−100, the third at Y−200.
					pt += new Vector3d(0,-100,0);
					box.Draw();
					cards.Add(box);
				}
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
			}
		}
	}
}
