/*
 * Splits the wires into sheath groups by the ht/HT prefix and draws one VelvitroSheathCard per
 * group. The cards are stacked downward from startPoint, 100 units apart. A failed precheck prints
 * its message and draws nothing. All cards share tilesContent, whose page entry is rewritten
 * before each card draws. An exception stops the loop and shows a message box; cards drawn before
 * it stay in cards.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
	public class VelvitroSheathCards:SheathCards
	{
		protected override string _precheck()
		{
			string s = base._precheck();
			if(s!="")
				return s;
			return "";
		}
		public override void Draw()
		{
			string s = this._precheck();
			if(s != "")
			{
				ed.WriteMessage("\n" + s);
				return;
			}
			//护套线切分
			SpinSheathWire sskw = new SpinSheathWire();
			sskw.wireContent = this.wireContent;
			sskw.prefix = new string[]{"ht","HT"}.ToList();
			sskw.SpinSheathGroup();
			Point3d tempPoint = startPoint + new Vector3d(0,0,0);
			if(!tilesContent.Keys.Contains("页码"))
			{
				tilesContent.Add("页码","");
			}
			if(!tilesContent.Keys.Contains("总页"))
			{
				// The total is set only when absent; for example, three groups give "3".
				tilesContent.Add("总页",sskw.wireGroups.Count.ToString());
			}
			int n = 0;
			try{
				foreach(StringTable st in sskw.wireGroups)
				{
					n++;
					tilesContent["页码"] = n.ToString();
					SheathCard sc = new VelvitroSheathCard() ;//工艺卡
					((VelvitroSheathCard)sc).xxfxContent = this.xxfxContent;
					sc.SheathWire = st;//当前护套组
					sc.tilesContent = this.tilesContent;
					// The insertion point is taken before tempPoint moves 100 units down for the
					// next group.
					sc.insertPoint = tempPoint + new Vector3d(0,0,0);//护套线组的插入位置
					tempPoint = tempPoint + new Vector3d(0,-100,0);
					sc.Draw();
					cards.Add(sc);
				}
			}catch(Exception e){
				System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + e.Message);
			}
		}
	}
}
