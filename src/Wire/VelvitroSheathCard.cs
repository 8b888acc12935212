/*
 * Fills one sheathed-cable card. Each wire in SheathWire contributes a set of numbered columns.
 * The group then adds the outer strip lengths at both ends, the sheath color and the cut length.
 * The result is inserted as the sheath card block at insertPoint, and its id is kept in entitys.
 * Draw throws when the group holds no wire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
	public class VelvitroSheathCard:SheathCard
	{
		public VelvitroSheathCard()
		{
			// Columns read from each wire; a name ending in 1 or 2 refers to one of the two ends.
			wireInfo =  new string[]{"线号", "线径", "颜色", "裁线长度", "端子1", "剥皮1", "剥皮2", "端子2",
				"防水栓1", "防水栓2", "闭口管1", "闭口管2", "热缩管1", "热缩管2"}.ToList();
		}
		protected override StringPair _get_wire_info()
		{
			StringPair wirestr = new StringPair();
			
			int i = 0;
			string xh = "";
			StringTable xxtb = new StringTable();
			StringPair xxmap = new StringPair();
			foreach(StringPair p in this.SheathWire){
				i++;
				// na holds this wire's values in wireInfo order.
				List<string> na = p ^ wireInfo ;
				
				if(p.Keys.Contains("线号") && p["线号"] != "")
				{
					xh = p["线号"];
					// Looks up the cut-analysis rows by loop number, and only the first match is
					// used. Each present A or B foot value is appended to both the column list and
					// na, so names and values stay aligned.
					xxtb = xxfxContent ^ new StringPair(new string[]{"回路号"}.ToList(), new string[] {xh}.ToList());
					//如果有，提取A前脚高度----》内刀高度1
					if(xxtb.Count() > 0)
					{
						xxmap = xxtb[0];
						if(xxmap.Keys.Contains("A前脚高度")&& xxmap["A前脚高度"] != "")
						{
							wireInfo.Add("内刀高度1");
							na.Add(xxmap["A前脚高度"]);
						}
						if(xxmap.Keys.Contains("A前脚宽度") && xxmap["A前脚宽度"] != "")
						{
							wireInfo.Add("内刀宽度1");
							na.Add(xxmap["A前脚宽度"]);
						}
						if(xxmap.Keys.Contains("B前脚高度") && xxmap["B前脚高度"] != "")
						{
							wireInfo.Add("内刀高度2");
							na.Add(xxmap["B前脚高度"]);
						}
						if(xxmap.Keys.Contains("B前脚宽度") && xxmap["B前脚宽度"] != "")
						{
							wireInfo.Add("内刀宽度2");
							na.Add(xxmap["B前脚宽度"]);
						}
					}
				}
				
				// Renames each column with the 1-based wire index i. For the second wire, "端子1"
				// becomes "端子2A", "剥皮2" becomes "剥皮2B" and "线号" becomes "线号2".
				List<string> k = wireInfo.Select((string s)=>{
					if(s.Substring(s.Length - 1,1)=="1")
					{
						return s.Substring(0,s.Length -1 ) + i.ToString() + "A";
					}else if(s.Substring(s.Length -1,1)=="2")
					{
						return s.Substring(0,s.Length - 1) + i.ToString() + "B";
					}else{
						return s + i.ToString();
					}
				}).ToList();
				wirestr = wirestr + new StringPair(k,na.ToList());
				// The inner blade columns are removed again, so the next wire starts from the base
				// list.
				if(wireInfo.Contains("内刀高度1"))
				{
					wireInfo.Remove("内刀高度1");
				}
				if(wireInfo.Contains("内刀宽度1"))
				{
					wireInfo.Remove("内刀宽度1");
				}
				if(wireInfo.Contains("内刀高度2"))
				{
					wireInfo.Remove("内刀高度2");
				}
				if(wireInfo.Contains("内刀宽度2"))
				{
					wireInfo.Remove("内刀宽度2");
				}
			}
			return wirestr;

		}
		
		public override void Draw()
		{
			if(SheathWire == null || SheathWire.Count==0)
			{
				throw new Exception("护套线组内没有一根电线");
			}
			StringPair wireTable = _get_wire_info();
			if(tilesContent != null && tilesContent.Count != 0)
			{
				// Title data is merged in after all the wire columns.
				wireTable = wireTable + tilesContent;
			}
			//提取外被剥皮1
			string wbbp1 = _get_fork_length_1();
			wireTable.Add("外被剥皮1",wbbp1);
			
			//提取外被剥皮2
			string wbbp2 = _get_fork_length_2();
			wireTable.Add("外被剥皮2",wbbp2);
			
			//提取押线部分护套颜色
			string yxbhsys = _get_jxb_sheath_color();
			wireTable.Add("外被颜色",yxbhsys);
			
			string clcdg = _get_sheath_wire_length();
			wireTable.Add("裁线长度",clcdg);
			
			// The block name and a zero insertion point go into the attributes; the actual
			// placement uses insertPoint.
			wireTable.Add("块名","护套线工艺卡");
			wireTable.Add("插入点X","0.0");
			wireTable.Add("插入点Y","0.0");
			
			ObjectId playerID = AttribBlock.InsertBlock(wireTable,insertPoint);
			entitys.Add(playerID);
		}
	}
}
