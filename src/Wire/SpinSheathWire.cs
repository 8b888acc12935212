/*
 * Picks twisted or sheathed wire groups out of a wiring table and turns every wire in a group to
 * match its sheath's direction. SpinSheathGroup keeps the rows whose wire number starts with one
 * of the two-character prefixes. It splits them by the text before the first '.' and passes each
 * group to _spin_wire_l_r_exchange. That method asks SheathPathPool whether each wire runs forward
 * or reversed, and reversed wires get their fields ending in 1 and 2 swapped. A group that cannot
 * be resolved is reported on the editor and left out of wireGroups. When sourceContent is set, its
 * node-length rows feed the path, which is checked for loops and gives the group length written
 * into each row.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    public class SpinSheathWire
    {
        /// <summary>
        /// Taken from the active document in both constructors, so constructing requires an open
        /// document.
        /// </summary>
        Editor ed;
        public StringTable wireContent { get; set; } //接线表

        /*
         * 输入的源符号表，从中取出节点长度块，用于计算护套线路径
        */
        public StringTable sourceContent { get; set; }

        public List<string> prefix { get; set; } //识别字段
        /// <summary>
        /// Rebuilt from scratch on each SpinSheathGroup call.
        /// </summary>
        public List<StringTable> wireGroups { get; set; } //识别好的绞线组

        public SpinSheathWire()
        {
            wireGroups = new List<StringTable>();
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            ed = acDoc.Editor;
        }
        public SpinSheathWire(StringTable pWireContent, List<string> pPrefix)
        {
            wireContent = pWireContent;
            prefix = pPrefix;
            wireGroups = new List<StringTable>();
            if (pWireContent == null || pWireContent.Count == 0)
            {
                throw new System.Exception("绞线(护套线)组输入接线表为空");
            }
            if (pPrefix == null || pPrefix.Count == 0)
            {
                throw new System.Exception("绞线(护套线)组输入识别前缀为空");
            }
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            ed = acDoc.Editor;
        }
        #region
        /*
         * 绞线(护套线)组,按组为单位
        */
        #endregion
        public void SpinSheathGroup()
        {
            // Checked again because the parameterless constructor leaves both properties null, and
            // they can be replaced after construction.
            if (wireContent == null || wireContent.Count == 0)
            {
                throw new System.Exception("绞线(护套线)组输入接线表为空");
            }
            if (prefix == null || prefix.Count == 0)
            {
                throw new System.Exception("绞线(护套线)组输入识别前缀为空");
            }
            // Cleared so that repeated calls do not pile up groups.
            wireGroups.Clear();
            StringTable spinWires = _extract_spin_wires();
            List<string> groupPrefix = _get_group_prefix(spinWires);
            foreach (string aPrefix in groupPrefix)
            {
                StringTable eachSpinGroup = _get_spin_group(spinWires, aPrefix);
                // A group whose exchange throws is skipped, and the remaining groups are still
                // processed.
                bool flag = false;
                try
                {
                    eachSpinGroup = _spin_wire_l_r_exchange(eachSpinGroup);
                }
                catch (System.Exception ex)
                {
                    flag = true;
                    ed.WriteMessage(ex.Message);
                }
                if (!flag)
                {
                    wireGroups.Add(eachSpinGroup);
                }
            }
        }
        #region 
        /*
         * 从输入的wireContent符号表结构里面根据识别前缀，
         * 筛选出线号前两位与识别前缀匹配的接线
         * 返回下一函数_get_group_prefix处理
        */
        #endregion
        private StringTable _extract_spin_wires()
        {
            StringTable spinWires = new StringTable();
            // Wire numbers shorter than two characters are excluded before Substring. For example,
            // "GR1.1" with prefix "GR" is kept.
            spinWires.AddRange(wireContent.FindAll(p => (p["线号"].Length >= 2 && prefix.Contains(p["线号"].Substring(0, 2)))));
            return spinWires;
        }

        #region 
        /*
         * 从筛选出的绞线字符串符号表识别出前缀分组的结果，如GR1.1，date:2017-1-27
        */
        #endregion

        static List<string> _get_group_prefix(StringTable spinWires)
        {
            List<string> groupPrefix = new List<string>();
            foreach (StringPair each in spinWires)
            {
                // "GR1.1" gives "GR1", and a number without a dot gives the whole number. Distinct
                // keeps first-occurrence order.
                string[] a = each["线号"].Split('.');
                groupPrefix.Add(a[0]);
            }
            return groupPrefix.Distinct().ToList();
        }

        #region 
        /*
         * 从输入的符号表及前缀，筛选同种前缀(组名)的绞线，返回具备同一前缀的一个绞线组，
         * date:2017-1-27
        */
        #endregion

        static StringTable _get_spin_group(StringTable spinWires, string groupPrefix)
        {
            StringTable spinGroup = new StringTable();
            foreach (StringPair each in spinWires)
            {
                string[] a = each["线号"].Split('.');
                // The match is exact on the part before the first dot, so "GR1" and "GR10" form
                // separate groups.
                if (a[0] == groupPrefix)
                {
                    spinGroup.Add(each);
                }
            }
            return spinGroup;
        }

        #region
        /*
         * 字段名末位为1与为2的互换
        */
        #endregion

        static StringPair _l_r_exchange(StringPair orgPair)
        {
            StringPair exchanged = new StringPair();
            foreach (KeyValuePair<string, string> pair in orgPair)
            {
                string key = pair.Key;
                // Swaps the trailing 1 and 2 of a key, so a field "X1" becomes "X2" and "X2"
                // becomes "X1". Other keys are copied as they are. Original keys are distinct, so
                // no added key collides.
                if (key.Substring(key.Length - 1, 1) == "1")
                {
                    string newKey = key.Substring(0, key.Length - 1) + "2";
                    exchanged.Add(newKey, pair.Value);
                }
                else if (key.Substring(key.Length - 1, 1) == "2")
                {
                    string newKey = key.Substring(0, key.Length - 1) + "1";
                    exchanged.Add(newKey, pair.Value);
                }
                else
                {
                    exchanged.Add(key, pair.Value);
                }
            }
            return exchanged;
        }

        #region 
        /*
         * 替换前，用WireIsForward判断各芯线是否必须替换，
         * 方向相同为1，方向相反为-1，无法判断为0，无法判断的芯线再次判断
        */
        #endregion

        StringTable _spin_wire_l_r_exchange(StringTable spinWires)
        {
            SheathPathPool sheathPath = new SheathPathPool(spinWires);
            StringTable exchanged = new StringTable();

            // A group is never empty because its prefix came from one of its rows. This tag is
            // used only in the loop warning.
            string[] orgWireTag = spinWires[0]["线号"].Split('.');

            if (sourceContent != null)
            {
                List<StringPair> nodeDistances = sourceContent.FindAll(p => p["块名"] == "节点长度");

                sheathPath.NodeDistance = new StringTable(nodeDistances);
                
                // A loop only produces a warning, and processing of the group continues.
                List<List<string>> wires = sheathPath.GetLoop();//为0个,说明配电站对外部接线的内部路径图是树状，只能有一条路可以走；
                if (wires.Count > 0)//如果闭合为圈形，则要警示，人工纠正配电站对应的块中设置路径图
                {
                    // The first two entries of each loop are collected as endpoints. The Aggregate
                    // joins them in reverse order: [x, y, z] gives "z y x".
                    List<string> st_list = wires.Select(p => p[0]).ToList();
                    List<string> end_list = wires.Select(p => p[1]).ToList();
                    st_list.AddRange(end_list);
                    st_list = st_list.Distinct().ToList();
                    string loopPath = st_list.Aggregate((a, b) => b += " " + a);
                    ed.WriteMessage("\n在护套线组" + orgWireTag[0] + "在路径" + loopPath + "形成环路，请检查...");
                }
                double len = sheathPath.GetSheathLength();
                foreach (StringPair each in spinWires)
                {
                    // Every row in the group gets the same sheath length. Without sourceContent no
                    // length is written and NodeDistance stays unset.
                    each["组长度"] = len.ToString();  
                }
            }
            // Each pass keeps forward wires, adds reversed wires with their ends swapped and
            // defers undecided wires (0) to the next pass. Passes repeat only while each one
            // resolves at least one wire. For example, with 4 wires, if pass 1 resolves 3 and pass
            // 2 still returns 0 for the last one, the counts are equal (1 == 1) and the group
            // throws. The result is in resolution order, not input order.
            while (spinWires.Count != 0)
            {
                StringTable un_max_min = new StringTable();
                foreach (StringPair each in spinWires) //与护套的走向进行判断，无法判断的返回0，筛选提取出来再次判断
                {
                    int a = sheathPath.WireIsForward(each);
                    if (a == 1)
                    {
                        exchanged.Add(each);
                    }
                    else if (a == -1)
                    {
                        exchanged.Add(_l_r_exchange(each));
                    }
                    else if (a == 0)
                    {
                        un_max_min.Add(each);
                    }
                }
                if (spinWires.Count() != un_max_min.Count())
                {
                    spinWires = un_max_min;
                }
                else
                {
                    string errors = "";
                    foreach (StringPair each in spinWires)
                    {
                        // Rows without a wire number are left out of the message, and the numbers
                        // are joined with no separator.
                        if (each.Keys.Contains("线号") && each["线号"] != "")
                        {
                            errors = errors + each["线号"];
                        }
                    }
                    throw new System.Exception("芯线" + errors + "可能与护套线内其它电线在某一段路径为同一方向，另一段路径为相反方向，导致同一组护套线内各芯线之间的正反方向不一致， 打圈颠倒而不能包覆在同一护套线内，请检查...");
                }
            }
            return exchanged;
        }
    }
}
