/*
 * Splits the wires into twisted groups by the jx/JX prefix and draws one VelvitroSpinCard per
 * group. Each card sits 100 units below the one before, starting at startPoint. Each card gets the
 * whole sourceContent for pitch and split lookups, plus the shared tilesContent, whose page number
 * is set before that card draws. A failed precheck writes to the editor and stops. An exception
 * ends the loop and shows a message box, and earlier cards stay in cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;

namespace Wire
{
	public class VelvitroSpinCards:SpinCards
	{
		protected override string _precheck()
		{
			string s = base._precheck();
			if(s!="")
			{
				return s;
			}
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
			//绞线切分
			SpinSheathWire sskw = new SpinSheathWire();
			sskw.wireContent = this.wireContent;
			sskw.prefix = new List<string>{"jx","JX"};//转入判断绞线的条件
			sskw.SpinSheathGroup();
			Point3d tempPoint = startPoint + new Vector3d(0,0,0);
			if(!tilesContent.Keys.Contains("页码"))
			{
				tilesContent.Add("页码","");
			}
			if(!tilesContent.Keys.Contains("总页"))
			{
				// The total page count is set from the group count unless it is already present.
				tilesContent.Add("总页",sskw.wireGroups.Count.ToString());
			}
			int n = 0;
			try{
				foreach(StringTable st in sskw.wireGroups)
				{
					n++;
					tilesContent["页码"] = n.ToString();
					SpinCard sc = new VelvitroSpinCard();//绞线工艺卡
					sc.spinWire = st;	//当前绞线组（StringTable）
					((VelvitroSpinCard)sc).xxfxContent = this.xxfxContent;
					// The whole table is passed on because each card searches it by wire number
					// and position.
					sc.sourceContent = this.sourceContent;//整张工艺表格（StringTable）
					sc.tilesContent = this.tilesContent;
					sc.insertPoint = tempPoint + new Vector3d(0,0,0);//接线组的插入位置
					// tempPoint moves before Draw, and the card keeps its own copied point.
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
