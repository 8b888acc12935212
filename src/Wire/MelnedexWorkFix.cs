/*
 * Draws one 工位 sheet. DrawTable gathers the station's unique wire rows, adds each row's 看板号 from
 * the wire table, splits the rows into blocks of 44 and inserts each block as one attributed
 * frame. DrawConnector then stacks one MelnedexConnectorFix per position below the frames, with
 * _current_insert_point carrying the position from the table step to the first connector and from
 * each connector to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// Adds the 看板号 column to the base station sheet and draws its connectors with
    /// MelnedexConnectorFix.
    /// </summary>
    public class MelnedexWorkFix : WorkFix
    {
        /// <summary>
        /// 工位的单支线构成号表
        /// </summary>
        public StringTable workwireConstruct { get; set; }
        /// <summary>
        /// 工位Fix
        /// 设置一个工位的单支线构成号表属性
        /// </summary>
        /// <param name="WorkCode"></param>
        /// <param name="SourceContent"></param>
        /// <param name="TilesContent"></param>
        /// <param name="StartPoint"></param>
        /// <param name="AllDwg"></param>
        public MelnedexWorkFix(string WorkCode, StringTable SourceContent, 
                     StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : 
            base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            workwireConstruct = new StringTable();
        }

        /// <summary>
        /// 预装图线表格的准备，增加看板号
        /// </summary>
        /// <returns></returns>
        private StringTable _prepare_wire_info()
        {
            //从连接器的预装线表内取出该工位的数据
            StringTable lineidtable;
            // Only rows with a 线号 count as wire rows, and these are then narrowed to this 工位.
            lineidtable = new StringTable(sourceContent.FindAll(p => p.Keys.Contains("线号")));
            StringTable worklinetable = lineidtable ^ new StringPair(new string[] { "工位" }, new string[] { workCode });
            //获得不重复的条码
            StringTable worklinetable2 = new StringTable();
            var linesave = new List<string>();
            foreach (var item in worklinetable)
            {
                // Duplicate 线号 values are dropped, keeping the first row for each.
                if (item.Keys.Contains("线号") && !linesave.Contains(item["线号"]))
                {
                    linesave.Add(item["线号"]);
                    worklinetable2.Add(item);
                }
            }
            // 根据线号在单支线构成表中查找该线的构成号，补充到该线的属性中
            StringTable returntable = new StringTable();
            foreach (var item in worklinetable2)
            {
                StringTable linetable = new StringTable();
                StringPair linerecord = new StringPair();
                var gouchengstr = "";
                if (item.Keys.Contains("线号") && item["线号"] != "")
                {
                    // 看板号 takes the 构成号 of the first matching row in workwireConstruct. With no
                    // match, or an empty value, it is an empty string.
                    linetable = workwireConstruct ^ new StringPair(new string[] { "线号" }, new string[] { item["线号"] });
                    if (linetable.Count() > 0) 
                    {
                        linerecord = linetable[0];
                        if (linerecord.Keys.Contains("构成号") && linerecord["构成号"] != "")
                        {
                            gouchengstr = linerecord["构成号"];
                        }
                    }
                }
                // An existing 看板号 is kept and not overwritten.
                if (!item.Keys.Contains("看板号"))
                {
                    item.Add("看板号", gouchengstr);
                }
                returntable.Add(item);
            }
            return returntable;
        }

        /// <summary>
        /// 重载表格绘制，多列绘制
        /// </summary>
        protected override void DrawTable()
        {
            var mylines = _prepare_wire_info();//预装图线表格的准备，增加看板号
            var tiles = new StringPair(tilesContent);
            tiles.Add("工位", workCode);
            // 总工 and 总页 both carry the page count. 总页 and 页码 are removed before they are added, so
            // they hold this sheet's values.
            tiles.Add("总工", totalPage.ToString());
            if (tiles.Keys.Contains("总页")) tiles.Remove("总页");
            tiles.Add("总页", totalPage.ToString());
            if (tiles.Keys.Contains("页码")) tiles.Remove("页码");
            tiles.Add("页码", currentPage.ToString());
            var col_1 = new List<StringTable>();
            var j = 0;
            StringTable coln = null;
            foreach (var item in mylines)
            {
                // Every 44th row starts a new block, so 100 wires give blocks of 44, 44 and 12,
                // and each block fills one frame.
                if (j % 44 == 0)
                {
                    coln = new StringTable();
                    coln.Add(item);
                    col_1.Add(coln);
                }
                else
                {
                    coln.Add(item);
                }
                j++;
            }            

            if (col_1.Count > 0)
            {
                for (var i = 0; i < col_1.Count; ++i)
                {
                    //前三行是块名、插入点与映射关系
                    tiles.Remove("块名");tiles.Remove("插入点X");tiles.Remove("插入点Y");
                    // The frame block name and a zero origin replace whatever tilesContent
                    // carried. The same tiles record is reused for every block.
                    tiles.Add("块名", "重庆天海预装外框");tiles.Add("插入点X", "0.0");tiles.Add("插入点Y", "0.0");
                    StringTable colidentk = new StringTable();
                    int order = 0;
                    foreach (var col in col_1[i])//对每一列进行属性修正
                    {
                        // Each key gets the row's 1-based order within the block as a suffix, so
                        // 线号 of the third row becomes 线号3 and the rows' keys stay distinct when
                        // merged.
                        order += 1;
                        var stementaltemp = new StringPair();
                        foreach (var key in col.Keys)
                            stementaltemp.Add(key + order.ToString(), col[key]);
                        colidentk.Add(stementaltemp);
                    }
                    var tablene = colidentk;
                    tablene.Add(tiles);
                    // All row records and the tiles are folded into a single record, which
                    // InsertBlock uses as the frame's attributes.
                    var stepp = tablene.Aggregate((p, n) => n += p);
                    var objid = AttribBlock.InsertBlock(stepp, startPoint);//插入块
                    // Each further frame is placed 305 units higher.
                    startPoint += new Vector3d(0, 305, 0);//调整图形开始位置
                    var objidtemp = new List<ObjectId>();
                    objidtemp.Add(objid);
                    workfixlist.Add(objidtemp);
                }
                // Connectors start 295 units below the final startPoint. One frame at y0 leaves
                // startPoint at y0+305, so the first connector starts at y0+10.
                _current_insert_point = startPoint - new Vector3d(0, 295, 0);//为连接器Fix确定开始插入的位置
            }
            else
            {
                //不管是否需要，还是外画个框比较好点
                var curstepp = new StringTable();
                //前三行是块名、插入点与映射关系
                tiles.Remove("块名"); tiles.Remove("插入点X"); tiles.Remove("插入点Y");
                // With no wire rows, a frame is still drawn with only the title data. startPoint
                // is not moved, so connectors start at y0-295.
                tiles.Add("块名", "重庆天海预装外框"); tiles.Add("插入点X", "0.0"); tiles.Add("插入点Y", "0.0");
                curstepp.Add(tiles);

                var stepp = curstepp.Aggregate((p, n) => n += p);
                var objid = AttribBlock.InsertBlock(stepp, startPoint);//插入块
                _current_insert_point = startPoint - new Vector3d(0, 295, 0);//为连接器Fix确定开始插入的位置
                var objidtemp = new List<ObjectId>();
                objidtemp.Add(objid);
                workfixlist.Add(objidtemp);
            }
            
        }
        
        /// <summary>
        /// 重载连接器绘制函数
        /// </summary>
        /// <param name="posit"></param>
        protected override void DrawConnector(string posit)
        {
            //与当前类相匹配的连接器，这里只有这一个
            ConnectorFix cf = new MelnedexConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null) cf.colorDict = colorDict;
            // The connector receives the same colors, curys and connector tables as the station.
            cf.curys = curys;
            cf.ljqtable = ljqtable;
            cf.tsljqtable = tsljqtable;
            cf.Draw();
            var temp = cf.entitys;
            workfixlist.Add(temp);
            // When the connector drew anything, the next one starts 20 units below the lowest
            // corner of its drawing. Otherwise the position is unchanged.
            if(cf.entitys.Count > 0)
                _current_insert_point = cf.MinCorner() - new Vector3d(0, 20, 0);//根据连接器附属防水塞的最小位置确定新的位置
        }

    }
}
