/*
 * Builds and draws one short-connection box in an AutoCAD drawing, labelling it with rows looked
 * up in the splitter's wire and short tables. ExtractWireRow and ExtractShortRow each try a fixed
 * series of column/value lookups and keep the first row found in _wire_info or _short_info. Draw
 * reads those two fields, so the extract methods must run before Draw for the extra labels to
 * appear. Draw runs the inherited node and line steps, then _draw_name rewrites _name,
 * _draw_line_text writes a wire summary near the line midpoint, and _draw_infor puts text above or
 * below the box. Each text entity drawn here is committed and its ObjectId appended to allEntity.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 短接方框
    /// </summary>
    public class ShortNodeEldevo : ShortNode
    {
        /// <summary>
        /// Searched in _draw_name for the 短路点序号1/短路点序号2 columns when the resolved name starts with
        /// "S".
        /// </summary>
        public StringTable wireContent { get; set; }              //呈现【短接支表】内容
        /// <summary>
        /// Used by _draw_line_text to convert the colour field; when it is null, colours are
        /// printed as they appear in the row.
        /// </summary>
        public WireColor colorDict { get; set; }
        public StringTable colorchange { get; set; }            //呈现【线色转换】内容
        public StringTable gfbmchange { get; set; }             //呈现【编码转换】数据
        /// <summary>
        /// Selects the colour conversion in _draw_line_text: "1" uses ecColorTrans2, "2" uses
        /// ecColorTrans, and any other value leaves the colour unchanged.
        /// </summary>
        public string curys { get; set; }                       //呈现颜色使用哪个
        /// <summary>
        /// Searched by 线号 in _draw_line_text to swap the printed wire number for the 客户线号 value.
        /// </summary>
        public StringTable sourceContent { get; set; }           //记录原始信息
        /// <summary>
        /// Filled by ExtractWireRow with the matched wire row, and read by _draw_line_text and
        /// Draw; it stays empty if no lookup matched.
        /// </summary>
        private StringPair _wire_info;                          //_wire_info, 其实都是 StringPair 类型
        /// <summary>
        /// Filled by ExtractShortRow with only the 对应簧片 and 辅助 keys; Draw prints those keys above
        /// and below the box.
        /// </summary>
        private StringPair _short_info;                         //_short_info,其实都是 StringPair 类型，空的

        public List<string> _all_posit;
        /// <summary>
        /// Creates every table and pair empty so the lookups and Count checks in the other methods
        /// have an object to work on.
        /// </summary>
        public ShortNodeEldevo()
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
            wireContent = new StringTable();
            sourceContent = new StringTable();
            curys = "";
            colorchange = new StringTable();
            gfbmchange = new StringTable();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not create colorchange or
        /// gfbmchange, so assign them before any code reads them.
        /// </summary>
        public ShortNodeEldevo(string[] str)
            : base(str)
        {
            _wire_info = new StringPair();
            _short_info = new StringPair();
            wireContent = new StringTable();
            sourceContent = new StringTable();
            curys = "";
        }

        /// <summary>
        /// Finds the wire row joined to this box and stores it in _wire_info. Each block runs only
        /// while sp is still empty, so the first lookup that returns a row wins and the later ones
        /// are skipped. The wireTable argument is not read; every search goes to
        /// spliter.pseudoWireContent.
        /// </summary>
        public void ExtractWireRow(StringTable wireTable)
        {
            StringPair sp = new StringPair();       // 很明显，我们的 StringPair 本身就是 IEnumerable<KeyValuePair<string, string>> 子类
            // Every lookup below searches this table and takes row [0] of the result, so when
            // several rows match, table order decides which one is used.
            StringTable yspltable = spliter.pseudoWireContent;

            // 如果没有父节点，不提取线材信息
            if (this._parent.Length == 0)
            {
                // Without a parent there is no wire to match, and any earlier _wire_info stays as
                // it was.
                return;
            }
            // 带有 -  表明 _parent 是一个引脚节点，比如 N-18
            string _pname = "";
            string _pvisitpoint = "";
            // Splits a pin-style parent such as "N-18" into name "N" and hole "18". Only the first
            // two segments are kept, so "A-1-2" gives "A" and "1". A parent without '-' leaves
            // both strings empty, and the hole-based lookups below then search with empty values.
            if (this._parent.IndexOf('-') > -1)
            {
                _pname = this._parent.Split('-')[0];
                _pvisitpoint = this._parent.Split('-')[1];
            }
            // 和  ExtractShortRow() 类似
            string _bname = "";
            string _bvisitpoint = "";
            // Same split for this node's own name; _bname and _bvisitpoint feed the lookups that
            // match the box by position and hole rather than by wire number.
            if (this._name.IndexOf('-') > -1)
            {
                _bname = this._name.Split('-')[0];
                _bvisitpoint = this._name.Split('-')[1];
            }

            // First attempt: the wire number equals this box's name and 位置1 equals the whole
            // parent string.
            if (sp.Count == 0)
            {
                string[] fields = { "线号", "位置1" };
                string[] _id2desc_names = { this._name, this._parent };
                sp = new StringPair(fields, _id2desc_names);

                // The ^ lookup is evaluated again below to take its first row, so both calls must
                // give the same result for the row to be consistent.
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                    // The box sits at the 位置1 end here, so the other end's 端子2 and 防水栓2 are copied
                    // into the generic 对应簧片 and 防水栓 keys. An existing non-empty key is never
                    // overwritten. Draw reads only these generic keys.
                    if (sp.Keys.Contains("端子2") && sp["端子2"] != "" && !sp.Keys.Contains("对应簧片"))
                    {
                        sp.Add("对应簧片", sp["端子2"]);       // 将 对应簧片  这一列 添加 sp 后面去，我理解为 将位置1的 端子2 发送给  对应簧片
                    }
                    if (sp.Keys.Contains("防水栓2") && sp["防水栓2"] != "" && !sp.Keys.Contains("防水栓"))
                    {
                        sp.Add("防水栓", sp["防水栓2"]);           // 我理解为 将位置1的 防水栓2 发送给  防水栓 
                    }
                }
            }

            // Mirror of the previous attempt with the parent at 位置2, so the side-1 columns 端子1 and
            // 防水栓1 are copied instead.
            if (sp.Count == 0) // 没有结果就反着来
            {
                string[] fields = { "线号", "位置2" };
                string[] _id2desc_names = { this._name, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                    if (sp.Keys.Contains("端子1") && sp["端子1"] != "" && !sp.Keys.Contains("对应簧片"))
                    {
                        sp.Add("对应簧片", sp["端子1"]);       // 将 对应簧片  这一列 添加 sp 后面去，我理解为将位置2的 端子1 发送给对应簧片
                    }
                    if (sp.Keys.Contains("防水栓1") && sp["防水栓1"] != "" && !sp.Keys.Contains("防水栓"))
                    {
                        sp.Add("防水栓", sp["防水栓1"]);           // 我理解为将位置2的 防水栓1 发送给防水栓
                    }
                }
            }

            // Matches the parent by position and hole separately, for example 位置1 = "N" and 孔位1 =
            // "18" for parent "N-18", with the same 端子2/防水栓2 copy as the first attempt.
            if (sp.Count == 0) // 和  ExtractShortRow() 类似
            {

                string[] fields = { "线号", "位置1", "孔位1" };
                string[] _id2desc_names = { this._name, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                    if (sp.Keys.Contains("端子2") && sp["端子2"] != "" && !sp.Keys.Contains("对应簧片"))
                    {
                        sp.Add("对应簧片", sp["端子2"]);       // 将 对应簧片  这一列 添加 sp 后面去，我理解为将位置1的 端子2 发送给  对应簧片 
                    }
                    if (sp.Keys.Contains("防水栓2") && sp["防水栓2"] != "" && !sp.Keys.Contains("防水栓"))
                    {
                        sp.Add("防水栓", sp["防水栓2"]);           // 我理解为将位置1的 防水栓2 发送给  防水栓 
                    }
                }
            }

            if (sp.Count == 0)
            {
                // Same as the previous attempt with the parent on side 2, so 端子1 and 防水栓1 are the
                // columns copied.
                string[] fields = { "线号", "位置2", "孔位2" };
                string[] _id2desc_names = { this._name, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                    if (sp.Keys.Contains("端子1") && sp["端子1"] != "" && !sp.Keys.Contains("对应簧片"))
                    {
                        sp.Add("对应簧片", sp["端子1"]);       // 将 对应簧片  这一列 添加 sp 后面去，我理解为 将 位置2的 端子1 发送给  对应簧片 
                    }
                    if (sp.Keys.Contains("防水栓1") && sp["防水栓1"] != "" && !sp.Keys.Contains("防水栓"))
                    {
                        sp.Add("防水栓", sp["防水栓1"]);           // 我理解为将 位置2的 防水栓1 发送给 防水栓 
                    }
                }
            }

            // From here on, no wire number is used: the box name and the parent must occupy the
            // two position columns. These fallbacks add no 对应簧片 or 防水栓 keys, so Draw shows those
            // labels only if the row already holds them.
            if (sp.Count == 0)
            {
                string[] fields = { "位置1", "位置2" };
                string[] _id2desc_names = { this._name, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            if (sp.Count == 0)
            {
                string[] fields = { "位置2", "位置1" };
                string[] _id2desc_names = { this._name, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            // Box name at 位置1 with the parent split into 位置2 and 孔位2, then the reverse pairing in
            // the next block.
            if (sp.Count == 0)
            {
                string[] fields = { "位置1", "位置2", "孔位2" };
                string[] _id2desc_names = { this._name, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            if (sp.Count == 0)
            {
                string[] fields = { "位置2", "位置1", "孔位1" };
                string[] _id2desc_names = { this._name, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            // Uses the split box name (position plus hole) against the whole parent string, trying
            // both sides.
            if (sp.Count == 0)
            {
                string[] fields = { "位置1", "孔位1", "位置2" };
                string[] _id2desc_names = { _bname, _bvisitpoint, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            if (sp.Count == 0)
            {
                string[] fields = { "位置2", "孔位2", "位置1" };
                string[] _id2desc_names = { _bname, _bvisitpoint, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            // Last pair of attempts: both ends split into position and hole, for example box
            // "S1-2" and parent "N-18" give 位置1="S1", 孔位1="2", 位置2="N", 孔位2="18".
            if (sp.Count == 0)
            {
                string[] fields = { "位置1", "孔位1", "位置2", "孔位2" };
                string[] _id2desc_names = { _bname, _bvisitpoint, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }

            if (sp.Count == 0)
            {
                string[] fields = { "位置2", "孔位2", "位置1", "孔位1" };
                string[] _id2desc_names = { _bname, _bvisitpoint, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                if ((yspltable ^ sp).Count >= 1)
                {
                    sp = (yspltable ^ sp)[0]; // 提取线的一行数据
                }
            }
            // Overwrites the stored row only on success, so a failed extraction keeps any earlier
            // _wire_info.
            if (sp.Count != 0)
            {
                this._wire_info = sp;
            }
        }

        /// <summary>
        /// Looks up the spring and auxiliary data for a short point and stores them in _short_info.
        /// The first two lookups need this name to appear in the E1 column of some short
        /// description, while the last two match a "position-hole" name. Unlike ExtractWireRow, the
        /// columns copied come from the same side that matched.
        /// </summary>
        public void ExtractShortRow(StringTable wireTable)
        {
            // 从 拆分引擎模块取出短路点表数据
            // 由于 allshortDescribs 是全局变量，严重依赖定义的顺序使用，注意
            string _name = this._name;
            // Stays empty when the name has no '-', which makes the two position-and-hole lookups
            // below skip entirely.
            List<string> m_arr = new List<String>();
            if (_name.IndexOf("-") != -1)
            {
                m_arr = _name.Split('-').ToList<String>();
            }

            StringPair _ptr = new StringPair();
            StringTable tableVal = new StringTable();
            StringPair infor_fz = new StringPair();

            // Appends, on every call, the source rows that have a 短路线号 key to the inherited
            // allshortDescribs list, so entries from earlier calls remain in it.
            allshortDescribs.AddRange(spliter.sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            List<string> allshortLine = new List<string>();
            // Collects the non-empty E1 values; only names in this list qualify for the 位置1/位置2
            // lookups below.
            if (allshortDescribs.Count() > 0)
            {
                foreach (StringPair sp in allshortDescribs)
                {
                    if (sp.Keys.Contains("E1") && sp["E1"] != "")
                    {
                        allshortLine.Add(sp["E1"]);
                    }
                }
            }
            if (allshortLine.Count() > 0)
            {
                allshortLine.Distinct();
            }

            // Name matched at 位置1, so the side-1 columns 端子1 and 辅助1 are copied. Keys that exist
            // are copied even when their value is empty, and Draw skips empty values.
            if (_ptr.Count() == 0 && allshortLine.Contains(this._name))
            {
                string[] fields = { "位置1" };
                string[] _id2desc_names = { this._name };
                StringPair sp = new StringPair(fields, _id2desc_names);
                tableVal = wireTable ^ sp;
                if (tableVal.Count() > 0)
                {
                    infor_fz = tableVal[0];
                    // Each key is added only once, so the first source that supplies it wins.
                    if (infor_fz.Keys.Contains("端子1") && (!_ptr.Keys.Contains("对应簧片")))
                    { _ptr.Add("对应簧片", infor_fz["端子1"]);}
                    if (infor_fz.Keys.Contains("辅助1") && (!_ptr.Keys.Contains("辅助")))
                    { _ptr.Add("辅助", infor_fz["辅助1"]);}
                }
            }

            // Reached only if the 位置1 lookup produced nothing; the same search at 位置2 takes 端子2
            // and 辅助2.
            if (_ptr.Count() == 0 && allshortLine.Contains(this._name))
            { 
                string[] fields = { "位置2" };
                string[] _id2desc_names = { this._name };
                StringPair sp = new StringPair(fields, _id2desc_names);
                tableVal = wireTable ^ sp;
                if (tableVal.Count() > 0)
                {
                    infor_fz = tableVal[0];
                    if (infor_fz.Keys.Contains("端子2") && (!_ptr.Keys.Contains("对应簧片")))
                    { _ptr.Add("对应簧片", infor_fz["端子2"]);}
                    if (infor_fz.Keys.Contains("辅助2") && (!_ptr.Keys.Contains("辅助")))
                    { _ptr.Add("辅助", infor_fz["辅助2"]); }
                }
            }

            // For a name such as "S3-4", this searches 位置1 = "S3" and 孔位1 = "4"; segments after
            // the second are ignored.
            if (_ptr.Count() == 0)
            {
                if (m_arr.Count() != 0)
                {
                    string[] fields = { "位置1", "孔位1" };
                    // m_arr has at least two elements here, because it is filled only from a name
                    // containing '-'.
                    string[] _id2desc_names = { m_arr[0], m_arr[1] };
                    StringPair sp = new StringPair(fields, _id2desc_names);
                    tableVal = wireTable ^ sp;
                    if (tableVal.Count() > 0)
                    {
                        infor_fz = tableVal[0];
                        if (infor_fz.Keys.Contains("端子1") && (!_ptr.Keys.Contains("对应簧片")))
                        {_ptr.Add("对应簧片", infor_fz["端子1"]);}
                        if (infor_fz.Keys.Contains("辅助1") && (!_ptr.Keys.Contains("辅助")))
                        {_ptr.Add("辅助", infor_fz["辅助1"]);}
                    }
                }
            }

            // Side-2 version of the previous position-and-hole lookup, taking 端子2 and 辅助2.
            if (_ptr.Count() == 0)
            {
                if (m_arr.Count() != 0)
                {
                    string[] fields = { "位置2", "孔位2" };
                    string[] _id2desc_names = { m_arr[0], m_arr[1] };
                    StringPair sp = new StringPair(fields, _id2desc_names);
                    tableVal = wireTable ^ sp;
                    if (tableVal.Count() > 0)
                    {
                        infor_fz = tableVal[0];
                        if (infor_fz.Keys.Contains("端子2") && (!_ptr.Keys.Contains("对应簧片")))
                        {_ptr.Add("对应簧片", infor_fz["端子2"]);}
                        if (infor_fz.Keys.Contains("辅助2") && (!_ptr.Keys.Contains("辅助")))
                        { _ptr.Add("辅助", infor_fz["辅助2"]);}
                    }
                }
            }
            // As in ExtractWireRow, a failed search leaves the previous _short_info untouched.
            if (_ptr.Count() != 0)
            {
                this._short_info = _ptr;
            }
        }

        /// <summary>
        /// Replaces _name with the far end of the matching wire and then draws it as text one unit
        /// below the node. Because _name is changed in place, anything that reads _name after Draw
        /// sees the new value, and each later lookup here already uses the rewritten name.
        /// </summary>
        public override void _draw_name()
        {
            string _pname = "";
            string _pvisitpoint = "";
            if (this._parent.IndexOf('-') > -1)
            {
                _pname = this._parent.Split('-')[0];
                _pvisitpoint = this._parent.Split('-')[1];
            }

            StringTable tableVals = new StringTable();

            StringTable yspltable = spliter.pseudoWireContent;
            StringTable yspltableValue = this.wireContent;

            StringPair sp = new StringPair();

            // tableVals starts empty, so this first lookup always runs. Each later block runs only
            // if every earlier lookup returned no rows, so _name is rewritten at most once across
            // these four blocks.
            if (tableVals.Count() == 0)
            {
                string[] fields = { "线号", "位置1" };
                string[] _id2desc_names = { this._name, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                tableVals = yspltable ^ sp;
                if (tableVals.Count() >= 1)
                {
                    sp = tableVals[0]; // 提取线的一行数据
                    // The parent is at 位置1, so the name becomes the 位置2 end, for example "K2" and
                    // hole "5" give "K2-5", or just "K2" when the hole is empty. A row with an
                    // empty 位置2 leaves the name unchanged.
                    if (sp.Keys.Contains("位置2") && sp["位置2"] != "")
                    {
                        if (sp.Keys.Contains("孔位2") && sp["孔位2"] != "")
                        {this._name = sp["位置2"] + "-" + sp["孔位2"];} 
                        else {
                            this._name = sp["位置2"];
                        }
                    }
                }
            }
            
            // Mirror case with the parent at 位置2; the name becomes the 位置1 end.
            if (tableVals.Count() == 0)
            {
                string[] fields = { "线号", "位置2" };
                string[] _id2desc_names = { this._name, this._parent };
                sp = new StringPair(fields, _id2desc_names);
                tableVals = yspltable ^ sp;
                if (tableVals.Count() >= 1)
                {
                    sp = tableVals[0];
                    if (sp.Keys.Contains("位置1") && sp["位置1"] != "")
                    {
                        sp = tableVals[0];
                        if (sp.Keys.Contains("孔位1") && sp["孔位1"] != "")
                        {
                            this._name = sp["位置1"] + "-" + sp["孔位1"];
                        }
                        else
                        {
                            this._name = sp["位置1"];
                        }
                    }
                }
            }

            // Same rewrite when the parent must be matched as separate position and hole values.
            if (tableVals.Count() == 0)
            {
                string[] fields = { "线号", "位置1", "孔位1" };
                string[] _id2desc_names = { this._name, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                tableVals = yspltable ^ sp;
                if (tableVals.Count() > 0)
                {
                    sp = tableVals[0]; // 提取线的一行数据
                    if (sp.Keys.Contains("位置2") && sp["位置2"] != "")
                    {
                        if (sp.Keys.Contains("孔位2") && sp["孔位2"] != "")
                        {this._name = sp["位置2"] + "-" + sp["孔位2"];}
                        else
                        {
                            this._name = sp["位置2"];
                        }
                    }
                }
            }
            if (tableVals.Count() == 0)
            {
                string[] fields = { "线号", "位置2", "孔位2" };
                string[] _id2desc_names = { this._name, _pname, _pvisitpoint };
                sp = new StringPair(fields, _id2desc_names);
                tableVals = yspltable ^ sp;
                if (tableVals.Count() > 0)
                {
                    sp = tableVals[0]; // 提取线的一行数据
                    if (sp.Keys.Contains("位置1") && sp["位置1"] != "")
                    {
                        if (sp.Keys.Contains("孔位1") && sp["孔位1"] != "")
                        {this._name = sp["位置1"] + "-" + sp["孔位1"];}
                        else
                        {
                            this._name = sp["位置1"];
                        }
                    }
                }
            }
            // tempStr is new and empty, so the 位置1 search inside the S-branch always runs, and the
            // 位置2 search runs only when it found nothing.
            StringTable tempStr = new StringTable();  // 例如线来表中没有位置1,位置2，而只有短接点位置的时候就用临时表来存储搜索到的结果
            StringPair fts11 = new StringPair();

            string _firName = "";
            // For a name such as "S12.3", the text from '.' onward is removed, giving "S12", and
            // the leading "S" is dropped, giving "12". If the matching row's 短路点序号1 is "5", the
            // drawn name becomes "12J5".
            if (!string.IsNullOrEmpty(this._name) && this._name.Substring(0,1) == "S")
            {
                _firName = this._name;
                int i = 0;
                if (_firName.IndexOf('.') > -1)
                {
                    i = _firName.IndexOf('.');
                    _firName = _firName.Remove(i, _firName.Length - i);
                }
                // This needs at least one character before any '.', which holds because the name
                // starts with "S".
                _firName = _firName.Substring(1, (_firName.Length)-1);
                if (tempStr.Count() == 0)
                {
                    string[] fields1 = { "位置1"};
                    
                    string[] _id2desc_names1 = { this._name};
                    fts11 = new StringPair(fields1, _id2desc_names1);
                    // The search uses the full name (with any '.' suffix), not the trimmed
                    // _firName.
                    tempStr = this.wireContent ^ fts11;
                    if(tempStr.Count()>0)
                    {
                        fts11 = tempStr[0];
                        if (fts11.Keys.Contains("短路点序号1") && fts11["短路点序号1"] != "")
                        {
                            this._name = _firName + "J" + fts11["短路点序号1"];
                        }
                    }
                }
                // If the name is not found at 位置1, the name is looked up at 位置2 and combined with
                // 短路点序号2 instead.
                if (tempStr.Count() == 0)
                {
                    string[] fields1 = { "位置2" };
                    string[] _id2desc_names1 = { this._name };
                    fts11 = new StringPair(fields1, _id2desc_names1);
                    tempStr = this.wireContent ^ fts11;
                    if (tempStr.Count() > 0)
                    {
                        fts11 = tempStr[0];
                        if (fts11.Keys.Contains("短路点序号2") && fts11["短路点序号2"] != "")
                        {
                            this._name = _firName + "J" + fts11["短路点序号2"]; 
                        }
                    }
                }

            }
            // The label is centred one drawing unit below the node's coordinate and is skipped
            // when the name is empty.
            Point2d textCoor = new Point2d(this._coord.X, this._coord.Y - 1);
            CadSimpleSkitch css = this.create_css();
            char style = 'C';
            if (!string.IsNullOrEmpty(this._name))
            {
                // Each DrawText is committed at once and its ObjectId kept in allEntity alongside
                // the other entities of this node.
                ObjectId id = css.DrawText(this._name, textCoor, textCoor, style);
                css.Commit();
                allEntity.Add(id);
            }
        }

        /// <summary>
        /// Writes a one-line wire summary (number, type, gauge, colour, cut length) near the middle
        /// of the connecting line, only when ExtractWireRow stored a row.
        /// </summary>
        public void _draw_line_text()
        {
            List<Point2d> coords = this._get_align_coord();
            Point2d r = new Point2d();
            Point2d ll, rr;
            
            ll = coords[1];
            // r becomes whichever of points 1 and 2 has the smaller X and rr the other, so the
            // midpoint below is computed from left to right.
            if (ll.X > coords[2].X) {
                r = coords[2];
                rr = coords[1];
            }else {
                r = coords[1];
                rr = coords[2];
            }
           
           
            List<string> newLine = new List<string>();
            // The values are read by position in the order of the requested keys: 0 wire number, 1
            // type, 2 gauge, 3 colour, 4 cut length. 原线号 takes the place of 线号 when it is filled
            // in.
            if (this._wire_info.Count() > 0)
            {
                if (this._wire_info.Keys.Contains("线号") && this._wire_info["线号"] != "")
                {
                    if (this._wire_info.Keys.Contains("原线号") && this._wire_info["原线号"] != "")
                    {
                        newLine = this._wire_info ^ new List<string>() { "原线号", "线种", "线径", "颜色", "裁线长度"};
                    }
                    else
                    {
                        newLine = this._wire_info ^ new List<string>() { "线号", "线种", "线径", "颜色", "裁线长度" };
                    }

                }
                // The conversion applies only when a colour dictionary is set and the colour field
                // is non-empty; curys picks the conversion method.
                if (this.colorDict != null && newLine[3] != "")
                {
                    if (this.curys == "1")
                    {
                        newLine[3] = this.colorDict.ecColorTrans2(newLine[3]);
                    }
                    else if (this.curys == "2")
                    {
                        newLine[3] = this.colorDict.ecColorTrans(newLine[3]);
                    }
                }
                // Looks up the wire number in sourceContent. When a row is found, its 客户线号
                // replaces the number, or an empty 客户线号 blanks it. When no row is found, the
                // number stays as it is.
                string currentline = newLine[0];
                StringTable tabstruct = new StringTable();
                StringPair sptabstruct = new StringPair();
                if (currentline != "")
                {
                    string[] fields = { "线号" };
                    string[] _id2desc_names = { currentline };
                    tabstruct = this.sourceContent ^ new StringPair(fields, _id2desc_names);
                    if (tabstruct.Count() > 0)
                    {
                        sptabstruct = tabstruct[0];
                        if (sptabstruct.Keys.Contains("客户线号") && sptabstruct["客户线号"] != "")
                        {
                            newLine[0] = sptabstruct["客户线号"];
                        }
                        else
                        {
                            newLine[0] = "";
                        }
                    }
                }

                string currentSize = newLine[2];
                string oldSize = "";
                // A lower-case 'f' in the gauge is shown upper-case, for example "0.5f" becomes
                // "0.5F".
                if (currentSize.IndexOf('f')>-1)
                {
                    oldSize = currentSize.Replace('f', 'F');
                    newLine[2] = oldSize;
                }


                // 裁线长度以短接描述中的数据为准
                if ((this.spliceDescribe != null)&&(this.spliceDescribe.Keys.Contains("裁线长度"))&&(this.spliceDescribe["裁线长度"]!=""))
                {
                    // A non-empty 裁线长度 in spliceDescribe replaces the wire row's value in slot 4.
                    newLine[4] = this.spliceDescribe["裁线长度"];
                }

                // Joins the five values with single spaces, and blanked fields still leave their
                // spaces, for example "W1 AVSS 0.5F R 300".
                string Wirecontent = newLine.Aggregate((string n, string c) => {
                     return n + " " + c;
                });
                CadSimpleSkitch css = this.create_css();
                // The label goes at the midpoint of the two points, one unit higher. For points
                // (10,0) and (30,4) it lands at (20,3).
                Point2d textCoor2 = new Point2d(r.X + (rr.X - r.X) / 2, r.Y - (r.Y - rr.Y) / 2 + 1);
                char style = 'C';
                if (!string.IsNullOrEmpty(Wirecontent))
                {
                    ObjectId id = css.DrawText(Wirecontent, textCoor2, textCoor2, style);
                    css.Commit();
                    allEntity.Add(id);
                }
            }

        }

        /// <summary>
        /// Draws one centred label at the node's X, either 4.5 units above the node ("up") or 6.5
        /// units below it (any other flag), and draws nothing for empty text.
        /// </summary>
        public void _draw_infor(string infor, string Flag)
        {
            
            Point2d textCoor = new Point2d();
            
            // Only the exact string "up" selects the upper position; every other value, including
            // null, draws below.
            if (Flag == "up")
            {
                textCoor = new Point2d(this._coord.X, this._coord.Y + 4.5);
            }else{
                textCoor = new Point2d(this._coord.X, this._coord.Y - 6.5);
            }

            char style = 'C';
            if (!string.IsNullOrEmpty(infor))
            {
                CadSimpleSkitch css = this.create_css();
                ObjectId id = css.DrawText(infor, textCoor, textCoor, style);
                css.Commit();
                allEntity.Add(id);
            }
        }

        /// <summary>
        /// Returns the 社内编码 of the first gfbmchange row whose 编码 equals infor. It returns an empty
        /// string when no row matches or when the row lacks that column.
        /// </summary>
        protected string _get_gfbmcode(string infor)
        {
            string code_socialnorm = "";
            StringTable _fomtab = new StringTable();
            
            StringTable yspltable = this.gfbmchange;

            string[] fields = { "编码" };
            string[] _id2desc_names = { infor };
            StringPair sp = new StringPair(fields, _id2desc_names);
            // When several rows share the same 编码, only the first one is used.
            _fomtab = yspltable ^ sp;
            if (_fomtab.Count() > 0)
            {
                StringPair _fom_sp = _fomtab[0];
                // 备注：取得编码转换表中社内编码的数据
                if (_fom_sp.Keys.Contains("社内编码"))
                {
                    code_socialnorm = _fom_sp["社内编码"];
                }
            }

            return code_socialnorm;
        }

        /// <summary>
        /// Draws the whole node in a fixed order. _draw_name runs before _draw_line_text and the
        /// info labels, so the name is already rewritten when they are drawn.
        /// </summary>
        public override void Draw()
        {
            // _split_back is skipped when no spliter is set. The name and wire-text steps still
            // read spliter's tables.
            if (this.spliter != null)
            {
                this._split_back();
            }

            this._draw_node();
            // This renames the node; see _draw_name for which table columns provide the new name.
            this._draw_name();
            if (!string.IsNullOrEmpty(this._parent))
            {
                this._draw_line();    // 线材连接短接的线
            }
            this._draw_line_text();

            string infor = "";

            // The wire row's 对应簧片 goes above the box and its 防水栓 goes below it, each only when
            // non-empty.
            if (this._wire_info.Count() != 0)
            {
                if (this._wire_info.Keys.Contains("对应簧片") && this._wire_info["对应簧片"] != "")
                {
                    infor = this._wire_info["对应簧片"].ToString();
                    this._draw_infor(infor, "up"); // 簧片信息在 短接方框 上面
                }
                if (this._wire_info.Keys.Contains("防水栓") && this._wire_info["防水栓"] != "")
                {
                    infor = this._wire_info["防水栓"].ToString();
                    this._draw_infor(infor, "down");
                }
            }

            // The short data uses the same up and down positions as the wire data, so when both
            // are filled, their labels are drawn at the same coordinates.
            if (this._short_info.Count() != 0)
            {
                if (this._short_info.Keys.Contains("对应簧片") && this._short_info["对应簧片"] != "")
                {
                    infor = this._short_info["对应簧片"].ToString();
                    this._draw_infor(infor, "up");  // 簧片信息在 短接方框 上面
                }
                if (this._short_info.Keys.Contains("辅助") && this._short_info["辅助"] != "")
                {
                    infor = this._short_info["辅助"].ToString();
                    this._draw_infor(infor, "down");
                }
            }

        }
    }
}
