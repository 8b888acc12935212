/*
 * Collects the preprocessing table from the drawing's data blocks and draws one preassembly sheet
 * per work code. The constructor reads all rows into sourceContent, derives terminal rows and
 * title-block fields from them, then gathers the distinct work codes. Draw walks those codes, so
 * it only works after construction. Draw asks the user for a start point and places each work-code
 * sheet 500 units to the right of the previous one. Each WorkFix receives the shared source rows,
 * title fields, optional colour dictionary and curys. Subclasses override Draw to change the
 * spacing and the sheet type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Fenbevia;


namespace Wire
{
    public class PreFix
    {
        #region 成员
        //当前绘制插入点
        public Point3d _current_insert_point;
        //当前预加工表数据
        public StringTable sourceContent { get; set; }
        //当前文本数据表
        public StringPair tilesContent { get; set; }
        //当前色标信息字典
        public StringTable colorDict { get; set; }
        //当前连接器端子编号表
        public StringTable ljqtable { get; set; }
        //当前虚拟连接器端子编号表
        public StringTable tsljqtable { get; set; }
        //绘制点直接取
        public Point3d startPoint { set; get; }
        //所有数据图
        public List<ObjectId> allDwg { set; get; }
        //是否镜像文本
        public bool mirror { set; get; }
        //绘制图框的名称
        public string drawingFramName { set; get; }
        //记录全体定义过的工位
        public List<string> workCodes { set; get; }

        /// <summary>
        /// Work codes of every row that has both 线号 and 工位, with empties dropped and duplicates
        /// removed; unlike workCodes it keeps first-seen order and is not sorted.
        /// </summary>
        public List<string> wireworkCodes { set; get; }
        
        //绘制偏移量
        public double stride { set; get; }
        //子类接口 ( 端子编号 )
        public string curys { set; get; }
        //子类接口 ( 主器件端子编码 )
        public string curyztx { set; get; }
        //当前图纸端子信息表
        public StringTable dwgterminalData { get; set; }

        #endregion
        #region 函数
        
        public PreFix()
        {
            // The order matters: _extract_all_work_code iterates sourceContent, which only
            // _init_from_drawing fills.
            _init_from_drawing();
            _extract_all_work_code();
        }
        private void _init_from_drawing()
        {
            //预加工表
            allDwg = Fenbevia.AttribBlock.SelectDwg();
            string company = CallLisp.GetCompanyCode();
            // Company codes 18 and 24 read the rows with the current configuration name when one
            // is set; any other company, or an empty configuration name, uses the overload without
            // it.
            if (company == "18" || company == "24")
            {
                string currentManual = MultiConfig.CurrentConfig();
                if (currentManual != "")
                {
                    try
                    {
                        this.sourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(allDwg, currentManual));
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        this.sourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(allDwg));
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception(ex.Message);
                    }
                }
            }
            else
            {
                try
                {
                    this.sourceContent = new StringTable(AttribBlock.DataSourceFromEntitys(allDwg));
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception(ex.Message);
                }
            }

            #region 与规则系统中作图的设备与方案，表格的解析融合
            //listview中的数据表直接来源于CAD数据
            {
                
                dwgterminalData = new StringTable();
                foreach (StringPair p in this.sourceContent)
                {
                    //名称，编码，供应商，供方编码（加载数据表的时候就是这样的数据格式加载数据）
                    if (p.Keys.Contains("名称") && p["名称"] == "端子" && p.Keys.Contains ("供方编码") && p["供方编码"] != "" )
                    {
                        // Each matching row is passed through ^ with these four keys before it is
                        // stored, so dwgterminalData holds one entry per matching source row,
                        // duplicates included.
                        var extractKeys = new List<string>() { "名称", "编码", "供应商","供方编码" };
                        StringPair key = new StringPair(extractKeys, p ^ extractKeys);
                        this.dwgterminalData.Add(key);
                    }
                }                                 

            }


            #endregion

            {
                //提取出图框信息并更新
                {
                    StringPair TargetKey = new StringPair();
                    TargetKey.Add("块名", this.drawingFramName);//内部名称定义
                    StringTable resut = this.sourceContent ^ TargetKey;//提取出图名信息的数据
                    // When the selection yields several rows, only the first supplies the title
                    // fields; with none, tilesContent becomes an empty pair so later code can
                    // still copy and extend it.
                    if (resut.Count() > 0)
                    {
                        this.tilesContent = resut[0];
                    }
                    else
                    {
                        this.tilesContent = new StringPair();//提取不出数据为空
                    }
                    this.mirror = true;
                }
            }
        }

        private void _extract_all_work_code()
        {
            workCodes = new List<string>();
            wireworkCodes = new List<string>();
            foreach (StringPair p in this.sourceContent)
            {
                if (p.Keys.Contains("块名"))
                {
                    if (p["块名"] == "连接器" || p["块名"] == "虚拟连接器")//提取工位
                    {
                        if (p.Keys.Contains("工位"))
                        {
                            workCodes.Add(p["工位"]);
                        }
                    }
                }
                // This check is independent of the block-name test above, so a connector row
                // carrying both 线号 and 工位 adds its code to both lists.
                if (p.Keys.Contains("线号") && p.Keys.Contains("工位"))
                {
                    wireworkCodes.Add(p["工位"]);
                }
            }
            // Empty codes are removed before Distinct so a blank 工位 never becomes a sheet of its
            // own; the later Sort uses the default string comparison, so codes order as text and
            // A10 comes before A2.
            workCodes.RemoveAll(p => p == "");
            wireworkCodes.RemoveAll(p => p == "");
            //排序并取消重复工位
            workCodes = workCodes.Distinct().ToList<string>();
            wireworkCodes = wireworkCodes.Distinct().ToList<string>();
            // Sorting fixes the page order; SeldanorPreFix numbers pages in this order.
            workCodes.Sort();
        }
        /// <summary>
        /// 获得绘制起点
        /// </summary>
        /// <returns></returns>
        protected Point3d _get_point()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptPointResult ppr = ed.GetPoint("\n请选择预装图绘制起点:");
            // A cancelled or failed point prompt does not abort drawing; the sheets are then
            // placed from the origin.
            if (ppr.Status != PromptStatus.OK)
                return new Point3d(0, 0, 0);

            return ppr.Value;
        }
        /// <summary>
        /// 绘制预加工表的
        /// </summary>
        public virtual void Draw()
        {
            //获得作图起点
            startPoint = _get_point();
            // _current_insert_point advances once per work code while startPoint keeps the picked
            // point.
            _current_insert_point = startPoint;
            //设置偏移量
            stride = 500.0;
            // Example: with work codes A, B and C and a picked point of (0,0), the sheets start at
            // x 0, 500 and 1000.
            foreach (string w in workCodes)
            {
                // The base WorkFix receives no page numbers; only SeldanorPreFix sets totalPage
                // and currentPage.
                WorkFix worktangle = new WorkFix(w, this.sourceContent, this.tilesContent, this._current_insert_point,allDwg);
                //增加色标的绘制
                if (this.colorDict != null)
                {
                    // colorDict is only passed on when it is set; otherwise the WorkFix keeps
                    // whatever value it holds by itself.
                    worktangle.colorDict = this.colorDict;
                }
                #region 子类化接口
                worktangle.curys = curys;
                #endregion
     
                worktangle.Draw();

                _current_insert_point += new Vector3d(stride, 0, 0);
            }
        }


        #endregion
    }
}
