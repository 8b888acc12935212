/*
 * Builds wire splice groups from rows configured in the drawing and from a wiring table the user
 * selects, then draws a connection diagram and a table for each group. The constructor loads the
 * drawing rows, prompts for the wiring table and derives the wire-end records. ProcessShortCut
 * then calls _get_short_group, which merges configured splice rows with splices inferred from
 * shared location and hole, and clusters rows that share wire codes. Each cluster is drawn by
 * DrawOneGroup, which uses _one_group_info to split wires into sides, break loops, arrange nodes
 * through an external COM component and stretch coordinates, and then by DrawOneTable.
 * sourceContent, wireContent and _wireEnds are set once in the constructor and only read
 * afterwards. allGroups and allTables accumulate every drawn item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ShortGroupBase
    {
        /// <summary>
        /// Captured when the object is created. It is only used to write messages in the error path
        /// of _one_group_info; the constructor and _get_point fetch their own local document.
        /// </summary>
        public Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

        protected StringTable wireContent;    //选择的接线表
        protected StringTable sourceContent;  //配置的所有连接线
		
		/// <summary>
		/// Filled by the constructor with source rows whose 名称 is 端子 and whose 供方编码 is non-empty,
		/// reduced to the 名称, 编码 and 供方编码 columns.
		/// </summary>
		public StringTable dwgterminalData
		{
			get;set;
		}
		/// <summary>
		/// Filled the same way as dwgterminalData, but from rows whose 名称 is 防水栓.
		/// </summary>
		public StringTable dwgfssData
		{
			get;set;
		}

        /// <summary>
        /// Rows that carry 线径 come first, followed by the rows that borrowed their wire data; see
        /// _extract_wire_ends.
        /// </summary>
        protected StringTable _wireEnds;      //配置的裸铜线两端的位置信息 混合了接线表和配置表
        /// <summary>
        /// Each group drawn by DrawOneGroup is appended here, and nothing is ever removed.
        /// </summary>
        protected List<ShortGroup> allGroups;  //所有生成的短路组
        protected List<ShortGroupTable> allTables;  //所有生成的短路组列表
        protected Editor ed;
        
        /// <summary>
        /// The order of steps matters. sourceContent must be loaded before _extract_wire_ends runs,
        /// because that method reads it. Any failure of the table selection, including a cancelled
        /// prompt, is replaced by one generic exception, so the original cause is not passed on.
        /// </summary>
        public ShortGroupBase()
        {
            sourceContent = new StringTable( AttribBlock.DataSourceFromDwg() );

            try
            {
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch ( Exception )
            {
                throw new Exception("没有框选接线表");
            }
            _wireEnds = _extract_wire_ends();
            allGroups = new List<ShortGroup>();
            allTables = new List<ShortGroupTable>();

            // This local shadows the doc field and is only used to fetch the editor stored in ed.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;

			dwgterminalData = new StringTable();
			dwgfssData = new StringTable();
			
			// A row can match at most one of the two checks, because 名称 cannot equal both values.
			foreach (StringPair eachRow in this.sourceContent)
			{
				if(eachRow.Keys.Contains("名称") && eachRow["名称"]=="端子")
				{
                    
					var copyKeys = new List<string>(){"名称","编码" ,"供方编码"};
					// The three key names are paired with the values that `eachRow ^ copyKeys`
					// yields for them, so the copied row keeps only these columns.
					StringPair oneRow = new StringPair(copyKeys,eachRow^copyKeys);
					// Rows with an empty 供方编码 are dropped, so only parts with a supplier code
					// reach the tables.
					if (oneRow["供方编码"] != "")
						dwgterminalData.Add(oneRow);
			    }
				if(eachRow.Keys.Contains("名称") && eachRow["名称"]=="防水栓")
				{
					var copyKeys = new List<string>(){"名称","编码" ,"供方编码"};
					StringPair oneRow = new StringPair(copyKeys,eachRow^copyKeys);
					if (oneRow["供方编码"] != "")
						dwgfssData.Add(oneRow);
			    }			
			}
								
        }

        /// <summary>
        /// Produces one record per wire end at a location. Source rows with 线号 and 位置 are taken as
        /// they are. Each splice row (短路线号 plus E1) is expanded into one record per wire code,
        /// carrying the splice's 位置/辅助/剥皮, its 对应簧片 renamed to 短路簧片, and E1 set to the splice
        /// location. Any other fields come from the first full wire row (线号, E1, E2) with the same
        /// 线号. Records without 线径 then borrow missing wire columns from a record that has one.
        /// </summary>
        private StringTable _extract_wire_ends()
        {
            StringTable AllEnds = new StringTable();

            StringTable holeEnds = new StringTable();

            AllEnds.AddRange(this.sourceContent);

            // Only complete wire rows that have all of 线号, E1 and E2 stay in AllEnds. This also
            // guarantees that the 线号 lookup at the FindAll below always finds the key.
            AllEnds.RemoveAll(p =>
                !new List<string>() { "线号", "E1", "E2" }.All(
                q => p.Keys.Contains(q)));

            foreach (StringPair eachRow in sourceContent)
            {
                if (eachRow.Keys.Contains("线号") && eachRow.Keys.Contains("位置"))
                {
                    holeEnds.Add(eachRow);
                }
                if (eachRow.Keys.Contains("短路线号") && eachRow.Keys.Contains("E1"))
                {
                    // For example, 短路线号 "W1/W2" with E1 "S3" gives two records: 线号 W1 with E1 S3,
                    // and 线号 W2 with E1 S3.
                    var eachShortInfo = eachRow["短路线号"].Split('/');

                    var SpliceLocation = eachRow["E1"];

                    foreach (var eachShort in eachShortInfo)
                    {
                        var sameWires = AllEnds.FindAll(p => p["线号"] == eachShort);
                        StringPair one = new StringPair();

                        // When no full wire row matches, `one` stays empty and the record holds
                        // only the splice fields.
                        if (sameWires.Count() >= 1)
                        {
                            // Every field except the listed keys is copied, whatever its
                            // position in the record.
                            one = new StringPair(
                                 sameWires[0].Where(p =>
                                     new List<string>() {
                                         "线号", "E1", "E2",
                                         "块名", "插入点X", "插入点Y","Ha-Dl"
                                     }.Contains(p.Key) == false));
                        }
                        StringPair shortInfo = new StringPair();
                        if (eachRow.Keys.Contains("位置"))
                            shortInfo.Add("位置", eachRow["位置"]);
                        if (eachRow.Keys.Contains("辅助"))
                            shortInfo.Add("辅助", eachRow["辅助"]);
                        if (eachRow.Keys.Contains("剥皮"))
                            shortInfo.Add("剥皮", eachRow["剥皮"]);
                        if (eachRow.Keys.Contains("对应簧片"))
                            shortInfo.Add("短路簧片", eachRow["对应簧片"]);
                        // 线号 and E1 are set from the splice itself. The fields copied from the
                        // wire row exclude these keys, so they cannot override them.
                        shortInfo.Add("线号", eachShort);
                        shortInfo.Add("E1", SpliceLocation);
                        shortInfo = shortInfo + one;
                        holeEnds.Add(shortInfo);
                    }


                }
            }

            // The table is split into two parts only once. A record that gains 线径 in the loop
            // below therefore stays in the second part of the result.
            var breakLinesHasCroMarking =
                holeEnds.FindAll(p => p.Keys.Contains("线径"));
            var breakLinesWElectrictLine =
                holeEnds.FindAll(p => p.Keys.Contains("线径") == false);
            foreach (var row in breakLinesWElectrictLine)
            {
                var enrihiedetailbabies =
                    breakLinesHasCroMarking.FindAll(p =>  p["线号"] == row["线号"]);
                // Only the first record with data for the same wire is used as the source of the
                // borrowed columns.
                if (enrihiedetailbabies.Count > 0)
                    foreach (var extraInfo in enrihiedetailbabies[0])
                    {
                        List<string> requireKey = new List<string>() { "线号", "线径", "线种", "编码" };
                        // Existing values are never overwritten. 线号 is already present on every
                        // record, so in practice only 线径, 线种 and 编码 are copied.
                        if (requireKey.Contains(extraInfo.Key) && !row.Keys.Contains(extraInfo.Key))
                        {
                            row.Add(extraInfo.Key, extraInfo.Value);
                        }
                    }
            }
            StringTable bareWireEnds = new StringTable();
            bareWireEnds.AddRange(breakLinesHasCroMarking);
            bareWireEnds.AddRange(breakLinesWElectrictLine);


            return bareWireEnds;
        }


        /// <summary>
        /// Returns the configured splice definitions, which are the source rows carrying 短路线号. The
        /// rows are returned by reference, so later edits to them also change sourceContent.
        /// </summary>
        private StringTable _extract_short_describ()
        {
            StringTable sCuts = new StringTable();

            sCuts.AddRange(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));

            return sCuts;
        }
        /// <summary>
        /// Infers splices at a single location and hole. It first collects the distinct (位置, 孔位)
        /// pairs from _wireEnds. For each pair that matches at least two wire ends, it builds a row
        /// with those keys, 短路线号 set to the matched wire codes joined with "/", the first non-empty
        /// 对应簧片, and E1 set to 位置. For example, if W1 and W2 both end at 位置 X1, 孔位 3, the result is
        /// 位置 X1, 孔位 3, 短路线号 W1/W2, E1 X1.
        /// </summary>
        private StringTable _extract_merge_describ()
        {
            StringTable oldWireEnds = new StringTable();

            StringTable mCurrents = new StringTable();
            StringTable mCandidates = new StringTable();
            foreach (var row in _wireEnds)
            {
                var check = row ^ new List<string>() {"位置","孔位" };
                // Ends where either value is empty are skipped, so they cannot form a hole splice.
                if(check.Contains("") == false)
                    mCandidates.Add(new StringPair(new List<string>() {"位置","孔位" },  check));
            }

            // Removes duplicates while keeping the first occurrence. Each pass removes at least
            // the row it just kept, because that row matches itself, so the loop always ends.
            while (mCandidates.Count > 0)
            {
                var thisLocationHole = mCandidates[0];
                oldWireEnds.Add(thisLocationHole);
                mCandidates.RemoveAll(p => p["位置"] == thisLocationHole["位置"] &&
                    p["孔位"] == thisLocationHole["孔位"]);
            }
            foreach (var row in oldWireEnds)
            {
                // A single wire at a hole is not a splice, so at least two matching ends are
                // required.
                if ((_wireEnds ^ row).Count >= 2)
                {
                    var sCuts = _wireEnds ^ row;
                    StringPair temp = new StringPair();
                    temp += row;
                    temp.Add("短路线号", (from p in sCuts select p)
                        .Select(p => p["线号"])
                        .Aggregate((n, c) => n + "/" + c));
                    // The Aggregate call keeps the first non-empty 对应簧片 and gives "" if none of
                    // the ends has one. It never runs on an empty sequence because the count is at
                    // least two.
                    temp.Add("对应簧片", (from p in sCuts select p)
                        .Select(p => !p.Keys.Contains("对应簧片")
                            ? "" : p["对应簧片"]).Aggregate((n, c) => n != "" ? n : c));
                    mCurrents.Add(temp);

                    // temp is already in mCurrents, but StringPair is a reference type (it is
                    // compared to null in ProcessShortCut), so the stored row also gets E1.
                    temp.Add("E1", temp["位置"]);
                }
            }
            return mCurrents;
        }

        /// <summary>
        /// Returns the wire codes of one splice row: 短路线号 split on "/", plus 搭接 when it is
        /// non-empty, with empty pieces removed. For example, "W1//W2" with 搭接 "W9" gives [W1, W2,
        /// W9]. The same list is used both to cluster rows and to collect table wires.
        /// </summary>
        private List<string> _short_get_wire(StringPair shortCut)
        {
            List<string> wiresOfOneCut;
            wiresOfOneCut =
                Regex.Split(shortCut["短路线号"], "/",
                    RegexOptions.None).ToList();
            if(shortCut.Keys.Contains("搭接"))
                if(shortCut["搭接"]!="")
                    wiresOfOneCut.Add(shortCut["搭接"]);
            wiresOfOneCut.RemoveAll(p => p == "");

            return wiresOfOneCut;
        }

        /// <summary>
        /// Returns exactly two strings, the left-side and the right-side wire codes joined with
        /// "/". A hole splice puts every wire on the left. A row with explicit 左端线号 or 右端线号 uses
        /// those values. Any other row is split by tracing each wire's 途径 route away from the
        /// splice location.
        /// </summary>
        private List<string> _left_right_wire(StringPair oneShort, StringTable wireTable)
        {
            if(oneShort.ContainsKey("孔位")) //孔位短路组
            {
                List<string> wireChoice = new List<string>();

                List<string> shortWires = _short_get_wire(oneShort);

                wireChoice.Add(shortWires.Aggregate((n, p) => n = n + "/" + p));

                wireChoice.Add("");

                return wireChoice;
            }
            var SpliceLocation = oneShort["E1"];

            var wiresOfOneCut =_short_get_wire(oneShort);

            var wire_trails = new List<List<string>>();
            var wire_with_trails = new StringTable();

            try
            {
                if((oneShort.Keys.Contains("左端线号")&& oneShort["左端线号"]!="") ||
                    (oneShort.Keys.Contains("右端线号")&& oneShort["右端线号"]!=""))
                {
                    var leftList=new List<string>();
                    var rightList =  new List<string>();
                    if(oneShort.Keys.Contains("左端线号")&& oneShort["左端线号"]!="")
                    {
                        leftList = Regex.Split(oneShort["左端线号"], "/",
                                               RegexOptions.None).ToList();
                    }
                    if(oneShort.Keys.Contains("右端线号")&& oneShort["右端线号"]!="")
                    {
                        rightList = Regex.Split(oneShort["右端线号"], "/",
                                               RegexOptions.None).ToList();
                    }
                    // Codes listed on both sides stay only on the right. For example, left "W1/W2"
                    // and right "W2" give left "W1" and right "W2".
                    foreach(var code in rightList)
                    {
                        if(leftList.Contains(code))
                            leftList.Remove(code);
                    }
                    var leftStr = new List<string>();
                    var leftTemp = "";
                    var rightTemp = "";
                    foreach(var code in leftList)
                    {
                        if(leftTemp.Length==0)
                            leftTemp = code;
                        else
                            leftTemp = leftTemp+"/"+code;
                    }
                    foreach(var code in rightList)
                    {
                        if(rightTemp.Length==0)
                            rightTemp = code;
                        else
                            rightTemp = rightTemp+"/"+code;
                    }

                    leftStr.Add(leftTemp);
                    leftStr.Add(rightTemp);
                    return leftStr;

                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            try
            {

            // A wire is used only if its first wireTable row has a 途径 that starts or ends at the
            // splice location. The route is reversed when needed so that it always starts at the
            // splice. For example, 途径 "X1-X2-S3" at splice S3 becomes [S3, X2, X1].
            foreach ( String w in wiresOfOneCut )
            {
                StringPair wire = new StringPair();
                wire.Add("线号", w); // use wire to compare with the declared data : wireTable
                StringTable wireMatched = wireTable ^ wire;

                if(wireMatched.Count()>0){
                StringPair ww= wireMatched[0];
                if(ww.Keys.Contains("途径")&&ww["途径"]!="")
                {
                    List<string> hyperWire =
                        Regex.Split(ww["途径"], "-",
                            RegexOptions.None).ToList();
                    if(hyperWire[0]==SpliceLocation||hyperWire[hyperWire.Count-1]==SpliceLocation)
                    {
                        if(hyperWire[0] != SpliceLocation)
                            hyperWire.Reverse();
                        // wire_trails and wire_with_trails are appended together, so the same
                        // index refers to the route and the row of the same wire in the loops
                        // below.
                        wire_trails.Add(hyperWire);
                        wire_with_trails.Add(ww);
                    }
                }
                }
            }
            var terminals = new List<string>();
            foreach (var trace in wire_trails)
            {
                // After the reversal, trace[1] is the first location reached from the splice,
                // which decides the side the wire belongs to.
                terminals.Add(trace[1]);
            }
            //终端去重
            terminals = StringList.Uniq(terminals);

            // A splice can have at most two distinct neighbouring locations, one per side. A third
            // distinct neighbour stops processing with an exception.
            if(terminals.Count > 2) //暂不支持短路点有三个分支的情况
            {
                throw new System.SystemException("\n到达短路点有三个不同的分支。");
            }
            //终端进行排序，确保其相对的稳定性，以便后续处理有个统一的标准
            terminals.Sort();
            //定义左侧的真实短路线号
            var truelyShortsLeft = new List<string>();
            //定义右侧的真实短路线号
            var truelyShortsRight = new List<string>();
            //如果有一侧的回路线号
            if(terminals.Count >= 1)
            {
                // terminals is sorted, so the left side is the neighbour whose name sorts first. A
                // wire goes to a side when its whole route contains that neighbour, so a route
                // passing both neighbours is listed on both sides.
                var lTerminal = terminals[0];
                for(var i=0; i<wire_trails.Count; i++)
                {
                    //判断当前线路是否连接到了终端
                    if(wire_trails[i].Contains(lTerminal))
                    {
                        truelyShortsLeft.Add(wire_with_trails[i]["线号"]);
                    }
                }
            }
            //如果有对侧的短路线号
            if(terminals.Count >= 2)
            {
                var rTerminal = terminals[1];
                for(var i=0; i<wire_trails.Count; i++)
                {
                    //判断当前线路是否连接到了终端
                    if(wire_trails[i].Contains(rTerminal))
                    {
                        truelyShortsRight.Add(wire_with_trails[i]["线号"]);
                    }
                }
            }
                            // Wires named in 回折 swap sides. For example, left [W1, W2], right [W3]
                            // and 回折 "W2" give left [W1] and right [W3, W2].
                            if (oneShort.Keys.Contains("回折") && oneShort["回折"] != "")
                    {
                        var roll_back =
                            Regex.Split(oneShort["回折"], "/",
                                RegexOptions.None).ToList();
                        var leftEscape = truelyShortsLeft.FindAll(p => roll_back.Contains(p)); //折回线
                        var rightEscape = truelyShortsRight.FindAll(p => roll_back.Contains(p)); //折回线

                        //删除原来两侧包含的折回线
                        truelyShortsLeft.RemoveAll(p => roll_back.Contains(p));
                        truelyShortsRight.RemoveAll(p => roll_back.Contains(p));
                        //在对侧添加折回线
                        truelyShortsLeft.AddRange(rightEscape);
                        truelyShortsRight.AddRange(leftEscape);
                    }

            List<string> cutResult = new List<string>();

            string left = "";
            string right = "";
            foreach(var p in truelyShortsLeft)
            {
                if(left.Length == 0)
                    left = p;
                else
                    left = left+"/"+p;
            }
            foreach(var p in truelyShortsRight)
            {
                if(right.Length == 0)
                    right = p;
                else
                    right = right+"/"+p;
            }
            cutResult.Add(left);
            cutResult.Add(right);

            return cutResult;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns [label, left wires, right wires, ""]. The label is E1 for an ordinary splice and
        /// E1-孔位 for a hole splice. SpliceSpliter.SplitCode in _one_group_info receives this list.
        /// </summary>
        private List<string> _one_short_string(StringPair oneShort, StringTable wireTable)
        {
            List<string> SpliceWires = new List<string>();

            if(oneShort.Keys.Contains("孔位"))
            {
                // _one_group_info rejects E1 values that contain '-', which keeps this separator
                // unambiguous.
                SpliceWires.Add(oneShort["E1"]+"-"+oneShort["孔位"]);
            }
            else
            {
                SpliceWires.Add(oneShort["E1"]);
            }
            SpliceWires.AddRange(_left_right_wire(oneShort, wireTable));
            //最后一个是插入点位，默认为空
            SpliceWires.Add("");
            return SpliceWires;
        }

        /// <summary>
        /// If the prompt is cancelled or fails, the origin is returned, so drawing still goes ahead
        /// at (0,0,0).
        /// </summary>
        protected Point3d _get_point()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            PromptPointResult pPR = ed.GetPoint("\n请选择插入起始点:" );

            if (pPR.Status != PromptStatus.OK) return new Point3d(0, 0, 0);

            return pPR.Value;
        }

        /// <summary>
        /// Returns one StringTable per cluster, holding every splice row that shares at least one
        /// wire code with that cluster. The rows are the configured splice rows, with closed-end
        /// ones rewritten in place, followed by the inferred hole splices.
        /// </summary>
        protected List<StringTable> _get_short_group()
        {
            //-- 1  先获取最初进来的连线子表，以及其中配置好的短路点数据
            var sCuts = _extract_short_describ();
            //-- 2  再从裸铜线两端的数据中分离出同一位置孔位的短路点
            var mCurrents = _extract_merge_describ();

            //-- 3  获取到原始完整的 1 和 2 给出的信息 
            string LeftWires = "";
            string RightWires = "";
            StringTable temptemp = new StringTable();
            StringTable reallyNeeded = new StringTable();
            List<string> ExceptLineList = new List<string>();
            // ExceptLineList collects the non-empty E1 of every configured splice. It is used to
            // tell whether a closed-end wire starts or ends at a splice location.
            reallyNeeded.AddRange(sourceContent.FindAll(p => p.Keys.Contains("短路线号")));
            if(reallyNeeded.Count()>0)
            {
                foreach(var row in reallyNeeded)
                {
                    if(row.Keys.Contains("E1") && row["E1"]!="")
                    {
                        ExceptLineList.Add(row["E1"]);
                    }
                }
            }


            //–- 4  主要是处理已经配置好的短路组
            foreach (StringPair eachRow in sCuts)
            {
                // For a closed-end splice (闭端接线 is 是), the first wire is looked up in wireContent.
                // If its 位置1 is a splice location, all of the splice's wires become 左端线号; if its
                // 位置2 is one, they become 右端线号. These edits change the shared source rows as well.
                if (eachRow.Keys.Contains("闭端接线") && eachRow["闭端接线"] == "是")
                {
                    StringTable temptable = new StringTable();
                    StringPair sameline = new StringPair();
                    var joinSide = "";
                    if (eachRow.Keys.Contains("E1")
                        && eachRow["E1"] != "")
                    {
                        List<string> wires_ofshort = new List<string>();
                        if (eachRow.Keys.Contains("短路线号") && eachRow["短路线号"] != "")
                        {
                            wires_ofshort = Regex.Split(eachRow["短路线号"], "/",
                                RegexOptions.None).ToList();
                            var testline = wires_ofshort[0];
                            temptable = wireContent ^ new StringPair(new List<string>() { "线号" }, new List<string>() { testline });
                            if (temptable.Count() > 0)
                            {
                                sameline = temptable[0];
                            }

                            if (sameline.Keys.Contains("位置1") && sameline["位置1"] != "" && ExceptLineList.Contains(sameline["位置1"]))
                            //如果找到了一致的线束，且位置在指定护套上
                            {
                                //形成左接
                                joinSide = "左";

                                if (eachRow.Keys.Contains("右端线号") && eachRow.Keys.Contains("左端线号"))
                                {
                                    eachRow["左端线号"] = "";
                                    eachRow["右端线号"] = "";
                                    eachRow["左端线号"] = eachRow["短路线号"];
                                }


                            }
                            // This check runs second and clears 左端线号. If both ends of the wire are
                            // splice locations, the right side therefore wins.
                            if (sameline.Keys.Contains("位置2") && sameline["位置2"] != "" && ExceptLineList.Contains(sameline["位置2"]))
                            {
                                //形成右接
                                joinSide = "右";
                                eachRow["左端线号"] = "";
                                eachRow["右端线号"] = "";
                                eachRow["右端线号"] = eachRow["短路线号"];

                            }

                        }
                        else
                        {
                            if (eachRow.Keys.Contains("右端线号") && eachRow["右端线号"] != "")
                            {
                                LeftWires = eachRow["右端线号"].ToString();
                            }
                            if (eachRow.Keys.Contains("左端线号") && eachRow["左端线号"] != "")
                            {
                                RightWires = eachRow["左端线号"].ToString();
                            }

                            if (joinSide == "左")
                            {
                                if (RightWires != "" && LeftWires != "")
                                {
                                    eachRow["左端线号"] = eachRow["左端线号"] + "/" + eachRow["右端线号"];
                                    eachRow["右端线号"] = "";
                                }
                                else if (RightWires == "" && LeftWires != "")
                                {
                                    eachRow["左端线号"] = eachRow["右端线号"];
                                    eachRow["右端线号"] = "";
                                }
                            }

                            if (joinSide == "右")
                            {
                                if (RightWires != "" && LeftWires != "")
                                {
                                    eachRow["右端线号"] = eachRow["右端线号"] + "/" + eachRow["左端线号"];
                                    eachRow["左端线号"] = "";
                                }
                                else if (RightWires == "" && LeftWires != "")
                                {
                                    eachRow["右端线号"] = eachRow["左端线号"];
                                    eachRow["左端线号"] = "";
                                }

                            }
                        }


                    }
                    // Only closed-end rows can be rewritten before being added. Every other
                    // configured row is added unchanged.
                    temptemp.Add(eachRow);

                }

                else
                    temptemp.Add(eachRow);//孔位短路组定义的地方
            }
            //–- 5  把已经配置好的短路组和尝试猜一猜的短路组接到一起处理 
            // With no configured splices, the inferred ones alone make the groups.
            StringTable newcont = temptemp + mCurrents;

            //–- 6  把线号有交集的短路点合并为短路组
            List<List<string>> shortGroups = new List<List<string>>();
            foreach (StringPair oneShort in newcont)
            {
                shortGroups.Add(_short_get_wire(oneShort));
            }

            // The merged wire lists define the clusters, and the loop below gathers the rows that
            // belong to each one.
            shortGroups = StringList.RollMerge(shortGroups);

            List<StringTable> weGroups = new List<StringTable>();
            foreach (var groups in shortGroups)
            {
                StringTable weGroup = new StringTable();
                foreach (var short_cut in newcont)
                {
                    var wire_set = _short_get_wire(short_cut);
                    List<string> wire_all = new List<string>();
                    wire_all.AddRange(groups);
                    wire_all.AddRange(wire_set);
                    wire_all = StringList.Uniq(wire_all);
                    // The union shrinks only when a code is shared or repeated. For example, group
                    // [W1, W2, W3] and row [W3, W4] give a union of 4 codes, which is less than 3
                    // + 2, so the row joins the group.
                    if (wire_all.Count() < wire_set.Count() + groups.Count())
                    {
                        weGroup.Add(short_cut);
                    }
                }

                weGroups.Add(weGroup);
            }

            return weGroups;

        }

        //用来拉伸短路组坐标
        protected List<List<string>> _coord_strench( List<List<string>> groups )
        {
            //主位伸展系数
            var ColumnAspectRatio = 1.75;
            //辅助伸展系数
            var RowAspectRation = 0.8;
            //瞬时坐标变量
            double xoffset;
            double yoffset;
            // Each row is a node string. An empty element 1 marks the root, and elements 2 to 4
            // are parsed as x, y and z. Every node keeps its position relative to the root, with x
            // scaled by 1.75 and y by 0.8. For example, root (100,50) and node (120,40) give
            // offset (20,-10), which becomes (35,-8), so the node moves to (135,42). Element 4 is
            // left unchanged.
            var root = groups.Find(p => p[1] == "");

            if(root == null)
            {
                throw new System.SystemException("返回数据结构中不包含根节点！");
            }

            // At least one row must have an empty element 1, and every row needs at least five
            // elements, or parsing fails.
            Point3d rp = new Point3d(double.Parse(root[2]),double.Parse(root[3]),double.Parse(root[4]));

            foreach(var t in groups)
            {
                var point = new Point3d(double.Parse(t[2]), double.Parse(t[3]), double.Parse(t[4]));
                var abs = point - rp;
                xoffset = abs.X * ColumnAspectRatio;
                yoffset = abs.Y * RowAspectRation;
                Vector3d ir = new Vector3d(xoffset,yoffset,0);
                point = rp + ir;
                t[2] = point.X.ToString();
                t[3] = point.Y.ToString();
            }
            return groups;
        }

        /// <summary>
        /// Each entry holds a label at [0], left wires at [1], right wires at [2] and a slash list
        /// at [3]. A wire that appears in two or more entries links them. If the links form a
        /// cycle, the wires on the edges that LoopCheck reports are removed from every entry's [1],
        /// [2] and [3]. The list is edited in place through ref, and the removed codes are returned
        /// so the caller can warn.
        /// </summary>
        private List<string> _short_group_break_loop( ref List<List<string>> short_distrib )
        {
            List<string> all_wires = new List<string>();

            foreach ( List<string> sfn in short_distrib )
            {
                List<string> left_half = Regex.Split(sfn[1], "/",
                    RegexOptions.None).ToList();
                List<string> right_half = Regex.Split(sfn[2], "/",
                    RegexOptions.None).ToList();
                all_wires.AddRange(left_half);
                all_wires.AddRange(right_half);
            }

            all_wires.RemoveAll( p => p == "");
            // Ordinal comparison treats codes that differ only in case or culture rules as
            // different wires.
            all_wires = all_wires.Distinct(StringComparer.Ordinal).ToList();

            List<List<string>> trips_contains_wire = new List<List<string>>();

            foreach ( var wire in all_wires )
            {
                List<string> SelectedWire = new List<string>();

                foreach ( var trip in short_distrib )
                {
                    List<string> left_half = Regex.Split(trip[1], "/",
                        RegexOptions.None).ToList();
                    List<string> right_half = Regex.Split(trip[2], "/",
                        RegexOptions.None).ToList();
                    if ( left_half.Contains(wire) || right_half.Contains(wire) )
                    {
                        SelectedWire.Add(trip[0]);
                    }
                }

                // For example, if W5 appears in entries S1 and S2, the link record is ["S1", "S2",
                // "W5"], and the wire is always the last element.
                if ( SelectedWire.Count() >= 2 )
                {//只有当一个短路点指向了两个以上的点位，才被添加进来
                    SelectedWire.Add(wire);
                    trips_contains_wire.Add(SelectedWire);
                }
            }

            // With fewer than two linking wires no cycle is possible, so nothing is changed and an
            // empty list is returned.
            if ( trips_contains_wire.Count() >= 2 )
            {
                LoopCheck bcheck = new LoopCheck();
                // Only the first two labels of each link become an edge. A wire shared by three or
                // more points therefore adds only one connection to the check.
                foreach ( var p in trips_contains_wire )
                {
                    //将每一个短路组设置的点位相互连接
                    bcheck.addDist(p[0], p[1]);
                }

                // A group whose splice points are not all connected through shared wires cannot be
                // drawn, so processing stops with an exception.
                if ( !bcheck.connectCheck() )
                //检查所有的短路点是否相互连通，如果不能的话，直接抛出异常
                {
                    throw new System.SystemException("短路组各点路点之间没有相互联通...");
                }

                List<List<string>> loopss = bcheck.getBreakDist();

                //收集需要断开的路点编码
                List<string> BrokenLoops = new List<string>();

                if ( loopss.Count != 0 )
                {
                    foreach ( var one_break in loopss )
                    {
                        foreach ( var decorator in trips_contains_wire )
                        {
                            // The first linking entry that joins both ends of the break edge
                            // supplies the wire to cut. Later matches are ignored.
                            if ( decorator.FindAll(p => p == one_break[0] || p == one_break[1]).Count() >= 2 )
                            {
                                // The last element of a link record is its wire code, so this
                                // selects the wire to remove.
                                var last_visited = decorator.Last();
                                BrokenLoops.Add(last_visited);
                                break;
                            }
                        }
                    }
                }

                // Two break edges can map to the same wire, so duplicates are removed before the
                // codes are stripped.
                BrokenLoops = BrokenLoops.Distinct().ToList();


                foreach ( var one_code in BrokenLoops )
                {
                    // Every entry containing the wire loses it on both sides and in [3]. A side
                    // left with no codes becomes "".
                    short_distrib.ForEach(
                        p =>
                            {
                                List<string> left_half = Regex.Split(p[1], "/",
                                    RegexOptions.None).ToList();
                                List<string> right_half = Regex.Split(p[2], "/",
                                    RegexOptions.None).ToList();
                                List<string> measures = Regex.Split(p[3], "/",
                                    RegexOptions.None).ToList();

                                if ( left_half.Contains(one_code) || right_half.Contains(one_code) )
                                {
                                    left_half.RemoveAll(q => q == one_code);
                                    right_half.RemoveAll(q => q == one_code);
                                    measures.RemoveAll(q => q == one_code);

                                    if ( left_half.Count > 0 )
                                        p[1] = left_half.Aggregate((m, n) => m = m + "/" + n);
                                    else
                                        p[1] = "";

                                    if ( right_half.Count > 0 )
                                        p[2] = right_half.Aggregate((m, n) => m = m + "/" + n);
                                    else
                                        p[2] = "";

                                    if ( measures.Count > 0 )
                                        p[3] = measures.Aggregate((m, n) => m = m + "/" + n);
                                    else
                                        p[3] = "";
                                }
                            }
                        );
                }

                return BrokenLoops;
            }
            else
            {
                return new List<string>();
            }
        }
       

        /// <summary>
        /// Builds the node rows of one group. It starts a flat list with the middle point's X and
        /// Y, appends each splice's split strings after loop breaking, and passes the list to the
        /// COM arrangement component. The returned tab-separated fields are cut into rows of five,
        /// which are the node strings that _coord_strench and DrawOneGroup expect.
        /// </summary>
        protected List<List<string>> _one_group_info ( StringTable oneGroup, StringTable wireTable, Point3d middlePoint, ref SpliceSpliter spliter )
        {
            //声明返回结构数据
            List<string> ret = new List<string>();
            ret.Add(middlePoint.X.ToString());
            ret.Add(middlePoint.Y.ToString());

            // Each row must carry E1. The E1 values serve as the splice labels, and `codes` joins
            // them with "、" for the error alert.
            List<string> shortCode = oneGroup.Select(p => p["E1"]).ToList();

            string codes = "";

            foreach ( var p in shortCode )
            {
                if ( codes == "" )
                {
                    codes = p;
                }
                else
                {
                    codes = codes + "、" + p;
                }
            }

            if ( shortCode.FindAll(p => p.Contains('-')).Count > 0 )
            {
                throw new System.SystemException("短路点和护套位置中请不要包含\"-\"字符，以避免不必要的程序冲突...");
            }

            #region 一条短路组
            List<List<string>> allString = new List<List<string>>();

            foreach ( StringPair oneShort in oneGroup )
            {
                allString.Add(spliter.SplitCode(_one_short_string(oneShort, wireTable)));
            }
            // Loop breaking edits allString before it is flattened, so the removed wires never
            // reach the arrangement.
            List<string> breaked_loop_list = _short_group_break_loop(ref allString);
            if ( breaked_loop_list.Count != 0 )
            {
                string mmMessage = "线号:\"" + breaked_loop_list.Aggregate((p, q) => p = p + "/" + q) +
                                     "\",在短路组中形成封闭回路，为子便用检查，先绘出去错了这些线号的仅用于检查目的的短路组，如果用于正式出图，请修正了相关错误再次导出";
                ed.WriteMessage(mmMessage);
                Application.ShowAlertDialog(mmMessage);
            }

            foreach ( List<string> cStr in allString )
            {
                ret.AddRange(cStr);
            }

            //表端的区域划分
            List<string> twenty_wires = new List<string>();
            //区域划分后的结果
            List<List<string>> AreaArrange = new List<List<string>>();
            try
            {
                ShortGroupComLib.ShortGroupArrange weA = new ShortGroupComLib.ShortGroupArrange();
                if ( weA == null )
                {
                    throw new Exception("初始化区域组件失败");
                }
                foreach ( string p in ret )
                {
                    weA.PutString(p);
                }
                weA.DoArrange();
                var s_S = weA.GetSize();
                // A result size of zero means no arrangement was produced. The user is then
                // alerted and an empty list is returned.
                if (s_S > 0)
                {
                    var relsingStringes = new List<String>();
                    for ( var i = 0 ; i < s_S ; i++ )
                    {
                        var sE = weA.GetString(i);
                        var buff = sE.Split('\t');
                        foreach ( var m in buff )
                        {
                            relsingStringes.Add(m);

                        }
                    }

                    foreach ( var oneString in relsingStringes )
                    {
                        // Fields are grouped five at a time, one node per row. A trailing group
                        // with fewer than five fields is never added. For example, 12 fields give
                        // two rows, and the last 2 fields are dropped.
                        if ( twenty_wires.Count() < 5 )
                        {
                            twenty_wires.Add(oneString);
                        }
                        else
                        {
                            AreaArrange.Add(twenty_wires);
                            twenty_wires = new List<string>();
                            twenty_wires.Add(oneString);
                        }
                    }

                    if ( twenty_wires.Count() == 5 )
                    {
                        AreaArrange.Add(twenty_wires);
                    }

                    // With exactly two nodes, the node whose [0] is a splice label and whose [1]
                    // is not becomes the root with an empty [1], and the other node points to it.
                    // This gives _coord_strench the root it needs. The second check can override
                    // the first.
                    if ( AreaArrange.Count == 2 )
                    {
                        List<string> leftSide, right1, right2;
                        leftSide = shortCode;
                        right1 = AreaArrange[0];
                        right2 = AreaArrange[1];
                        if ( (leftSide.Contains(right1[0])) && (!leftSide.Contains(right1[1])) )
                        {
                            right1[1] = "";
                            right2[1] = right1[0];
                        }
                        if ( (leftSide.Contains(right2[0])) && (!leftSide.Contains(right2[1])) )
                        {
                            right2[1] = "";
                            right1[1] = right2[0];
                        }

                    }

                    AreaArrange = _coord_strench(AreaArrange);
                }
                else
                {
                    Application.ShowAlertDialog("" + "\n" + codes +
                        "短路组生成短路组连接图时出错，造成原因可能为 短路组内回路连接出现环形回路或者短路组内有短路点没有相互连通。");
                }
            }
            catch ( Exception err )
            {
                // Every exception in this block ends up here, including a missing root in
                // _coord_strench. All of them are reported as a missing component registration,
                // and the registration commands are written to the command line before the
                // exception is thrown again with instructions.
                doc.Editor.WriteMessage(err.Message);
                doc.Editor.WriteMessage("\nregsvr32 C:\\Priberix_harness_software\\ShortGroupCom_32.dll\n");
                doc.Editor.WriteMessage("\nregsvr32 C:\\Priberix_harness_software\\ShortGroupCom_x64.dll\n");
                throw new Exception("中线CAD控件缺失，请联系作者" + Environment.NewLine
                                    + "出现此问题的原因主要是cad启动时没有权限导致控件无法注册" + Environment.NewLine
                                    + "您可以通过如下方法解决：" + Environment.NewLine
                                    + "1 在电脑左下角的 开始 按钮里面找到“附件”然后在附件下面的" + Environment.NewLine
                                    + "“命令提示符”功能上使用鼠标右键的“以管理员身份运行”" + Environment.NewLine
                                    + "2 在弹出的命令提示窗口输入：" + Environment.NewLine
                                    + "regsvr32 C:\\Priberix_harness_software\\ShortGroupCom_32.dll " + Environment.NewLine
                                    + "或者 " + Environment.NewLine
                                    + "regsvr32 C:\\Priberix_harness_software\\ShortGroupCom_x64.dll " + Environment.NewLine
                                    + "3 回车后电脑会提示注册是否成功" + Environment.NewLine
                                    + "4 regsvr32 C:\\Priberix_harness_software\\ShortGroupCom_32.dll " + Environment.NewLine
                                    + "5 regsvr32 C:\\Priberix_harness_software\\ShortGroupCom_x64.dll " + Environment.NewLine
                                    + "已经输出到了cad的命令行了，您可以复制到命令提示符窗口"
                );
            }

            #endregion

            return AreaArrange;
        }


        /// <summary>
        /// The spliter must get sourceContent before _one_group_info runs, because SplitCode is
        /// called there. It is then kept on the ShortGroup. The nodes are added before TryParent
        /// runs, so all of them exist when parents are resolved, and the group is drawn afterwards.
        /// </summary>
        protected virtual void DrawOneGroup( StringTable oneGroup, StringTable wireTable, Point3d middlePoint )
        {
            SpliceSpliter spliter = new SpliceSpliter(wireTable, oneGroup);
            spliter.sourceContent = this.sourceContent;

            List<List<string>> currentGroup = _one_group_info(oneGroup, wireTable, middlePoint, ref spliter);

            ShortGroup one = new ShortGroup();
            one.spliter = spliter;
            foreach ( var oneNode in currentGroup )
            {
                ShortNode grpNode = new ShortNode(oneNode.ToArray());
                one.Add(grpNode);
            }

            one.TryParent();

            one.Draw();

            allGroups.Add(one);
        }
        /// <summary>
        /// Collects the distinct wire codes of all rows in the group and takes the first wireTable
        /// row for each one. Every wire in the group must appear in wireTable for the [0] lookup to
        /// succeed. The table's ShortCut is the group's first row, and the table is drawn 200 units
        /// to the right of the insert point.
        /// </summary>
        protected virtual ShortGroupTable DrawOneTable
               ( StringTable oneGroup, StringTable wireTable, StringPair tilesContent, Point3d insertPoint )
        {
            #region 获得这些线号
            List<string> wires = new List<string>();
            
            foreach(var oneCut in oneGroup)
            {
                wires.AddRange(_short_get_wire(oneCut));
            }
            wires = StringList.Uniq(wires);
            #endregion

            #region 获得每个线号在接线表中对应的内容
            StringTable wireOfCertainTable = new StringTable();
            foreach (var code in wires)
            {
                StringPair temp = new StringPair();
                temp.Add("线号", code);
                var shortTableOfWire = (wireTable ^ temp)[0];
                wireOfCertainTable.Add(shortTableOfWire);
            }
            #endregion
            

            ShortGroupTable newOne = new ShortGroupTable();
            newOne.ShortWire = wireOfCertainTable;
            newOne.ShortCut = oneGroup[0];
            newOne.TilesContent = tilesContent;

            newOne.InsertPoint = insertPoint + new Vector3d(200, 0, 0);

            newOne.Draw();

            allTables.Add(newOne);

            return newOne;
        }

        /// <summary>
        /// Groups are computed before the point prompt, so any data error stops processing before
        /// the user picks a point. Each group's diagram and table share one insert point, and the
        /// next group starts 300 units lower. Without a row carrying 线束名称, the title fields are
        /// blank.
        /// </summary>
        public virtual void ProcessShortCut()
        {
            //获得每一个的后续分组部分
            List<StringTable> sGroups = _get_short_group();
            //获得绘图的基础插入点
            Point3d insertPoint = _get_point();
            StringPair sourceTitles = sourceContent.Find(p =>
                                                         p.Keys.Contains("线束名称"));
            
            if ( sourceTitles == null )
            {
                sourceTitles = new StringPair();
                sourceTitles.Add("线束名称", "");
                sourceTitles.Add("线束编号", "");
                sourceTitles.Add("线束编码", "");
                sourceTitles.Add("车型", "");
            }

            foreach ( StringTable one in sGroups )
            {
                DrawOneGroup(one, wireContent, insertPoint);

                DrawOneTable(one, wireContent, sourceTitles, insertPoint);
                insertPoint = insertPoint + new Vector3d(0, -300.0, 0.0);
            }
        }

        /// <summary>
        /// This hook is empty here; derived classes can override it.
        /// </summary>
        public virtual void Pack()
        {
        }

        /// <summary>
        /// Places entity sets onto successive pages until entitys is empty. The loop therefore
        /// relies on Pack removing the sets it places. When Pack fails, the user is alerted, the
        /// first set is dropped and packing is retried, so an oversized set never blocks the rest.
        /// Each new page starts 300 units below the previous one.
        /// </summary>
        public virtual void Packall( List<List<ObjectId>> entitys, Point3d insertPoint )
        {
            List<EntityPack> allPacks = new List<EntityPack>();
            // One empty frame row is shared by every page created in the loop.
            StringPair aframe = new StringPair();
            while (entitys.Count > 0)
            {
                //构造打包机参数
                EntityPack packs = new EntityPack();
                packs.outFrame = aframe;
                packs.minShift = new Point2d(0.0, -30000.0);
                packs.maxShift = new Point2d(30000.0, 0.0);
                packs.vertical = true;
                packs.vertShift = new Point2d(0.0, 15.0);
                packs.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);
                packs.vertical = true;
                //开始打包
                if(!packs.Pack(entitys))
                {
                    Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (entitys.Count > 0)
                        entitys.RemoveAt(0);
                    continue;
                }
                allPacks.Add(packs);

                insertPoint = insertPoint - new Vector3d(0.0, 300.0, 0.0);
            }

            // Pages are numbered from 1 once every page exists, so each page can receive the final
            // total.
            for ( int i = 0 ; i < allPacks.Count ; i++ )
            {
                allPacks[i].SetPage(1 + i);
                allPacks[i].TotalPage(allPacks.Count);
            }

        }
    }

}
