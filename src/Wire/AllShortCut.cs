/*
 * Builds and lays out short-circuit point drawings in AutoCAD from tables read out of the current
 * drawing. The constructor reads the company code, loads the source table and asks the user to
 * pick drawing tables, then collects the 端子 and 防水栓 rows. Draw first derives the wire-end table.
 * It then gathers short-point descriptions from source rows with 短路线号 and from wire ends that
 * share a 位置 and 孔位, and draws one ShortCut per description. Pack must follow Draw, because it
 * arranges the entities that Draw stored in _shortCuts onto numbered frame pages.
 */
namespace Wire
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Autodesk.AutoCAD.ApplicationServices;
	using Autodesk.AutoCAD.EditorInput;
	using Autodesk.AutoCAD.Geometry;
	using Fenbevia;
	using Autodesk.AutoCAD.DatabaseServices;
	
	///<summary>
	///<para>全部短路点，在INIT中预处理了总表</para>
	///<para>批量短路点载入后，可通过draw绘制，通过pack排版</para>
	///</summary>
	public class AllShortCut
	{
		///<summary>
		///<para>接线表</para>
		///<para>机加工短路点表</para>
		///</summary>
		public StringTable wireContent;
		
		///<summary>
		///<para>下线分析表</para>
		///</summary>
		public StringTable xxfxContent;
		
		///<summary>
		///<para>短路点构成列表</para>
		///<para>短路点的含义指示出来源</para>
		///<para>（总目录下面的总履历表中）名字叫“短路点构成表”</para>
		///</summary>
		public StringTable shortContent;
		
		public StringTable hlbContent;
		
		///<summary>
		///<para>短路点的履历表，是总目录下面的总履历表中</para>
		///<para>真正分解的端子在此，所以重要</para>
		///</summary>
		public StringTable sourceContent;
		
		public StringPair tilesContent { get; set; }
		
		public string curys { get; set; }
		
		///<summary>
		///<para>端子信息 from screen</para>
		///</summary>
		public StringTable dwgterminalData { get; set; }
		
		///<summary>
		///<para>防水栓信息 from screen</para>
		///</summary>
		public StringTable dwgfssData { get; set; }
		
		///<summary>
		///<para>线端信息</para>
		///</summary>
		protected StringTable _wireEnds;
		
		
		///<summary>
		///<para>短路点列表</para>
		///</summary>
		protected List<ShortCut> _shortCuts;
		
		public int shortnum;
		
		public string leibie;//判断当前统计表的类别
		
		public int mshortnum;//导入来源表为其他种类短路点显示的编号
		
		/// <summary>
		/// Read once in the constructor. It picks which tables are prompted for, and later picks
		/// the E1 format of merged short points.
		/// </summary>
		private string companyno;
		
		///<summary>
		///<para>线端连接短路点初始化</para>
		///<para>核心任务是载入三张表、处理短路区段供抽取短路点子表</para>
		///</summary>
		public AllShortCut()
		{
			// The code selects the branch below, so constructing this object can prompt the user
			// for several tables in a row.
			companyno=Fenbevia.CallLisp.GetCompanyCode();//公司编号
			string sourcetablepath="";
			if(companyno=="18")
			{
				// A non-empty configured path overrides the default source drawing; an empty
				// result falls back to the parameterless overload.
				sourcetablepath=MultiConfig.CurrentConfig();
				if(sourcetablepath!="")
				{
					sourceContent = new StringTable(AttribBlock.DataSourceFromDwg(sourcetablepath));
				}
				else
				{
					sourceContent = new StringTable(AttribBlock.DataSourceFromDwg());
				}
				
				wireContent = TableProcess.ParseDrawingTable("\n请选择接线表");
				xxfxContent = TableProcess.ParseDrawingTable("\n请选择下线分析表");
				shortContent = TableProcess.ParseDrawingTable("\n请选择短路点构成号列表");
			}
			
			else if(companyno=="21")
			{
				sourceContent = new StringTable(AttribBlock.DataSourceFromDwg());
				wireContent = TableProcess.ParseDrawingTable("\n请选择接线表");
				hlbContent = TableProcess.ParseDrawingTable("\n请选择回路表");
			}
			else if(companyno=="24")
			{
				sourcetablepath=MultiConfig.CurrentConfig();
				if(sourcetablepath!="")
				{
					sourceContent = new StringTable(AttribBlock.DataSourceFromDwg(sourcetablepath));
				}
				else
				{
					sourceContent = new StringTable(AttribBlock.DataSourceFromDwg());
				}
				
				wireContent = TableProcess.ParseDrawingTable("\n请选择接线表");
			}
			else{
				sourceContent = new StringTable(AttribBlock.DataSourceFromDwg());
				wireContent = TableProcess.ParseDrawingTable("\n请选择接线表");
			}
			
			
			
			dwgterminalData = new StringTable();
			dwgfssData = new StringTable();
			// Every row keeps only 名称, 编码 and 供方编码, and a row is kept only when 供方编码 is non-empty.
			foreach(StringPair p in sourceContent)
			{
				if(p.Keys.Contains("名称") && p["名称"]=="端子")
				{
					List<string> pre = new string[] {"名称", "编码", "供方编码" }.ToList();
					StringPair pcut = new StringPair(pre, p^pre);
					if (pcut["供方编码"]!=""){dwgterminalData.Add(pcut);}		
				}
				if(p.Keys.Contains("名称") && p["名称"]=="防水栓")
				{
					List<string> pre = new string[] {"名称", "编码", "供方编码" }.ToList();
					StringPair pcut = new StringPair(pre, p^pre);
					if (pcut["供方编码"]!=""){dwgfssData.Add(pcut);}		
				}
			}
			_shortCuts = new List<ShortCut>();
			
			shortnum = 0;
			mshortnum = 0;//不同来源表短路及其横担导出编号
			tilesContent = new StringPair();
		}
		
		///<summary>
		///<para>先去来源表中提取线端子列表</para>
		///<para>初始仅仅需要的键名 线号、位置、孔位</para>
		///<para>处理短路点</para>
		///</summary>
		protected void _extract_wire_ends()
		{
			// localSource holds only rows that have 线号, E1 and E2, so the r["线号"] lookup further
			// down always finds its key.
			StringTable localSource = new StringTable();
			StringTable wireEnds = new StringTable();
			localSource.AddRange(sourceContent);
			localSource.RemoveAll((p) =>
			                      {
			                      	return !(new string[] { "线号", "E1","E2" }.All((q) =>
			                      	                                           {
			                      	                                           	return (p.Keys.Contains(q));
			                      	                                           }));
			                      }
			                     );
			foreach(StringPair p in sourceContent)
			{
				
				//线的位置要体现在线端的分布当中，但是有的表格需要根据线号的格式，拆分成为特定的内容
				//线端分布中的要求，线号位置都有再说
				if(p.Keys.Contains("线号") && p.Keys.Contains("位置"))
				{
					wireEnds.Add(p);
				}
				
				if(p.Keys.Contains("短路线号") && p.Keys.Contains("E1"))
				{
					//短路线线号终止序列
					string [] sequence =  p["短路线号"].Split('/');
					string wire = p["E1"];
					foreach(string code in sequence)
					{
						//找到source表中对应的连接行
						//核心任务是构造双端形式的线端信息
						//每循环fetch一行，就要向wireend的list向末尾新增加一行双端连接信息
						//双端连接信息是合并map的过程
						List<StringPair> rows = localSource.FindAll((r)=>{return (r["线号"] == code);});
						StringPair part1 = new StringPair();
						if(rows.Count()>=1)
						{
							// Every column except 线号, E1, E2 and the block fields is
							// copied, whatever the row's key order.
							part1 = new StringPair(rows[0].Where((kv)=>{return ( !  (new string[] {"线号", "E1", "E2","块名","插入点X","插入点Y","Ha-Dl"}.Contains(kv.Key)));}));
						}
						StringPair part2 = new StringPair();
						if(p.Keys.Contains("位置")) part2.Add("位置", p["位置"]);
						if(p.Keys.Contains("辅助")) part2.Add("辅助", p["辅助"]);
						if(p.Keys.Contains("剥皮")) part2.Add("剥皮", p["剥皮"]);
						// The column is renamed here: 对应簧片 in the source row becomes 短路簧片 in the
						// wire end.
						if(p.Keys.Contains("对应簧片"))part2.Add("短路簧片", p["对应簧片"]);
						part2.Add("线号", code);
						part2.Add("E1", wire);
						part2 = part2 + part1;
						wireEnds.Add(part2);
					}
				}
			}
			//筛选其中带有直径、线种、编码的行出来
			List<StringPair> had = wireEnds.FindAll((p) => {return p.Keys.Contains("线径");});
			List<StringPair> nohad = wireEnds.FindAll((p) => {return !(p.Keys.Contains("线径"));});
			foreach(StringPair row in nohad)
			{
				// Each row without 线径 copies 线号, 线径, 线种 and 编码 from the first row with the same 线号
				// that has 线径, and never overwrites a key it already has.
				List<StringPair> tmp = had.FindAll((p) => {return (p["线号"] == row["线号"]);} );
				if(tmp.Count>0)
				{
					foreach(KeyValuePair<string,string> p in tmp[0])
					{
						List<string> waitfor = new string[] { "线号", "线径", "线种", "编码" }.ToList();
						if(waitfor.Contains(p.Key) && !(row.Keys.Contains(p.Key)))
						{
							row.Add(p.Key, p.Value);
						}
					}
				}
			}
			StringTable merge = new StringTable();
			merge.AddRange(had);

			merge.AddRange(nohad);

			// Rows that had 线径 from the start come first, followed by the filled-in rows.
			_wireEnds = merge;
		}

		///<summary>
		///<para>提取短路点构成信息</para>
		///</summary>
		///<returns></returns>
		protected StringTable _extract_short_describ()
		{
			StringTable describ = new StringTable();
			describ.AddRange(sourceContent.FindAll((p) => {return p.Keys.Contains("短路线号");}));
			return describ;
		}
		
		///<summary>
		///<para>合并短路点信息</para>
		///<para>这是第二张图中的点，要合并点需要先分出列再考虑合并（一开始不考虑第二表格式要求）</para>
		///</summary>
		///<returns></returns>
		protected StringTable _extract_merge_describ()
		{
			StringTable tmp = new StringTable();
			StringTable tmp2 = new StringTable();
			StringTable merge = new StringTable();
			
			foreach(StringPair row in _wireEnds)
			{
				// Rows where 位置 or 孔位 is empty are skipped, so they never form a merged point.
				List<string> seq = row^ new string[] { "位置", "孔位"};
				if( !  seq.Contains(""))
				{
					tmp.Add(new StringPair(new string[] { "位置", "孔位"}, seq));
				}
			}
			// Each pass keeps the first pair and removes all of its duplicates, which leaves tmp2
			// holding each distinct 位置/孔位 pair once, in first-seen order.
			while(tmp.Count > 0)
			{
				StringPair thisLocationHole = tmp[0];
				tmp2.Add(thisLocationHole);
				tmp.RemoveAll((p) => {return p["位置"] == thisLocationHole["位置"] && p["孔位"] == thisLocationHole["孔位"];});
			}
			//短路点的起终合并处理，终只要那列记录是唯一的，那么说明有可能需要合并		
			foreach(StringPair row in tmp2)
			{
				// A pair becomes a merged short point only when the lookup returns two or more
				// wire ends.
				if((_wireEnds ^ row).Count >= 2)
				{
					StringTable thisPack = _wireEnds ^ row;
					StringPair combine = new StringPair();
					combine += row;
					// The 线号 values are joined in row order, so wire ends A, B and C give "A/B/C".
					combine.Add("短路线号", thisPack.Select((p) => {return p["线号"];}).Aggregate((n,c) => {return n + "/" + c;}));
					
					combine.Add("对应簧片", thisPack.Select((p) => {return p.Keys.Contains("对应簧片")?p["对应簧片"]:"";})
					                .Aggregate((n,c) => {return (n != "") ? n : c;}));
					combine.Add("辅助", thisPack.Select((p) => {return p.Keys.Contains("辅助")?p["辅助"]:"";})
					                .Aggregate((n,c) => {return (n != "") ? n : c;}));
					merge.Add(combine);
					// E1 is added after the Add call above, and it still reaches the stored entry
					// because combine is the same object. For example, 位置 "X1" and 孔位 "3" give
					// "X1#3" under code 18, and "X1" otherwise.
					if(companyno=="18")
					{
						combine.Add("E1", combine["位置"] + "#" + combine["孔位"]);
					}
					else
					{
						combine.Add("E1", combine["位置"]);
					}
				}
			}	
			return merge;
		}
		///<summary>
		///<para>根据构成信息一次构造一个短路点</para>
		///<para>虚函数</para>
		///<para>素材只有组合点一种</para>
		///<para>其他“重叠点”和“横担点”去掉</para>
		///</summary>
		protected virtual ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
		{
			return new ShortCut(){wireContent = wireContent, sourceContent = sourceContent, wireEnds = _wireEnds, shortDescrib = shortDescrib, center=insertPoint};
		}
		///<summary>
		///<para>根据构成信息一次构造一个短路点</para>
		///<para>虚函数</para>
		///<para>素材只有组合点一种</para>
		///<para>其他“重叠点”和“横担点”去掉</para>
		///</summary>
		protected virtual ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint,int shortnum)
		{
			return new ShortCut(){wireContent = wireContent, sourceContent = sourceContent, wireEnds = _wireEnds, shortDescrib = shortDescrib, center=insertPoint };
		}
		protected virtual ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint,int shortnum,string leibie)
		{
			return new ShortCut(){wireContent = wireContent, sourceContent = sourceContent, wireEnds = _wireEnds, shortDescrib = shortDescrib, center=insertPoint };
		}
		///<summary>
		///<para>取点</para>
		///</summary>
		protected Point3d _get_point()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Editor ed = doc.Editor;
			PromptPointResult res = ed.GetPoint("\n请选择短路点的插入起始点:");
			// A cancelled or failed prompt yields the origin, so drawing or packing then starts at
			// (0,0).
			if(res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return new Point3d(0, 0, 0);
			return res.Value;
		}
		
		///<summary>
		///<para>按端子从小到大排序</para>
		///<para>int类型，且以小数点区分，具体形式如下：1　1.1 ２．１，２．２</para>
		///</summary>
		///<param name="allshorts"></param>
		public void shortsSort(ref StringTable allshorts)
		{
			if(allshorts.Count() > 0)
			{
				// The comparison splits E1 at the first '.', compares the parts before it, and on
				// a tie compares the parts after it as strings. "2.1" against "2.2" compares "1"
				// with "2" and sorts first; "2" has an empty suffix, so it sorts before "2.1".
				allshorts.Sort((p, q) => {
				               	string x0 = p["E1"];
				               	string y0 = q["E1"];
				               	string x = x0;
				               	string xx = "";
				               	string y = y0;
				               	string yy = "";
				               	if(x0.IndexOf('.') > -1)
				               	{x = x0.Split('.')[0]; xx = x0.Split('.')[1];}
				               	if(y0.IndexOf('.') > -1)
				               	{y = y0.Split('.')[0]; yy = y0.Split('.')[1];}
				               	if(x.CompareTo(y) == 0)
				               	{return xx.CompareTo(yy);}
				               	return (x.CompareTo(y));
				               }
				              );
			}
		}
		
		///<summary>
		///<para>获取短路点的线端</para>
		///</summary>
		///<param name="shortCut">需包含上线搭接，因为我司短路点是以此为准</param>
		///<returns></returns>
		public List<string> shortGetWireCode(StringPair shortCut)
		{
			string tmp = shortCut["短路线号"];
			List<string> res = new List<string>();
			// Only a value that contains '/' is split, so a single code without a slash adds
			// nothing from 短路线号 and the result may hold only the 搭接 value.
			if( tmp.IndexOf('/') > -1)
			{
				res = tmp.Split('/').ToList();
			}
			if(shortCut.Keys.Contains("搭接") && !string.IsNullOrEmpty(shortCut["搭接"]))
			{
				res.Add(shortCut["搭接"]);
			}
			return res;
		}
		
		
		
		public void shortsSort_hlcount(StringTable allshorts)
		{
			if(allshorts.Count() > 0)
			{
				// Sorts in ascending order by the number of slash-separated codes in 短路线号. "A/B"
				// counts 2 and "A/B/C" counts 3, while a value with no '/' counts 0.
				allshorts.Sort((p, q) => {
				               	string x0 = p["短路线号"];
				               	string y0 = q["短路线号"];
				               	List<string> x = new List<string>();
				               	List<string> y = new List<string>();
				               	if(x0.IndexOf('/') > -1)
				               	{x = x0.Split('/').ToList() ; }
				               	if(y0.IndexOf('/') > -1)
				               	{y = y0.Split('/').ToList() ; }
				               	int xcount = x.Count();
				               	int ycount = y.Count();
				               	return (xcount.CompareTo(ycount));
				               }
				              );
			}
		}
		///<summary>
		///<para>绘制全部短路点</para>
		///</summary>
		public virtual void Draw()
		{
			// This must run first, because the merged descriptions are built from _wireEnds.
			_extract_wire_ends();
			StringTable shortDescrib = _extract_short_describ();
			shortDescrib.AddRange(_extract_merge_describ());
			Point3d column = _get_point();
			Point2d insertPoint = new Point2d(column.X, column.Y);
			foreach(StringPair p in shortDescrib)
			{
				
				// Each short point is also stored in _shortCuts, which Pack reads later.
				ShortCut tmp = _init_one_short(wireContent, sourceContent, _wireEnds, p, insertPoint);
				tmp.Draw();
				_shortCuts.Add(tmp);
				// Points are placed 150 units apart along X; a start of (100,200) puts the second
				// point at (250,200).
				insertPoint += new Vector2d(150, 0);
			}
		}
		
		
		///<summary>
		///<para>排版函数</para>
		///</summary>
		public virtual void Pack()
		{
			List<List<ObjectId>> tmp = new List<List<ObjectId>>();
			foreach(ShortCut n in _shortCuts)
			{
				tmp.Add(n.entitys);
			}
			Point3d column = _get_point();
			// The frame attributes come from the first source row that has both 车型 and 线束编号. Its
			// block fields are replaced so the frame is drawn as the 短路工艺卡外 block.
			StringPair outFrame =  sourceContent.Find((p) => { return p.Keys.Contains("车型") && p.Keys.Contains("线束编号"); });
			if(outFrame != null)
			{
				outFrame = new StringPair(outFrame.Keys, outFrame ^ outFrame.Keys);
				outFrame.Remove("块名");outFrame.Remove("插入点X");outFrame.Remove("插入点Y");
				outFrame.Add("块名", "短路工艺卡外");
			}
			else
			{
				outFrame = new StringPair( new string[] { "块名" }, new string[] { "短路工艺卡外" } );
			}
			
			List<EntityPack> allPacks = new List<EntityPack>();
			// The loop ends only when tmp is empty. On a failed Pack, the first group is dropped
			// after the alert so the loop can progress; on success, the next page starts 300 units
			// lower.
			while(tmp.Count > 0)
			{
				
				EntityPack curPack = new EntityPack();
				curPack.outFrame = outFrame;
				
				curPack.minShift = new Point2d(0, -260);
				curPack.maxShift = new Point2d(191.74, 0);
				curPack.insertPoint = new Point2d(column.X, column.Y);
				if ( ! (curPack.Pack(tmp)))
				{
					Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
					if (tmp.Count>0){tmp.RemoveAt(0);}
				}
				else
				{
					allPacks.Add(curPack);
					column -= new Vector3d(0, 300, 0);
				}
			}
			// Pages are numbered once all of them exist, so with three pages each gets 1, 2 or 3
			// and a total of 3.
			for (int i = 0; i < allPacks.Count; i++)
			{
				allPacks[i].SetPage(1 + i);
				allPacks[i].TotalPage(allPacks.Count);
			}
			
		}
	}
}
