/*
 * Reads attribute data from block references in the active drawing, filters the records by a
 * configuration option, and places or re-points blocks loaded from .dwg files. DataSourceFromDwg
 * and DataSourceFromEntitys pick out references whose definition has attributes, turn each into a
 * dictionary through ExtractBlockAttrib, and, in their overloads, pass the list on to
 * FilterDataSource. FilterDataSource calls dpz_short_cut_filt, which stores its final wire list in
 * the static curnewthiswire; FilterDataSource reads that field straight afterwards, so the two
 * must run in that order. InsertBlock, InsertBlockExplode, ApplyBlock and ApplyBlock2 share a
 * placement rule: the given point plus the record's 插入点X/插入点Y offset. RenewBlock first commits a
 * new definition and then has NamedBlockSync move matching references onto it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace Fenbevia
{
    /// <summary>
    /// Every member is static and works on the document active when it is called. Apart from
    /// curnewthiswire, no state is carried between calls.
    /// </summary>
    public class AttribBlock
    {
        /// <summary>
        /// Builds an offset from the record's 插入点X and 插入点Y strings, with Z fixed at 0. A missing
        /// key or an unparsable number lands in the catch, which returns the origin. For example,
        /// {插入点X:"12.5", 插入点Y:"-3"} gives (12.5, -3, 0).
        /// </summary>
        private static Point3d _extract_coord_from_info(Dictionary<string, string> info)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            Point3d ret = new Point3d(0, 0, 0);
            try
            {
                // 尝试将坐标信息进行转换
                x = Double.Parse(info["插入点X"]);
                y = Double.Parse(info["插入点Y"]);
                z = 0;
                // ret is assigned only after both parses succeed, so a good X with a bad Y still
                // yields (0,0,0) and never a half-filled point. Double.Parse uses the current
                // culture, which is also the culture ExtractBlockAttrib used when it wrote these
                // numbers.
                ret = new Point3d(x, y, z);
            }
            catch
            {
                x = 0;
                y = 0;
                z = 0;
                return ret;
            }
            return ret;
        }
        /// <summary>
        /// Asks the user for a window or crossing selection and returns the picked object ids in
        /// selection order, without filtering them by type.
        /// </summary>
        public static List<ObjectId> SelectDwg()
        {
            //获取当前文档的实例
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = cadDoc.Database;
            Editor thisEditor = cadDoc.Editor;
   
            // Duplicates are refused, so each id appears once. Objects on locked layers are
            // accepted, because this selection is only read and never edited.
            PromptSelectionOptions option = new PromptSelectionOptions();
            option.MessageForAdding = "\n请框选全图:";
            option.AllowDuplicates = false;  //不允许实体重复
            option.AllowSubSelections = true;  //允许子选择
            option.RejectObjectsFromNonCurrentSpace = true;  //不允许不在图面空间的对象
            option.RejectObjectsOnLockedLayers = false;  // 允许锁定的图层上的对象
            PromptSelectionResult psr = thisEditor.GetSelection(option);

            List<ObjectId> ids = new List<ObjectId>();
            // A cancelled prompt or an empty pick both give a status other than OK, so the caller
            // gets an exception instead of an empty list.
            if (psr.Status != PromptStatus.OK)
                throw new System.Exception("没有框选图纸");
            for (int i = 0; i < psr.Value.Count; i++)
            {
                ids.Add(psr.Value[i].ObjectId);
            }
            return ids;
        }
        /// <summary>
        /// Finds title-frame block references in the whole drawing without prompting, and returns
        /// the attributes of the first one found as a StringPair.
        /// </summary>
        public static StringPair SelectDwgFrame()
        {
            //获取当前文档的实例
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = cadDoc.Database;
            Editor thisEditor = cadDoc.Editor;

            //过滤器
            SelectionFilter filter = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.HasSubentities, 1), new TypedValue((int)DxfCode.Start, "INSERT"), new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.BlockName, "图框*"), new TypedValue((int)DxfCode.BlockName, "*图框"), new TypedValue((int)DxfCode.BlockName, "*图框*"),new TypedValue((int)DxfCode.Operator, "OR>")//通过块名称图框进行选择
            });
            // DXF group 66 = 1 keeps only INSERTs that carry attributes. The OR group then matches
            // block names by wildcard; the pattern *图框* already covers the other two.
            PromptSelectionResult psr = thisEditor.SelectAll(filter);

            List<ObjectId> ids = new List<ObjectId>();
            if (psr.Status != PromptStatus.OK)
                throw new System.Exception("没有选择图纸");
            if(psr.Value.Count < 1)
                throw new System.Exception("图纸上没有找到任何一个图框");
            for (int i = 0; i < psr.Value.Count; i++){
                ids.Add(psr.Value[i].ObjectId);
            }
            
            // Only ids[0] is read. If several frames exist, which one is used depends on the order
            // SelectAll returns them in.
            return new StringPair(ExtractBlockAttrib(ids[0]).AsEnumerable());
            
            
        }
        /// <summary>
        /// Has the user pick objects, keeps the block references whose definitions have attribute
        /// definitions, and returns one attribute dictionary per reference, without filtering by
        /// option.
        /// </summary>
        public static List<Dictionary<string, string>> DataSourceFromDwg()
        {
            //获取当前文档的实例
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor thisEditor = cadDoc.Editor;

            PromptSelectionOptions option = new PromptSelectionOptions();
            option.MessageForAdding = "\n请框选全图:";
            option.AllowDuplicates = false;  //不允许实体重复
            option.AllowSubSelections = true;  //允许子选择
            option.RejectObjectsFromNonCurrentSpace = true;  //不允许不在图面空间的对象
            option.RejectObjectsOnLockedLayers = false;  // 允许锁定的图层上的对象
            PromptSelectionResult psr = thisEditor.GetSelection(option);

            List<Dictionary<string, string>> rets = new List<Dictionary<string, string>>();
            // This exception is thrown before the try, so the AutoCAD-exception handler below
            // never swallows a cancelled selection.
            if (psr.Status != PromptStatus.OK)
                throw new System.Exception("没有框选图纸");
       

            try{

                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDoc.Database.TransactionManager;
                List<ObjectId> ids = new List<ObjectId>();
            
                // The transaction is only used for reading. It is disposed without Commit, which
                // aborts it, and nothing in the drawing changes.
                using (Transaction myT = tm.StartTransaction())
                {
                    //做一个块参照筛选
                    for (int i = 0; i < psr.Value.Count; i++)
			        {
                        Entity ent = (Entity)myT.GetObject(psr.Value[i].ObjectId, OpenMode.ForRead);
                        // An exact type comparison, so subclasses of BlockReference are not
                        // collected. Non-entity selections would fail the Entity cast instead.
                        if (ent.GetType() == typeof(BlockReference)) {
                            BlockReference br = (BlockReference)ent;
                            BlockTableRecord btr = (BlockTableRecord)myT.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                            // References whose definition has no attribute definitions are
                            // skipped. Their dictionaries would hold only the coordinates and the
                            // block name.
                            if(btr.HasAttributeDefinitions){
                                ids.Add(br.Id);
                            }
                        }
                    }
                }

                //对所有的块参照进行属性提取
                foreach(ObjectId id in ids)
                {
                    // ExtractBlockAttrib opens its own transaction for each id. That is why the
                    // ids are gathered first and the filtering transaction is closed before this
                    // loop.
                    Dictionary<string, string> bref = ExtractBlockAttrib(id);
                    rets.Add(bref);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are reported here. The caller still receives
                // whatever dictionaries were built before the failure.
                thisEditor.WriteMessage(ex.Message);
            }
            return rets;
        }
        /// <summary>
        /// Same selection and extraction as the parameterless overload, except the result goes
        /// through FilterDataSource with the given option value before it is returned.
        /// </summary>
        public static List<Dictionary<string, string>> DataSourceFromDwg(string ConfigInfor)
        {
            //获取当前文档的实例
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor thisEditor = cadDoc.Editor;

            PromptSelectionOptions option = new PromptSelectionOptions();
            option.MessageForAdding = "\n请框选全图:";
            option.AllowDuplicates = false;  //不允许实体重复
            option.AllowSubSelections = true;  //允许子选择
            option.RejectObjectsFromNonCurrentSpace = true;  //不允许不在图面空间的对象
            option.RejectObjectsOnLockedLayers = false;  // 允许锁定的图层上的对象
            PromptSelectionResult psr = thisEditor.GetSelection(option);

            List<Dictionary<string, string>> rets = new List<Dictionary<string, string>>();
            if (psr.Status != PromptStatus.OK)
                throw new System.Exception("没有框选图纸");
       

            try{

                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDoc.Database.TransactionManager;
                List<ObjectId> ids = new List<ObjectId>();
            
                using (Transaction myT = tm.StartTransaction())
                {
                    //做一个块参照筛选
                    for (int i = 0; i < psr.Value.Count; i++)
			        {
                        Entity ent = (Entity)myT.GetObject(psr.Value[i].ObjectId, OpenMode.ForRead);
                        if (ent.GetType() == typeof(BlockReference)) {
                            BlockReference br = (BlockReference)ent;
                            BlockTableRecord btr = (BlockTableRecord)myT.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                            if(btr.HasAttributeDefinitions){
                                ids.Add(br.Id);
                            }
                        }
                    }
                }

                //对所有的块参照进行属性提取
                foreach(ObjectId id in ids)
                {
                    Dictionary<string, string> bref = ExtractBlockAttrib(id);
                    rets.Add(bref);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                thisEditor.WriteMessage(ex.Message);
            }
            // Filtering runs even when extraction stopped early, so a partial list is filtered the
            // same way as a full one.
            rets = FilterDataSource(rets, ConfigInfor);
            return rets;
        }
        /// <summary>
        /// Narrows a full set of attribute records down to those that belong to option ConfigInfor.
        /// First it collects the wire records (线号) whose 选项 names this option. Then it splits out
        /// cross-connection wires, those with both E1 and E2, and gathers the 位置 values of the
        /// remaining wires. Connector, node-length and pipe records are kept or dropped by those
        /// positions, and shortcut records are trimmed by dpz_short_cut_filt. Last, it rebuilds the
        /// result from the untagged records plus the wires re-admitted through curnewthiswire.
        /// </summary>
        public static List<Dictionary<string, string>> FilterDataSource(List<Dictionary<string, string>> datasource, string ConfigInfor)
        {
            //循环一遍获取是哪些选项
            StringTable FilterStep1 = new StringTable();
            //获取所有东西
            foreach (Dictionary<string, string> tabs in datasource)
            {
                // Each dictionary is wrapped in a StringPair, so the later stages work on
                // StringTable entries rather than on the caller's list.
                StringPair StringPair = new StringPair(tabs.AsEnumerable());
                FilterStep1.Add(StringPair);
            }

            //FilterStep2是用来记录出来五个中项目相关的所有的线号
            StringTable FilterStep2 = new StringTable();
            // Distinct wire numbers chosen for this option. The list feeds dpz_short_cut_filt and
            // is not used for the final selection directly.
            List<string> thiswires = new List<string>();
            foreach (StringPair item in FilterStep1)
            {
                // Only records with a non-empty 线号 and a non-empty 选项 are considered. Anything
                // else never enters FilterStep2.
                if (item.Keys.Contains("线号") && item["线号"] != "")
                    if (item.Keys.Contains("选项") && item["选项"] != "")
                    {
                        // 选项 "ALL" admits the wire under every option value.
                        if (item["选项"] == "ALL")
                        {
                            FilterStep2.Add(item);
                            if (!thiswires.Contains(item["线号"]))
                            {
                                thiswires.Add(item["线号"]);
                            }
                        }
                        else
                        {
                            string split = item["选项"];
                            List<string> infor = new List<string> { };
                            // Otherwise 选项 is a '/'-separated list, and the wire is admitted if
                            // any part equals ConfigInfor exactly. For example, "A/B" with
                            // ConfigInfor "B" is kept, while "AB" is not.
                            infor = split.Split('/').ToList();
                            foreach (var value in infor)
                            {
                                if (value == ConfigInfor)
                                {
                                    FilterStep2.Add(item);
                                    // The record is always added to FilterStep2. Only the wire
                                    // number is de-duplicated, and the break stops scanning once a
                                    // match is found.
                                    if (thiswires.Contains(item["线号"]))
                                    {
                                        break;
                                    }
                                    thiswires.Add(item["线号"]);
                                    break;
                                }
                            }
                        }

                    }
            }

            //所有合格的线，
            //FilterStep3
            StringTable FilterStep3 = new StringTable();//合格线及端口的集合
            StringTable FilterStep_ = new StringTable();
            List<string> guoducodes = new List<string>();
            foreach (StringPair item in FilterStep2)
            {
                // A record that has both E1 and E2 keys counts as a cross-connection. The check is
                // on the keys only, so empty values still qualify.
                if (item.Keys.Contains("E1") && item.Keys.Contains("E2"))//如果是过渡连接
                {
                    FilterStep3.Add(item);
                    // Nothing is de-duplicated here, so a wire number can appear several times.
                    // dpz_short_cut_filt removes every copy of a code at once when it drops one.
                    guoducodes.Add(item["线号"]);
                }
                else
                {
                    FilterStep_.Add(item);
                }
            }


            // Distinct 位置 values of this option's ordinary wires, meaning the positions whose
            // connections change under this option.
            List<string> changePoses = new List<string>();
            foreach (StringPair item in FilterStep_)
            {
                if (item.Keys.Contains("位置") && item["位置"] != null)
                {
                    string poses = (string)item["位置"];
                    if (!changePoses.Contains(poses))
                    {
                        changePoses.Add(poses);
                    }
                }
            }//changePoses 存储了本次有哪些端子的连接需要变化


            //分别处理两个类At1  At2，G1~G3，CJIN，CJOUT，透传，
            //FilterStep5：符合条件的而且位置符合上面两项的块
            StringTable FilterStep5 = new StringTable();
            // The table's ^ and + operators are applied with 块名 pairs for 连接器 and 虚拟连接器, and the
            // results are joined into one set of connector records.
            StringTable FilterStepIgnoreT2G = (FilterStep1 ^ new StringPair(new string[] { "块名" }, new string[] { "连接器" }))
                + (FilterStep1 ^ new StringPair(new string[] { "块名" }, new string[] { "虚拟连接器" }));
            StringTable FilterStep6 = new StringTable();
            List<string> FilterStep5Pos = new List<string>();
            foreach (StringPair item in FilterStepIgnoreT2G)
            {
                if (item.Keys.Contains("位置") && item["位置"] != null)
                {
                    string poses = (string)item["位置"];
                    // A connector at a changing position goes to FilterStep5, which is kept in the
                    // result unchanged.
                    if (changePoses.Contains(poses))
                    {
                        FilterStep5.Add(item);
                    }
                    else//进入6，作为其他块的引用需要
                    {
                        // Connectors at other positions are held in FilterStep6, and their
                        // positions are recorded in FilterStep5Pos for the node and pipe check
                        // below.
                        FilterStep6.Add(item);//FilterStep示例6
                        if (!FilterStep5Pos.Contains(poses))
                        {
                            FilterStep5Pos.Add(poses);
                        }
                    }
                }
            }

            //分别处理两个类At1  At2，G1~G3，CJIN，CJOUT，透传，
            //FilterStep6 不符合条件的论文符，下的连接器，不符合条件的带方向箭头透传
            //可以处理纯节点模式
            //FilterStepReLink 要增加节点的过滤，增加节点长度节点。。。这种类型的将被删除,并不删除，作为过度
            StringTable FilterStepReLink = new StringTable();
            // Node-length and pipe records are collected twice with the same operators:
            // FilterStepNode_ to loop over, and FilterStepReLink to remove from.
            StringTable FilterStepNodeLength = FilterStep1 ^ new StringPair(new string[] { "块名" }, new string[] { "节点长度" });
            StringTable FilterStepPipe = FilterStep1 ^ new StringPair(new string[] { "块名" }, new string[] { "管" });
            StringTable FilterStepNode_ = FilterStepNodeLength + FilterStepPipe;
            FilterStepReLink = FilterStepNodeLength + FilterStepPipe;
            // E1 and E2 default to "" when the key is missing or its value is null, so such a
            // record is removed only if FilterStep5Pos contains "".
            foreach (StringPair item in FilterStepNode_)
            {
                string E1 = "";
                string E2 = "";
                if (item.Keys.Contains("E1"))
                {
                    if (item["E1"] != null)
                    {
                        E1 = (string)item["E1"];
                    }
                }
                if (item.Keys.Contains("E2"))
                {
                    if (item["E2"] != null)
                    {
                        E2 = (string)item["E2"];
                    }
                }
                // A node or pipe that touches a connector at a non-changing position is dropped.
                // All others stay in FilterStepReLink for the final result.
                if (FilterStep5Pos.Contains(E1) || FilterStep5Pos.Contains(E2))
                {
                    FilterStepReLink.Remove(item);
                }

            }

            //处理短线号问题
            StringTable FilterStep7ShortCut = new StringTable(FilterStep1.FindAll(p => p.Keys.Contains("短路线号")));
            // Only records that have a 短路线号 key are passed in. The call also sets curnewthiswire,
            // which the wire re-admission step below depends on.
            StringTable newfilterShortCut = dpz_short_cut_filt(FilterStep7ShortCut, thiswires, guoducodes);



            //这两项目汇总
            //FilterStep8
            StringTable FilterStep8 = FilterStep1;

            //只符合条件的连接小箭头和颜色箭头被保留；压端块名被保留，红色小点被删除

            FilterStep8.RemoveAll(p => p.Keys.Contains("线号"));
            // These removals leave only records that are not wires, connectors, nodes, pipes or
            // shortcuts. Those groups come back later through their own filtered tables. The 块名
            // lookups rely on every record having 块名, which ExtractBlockAttrib always adds.
            FilterStep8.RemoveAll(p => p["块名"] == "连接器");
            FilterStep8.RemoveAll(p => p["块名"] == "虚拟连接器");
            FilterStep8.RemoveAll(p => p["块名"] == "节点长度");
            FilterStep8.RemoveAll(p => p["块名"] == "管");
            FilterStep8.RemoveAll(p => p.Keys.Contains("短路线号"));
            int iStep8, cStep8;
            // The count is taken once, and the loop below walks from the end so that Remove does
            // not shift entries it has not visited yet.
            cStep8 = FilterStep8.Count();

            //清除已经经过替换过的连接器等数据，此处那个也会去除非本线的数据
            for (iStep8 = cStep8 - 1; iStep8 >= 0; iStep8--)
            {
                // A record with a 位置 outside changePoses is removed. This drops the connectors
                // that have already been handled and the parts of wires outside this option.
                if ((FilterStep8[iStep8].Keys.Contains("位置")) && (!changePoses.Contains(FilterStep8[iStep8]["位置"])))
                {
                    FilterStep8.Remove(FilterStep8[iStep8]);
                }
                else if (FilterStep8[iStep8].Keys.Contains("选项"))
                {
                    // Unlike the '/'-split test on wires, 选项 must here equal "ALL" or ConfigInfor
                    // as a whole. A value of "A/B" is removed for option "B".
                    if ((FilterStep8[iStep8]["选项"] != "ALL") && (FilterStep8[iStep8]["选项"] != ConfigInfor))
                    {
                        FilterStep8.Remove(FilterStep8[iStep8]);
                    }
                }
            }
            //经过本处el修改后，curnewthiswire的配置项会发生修改，新增的合格线会放入这个list中

            //增加一部分裁剪过的线

            List<Dictionary<string, string>> FinalDatas = new List<Dictionary<string, string>>();
            StringTable adds = new StringTable();
            // curnewthiswire holds the wire list left by the last dpz_short_cut_filt run. Each of
            // its wires pulls back every matching record from FilterStep2.
            foreach (string item in curnewthiswire)
            {
                // A wire number with no FilterStep2 records gives an empty table and adds nothing.
                StringTable tmp = FilterStep2 ^ new StringPair(new string[] { "线号" }, new string[] { item });
                if (tmp.Count() > 0)
                {

                    foreach (var tmpitem in tmp)
                    {
                        adds.Add(tmpitem);
                    }
                }
            }

            //adds 将裁剪的线 despz透传 纯节点线加入到显示列表
            FilterStep8 = FilterStep8 + adds + FilterStep5 + FilterStepReLink + newfilterShortCut;
            // The union of untagged records, re-admitted wires, changing-position connectors,
            // surviving nodes and pipes, and trimmed shortcuts is converted back to dictionaries
            // by cast.
            foreach (var item in FilterStep8)
            {
                FinalDatas.Add((Dictionary<string, string>)item);
            }

            return FinalDatas;
        }
        /// <summary>
        /// Written by dpz_short_cut_filt and read by FilterDataSource. Because it is static,
        /// concurrent or interleaved filter runs would overwrite each other's list.
        /// </summary>
        public static List<string> curnewthiswire = new List<string>();
        /// <summary>
        /// Trims each shortcut record in place. Its '/'-separated 短路线号 keeps only wires in
        /// thiswires, and a 搭接 outside thiswires is cleared. It then counts how often each
        /// cross-connection code appears across all remaining shortcut and 搭接 values. Codes seen
        /// fewer than twice are dropped from the wire list, and the method recurses on the smaller
        /// lists. The entries of shortcuts are changed directly, and the same table is returned.
        /// </summary>
        public static StringTable  dpz_short_cut_filt(StringTable shortcuts, List<string> thiswires, List<string> allguoducodes)
        {
            //在所有线中选择正确的短路线
            StringTable emitshortcuts = shortcuts;
            // emitshortcuts refers to the same table as shortcuts, so the edits below change the
            // caller's records.
            foreach (StringPair item in emitshortcuts)
            {
                string ret = "";
                //获取短路线号字符
                string sc = (string)item["短路线号"];//最终需要修改写入的短路线号
                //将切割的线号加入两个表
                List<string> scs = sc.Split('/').ToList();
                // Two copies of the split are made, so that removing from scs does not change scs2
                // while scs2 is being looped over.
                List<string> scs2 = sc.Split('/').ToList();
                // For example, 短路线号 "W1/W2/W3" with thiswires {W1, W3} leaves scs = [W1, W3].
                foreach (string xs in scs2)
                {
                    if (!thiswires.Contains(xs))//如果在当前线号不存在
                    {
                        scs.Remove(xs);//那么在短路线web中删除
                    }
                }
                // With no wire left, the value is cleared to "" rather than removed, so later
                // lookups of 短路线号 still find the key.
                if (scs.Count == 0)
                {
                    item.Remove("短路线号");
                    item.Add("短路线号", "");
                }
                else if (scs.Count == 1 && allguoducodes.Contains(scs[0]))//如果要修改成功短路线，那么线号要多于两根
                {
                    // A single surviving wire that is a cross-connection code is cleared as well,
                    // because one wire alone forms no shortcut.
                    item.Remove("短路线号");
                    item.Add("短路线号", "");
                }
                else
                {
                    for (int iszc = 0; iszc < scs.Count; iszc++)
                    {
                        ret = ret + scs[iszc] + "/";
                    }
                    // The trailing '/' is cut off, so [W1, W3] is written back as "W1/W3". Remove
                    // followed by Add replaces the old value.
                    ret = ret.Substring(0, ret.Length - 1);
                    item.Remove("短路线号");
                    item.Add("短路线号", ret);
                }

                //搭接处理
                string lap = "";
                // A null or empty 搭接 leaves lap as "", and it is then cleared below unless
                // thiswires happens to contain "".
                if (!string.IsNullOrEmpty((string)item["搭接"]))
                {
                    lap = (string)item["搭接"];
                }
                if (!thiswires.Contains(lap))
                {
                    item.Remove("搭接");
                    item.Add("搭接", "");
                }
            }
            //将所有经过修整的线号放入短路线list
            List<string> cuscs = new List<string>();
            // Second pass over the trimmed records. cuscs collects every wire still named in a
            // 短路线号 or 搭接, with repeats counted.
            foreach (StringPair item in emitshortcuts)
            {
                if (item["短路线号"] != "")
                {
                    string sc = (string)item["短路线号"];//最终需要修改写入的短路线号
                    //将切割的线号加入两个表
                    List<string> scs = sc.Split('/').ToList();
                    foreach (string xs in scs)
                    {
                        cuscs.Add(xs);
                    }
                }
                if (item["搭接"] != "")
                {
                    cuscs.Add(item["搭接"]);
                }
            }
            // NewThisWiresList ends up holding the cross-connection codes that survive this round.
            List<string> NewThisWiresList = new List<string>();
            //获取真正的短路线
            List<string> NewGuoduCodeList = new List<string>();
            // A code referenced fewer than twice in cuscs has no partner. For example, with cuscs
            // [W5, W5, W6] and codes [W5, W6], W6 is dropped and W5 survives.
            foreach (string code in allguoducodes)
            {
                string thisitem = code;
                int foundthis = 0;
                foreach (string tmpcode in cuscs)
                {
                    if (tmpcode == thisitem)
                    {
                        foundthis++;
                    }
                }
                if (foundthis < 2)
                {
                    NewGuoduCodeList.Add(code);
                }
            }
            // Every copy of a dropped code is left out here, so each recursion strictly shortens
            // allguoducodes and the recursion ends once no code is dropped.
            foreach (string code in allguoducodes)
            {
                if (!NewGuoduCodeList.Contains(code))
                {
                    NewThisWiresList.Add(code);
                }
            }
            List<string> newthirs = new List<string>();//真实的此此项目线
            // The wire list for the next round is thiswires without the dropped codes. It also
            // becomes curnewthiswire.
            foreach (string code in thiswires)
            {
                if (!NewGuoduCodeList.Contains(code))
                {
                    newthirs.Add(code);
                }
            }
            // Set before recursing, so the deepest call's list is the one FilterDataSource finally
            // reads.
            curnewthiswire = newthirs;
            //二次过滤
            if (NewGuoduCodeList.Count() > 0)
            {
                // The recursive call's return value is not used. Its effect comes only from
                // editing the same records again and updating curnewthiswire.
                dpz_short_cut_filt(shortcuts, newthirs, NewThisWiresList);
            }
            return shortcuts;
        }
        /// <summary>
        /// Re-points every block reference named orgName in the drawing at the definition newName,
        /// opening each match for write inside one committed transaction.
        /// </summary>
        public static void NamedBlockSync(string orgName, string newName)
        {
            //获取当前文档的实例
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor thisEditor = cadDoc.Editor;

            //过滤器
            TypedValue[] Desc = new TypedValue[]{
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.BlockName, orgName),
                new TypedValue((int)DxfCode.End)
            };
            // This filter is built but not passed to SelectAll, which selects all objects. The
            // name match is done in the loop below instead.
            SelectionFilter filter = new SelectionFilter(Desc);

            //使用过滤器时这么操作会出现bug，修改决定先全选图面块名，再根据块名进行选择， 但这么操作效率降低了很多
            PromptSelectionResult psr = thisEditor.SelectAll();
            // Any status other than OK, including an empty drawing, returns without a message.
            if (psr.Status != PromptStatus.OK)
                return;

            try
            {
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDoc.Database.TransactionManager;
                List<ObjectId> ids = new List<ObjectId>();
                using (Transaction myT = tm.StartTransaction())
                {
                    //做一个块参照筛选
                    BlockTable bt = myT.GetObject(cadDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // The target definition must already exist. RenewBlock commits it before
                    // calling here.
                    if (bt.Has(newName) != true)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("块表中没有找到需要同步的块名");
                       
                        // The commit on this path writes nothing, since the transaction has only
                        // read the block table.
                        myT.Commit();
                        return;
                    }
                    for (int i = 0; i < psr.Value.Count; i++)
                    {
                        Entity ent = (Entity)myT.GetObject(psr.Value[i].ObjectId, OpenMode.ForRead);
                        // The name comparison is exact and case-sensitive on BlockReference.Name.
                        if (ent.GetType() == typeof(BlockReference) && ((BlockReference)ent).Name == orgName)
                        {
                            // Each reference is opened for read first and upgraded to write only
                            // when it matches, so non-matching objects are never write-opened.
                            ent.UpgradeOpen();
                            Autodesk.AutoCAD.DatabaseServices.BlockReference BlkCtrl = (Autodesk.AutoCAD.DatabaseServices.BlockReference)ent;
                            // Only the definition link changes. Position, scale and the attribute
                            // references already on the reference are left as they are.
                            BlkCtrl.BlockTableRecord = bt[newName];
                        }
                    }
                    myT.Commit();
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                thisEditor.WriteMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same extraction as DataSourceFromDwg, but from a given id list instead of a prompt. Any
        /// System.Exception is also caught and written to the editor, with the partial result
        /// returned.
        /// </summary>
        public static List<Dictionary<string, string>> DataSourceFromEntitys(List<ObjectId> entitys)
        {
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;

            List<ObjectId> ids = new List<ObjectId>();
            List<Dictionary<string, string>> rets = new List<Dictionary<string, string>>();
            try
            {
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDb.TransactionManager;
                
                using(Transaction myT = tm.StartTransaction())
                {
                    foreach(ObjectId entity in entitys)
                    {
                        // Every id must open as an Entity. A non-entity id throws an
                        // InvalidCastException, which the System.Exception handler reports.
                        Entity ent = (Entity)myT.GetObject(entity, OpenMode.ForRead);
                        if(ent.GetType() == typeof(BlockReference)){
                            BlockReference bref = (BlockReference)ent;
                            BlockTableRecord btr = (BlockTableRecord)myT.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                            if(btr.HasAttributeDefinitions){
                                ids.Add(bref.Id);
                            }
                        }
                    }  
                }

                foreach(ObjectId id in ids)
                {
                    Dictionary<string, string> bref = ExtractBlockAttrib(id);
                    rets.Add(bref);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                thisEditor.WriteMessage(ex.Message);
            }
            catch (System.Exception ex)
            {
                // The System.Exception handler is reached only for non-AutoCAD errors, because the
                // AutoCAD handler comes first and catches those.
                thisEditor.WriteMessage(ex.Message);
            }
            return rets;
        }
        /// <summary>
        /// Extraction from a given id list followed by FilterDataSource with the option value.
        /// Errors during extraction still let the partial list be filtered.
        /// </summary>
        public static List<Dictionary<string, string>> DataSourceFromEntitys(List<ObjectId> entitys,string ConfigInfor)
        {
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;

            List<ObjectId> ids = new List<ObjectId>();
            List<Dictionary<string, string>> rets = new List<Dictionary<string, string>>();
            try
            {
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDb.TransactionManager;

                using (Transaction myT = tm.StartTransaction())
                {
                    foreach (ObjectId entity in entitys)
                    {
                        Entity ent = (Entity)myT.GetObject(entity, OpenMode.ForRead);
                        if (ent.GetType() == typeof(BlockReference))
                        {
                            BlockReference bref = (BlockReference)ent;
                            BlockTableRecord btr = (BlockTableRecord)myT.GetObject(bref.BlockTableRecord, OpenMode.ForRead);
                            if (btr.HasAttributeDefinitions)
                            {
                                ids.Add(bref.Id);
                            }
                        }
                    }
                }

                foreach (ObjectId id in ids)
                {
                    Dictionary<string, string> bref = ExtractBlockAttrib(id);
                    rets.Add(bref);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                thisEditor.WriteMessage(ex.Message);
            }
            catch (System.Exception ex)
            {
                thisEditor.WriteMessage(ex.Message);
            }

            rets = FilterDataSource(rets, ConfigInfor);
            return rets;
        }

        // 参数“插入点”是基于参考块的绝对坐标计算的
        public static ObjectId InsertBlock(Dictionary<string, string> attInfo, Point3d insertPoint)
        {
            // Loads the .dwg named by 块名 as a block definition, places one reference in model
            // space at insertPoint plus the record's 插入点 offset, and fills its attributes from
            // attInfo. It returns ObjectId.Null when 块名 is missing or no file is found.
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;

            string blockName;

            if (attInfo.Keys.Contains("块名"))
            {
                blockName = attInfo["块名"];
            }
            else
            {
                return ObjectId.Null;
            }

            // The file name is 块名 with ".dwg" appended, so the block definition and the file share
            // one name.
            string blockPath = blockName + ".dwg";

            string valueTemp = blockPath;
            // 搜索模板文件路径
            blockPath = CallLisp.FindFile(blockPath, "");
            // A path from CallLisp.FindFile is used only if that file exists. Otherwise the
            // AutoCAD support path is searched.
            try
            {
                // 通过AutoCAD搜索路径查找块参考文件
                if (!System.IO.File.Exists(blockPath))
                {
                    // HostApplicationServices.FindFile throws when the file is not on the search
                    // path. That failure is reported and rethrown below.
                    blockPath = HostApplicationServices.Current.FindFile(valueTemp, cadDoc.Database, FindFileHint.Default);
                }

            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n 没有找到文件“" + valueTemp + "”, 请确认是否正确设置了文件查找路径？ 退出...\n");
                thisEditor.WriteMessage("\n 没有找到文件“" + valueTemp + "”, 请确认是否正确设置了文件查找路径？ 退出...\n");
                thisEditor.WriteMessage(ex.ToString());
                // throw ex restarts the stack trace at this line. The alert and editor message are
                // shown before the exception leaves the method.
                throw ex;
            }

          

            // 检查是否成功找到文件
            if (!System.IO.File.Exists(blockPath))
            {
                // Reached when a path was returned but no file exists there.
                return ObjectId.Null;
            }

            //生成完整的插入点
            // 通过计算，得到属性的插入坐标
            Point3d XCoord = _extract_coord_from_info(attInfo);
            //插入坐标=块参照的插入点+相对插入点的偏移
            insertPoint = insertPoint.Add(XCoord.GetAsVector());

            // Worked offset: insertPoint (100,50,0) with 插入点X "10" and 插入点Y "-5" becomes
            // (110,45,0).
            ObjectId retId = ObjectId.Null;

            // 给原始数据库添加所需要的块参考定义
            using (Database blockDB = new Database(false, false))
            {
                //以只读方式读取块文件到新的数据。
                blockDB.ReadDwgFile(blockPath, System.IO.FileShare.Read, true, null);
                //开启一个Transaction到原始数据库
                using (Transaction actTrans = cadDoc.Database.TransactionManager.StartTransaction())
                {
                    //把块参照定义拷贝到原始数据库
                    ObjectId blkId = cadDoc.Database.Insert(blockName, blockDB, false);

                    //创建块参照到模型空间
                    BlockTable bt = actTrans.GetObject(cadDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Model space is opened for write to append the new reference. A definition
                    // already named blockName in the drawing is replaced by the one copied in from
                    // the file.
                    BlockTableRecord btr = actTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // The reference must be appended and registered with the transaction before
                    // AppendAttribToBlock, because adding attribute references needs a reference
                    // that is already in the database.
                    using (BlockReference bref = new BlockReference(insertPoint, blkId))
                    {
                        btr.AppendEntity(bref);
                        actTrans.AddNewlyCreatedDBObject(bref, true);

                        // Attributes are added in a nested transaction, which is committed into
                        // this outer one and kept only if this transaction commits.
                        AppendAttribToBlock(bref, attInfo);

                        retId = bref.Id;
                    }
                   

                    // An exception anywhere above skips this Commit, and disposing the transaction
                    // then rolls back the definition insert and the reference.
                    actTrans.Commit();
                }
            }

            return retId;
        }

        /// <summary>
        /// Copies file_name.dwg into the drawing as a definition named file_name, then moves every
        /// org_name reference onto it. The returned id is ObjectId.Null on every path.
        /// </summary>
        public static ObjectId RenewBlock(string org_name, string file_name)
        {
            // 获取当前文档的实例
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;

            // The same two-step file search as InsertBlock, with the same alert and rethrow when
            // the AutoCAD search throws.
            string blockPath = file_name + ".dwg";

            string valueTemp = blockPath;
            // 搜索模板文件路径
            blockPath = CallLisp.FindFile(blockPath, "");
            try
            {
                // 通过AutoCAD搜索路径查找块参考文件
                if (!System.IO.File.Exists(blockPath))
                {
                    blockPath = HostApplicationServices.Current.FindFile(valueTemp, cadDoc.Database, FindFileHint.Default);
                }

            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("\n 没有找到文件“" + valueTemp + "”, 请确认是否正确设置了文件查找路径？ 退出...\n");
                thisEditor.WriteMessage("\n 没有找到文件“" + valueTemp + "”, 请确认是否正确设置了文件查找路径？ 退出...\n");
                thisEditor.WriteMessage(ex.ToString());
                throw ex;
            }


            // 检查是否成功找到文件
            if (!System.IO.File.Exists(blockPath))
            {
                // A file that cannot be found returns before any definition is inserted or any
                // reference is changed.
                return ObjectId.Null;
            }

            ObjectId retId = ObjectId.Null;

            // 给原始数据库添加所需要的块参考定义
            using (Database blockDB = new Database(false, false))
            {
                //以只读方式读取块文件到新的数据。
                blockDB.ReadDwgFile(blockPath, System.IO.FileShare.Read, true, null);
                //开启一个Transaction到原始数据库
                using (Transaction actTrans = cadDoc.Database.TransactionManager.StartTransaction())
                {
                    //把块参照定义拷贝到原始数据库
                    ObjectId blkId = cadDoc.Database.Insert(file_name, blockDB, false);
                    // The commit has to come before NamedBlockSync, which starts its own
                    // transaction and checks the block table for file_name.
                    actTrans.Commit();
                }

                //说将所有的块参照修改为新对象
                NamedBlockSync(org_name, file_name);
            }

            return retId;
        }
        /// <summary>
        /// Returns the reference's insertion X and Y, the definition's name under 块名, and one entry
        /// per attribute tag with its text.
        /// </summary>
        public static Dictionary<string, string> ExtractBlockAttrib(ObjectId id){
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;

            using (Transaction trans = cadDoc.Database.TransactionManager.StartTransaction())
            {
                // A non-BlockReference id fails this cast with an InvalidCastException.
                BlockReference bqf =(BlockReference) trans.GetObject(id, OpenMode.ForRead);
                Point3d pnt = bqf.Position;
                //获取块参照的插入点
                Dictionary<string, string> dictAttRef = new Dictionary<string, string>();

                // The numbers are written with the current culture's ToString, and Z is not
                // stored. _extract_coord_from_info reads these keys back as an offset.
                dictAttRef.Add("插入点X", pnt.X.ToString());
                dictAttRef.Add("插入点Y", pnt.Y.ToString());

                //拾取的块名
                ObjectId blkdefid = bqf.BlockTableRecord;
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blkdef = trans.GetObject(blkdefid, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                string blkName = blkdef.Name;
                // 块名 holds the name of the BlockTableRecord the reference points to, so it matches
                // the names used by InsertBlock and NamedBlockSync.
                dictAttRef.Add("块名", blkName);

                //提取属性
                foreach (ObjectId idInBlk in bqf.AttributeCollection)
                {
                    AttributeReference attREf = (AttributeReference)trans.GetObject(idInBlk, OpenMode.ForRead);

                    // When a tag is already present, including one named 插入点X, 插入点Y or 块名, the
                    // first value wins and the tag is echoed to the editor.
                    if (dictAttRef.Keys.Contains(attREf.Tag) == false)
                    {
                        dictAttRef.Add(attREf.Tag, attREf.TextString);
                    }
                    else
                    {
                        thisEditor.WriteMessage(attREf.Tag);
                    }
                }
                // The transaction only reads, and the dictionary is returned after Commit.
                trans.Commit();
                return dictAttRef;
            }
        }
        /// <summary>
        /// The same extraction for an entity that is already open. ent must be a BlockReference,
        /// since the as cast gives null and Position would then throw.
        /// </summary>
        public static Dictionary<string, string> ExtractBlockAttrib(Entity ent)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;

            using (Transaction trans = cadDoc.Database.TransactionManager.StartTransaction())
            {
                // Position and the attribute collection are read from the caller's object. Only
                // the definition and the attribute references are opened through this transaction.
                BlockReference bqf = ent as BlockReference;
                Point3d pnt = bqf.Position;
                //获取块参照的插入点
                Dictionary<string, string> dictAttRef = new Dictionary<string, string>();

                dictAttRef.Add("插入点X", pnt.X.ToString());
                dictAttRef.Add("插入点Y", pnt.Y.ToString());

                //拾取的块名
                ObjectId blkdefid = bqf.BlockTableRecord;
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blkdef = trans.GetObject(blkdefid, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                string blkName = blkdef.Name;
                dictAttRef.Add("块名", blkName);

                //提取属性
                foreach (ObjectId idInBlk in bqf.AttributeCollection)
                {
                    AttributeReference attREf = (AttributeReference)trans.GetObject(idInBlk, OpenMode.ForRead);

                    if (dictAttRef.Keys.Contains(attREf.Tag) == false)
                    {
                        dictAttRef.Add(attREf.Tag, attREf.TextString);
                    }
                    else
                    {
                        thisEditor.WriteMessage(attREf.Tag);
                    }
                }
                trans.Commit();
                return dictAttRef;
            }
        }
        /// <summary>
        /// Tells whether an entity's "wire-color" XData names colour slot colorPos. The string
        /// holds "index-kind": kind "0" maps to 主色, anything else to 辅色, followed by index+1. For
        /// example, "0-0" becomes 主色1 and "1-1" becomes 辅色2.
        /// </summary>
        private static bool _ColorMatch(Entity ent, string colorPos)
        {
            string appName = "wire-color"; // 模型中自定义数据的块名
            // An entity without this application's XData returns null here and never matches any
            // slot.
            ResultBuffer rb = ent.GetXDataForApplication(appName);
            TypedValue[] tyVals;

            if (rb != null)
            {
                //获取出来的类型是array of TypedValue
                tyVals = ent.GetXDataForApplication(appName).AsArray();
            }
            else
            {
                return false;
            }

            // Item 0 of an XData buffer is the application name (group 1001), so the colour string
            // is expected in item 1 as a group-1000 string.
            if (tyVals[1].TypeCode == 1000)
            {
                string colorIndex = tyVals[1].Value.ToString();//读出的颜色是以0开头的string
                string[] eachStr = colorIndex.Split('-');
                //主副色的判定
                colorIndex = eachStr[1] == "0" ? "主色" : "辅色";
                // The string needs a '-' and a numeric first part; otherwise the split indexing or
                // int.Parse throws out of this method.
                colorIndex = colorIndex + (int.Parse(eachStr[0]) + 1).ToString();
                if (colorIndex == colorPos)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Matches by the entity's own colour instead of XData: index 1 counts as 主色1 and index 5
        /// as 辅色1, and no other colour matches.
        /// </summary>
        private static bool _ColorMatchByColor(Entity ent, string colorPos)
        {
            if ((int)ent.ColorIndex == 1)
            {
                return colorPos == "主色1";
            }
            else if ((int)ent.ColorIndex == 5)
            {
                return colorPos == "辅色1";
            }
            return false;
        }
        public static List<ObjectId> InsertBlockExplode(Dictionary<string, string> attInfo, Point3d insertPoint)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor thisEditor = cadDoc.Editor;
            List<ObjectId> ret = new List<ObjectId>();
            string blockName;

            if (attInfo.Keys.Contains("块名"))
            {
                blockName = attInfo["块名"];
            }
            else
            {
                return ret;
            }

            string blockPath = blockName + ".dwg";

            string valueTemp = blockPath;
            // 搜索模板文件路径
            blockPath = CallLisp.FindFile(blockPath, "");
            // 通过AutoCAD搜索路径查找块参考文件
            if (!System.IO.File.Exists(blockPath))
            {
                // Unlike InsertBlock, a throw from this search is not caught here and goes
                // straight to the caller.
                blockPath = HostApplicationServices.Current.FindFile(valueTemp, cadDoc.Database, FindFileHint.Default);
            }
            // 检查是否成功找到文件
            if (!System.IO.File.Exists(blockPath))
            {
                return ret;
            }

            //生成完整的插入点
            // 通过计算，得到属性的插入坐标
            Point3d XCoord = _extract_coord_from_info(attInfo);
            //插入坐标=块参照的插入点+相对插入点的偏移
            insertPoint = insertPoint.Add(XCoord.GetAsVector());

            ObjectId retId = ObjectId.Null;

            //陈列出属性
            List<KeyValuePair<string, string>> keys = attInfo.ToList();
            // Only keys starting with 主色 or 辅色 are kept. Every key needs at least two characters,
            // because Substring(0, 2) throws on shorter ones.
            keys.RemoveAll(p => (p.Key.Substring(0, 2) != "主色" && p.Key.Substring(0, 2) != "辅色"));

            // 给原始数据库添加所需要的块参考定义
            using (Database blockDB = new Database(false, false))
            {
                //以只读方式读取块文件到新的数据。
                blockDB.ReadDwgFile(blockPath, System.IO.FileShare.Read, true, null);
                //开启一个Transaction到原始数据库
                using (Transaction actTrans = cadDoc.Database.TransactionManager.StartTransaction())
                {
                    //把块参照定义拷贝到原始数据库
                    ObjectId blkId = cadDoc.Database.Insert(blockName, blockDB, false);

                    //创建块参照到模型空间
                    BlockTable bt = actTrans.GetObject(cadDoc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = actTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // The reference is never added to the database. It serves only as the source
                    // for Explode and is disposed afterwards.
                    using (BlockReference bref = new BlockReference(insertPoint, blkId))
                    {
                        //将实体炸开，增加图层颜色选择的处理
                        DBObjectCollection OriginsCollection = new DBObjectCollection();//源对象
                        // Explode fills the collection with new entities that are not yet in the
                        // database. Each one is appended and registered below.
                        bref.Explode(OriginsCollection);
                        foreach (Entity entity in OriginsCollection)
                        {
                            // Entities are added before any colour change, so a colour error still
                            // throws out with the transaction uncommitted and rolled back.
                            btr.AppendEntity(entity);
                            actTrans.AddNewlyCreatedDBObject(entity, true);
                            ret.Add(entity.ObjectId);
                            //============改变导出的对象的属性，类型 与 颜色
                            foreach (KeyValuePair<string,string> attpair in keys)
                            {
                                // Each entity is tested against every colour key. When several
                                // keys match, the last one applied sets the colour.
                                if (_ColorMatch(entity, attpair.Key))
                                {
                                    // A matching hatch takes the key's value as its colour index.
                                    // A value of "7", or an empty value, also sends the hatch
                                    // through CadSimpleSkitch.Hide and Commit.
                                    if (entity is Hatch)
                                    {
                                        //change the layer color
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(attpair.Value))
                                            {
                                                entity.ColorIndex = int.Parse(attpair.Value);
                                                // "7" is compared as text, so a value such as "07"
                                                // parses to 7 but does not trigger the hide.
                                                if (attpair.Value == "7")
                                                {
                                                    //and hidden this thing
                                                    CadSimpleSkitch hider = new CadSimpleSkitch();
                                                    hider.Hide(entity.ObjectId);
                                                    hider.Commit();
                                                }
                                            }
                                            else
                                            {
                                                // An empty value leaves the hatch's colour unchanged
                                                // and only hides it.
                                                CadSimpleSkitch hider = new CadSimpleSkitch();
                                                hider.Hide(entity.ObjectId);
                                                hider.Commit();
                                            }
                                            continue;
                                        }
                                        catch
                                        {
                                            // Any failure, such as a non-numeric value, sets
                                            // colour 1 and then throws with every attInfo
                                            // key=>value pair listed, one per line.
                                            entity.ColorIndex = 1;

                                            string strErr = "";
                                            foreach (var key in attInfo.Keys)
                                            {
                                                strErr += "\n" + key + "=>" + attInfo[key];
                                            }
                                            throw new System.SystemException("颜色索引值错误" + strErr);
                                        }
                                    }
                                    else
                                    {
                                        // Non-hatch matches are recoloured without a try. A bad
                                        // number here throws a plain FormatException.
                                        if (!string.IsNullOrEmpty(attpair.Value))
                                        {
                                            entity.ColorIndex = int.Parse(attpair.Value);
                                        }
                                    }
                                }
                            }
                            // Nested block references produced by the explode get every attInfo
                            // value whose tag matches one of their attributes.
                            if (entity is BlockReference)
                            {
                                UpdateBlockAttrib((BlockReference)entity, attInfo);
                            }
                        }
                    }

                    actTrans.Commit();
                }
            }

            return ret;
        }
        /// <summary>
        /// Explodes a definition that is already in the drawing's block table at insertPoint plus
        /// the 插入点 offset. Hatches are recoloured by their current colour index, and all pieces are
        /// kept in model space. Unlike InsertBlockExplode, no file is loaded, and a missing
        /// definition gives an empty list.
        /// </summary>
        public static List<ObjectId> ApplyBlock(Dictionary<string, string> attInfo, Point3d insertPoint)
        {
            //insertPoint默认为（0,0,0）
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor thisEditor = cadDoc.Editor;
            List<ObjectId> ret = new List<ObjectId>();
            string blockName;

            if (attInfo.Keys.Contains("块名"))
            {
                blockName = attInfo["块名"];
            }
            else
            {
                return ret;
            }

            //检索BlockTalbeRecord中， 有没有所需要的块，有则添加
            ObjectId retId = ObjectId.Null;
            //陈列出属性
            List<KeyValuePair<string, string>> keys = attInfo.ToList();
            // The same two-character prefix rule as InsertBlockExplode. Any attribute key shorter
            // than two characters throws.
            keys.RemoveAll(p => (p.Key.Substring(0, 2) != "主色" &&
                p.Key.Substring(0, 2) != "辅色"));



            //寻找通过块名来插入项目
            StringPair ColorInfos = new StringPair();//剔除是空值的压端
            foreach (KeyValuePair<string, string> key in keys)
            {

                // Empty colour values are left out, so ColorInfos holds only slots that will
                // actually recolour something.
                if (!string.IsNullOrEmpty(key.Value))
                {
                    ColorInfos.Add(key.Key, key.Value);
                }
            }

            Point3d XCoord = _extract_coord_from_info(attInfo);
            //插入坐标=块参照的插入点+相对插入点的偏移
            insertPoint = insertPoint.Add(XCoord.GetAsVector());

            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDb.TransactionManager;
            using (Transaction myT = tm.StartTransaction())
            {
                //根据块名选择块的insert点
                BlockTable bt = (BlockTable)myT.GetObject(cadDb.BlockTableId, OpenMode.ForRead);

                    ObjectId btrId = ObjectId.Null;
                    bool exist = false;
                    BlockTableRecord tblkRec = new BlockTableRecord();
                    // Linear search by exact name. Each record is opened for write while scanning,
                    // and the loop stops at the first match.
                    foreach (ObjectId btrid in bt)
                    {
                        tblkRec = (BlockTableRecord)myT.GetObject(btrid, OpenMode.ForWrite);
                        if (tblkRec.Name == blockName)
                        {
                            btrId = btrid;
                            exist = true;
                            break;
                        }
                    }

                    BlockTableRecord frrec = (BlockTableRecord)myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    // Without a match nothing is added, and the transaction still commits with no
                    // changes.
                    if (exist)
                    {
                        using (BlockReference bref = new BlockReference(insertPoint, btrId))
                        {
                            //===改变导出的对象的属性，类型 与 颜色
                            //将实体炸开，增加图层颜色选择的处理
                            DBObjectCollection OriginsCollection = new DBObjectCollection();//源对象
                            // Exploding a reference that is not in the database gives new,
                            // unregistered entities. The reference itself is disposed afterwards.
                            bref.Explode(OriginsCollection);
                            foreach (Entity entity in OriginsCollection)
                            {
                                frrec.AppendEntity(entity);
                                myT.AddNewlyCreatedDBObject(entity, true);
                                ret.Add(entity.ObjectId);
                                int entakey = 0;
                                // Only hatches are recoloured. Lines, text and other pieces are
                                // appended with their original colours.
                                if (entity is Hatch)
                                {
                                    //change the layer color
                                    try
                                    {
                                        entakey = (int)entity.ColorIndex;

                                        // A hatch drawn in colour 1 takes the 主色1 value and one in
                                        // colour 5 takes 辅色1, the same mapping as
                                        // _ColorMatchByColor. Other colours are left as drawn.
                                        if (entakey == 1)//主色
                                        {
                                            if (ColorInfos.Keys.Contains("主色1"))
                                            {
                                                if (ColorInfos["主色1"] != "")
                                                {
                                                    entity.ColorIndex = int.Parse((string)ColorInfos["主色1"]);
                                                }
                                            }
                                        }
                                        else if (entakey == 5)//辅色Aux 时尚紫
                                        {
                                            if (ColorInfos.Keys.Contains("辅色1"))
                                            {
                                                if (ColorInfos["辅色1"] != "")
                                                {
                                                    entity.ColorIndex = int.Parse((string)ColorInfos["辅色1"]);
                                                }
                                            }
                                        }

                                        // This test runs for every hatch, so a hatch already drawn
                                        // in colour 7 is hidden even when no colour was applied.
                                        if (entity.ColorIndex == 7)
                                        {
                                            //and hidden this thing
                                            CadSimpleSkitch hider = new CadSimpleSkitch();
                                            hider.Hide(entity.ObjectId);
                                            hider.Commit();
                                        }
                                        continue;
                                    }
                                    catch
                                    {
                                        // As in InsertBlockExplode: colour 1, then a
                                        // SystemException listing all attributes. The uncommitted
                                        // transaction then rolls back every appended entity.
                                        entity.ColorIndex = 1;
                                        string strErr = "";
                                        foreach (var key in attInfo.Keys)
                                        {
                                            strErr += "\n" + key + "=>" + attInfo[key];
                                        }
                                        throw new System.SystemException("颜色索引值错误" + strErr);
                                    }
                                }
                            }
                        }
                    }

                // When the definition exists, all exploded pieces, recoloured or not, are
                // committed here.
                myT.Commit();
            }

            return ret;
        }
        /// <summary>
        /// ApplyBlock with extra hiding of non-hatch pieces. Until a hatch ends up in colour 7,
        /// each non-hatch piece is hidden as it is added. After that hatch, later non-hatch pieces
        /// stay visible.
        /// </summary>
        public static List<ObjectId> ApplyBlock2(Dictionary<string, string> attInfo, Point3d insertPoint)
        {
            //insertPoint默认为（0,0,0）
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database cadDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor thisEditor = cadDoc.Editor;
            List<ObjectId> ret = new List<ObjectId>();
            string blockName;

            if (attInfo.Keys.Contains("块名"))
            {
                blockName = attInfo["块名"];
            }
            else
            {
                return ret;
            }

            //检索BlockTalbeRecord中， 有没有所需要的块，有则添加
            ObjectId retId = ObjectId.Null;
            //陈列出属性
            List<KeyValuePair<string, string>> keys = attInfo.ToList();
            keys.RemoveAll(p => (p.Key.Substring(0, 2) != "主色" &&
                p.Key.Substring(0, 2) != "辅色"));



            //寻找通过块名来插入项目
            StringPair ColorInfos = new StringPair();//剔除是空值的压端
            foreach (KeyValuePair<string, string> key in keys)
            {

                if (!string.IsNullOrEmpty(key.Value))
                {
                    ColorInfos.Add(key.Key, key.Value);
                }
            }

            Point3d XCoord = _extract_coord_from_info(attInfo);
            //插入坐标=块参照的插入点+相对插入点的偏移
            insertPoint = insertPoint.Add(XCoord.GetAsVector());

            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = cadDb.TransactionManager;
            using (Transaction myT = tm.StartTransaction())
            {
                //根据块名选择块的insert点
                BlockTable bt = (BlockTable)myT.GetObject(cadDb.BlockTableId, OpenMode.ForRead);

                    ObjectId btrId = ObjectId.Null;
                    bool exist = false;
                    // Starts true and is only ever set to false. Whether a piece is hidden
                    // therefore depends on the order of the exploded collection.
                    bool hashide = true;
                    BlockTableRecord tblkRec = new BlockTableRecord();
                    foreach (ObjectId btrid in bt)
                    {
                        tblkRec = (BlockTableRecord)myT.GetObject(btrid, OpenMode.ForWrite);
                        if (tblkRec.Name == blockName)
                        {
                            btrId = btrid;
                            exist = true;
                            break;
                        }
                    }

                    BlockTableRecord frrec = (BlockTableRecord)myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    if (exist)
                    {
                        using (BlockReference bref = new BlockReference(insertPoint, btrId))
                        {
                            //===改变导出的对象的属性，类型 与 颜色
                            //将实体炸开，增加图层颜色选择的处理
                            DBObjectCollection OriginsCollection = new DBObjectCollection();//源对象
                            bref.Explode(OriginsCollection);
                            foreach (Entity entity in OriginsCollection)
                            {
                                frrec.AppendEntity(entity);
                                myT.AddNewlyCreatedDBObject(entity, true);
                                ret.Add(entity.ObjectId);
                                int entakey = 0;
                                if (entity is Hatch)
                                {
                                    //change the layer color
                                    try
                                    {
                                        entakey = (int)entity.ColorIndex;

                                        if (entakey == 1)//主色
                                        {
                                            if (ColorInfos.Keys.Contains("主色1"))
                                            {
                                                if (ColorInfos["主色1"] != "")
                                                {
                                                    entity.ColorIndex = int.Parse((string)ColorInfos["主色1"]);
                                                }
                                            }
                                        }
                                        else if (entakey == 5)//辅色Aux 时尚紫
                                        {
                                            if (ColorInfos.Keys.Contains("辅色1"))
                                            {
                                                if (ColorInfos["辅色1"] != "")
                                                {
                                                    entity.ColorIndex = int.Parse((string)ColorInfos["辅色1"]);
                                                }
                                            }
                                        }

                                        if (entity.ColorIndex == 7)
                                        {
                                            // From here on, non-hatch pieces are not hidden. For
                                            // example, the order [Line, Hatch→7, Line] hides the
                                            // first line and the hatch but not the second line.
                                            hashide = false;
                                            //and hidden this thing
                                            CadSimpleSkitch hider = new CadSimpleSkitch();
                                            hider.Hide(entity.ObjectId);
                                            hider.Commit();
                                        }

                                        continue;
                                    }
                                    catch
                                    {
                                        entity.ColorIndex = 1;
                                        string strErr = "";
                                        foreach (var key in attInfo.Keys)
                                        {
                                            strErr += "\n" + key + "=>" + attInfo[key];
                                        }
                                        throw new System.SystemException("颜色索引值错误" + strErr);
                                    }
                                }
                                // Hatches never reach this check, because their branch ends in
                                // continue or throws.
                                if (hashide)
                                {
                                    //and hidden this thing
                                    CadSimpleSkitch hider = new CadSimpleSkitch();
                                    hider.Hide(entity.ObjectId);
                                    hider.Commit();
                                }
                            }
                        }
                    }

                myT.Commit();
            }

            return ret;
        }
        /// <summary>
        /// Creates one attribute reference per attribute definition of blkref's block definition.
        /// Each takes its text from attPair when the tag matches and from the definition's default
        /// otherwise. blkref must already be in the database and open for write.
        /// </summary>
        public static void AppendAttribToBlock(BlockReference blkref, Dictionary<string, string> attPair)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction myT = cadDoc.Database.TransactionManager.StartTransaction())
            {

                //打开块参照对应的块定义
                BlockTableRecord btr = (BlockTableRecord)myT.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);

                //是否具有属性定义
                if (btr.HasAttributeDefinitions)
                {
                    // Iterating the definition also visits its ordinary entities. Only
                    // AttributeDefinition objects produce attributes.
                    foreach (ObjectId subId in btr)
                    {
                        DBObject subObj = myT.GetObject(subId, OpenMode.ForRead);
                        if (subObj is AttributeDefinition)
                        {
                            AttributeDefinition attDef = (AttributeDefinition)subObj;

                            AttributeReference att = new AttributeReference();
                            // SetAttributeFromBlock places the attribute using the reference's
                            // transform, so it follows the reference's position, scale and
                            // rotation.
                            att.SetAttributeFromBlock(attDef, blkref.BlockTransform);
                        
                            //在这里统一新信息
                            if (attPair.Keys.Contains(att.Tag))
                            {
                                // Tag matching uses Dictionary key lookup and so is
                                // case-sensitive. A tag of different case falls back to the
                                // default text.
                                att.TextString = attPair[att.Tag];
                            }
                            else
                            {
                                att.TextString = attDef.TextString;
                            }
                            // The attribute is appended before AddNewlyCreatedDBObject. Calling
                            // this twice on one reference appends a second set of attributes.
                            blkref.AttributeCollection.AppendAttribute(att);
                            myT.AddNewlyCreatedDBObject(att, true);
                        }
                    }
                }
                myT.Commit();
            }
        }
        /// <summary>
        /// Same as the BlockReference overload, for a reference given by id. The reference is
        /// opened for write, since appending attributes needs it open for write.
        /// </summary>
        public static void AppendAttribToBlock(ObjectId blkid, Dictionary<string, string> attPair)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction myT = cadDoc.Database.TransactionManager.StartTransaction())
            {

                // The id must open as a BlockReference, or the cast throws before any attribute is
                // created.
                BlockReference blkref = (BlockReference)myT.GetObject(blkid, OpenMode.ForWrite);
                //打开块参照对应的块定义
                BlockTableRecord btr = (BlockTableRecord)myT.GetObject(blkref.BlockTableRecord, OpenMode.ForRead);

                //是否具有属性定义
                if (btr.HasAttributeDefinitions)
                {
                    foreach (ObjectId subId in btr)
                    {
                        DBObject subObj = myT.GetObject(subId, OpenMode.ForRead);
                        if (subObj is AttributeDefinition)
                        {
                            AttributeDefinition attDef = (AttributeDefinition)subObj;

                            AttributeReference att = new AttributeReference();
                            att.SetAttributeFromBlock(attDef, blkref.BlockTransform);
                        
                            if (attPair.Keys.Contains(att.Tag))
                            {
                                att.TextString = attPair[att.Tag];
                            }
                            else
                            {
                                att.TextString = attDef.TextString;
                            }
                            blkref.AttributeCollection.AppendAttribute(att);
                            myT.AddNewlyCreatedDBObject(att, true);
                        }
                    }
                }
                myT.Commit();
            }
        }
        /// <summary>
        /// Overwrites the text of existing attribute references whose tag appears in attPair and
        /// leaves all others unchanged. No attributes are added, so a definition attribute with no
        /// reference attribute stays missing.
        /// </summary>
        public static void UpdateBlockAttrib(BlockReference blkref, Dictionary<string, string> attPair)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction myT = cadDoc.Database.TransactionManager.StartTransaction())
            {

                /*遍历图块对象集合*/
                foreach (ObjectId attribId in blkref.AttributeCollection)//blkref块参照
                {
                    // Each attribute reference is opened for write through this nested
                    // transaction, while blkref itself is only read for its collection.
                    AttributeReference acAtt = myT.GetObject(attribId, OpenMode.ForWrite) as AttributeReference;
                    if (attPair.Keys.Contains(acAtt.Tag))
                    {
                        acAtt.TextString = attPair[acAtt.Tag];
                    }
                }
                myT.Commit();
            }
        }
        /// <summary>
        /// Same update for a reference given by id. The reference is opened for write inside the
        /// transaction, and the change is committed with it.
        /// </summary>
        public static void UpdateBlockAttrib(ObjectId blkid, Dictionary<string, string> attPair)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction myT = cadDoc.Database.TransactionManager.StartTransaction())
            {

                // A non-BlockReference id throws here, before any attribute is touched.
                BlockReference blkref = (BlockReference)myT.GetObject(blkid, OpenMode.ForWrite);
                /*遍历图块对象集合*/
                foreach (ObjectId attribId in blkref.AttributeCollection)//blkref块参照
                {
                    AttributeReference acAtt = myT.GetObject(attribId, OpenMode.ForWrite) as AttributeReference;
                    if (attPair.Keys.Contains(acAtt.Tag))
                    {
                        acAtt.TextString = attPair[acAtt.Tag];
                    }
                }
                myT.Commit();
            }
        }
        /// <summary>
        /// 隐藏一部分块参照的属性
        /// </summary>
        /// <param name="blkid">块参照的id</param>
        /// <param name="atts">数组，保存要隐藏的属性名称</param>
        public static void HideAttribForBlock(ObjectId blkid, List<string> atts)
        {
            Document cadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction myT = cadDoc.Database.TransactionManager.StartTransaction())
            {

                // Only attribute references already on the reference are affected.
                // Definition-level attributes and other references of the same block are left
                // alone.
                BlockReference blkref = (BlockReference)myT.GetObject(blkid, OpenMode.ForWrite);
                /*遍历图块对象集合*/
                foreach (ObjectId attribId in blkref.AttributeCollection)//blkref块参照
                {
                    AttributeReference acAtt = myT.GetObject(attribId, OpenMode.ForWrite) as AttributeReference;
                    // Tag comparison is exact and case-sensitive. Visible = false sets no other
                    // property, so the attribute text is kept.
                    if (atts.Contains(acAtt.Tag))
                    {
                        acAtt.Visible = false;
                    }
                }
                myT.Commit();
            }
        }
    }
}
