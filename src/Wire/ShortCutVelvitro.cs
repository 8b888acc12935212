/*
 * Draws one short-circuit diagram: a small rectangle for the joint, wire data above each
 * horizontal lead, labels above and below the rectangle, and the wire number and terminal at each
 * lead end. The methods override ShortCut hooks. Each one draws through a fresh CadSimply, adds
 * the new ids to _short_ents and commits. When colorDict is set, it translates the color shown on
 * the lead text. Pack does nothing here; pages are built by AllShortCutVelvitro.Pack.
 */
using Fenbevia;
using CadSimply = Fenbevia.CadSimpleSkitch;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
	public class ShortCutVelvitro:ShortCut
	{
		
		public WireColor colorDict { get; set; }
		
		protected override void _prepare_geo_param()
		{
			// Fixed geometry for this layout: the center is reset to the origin, and the rectangle
			// is 15 by 2.5.
			_center = new Point2d();
			_recSize = new Point2d(15,2.5);
			_slopWide = 8;
			_slopInter = 10;
			_horExt = 35;
		}
		
		protected override void _draw_center_squre()
		{
			
			CadSimply cs = new CadSimply();
			_short_ents.Add(cs.DrawSqure(_center,_recSize));
			// Two lines of 0.01 length are drawn at opposite corners, 85 left and 18 down and 85
			// right and 18 up of the center. They go into _short_ents like every other entity.
			Point2d _top = _center + new Vector2d(-85,-18);
			Point2d _bottom = _center + new Vector2d(85,18);
			
			Point2d _top1 = _center + new Vector2d(-85.01,-18);
			Point2d _bottom1 = _center + new Vector2d(85.01,18);
			
			_short_ents.Add(cs.DrawLine(new Point3d(_top.X,_top.Y,0),new Point3d(_top1.X,_top1.Y,0)));
			_short_ents.Add(cs.DrawLine(new Point3d(_bottom.X,_bottom.Y,0),new Point3d(_bottom1.X,_bottom1.Y,0)));
			
			cs.Commit();
			
			// Hiding uses a new CadSimply after the commit, so the lines already exist. The last
			// two entries of _short_ents are the two lines just added.
			cs = new CadSimply();
			
			cs.Hide(_short_ents[_short_ents.Count-1]);
			
			cs.Hide(_short_ents[_short_ents.Count-2]);
			
			cs.Commit();
		}
		
		protected override void _draw_text_above_hori(Point2d insert,string side,int num)
		{
			StringPair left = _get_side_wire(side,num);
			// Picks type, gauge, color and cut length in that order, so index 2 is the color that
			// the dictionary translates.
			List<string> strlist = left ^ new string[]{"线种", "线径", "颜色", "裁线长度"};
			if(colorDict!=null)
			{
				strlist[2] = colorDict.ecColorTrans(strlist[2]);
			}
			strlist.Reverse();
			char anchor = 'C';
			CadSimply cs = new CadSimply();
			// After Reverse, the fold puts each later item in front of the text built so far,
			// which restores the original order. For example, [len, color, gauge, type] yields
			// "type gauge color len".
			_short_ents.Add(cs.DrawText(strlist.Aggregate((string p,string n)=>{return n = n + " " + p;}),insert,insert,2.9,0.8,anchor));
			cs.Commit();
		}
		
		/// <summary>
		/// Nothing is drawn below the leads in this layout.
		/// </summary>
		protected override void _draw_text_below_hori(Point2d insert,string side,int num)
		{
		}
		
		protected override void _draw_text_above_squre(Point2d insert)
		{
			CadSimply cs = new CadSimply();
			// Joins the E1 value and the matching reed value with an asterisk. The label is
			// centered 1 unit above the rectangle's half height.
			string str = shortDescrib["E1"] + "*" + shortDescrib["对应簧片"];
			Point2d textInsert = _center + new Vector2d(0,_recSize.Y + 1);
			_short_ents.Add(cs.DrawText(str,textInsert,textInsert,2.5,0.8,'c'));
			cs.Commit();
		}
		
		protected override void _draw_text_below_squre(Point2d insert)
		{
			string str = "";
			// Without the auxiliary key, an empty string is drawn.
			if(shortDescrib.Keys.Contains("辅助"))
			{
				str = shortDescrib["辅助"];
			}
			char anchor = 'C';
			CadSimply cs = new CadSimply();
			_short_ents.Add(cs.DrawText(str,insert,insert,2.5,0.8,anchor));
			cs.Commit();
		}
		
		protected override void _draw_text_at_end(Point2d insert,string side,int num)
		{
			StringPair current = _get_side_wire(side,num);
			string poss = "";
			string terum = "";
			// When the row has a hole key, both position and hole must match end 1 or end 2. When
			// both ends share a position, the end without its own hole key is picked. Otherwise
			// position alone decides. If nothing matches, an alert is shown and poss stays empty.
			if(current.Keys.Contains("孔位"))
			{
				if(current["位置"] == current["位置1"] && current["孔位"] == current["孔位1"])
				{
					poss = "端子1";//用于显示
				}else if(current["位置"] == current["位置2"] && current["孔位"]==current["孔位2"])
				{
					poss = "端子2";
				}
				else{
					Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
				}
			}else if(current["位置1"] == current["位置2"])
			{
				if(current["位置"] == current["位置1"] && !current.Keys.Contains("孔位1"))
				{
					poss = "端子1";//用于显示
				}else if(current["位置"] == current["位置2"]  && !current.Keys.Contains("孔位2"))
				{
					poss = "端子2";
				}
				else{
					Application.ShowAlertDialog("没有找到符合条件的并压端子，请检查图纸！");
				}
			}else if (current["位置"] == current["位置1"])
			{
				poss = "端子1";
			}else if (current["位置"] == current["位置2"])
			{
				poss = "端子2";
			}
			else if((_leftByPass!=null && current["线号"] != _leftByPass["线号"]) )
			{
				Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
			}else if(_rightByPass != null && current["线号"] != _rightByPass["线号"])
			{
				Application.ShowAlertDialog("没有找到符合条件的端子，请检查图纸！");
			}
			
			// poss names the terminal column whose value is shown below the wire number.
			List<string> strlist = current ^ new string[]{"线号",poss};
			List<Point2d> strInsert = new List<Point2d>();
			char anchor;
			// Left-side labels are right-anchored 2 units left of the end, and right-side labels
			// are left-anchored 2 units right. The wire number sits 1.5 units above the end and
			// the terminal 3 units below.
			if(side == "left")
			{
				anchor = 'R';
				strInsert.Add(insert + new Vector2d(-2,1.5));
				strInsert.Add(insert - new Vector2d(2,3));
			}else{
				anchor = 'L';
				strInsert.Add(insert + new Vector2d(2,1.5));
				strInsert.Add(insert - new Vector2d(-2,3));
			}
			CadSimply cs = new CadSimply();
			for(int i = 0;i<2;i++)
			{
				if(i == 1)
				{
					terum = strlist[i];
					// An empty terminal is drawn as a question mark.
					if(terum == "")
					{
						strlist[1] = "?";
					}
				}
				
				_short_ents.Add(cs.DrawText(strlist[i],strInsert[i],strInsert[i],2.5,0.8,anchor));
			}
			cs.Commit();
		}
		
		public override void Pack()
		{}
	}
}
