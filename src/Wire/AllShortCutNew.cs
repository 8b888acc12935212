/*
 * Builds short-circuit drawings for a wire harness and packs them into framed process-card pages.
 * The constructor loads a source table from the drawing, a wiring table the user selects and, when
 * a template needs it, a per-wire construction table. Draw must run before Pack. Draw first fills
 * the shared _wireEnds table and then derives two kinds of descriptions: rows that carry "短路线号",
 * and merge groups of wire ends that share a "位置"/"孔位" pair. It draws one ShortCutNew per
 * description in a row from a picked point and records each drawing in _shortCuts or _mshortCuts.
 * Pack then hands those lists to PackOperating, which lays their entities out in EntityPack
 * frames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;


using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Fenbevia;

namespace Wire
{
    public class AllShortCutNew
    {
        /// <summary>
        /// 导线颜色库
        /// </summary>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// 导线端口表
        /// </summary>
        protected StringTable _wireEnds;

        /// <summary>
        /// 端子内容
        /// </summary>
        public StringPair tilesContent { get; set; }


        /// <summary>
        /// 源表
        /// </summary>
        public StringTable sourceContent;

        /// <summary>
        /// 导线表
        /// </summary>
        public StringTable wireContent;

        /// <summary>
        /// 导线构成表
        /// </summary>
        public StringTable wireConstruct;


        /// <summary>
        /// 短路簧片描述表
        /// </summary>
        protected List<ShortCutNew> _shortCuts;

        /// <summary>
        /// 合并簧片描述表
        /// </summary>
        protected List<ShortCutNew> _mshortCuts;

        /// <summary>
        /// 初始化表
        /// </summary>
        public AllShortCutNew()
        {
            sourceContent = new StringTable(AttribBlock.DataSourceFromDwg());

            // Prompts the user to pick the wiring table in the drawing; the result is passed
            // unchanged to every ShortCutNew that Draw creates.
            wireContent = TableProcess.ParseDrawingTable("\n请选择接线表");

            string pstrWireNumAboveStr = Appconfig.readtemplate("horiabove");
            string pstrWireNumBelowStr = Appconfig.readtemplate("horibelow");
            string pstrDoubleSideLeftStr = Appconfig.readtemplate("horiend1");
            string pstrDoubleSideRightStr = Appconfig.readtemplate("horiend2");
            string pstrSingleSide = Appconfig.readtemplate("horiend3");
            // The construction table is requested only if one of the five templates mentions
            // "单支线构成号"; otherwise wireConstruct stays null and is handed to each ShortCutNew as
            // null.
            if (pstrWireNumAboveStr.IndexOf("单支线构成号") != -1 || pstrWireNumBelowStr.IndexOf("单支线构成号") != -1 
                || pstrDoubleSideLeftStr.IndexOf("单支线构成号") != -1 || pstrDoubleSideRightStr.IndexOf("单支线构成号") != -1 || pstrSingleSide.IndexOf("单支线构成号") !=-1 )
            {
                wireConstruct = TableProcess.ParseDrawingTable("\n请选择单支线构成号列表");
            }
           

            _shortCuts = new List<ShortCutNew>();

            _mshortCuts = new List<ShortCutNew>();

            tilesContent = new StringPair();
        }

        /// <summary>
        /// 获取短路点的结构表
        /// 线束端子表
        /// 形左右两边存在的
        /// </summary>
        protected void _extract_wire_ends()
        {
            StringTable temp = new StringTable();

            StringTable wireEnds = new StringTable();

            temp.AddRange(sourceContent);

            // Keeps only rows that have all of "线号", "E1" and "E2", so temp acts as the lookup of
            // full wire rows by wire number.
            temp.RemoveAll(p => !new string[] {"线号", "E1","E2" }.All(q => p.Keys.Contains(q)));
                     
            
                 
                  
            // A source row can add entries twice: once as itself when it has "线号" and "位置", and
            // once for each wire number listed in its "短路线号".
            foreach(StringPair row in sourceContent)
            {
                if(row.Keys.Contains("线号")&&row.Keys.Contains("位置"))
                {
                    wireEnds.Add(row);
                }

                if(row.Keys.Contains("短路线号")&&row.Keys.Contains("E1"))
                {
                    // For example, "A1/A2" yields two entries, one with "线号" A1 and one with A2,
                    // both carrying this row's E1 value.
                    string[] temps = row["短路线号"].Split('/');

                    string ends = row["E1"];

                    foreach (string code in temps)
                    {
                        // Only the first row with a matching wire number is used; if there is
                        // none, codes stays empty and the entry holds only the location fields,
                        // "线号" and "E1".
                        List<StringPair> orginRows = temp.FindAll(p => p["线号"] == code);
                        StringPair codes = new StringPair();
                        if(orginRows.Count()>=1)
                        {
                            // Every column of the matching row is copied except the ones named in
                            // this list, whatever their order in the source row.
                            codes =new StringPair(orginRows[0].Where(p=> !new string[] {"线号","E1","E2","块名","插入点X","插入点Y","Ha-Dl"}.Contains(p.Key)));
                        }

                        StringPair locations = new StringPair();
                        if(row.Keys.Contains("位置"))
                        {
                            locations.Add("位置",row["位置"]);
                        }
                        if(row.Keys.Contains("辅助"))
                        {
                            locations.Add("辅助", row["辅助"]);
                        }
                        if(row.Keys.Contains("剥皮"))
                        {
                            locations.Add("剥皮",row["剥皮"]);
                        }
                        if (row.Keys.Contains("对应簧片"))
                        {
                            locations.Add("短路簧片", row["对应簧片"]);
                        }
                        locations.Add("线号",code);
                        
                        locations.Add("E1", ends);

                        locations += codes;

                        wireEnds.Add(locations);
                        
                    }
                }
            }

            // Wire ends without "线径" borrow "线号", "线径", "线种" and "编码" from the first wire end with
            // the same wire number that has a "线径", and keys the row already has are kept.
            List<StringPair> hasThickness = wireEnds.FindAll(p => p.Keys.Contains("线径"));

            List<StringPair> needThickness = wireEnds.FindAll(p => !p.Keys.Contains("线径"));

            foreach(StringPair row in needThickness)
            {
                List<StringPair> matchs = hasThickness.FindAll(p => p["线号"] == row["线号"]);
                if(matchs.Count>0)
                {
                    foreach(KeyValuePair<string,string> item in matchs[0])
                    {
                        List<string> needNames = new string[] { "线号", "线径", "线种", "编码" }.ToList();
                        if(needNames.Contains(item.Key) && !row.Keys.Contains(item.Key))
                        {
                            row.Add(item.Key,item.Value);
                        }
                    }
                }
            }

            // The rebuilt table lists every row that had "线径" first and then the rest, so the
            // order no longer follows the source.
            StringTable total = new StringTable();
            total.AddRange(hasThickness);
            total.AddRange(needThickness);

            _wireEnds = total;


        }

        /// <summary>
        /// 获取短路线的表描述
        /// </summary>
        /// <returns></returns>
        protected StringTable _extract_short_describ()
        {
            StringTable _shortDes = new StringTable();

            // Each source row with "短路线号" becomes one short description as it stands, with no
            // grouping.
            _shortDes.AddRange(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));

            return _shortDes;
        }


        /// <summary>
        /// 获取合并的字典表
        /// </summary>
        /// <returns></returns>
        protected StringTable _extract_merge_describ()
        {
            /// <summary>
            /// 合并结果
            /// </summary>
            StringTable mergeDescrib = new StringTable();

            StringTable wireendClone = new StringTable();

            StringTable shortDes = new StringTable();

            foreach (StringPair row in _wireEnds)
            {
                // Reads the "位置" and "孔位" values of each wire end, and skips the row when either
                // value is an empty string.
                List<string> locationHole = (row ^ new string[] { "位置", "孔位" }) as List<string>;

                if(!locationHole.Contains(""))
                {
                    wireendClone.Add(new StringPair(new string[] { "位置","孔位"},locationHole));
                }
            }

            // Takes the first remaining pair and removes every equal pair, which leaves each
            // distinct location/hole once, in the order it was first seen.
            while(wireendClone.Count>0)
            {
                StringPair thisLocationHole = wireendClone[0];

                mergeDescrib.Add(thisLocationHole);

                wireendClone.RemoveAll(p=> p["位置"]== thisLocationHole["位置"]&&p["孔位"]==thisLocationHole["孔位"]);
            }


            foreach (StringPair result in mergeDescrib)
            {
                // Only a location/hole shared by two or more wire ends becomes a merge
                // description; a single end at a hole is not drawn.
                if ((_wireEnds ^ result).Count >= 2)
                {
                    StringTable toBringTogether = _wireEnds ^ result;
                    StringPair togetherRes = new StringPair();
                    togetherRes += result;
                    // Joins the wire numbers of the group in table order, so wire ends W1 and W2
                    // at the same hole give "W1/W2".
                    togetherRes.Add("短路线号", toBringTogether.Select(p => p["线号"]).Aggregate((n, c) => n + "/" + c));
                    // Keeps the first non-empty "对应簧片" in the group, or "" when none of the ends
                    // has one.
                    togetherRes.Add("对应簧片", toBringTogether.Select(p => p.Keys.Contains("对应簧片")?p["对应簧片"]:"").Aggregate((n, c) => n == "" ? c : n));
                    shortDes.Add(togetherRes);
                    togetherRes.Add("E1", togetherRes["位置"]);
                }
            }

            return shortDes;
        }

        /// <summary>
        /// 初始化的插入条件
        /// 业务逻辑是，父类尽量发展弹性接口，子类根据用户需求重新订制
        /// </summary>
        /// <returns></returns>
        protected virtual ShortCutNew _init_one_short(StringTable wireContent,StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            // Virtual so a subclass can set more of ShortCutNew; here only these five members are
            // filled, and Draw assigns the color, terminal and construction data afterwards.
            return new ShortCutNew
            {
                wireContent = wireContent,
                sourceContent = sourceContent,
                wireEnds = _wireEnds,
                shortDescrib = shortDescrib,
                center = insertPoint
                
            };
        }

       
        /// <summary>
        /// 插入点
        /// </summary>
        /// <returns></returns>
        protected Point3d _get_point()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;

            PromptPointResult ppt = ed.GetPoint("\n请选择短路点的插入起始点:");
            // A cancelled or failed pick returns the origin, so drawing or packing still goes
            // ahead at (0,0).
            if ( ppt.Status != PromptStatus.OK)
            {
                return new Point3d(0, 0, 0);
            }


            return ppt.Value;
        }


        /// <summary>
        /// 绘制
        /// </summary>
        public virtual void Draw()
        {
            // This must come first, because _extract_merge_describ reads _wireEnds and each
            // ShortCutNew is given it.
            _extract_wire_ends();

            /// <summary>
            /// 短路簧片描述
            /// </summary>
            StringTable shortDescrib = _extract_short_describ();

            StringTable mShortDescrib = _extract_merge_describ();

            // One point is picked for all drawings, and each one is placed 200 units to the right
            // of the previous one. Merge drawings continue after the short ones, so with three
            // short descriptions from (0,0) the first merge drawing lands at (600,0).
            Point3d ppt = _get_point();

            Point2d movingPoint = new Point2d(ppt.X,ppt.Y);

            if (shortDescrib.Count()>0)
            {
                foreach (StringPair shorts in shortDescrib)
                {
                    ShortCutNew inserted = _init_one_short(wireContent, sourceContent,_wireEnds, shorts, movingPoint);
                    // These members are set after _init_one_short and before Draw, so that the
                    // drawing can use them.
                    inserted.colorDict = colorDict;
                    inserted.tilesContent = tilesContent;
                    inserted.wireConstruct = wireConstruct;
                    inserted.Draw();
                    _shortCuts.Add(inserted);
                    movingPoint += new Vector2d(200, 0);
                }
            }

            if(mShortDescrib.Count()>0)
            {
                foreach(StringPair mshorts in mShortDescrib)
                {
                    ShortCutNew mInserted = _init_one_short(wireContent, sourceContent,_wireEnds, mshorts, movingPoint);
                    mInserted.colorDict = colorDict;
                    mInserted.tilesContent = tilesContent;
                    mInserted.wireConstruct = wireConstruct;
                    mInserted.Draw();
                    _mshortCuts.Add(mInserted);
                    movingPoint += new Vector2d(200, 0);
                }
            }


        }

        /// <summary>
        /// 打包整体
        /// </summary>
        public virtual void Pack()
        {
            string _shortName = Appconfig.readtemplate("shortname");
            string _mergeName = Appconfig.readtemplate("mergename");


            // When either card name is missing, both lists are packed together with no card name.
            // If both lists are empty, the code falls through, and the checks below do nothing.
            if(_shortName==""||_mergeName=="")
            {
                List<ShortCutNew> total = new List<ShortCutNew>();

                total.AddRange(_shortCuts);
                total.AddRange(_mshortCuts);

                if (total.Count()>0)
                {
                    PackOperating(total, "");
                    return;
                }
            }

            if (_shortCuts.Count() > 0)
            {
                

                PackOperating(_shortCuts,_shortName);
            }

            if (_mshortCuts.Count() > 0)
            {


                PackOperating(_mshortCuts,_mergeName);
            }

        }

        /// <summary>
        /// 对短路点数据进行打包
        /// </summary>
        /// <param name="_shortCuts">数据来源</param>
        /// <param name="name">标签名</param>
        public virtual void PackOperating(List<ShortCutNew> _shortCuts, string name)
        {
            string borderName = Appconfig.readtemplate("bordername");

            string minShiftX = Appconfig.readtemplate("minShiftX");
            string minShiftY = Appconfig.readtemplate("minShiftY");
            string maxShiftX = Appconfig.readtemplate("maxShiftX");
            string maxShiftY = Appconfig.readtemplate("maxShiftY");

            // If any frame setting is missing, the method returns without packing or giving a
            // message.
            if (borderName == "" || minShiftX == "" || minShiftY == "" || maxShiftX == "" || maxShiftY == "")
            {
                return;
            }


            List<List<ObjectId>> entities = new List<List<ObjectId>>();
            foreach (ShortCutNew item in _shortCuts)
            {
                entities.Add(item.entitys);
            }

            // The first source row that has any of the product or harness keys supplies the frame
            // attributes. Its block and insertion-point keys are dropped so that "块名" can name the
            // border block.
            StringPair finalDes = sourceContent.Find(p => p.Keys.Contains("产品编码") || p.Keys.Contains("线束编号") || p.Keys.Contains("线束名称") || p.Keys.Contains("车型"));
            if (finalDes != null)
            {
                finalDes = new StringPair(finalDes.Keys, finalDes ^ finalDes.Keys);
                finalDes.Remove("块名");
                finalDes.Remove("插入点X");
                finalDes.Remove("插入点Y");
                finalDes.Add("块名", borderName);

            }
            else
            {
                finalDes = new StringPair(new string[] { "块名" }, new string[] { borderName });
            }

            if(name!="")
            {
                // The old value is removed before adding, so an existing "工艺卡名称" is replaced by
                // the card name.
                finalDes.Remove("工艺卡名称");
                finalDes.Add("工艺卡名称", name);
            }



            Point3d ppt = _get_point();

            List<EntityPack> total = new List<EntityPack>();


            // Each successful Pack becomes one page, and the next frame is placed 300 units lower.
            // On success the loop itself removes nothing from entities, so progress on that path
            // depends on Pack shrinking the list. On failure it alerts the user and drops the
            // first group.
            while (entities.Count > 0)
            {
                EntityPack newItem = new EntityPack();
                newItem.outFrame = finalDes;
                newItem.minShift = new Point2d(Convert.ToDouble(minShiftX), Convert.ToDouble(minShiftY));
                newItem.maxShift = new Point2d(Convert.ToDouble(maxShiftX), Convert.ToDouble(maxShiftY));
                newItem.insertPoint = new Point2d(ppt.X, ppt.Y);
                if (!newItem.Pack(entities))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");

                    if (entities.Count > 0)
                    {
                        entities.RemoveAt(0);
                    }
                 
                }
                else
                {
                    total.Add(newItem);
                    ppt -= new Vector3d(0, 300, 0);
                }


            }


            // Pages are numbered from 1 and each one is given the total, so three frames become
            // pages 1, 2 and 3 of 3.
            for (int i = 0; i < total.Count; i++)
            {
                total[i].SetPage(1+i);
                total[i].TotalPage(total.Count);
            }
        }


        


    }
}
