/*
 * Lays out a row of short-circuit diagrams and then packs them into framed pages. Draw gathers the
 * short and merge descriptions and sorts them. It then builds one ShortCutVelvitro per
 * description, starting at a picked point, gives each the color dictionary and title data, draws
 * it and records it in _shortCuts. Pack must run after Draw, because it reads each short's entitys
 * and the currentpoint set by Draw. It fills frames from the top down and numbers the pages once
 * every frame is filled.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace Wire
{
	public class AllShortCutVelvitro:AllShortCut
	{
		public WireColor colorDict { get; set; }
		
		protected List<ShortCut> _mshortCuts
		{
			get;
			set;
		}
		
		public Point3d currentpoint { get; set; }
		public AllShortCutVelvitro():base()
		{
			currentpoint = new Point3d();
		}
		/// <summary>
		/// Builds one short centered at insertPoint. Its wire ends come from the _wireEnds field,
		/// which Draw fills through _extract_wire_ends before any short is built.
		/// </summary>
		protected override ShortCut _init_one_short(StringTable wireContent,StringTable sourceContent,StringTable wireEnds,StringPair shortDescrib,Point2d insertPoint)
		{
			ShortCut a = new ShortCutVelvitro();
			
			a.wireContent = wireContent;
			a.sourceContent = sourceContent;
			a.wireEnds = _wireEnds;
			a.shortDescrib = shortDescrib;
			a.center = insertPoint;
			return a;
		}
		public override void Draw()
		{
			_extract_wire_ends();
			StringTable shorts = _extract_short_describ();
			shorts.AddRange(_extract_merge_describ());
			Point3d point = this._get_point();
			// The picked point is kept so that Pack can place the first frame at the same spot.
			this.currentpoint = point;
			Point2d p = new Point2d(point.X,point.Y);
			if(shorts.Count() > 0)
			{
				// Sorting happens before any placement, so the left-to-right order of the drawn
				// shorts follows the sorted order.
				shortsSort_hlcount(shorts);
				foreach(var shortDescrib in shorts)
				{
					// All shorts share the same wire, source and end tables; only the description
					// and the center differ.
					ShortCut a = _init_one_short(wireContent,sourceContent,_wireEnds,shortDescrib,p);
					((ShortCutVelvitro)a).colorDict = this.colorDict;
					((ShortCutVelvitro)a).tilesContent = tilesContent;
					a.Draw();
					_shortCuts.Add(a);
					// Each next short sits 150 units to the right of the one before, so the third
					// one starts at the picked X plus 300.
					p += new Vector2d(150,0);
				}
			}
		}
		
		public override void Pack()
		{
			List<List<ObjectId>> _ents = new List<List<ObjectId>>();
			foreach(ShortCut a in _shortCuts)
			{
				_ents.Add(a.entitys);
			}
			StringPair a1;
			if(this.tilesContent!=null){
				//复制图框参数
				a1 = new StringPair(this.tilesContent.Keys,this.tilesContent ^ this.tilesContent.Keys);
				a1.Remove("块名");a1.Remove("插入点X");a1.Remove("插入点Y");
				a1.Add("块名","接线图外框");
			}else{
				a1 = new StringPair(new string[]{"块名"},new string[]{"接线图外框"});
			}
			
			if(a1.Keys.Contains("日期"))
			{
				a1.Remove("日期");
			}
			// The date key is removed first so that the frame always carries today's date in
			// yyyy-MM-dd form.
			a1.Add("日期",DateTime.Now.ToString("yyyy-MM-dd"));
			
			int i = 0;
			List<EntityPack> epackList = new List<EntityPack>();
			while(_ents.Count > 0)
			{
				EntityPack 实体框 = new EntityPack();
				实体框.outFrame = a1;	//初始化图框信息
				实体框.minShift = new Point2d(25,-236.1);
				实体框.maxShift = new Point2d(204.5,-80.4);
				实体框.vertShift = new Point2d(0,10);
				实体框.insertPoint = new Point2d(this.currentpoint.X,this.currentpoint.Y);
				
				// Pack takes entity lists from _ents for one frame. When it fails, an alert is
				// shown and the first list is dropped, so the next attempt starts without it.
				if(!实体框.Pack(_ents))
				{
					Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
					if(_ents.Count>0)
					{
						_ents.RemoveAt(0);//扔掉第一个
					}
					continue;
				}
				epackList.Add(实体框);
				// Each filled frame moves the next one 330 units down.
				this.currentpoint -= new Vector3d(0,330,0);
			}
			// Page numbers start at 1, and every frame is told the final frame count as its total.
			for(i=0;i < epackList.Count; i++)
			{
				epackList[i].SetPage(1+i);
				epackList[i].TotalPage(epackList.Count);
			}
		}
	}
}
