/*
 * Builds one twisted-wire card. Each wire in spinWire yields numbered columns. Twist pitch and
 * split lengths are gathered from sourceContent across the whole group and checked for agreement.
 * Draw inserts the block whose name depends on the wire count, using the first collected pitch and
 * split length. The lists belong to the instance, so each call of _get_wire_info adds to them.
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
	/// 添加绞线号	--- 绞线图-->读取汇总表中该绞线对应的信息
	public class VelvitroSpinCard:SpinCard
	{
		/// <summary>
		/// colorDict together with curys decides which color translation applies.
		/// </summary>
		public WireColor colorDict{get;set;}
		public string curys{get;set;}
		
		//对应billhz中 绞距  开叉长度
		public List<string> jjlist{get;set;}
		/// <summary>
		/// kccdlistA gathers the split lengths found for both ends. Draw uses its first entry after
		/// duplicates are removed.
		/// </summary>
		public List<string> kccdlistA{get;set;}
		public List<string> kccdlistB{get;set;}
		
		public VelvitroSpinCard():base()
		{
			jjlist = new List<string>();
			kccdlistA = new List<string>();
			kccdlistB = new List<string>();
		}
		
		protected override StringPair _get_wire_info()
		{
			StringPair wirestr = new StringPair();
			int i = 0;
			string xh = "";
			string hlh = "";
			StringTable xxtb = new StringTable();
			StringPair xxmap = new StringPair();
			foreach (StringPair p in spinWire)
			{
				wireInfo.Clear();
				// The column list is rebuilt for each wire. Positions 1 and 2 are included so both
				// ends can be looked up.
				wireInfo = new string[]{"线号", "线径", "颜色", "裁线长度", "端子1", "剥皮1", "剥皮2", "端子2", "防水栓1", "防水栓2",
					"闭口管1", "闭口管2", "热缩管1", "热缩管2","位置1","位置2"}.ToList();
				StringPair na = new StringPair(wireInfo, (p ^ wireInfo).ToArray());
				if(na["线号"] != "")
				{
					// xh keeps the part before the first dot, for example "12" from "12.3", and is
					// used in the alerts.
					xh = na["线号"].Split('.')[0];
				}
				
				if(this.colorDict != null && na["颜色"] != "")
				{
					// curys "1" uses ecColorTrans2 and "2" uses ecColorTrans; any other value
					// leaves the color as read.
					if(curys == "1")
					{
						na["颜色"] = colorDict.ecColorTrans2(na["颜色"]);
					}else if(curys == "2")
					{
						na["颜色"] = colorDict.ecColorTrans(na["颜色"]);
					}
				}
				StringTable ndanme = new StringTable();
				StringTable llenlistA = new StringTable();
				StringPair x_llenMapA = new StringPair();
				StringTable llenlistB = new StringTable();
				StringPair x_llenMapB = new StringPair();
				if(na["线号"] != "")
				{
					// Every row with this wire number adds its pitch, if it has one.
					ndanme = sourceContent ^ new StringPair(new string[]{"线号"}, new string[]{na["线号"]});
					if(ndanme.Count() > 0)
					{
						foreach(StringPair xpa in ndanme)
						{
							if(xpa.Keys.Contains("绞距") && xpa["绞距"]!="")
							{
								jjlist.Add(xpa["绞距"]);
							}
							
						}
					}
					if(na["位置1"] != "")
					{
						// The first row matching both wire number and end position gives the split
						// length. The value for end 2 goes into the same list.
						llenlistA = sourceContent ^ new StringPair(new string[]{"线号","位置"}, new string[]{na["线号"],na["位置1"]});
						if(llenlistA.Count()>0)
						{
							x_llenMapA = llenlistA[0];
							if(x_llenMapA.Keys.Contains("开叉长度")&& x_llenMapA["开叉长度"] != "")
							{
								kccdlistA.Add(x_llenMapA["开叉长度"]);
							}
						}
					}
					if(na["位置2"] != "")
					{
						llenlistB = sourceContent ^ new StringPair(new string[]{"线号","位置"}, new string[]{na["线号"],na["位置2"]});
						if(llenlistB.Count() > 0)
						{
							x_llenMapB = llenlistB[0];
							if(x_llenMapB.Keys.Contains("开叉长度") && x_llenMapB["开叉长度"] != "")
							{
								kccdlistA.Add(x_llenMapB["开叉长度"]);
							}
						}
					}
				}
				
				//获取绞线开叉的信息
				if(p.Keys.Contains("线号") && p["线号"] != "")
				{
					hlh = p["线号"];
					// Foot values found by loop number are added under names ending in 1 or 2, so
					// the renaming below turns them into A and B columns.
					xxtb = xxfxContent ^ new StringPair(new string[]{"回路号"},new string[]{hlh});
					if(xxtb.Count() > 0)
					{
						xxmap = xxtb[0];
						if(xxmap.Keys.Contains("A前脚高度") && xxmap["A前脚高度"] != "")
						{
							na.Add("内刀高度1",xxmap["A前脚高度"]);
						}
						if(xxmap.Keys.Contains("A前脚宽度") && xxmap["A前脚宽度"] != "")
						{
							na.Add("内刀宽度1",xxmap["A前脚宽度"]);
						}
						if(xxmap.Keys.Contains("B前脚高度") && xxmap["B前脚高度"] != "")
						{
							na.Add("内刀高度2",xxmap["B前脚高度"]);
						}
						if(xxmap.Keys.Contains("B前脚宽度") && xxmap["B前脚宽度"] != "")
						{
							na.Add("内刀宽度2",xxmap["B前脚宽度"]);
						}
					}
				}
				
				i++;
				// Renames as on the sheath card. For wire 1, "位置2" becomes "位置1B" and "颜色" becomes
				// "颜色1".
				wirestr = wirestr + new StringPair(na.Select((KeyValuePair<string,string> kv)=>{
					string key;
					string val;
				
					if(kv.Key.Substring(kv.Key.Length -1,1)=="1")
					{
						key = kv.Key.Substring(0,kv.Key.Length -1) + i.ToString() + "A";
						val = kv.Value;
					}else if(kv.Key.Substring(kv.Key.Length -1,1) == "2")
					{
						key = kv.Key.Substring(0,kv.Key.Length -1) + i.ToString() + "B";
						val = kv.Value;
					}else{
						key = kv.Key + i.ToString();
						val = kv.Value;
					}
					return new KeyValuePair<string,string>(key,val);
				}));
			}
			if(jjlist!=null && jjlist.Count() >0)
			{
				// Distinct leaves one value when all wires agree. More than one value raises an
				// alert naming the last wire number seen.
				jjlist = jjlist.Distinct().ToList();
				if(jjlist.Count() > 1){
					Application.ShowAlertDialog("\n当前绞线 " + xh + " 绞距 信息不统一，请检查！");
				}
			}
			if(kccdlistA!=null && kccdlistA.Count() >0)
			{
				kccdlistA = kccdlistA.Distinct().ToList();
				if(kccdlistA.Count() > 1 ){
					Application.ShowAlertDialog("\n当前绞线"+ xh+ "  开叉长度 信息不统一，请检查！");
				}
			}
			return wirestr;
		}
		public override void Draw()
		{
			if(spinWire == null || spinWire.Count == 0)
			{
				throw new Exception("绞线组内没有一根电线");
			}
			StringPair wireTable = (StringPair)_get_wire_info();
			if(this.tilesContent != null){
				wireTable = wireTable + (StringPair)tilesContent;
			}
			//添加绞距  开叉长度
			if(jjlist != null && jjlist.Count() > 0)
				wireTable.Add("绞距",jjlist[0]);
			if(kccdlistA != null && kccdlistA.Count() > 0)
				wireTable.Add("开叉长度",kccdlistA[0]);
			wireTable.Add("绞后长度",_get_spin_length());
			
			// The block variant follows the wire count: one or two wires use 2, three use 3, and
			// four or more use 4.
			if(spinWire.Count <= 2)
			{
				wireTable.Add("块名","绞线工艺卡2");
			}else if(spinWire.Count == 3)
			{
				wireTable.Add("块名","绞线工艺卡3");
			}else{
				wireTable.Add("块名","绞线工艺卡4");
			}
			wireTable.Add("插入点X","0.0");
			wireTable.Add("插入点Y","0.0");
			
			ObjectId playerID = AttribBlock.InsertBlock(wireTable,insertPoint);
			entitys.Add(playerID);
		}
	}
}
