/*
 * Builds sheath-wire process cards. QuadafenSheathCards has SpinSheathWire split the wiring table
 * into groups, using the prefixes ht and HT. It then creates one QuadafenSheathCard per group,
 * numbers the pages, and places each card 80 units below the previous one. Each card merges its
 * wires into one numbered attribute set. For each wire it adds the supplier-qualified wire
 * material, supplier part codes for terminals, seals and pre-assembly parts looked up in
 * dwgterminalData, and blade sizes from the xxfxContent table. The card then inserts a single
 * 护套线工艺卡 block. Drawn cards are collected in cards.
 */
using System;
using System.Windows.Forms;

using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;

namespace Wire
{

    /// <summary>
    /// 单个护套线工艺卡类
    /// </summary>
    public class QuadafenSheathCard : SheathCard
    {
        #region 构造函数
        /// <summary>
        /// Rows of 线号 and 供应商; the first row matching a wire's 线号 that has a non-empty supplier
        /// puts its supplier name in front of that wire's 线材 value.
        /// </summary>
        public StringTable dwgwireData { get; set; }
        /// <summary>
        /// Selects the colour rule: "1" uses ecColorTrans2, "2" uses ecColorTrans, and any other
        /// value leaves colours as read.
        /// </summary>
        public string curys { get; set; }

        /// <summary>
        /// Colour translator; when it is null, colours are used unchanged.
        /// </summary>
        public WireColor colorDict { get; set; }
        public QuadafenSheathCard()
        {
            dwgterminalData = new StringTable();
            dwgwireData = new StringTable();
            curys = "";
    }
        #endregion

        /// <summary>
        /// Returns one StringPair with the fields of every wire in SheathWire. Each key gets the
        /// wire's 1-based position so that keys from different wires do not clash.
        /// </summary>
        protected override Fenbevia.StringPair _get_wire_info()
        {
            Fenbevia.StringPair source;
            source = new StringPair();
            int i;
            i = 0;
            String xxh;
            xxh = "";

            foreach (StringPair wire_info in base.SheathWire)
            {
                // The key list is rebuilt for each wire because the previous wire appended 线材 and
                // blade keys to it.
                wireInfo.Clear();
                wireInfo = new[] { "线种", "线径", "颜色", "线号", "裁线长度", "端子1", "剥皮1", "防水栓1", "预装1", "辅助1", "端子2", "剥皮2", "防水栓2", "预装2", "辅助2" }.ToList();
                List<String> tempSheathWire;
                // The code below reads this list by position, so index n holds the value of
                // wireInfo[n]: 2 colour, 3 wire number, 5/10 terminals, 7/12 seals, 8/13
                // pre-assembly parts.
                tempSheathWire = wire_info ^ wireInfo;
                String gys = "";
                String wirg_1;
                wirg_1 = "";

                #region 线号处理
                // 增加查询供应商信息
                if (tempSheathWire[3] != "")
                {
                    // Only the first matching row is used, and only if its supplier is non-empty;
                    // otherwise gys stays "" and the material gets no prefix.
                    StringTable filteredWireTable = dwgwireData ^ new StringPair(new[] { "线号" }, new[] { tempSheathWire[3] });
                    if(filteredWireTable.Count()>0)
                    {
                        StringPair wireTemp = filteredWireTable[0];
                        if (wireTemp["供应商"]!="")
                        {
                            gys = wireTemp["供应商"];
                        }
                    }
                    
                }
                #endregion

                #region 线材处理
                // 判断用应用户颜色规则
                if (colorDict != null && tempSheathWire[2] != "")
                {
                    // Colours are translated only when a translator exists and the colour is
                    // non-empty; the translated value also ends up in 线材 below.
                    if(curys=="1")
                    {
                        tempSheathWire[2] = colorDict.ecColorTrans2(tempSheathWire[2]);
                    }
                    else if(curys=="2")
                    {
                        tempSheathWire[2] = colorDict.ecColorTrans(tempSheathWire[2]);
                    }
                }

                // 拼接正确的线材型号
                if (gys != "")
                {
                    // Example: supplier S, 线种 A, 线径 0.5, colour R gives "S:A0.5R"; with no
                    // supplier the result is "A0.5R".
                    wirg_1 = gys + ":" + string.Concat(tempSheathWire[0], tempSheathWire[1],tempSheathWire[2]);
                    

                }
                else
                {
                    wirg_1 = string.Concat(tempSheathWire[0], tempSheathWire[1],tempSheathWire[2]);
                }
                // Name and value are appended together so that wireInfo and tempSheathWire stay
                // aligned by index; the key 线材 exists only when some part is non-empty.
                if (wirg_1 != "")
                {
                    wireInfo.Add("线材");
                    tempSheathWire.Add(wirg_1);
                }
                #endregion

                #region 代码处理
                // 根据编码从配色表中查询物料和供应商名称
                if (tempSheathWire[5] != "")
                {
                    // Each part code below is resolved the same way. The first dwgterminalData row
                    // whose 编码 matches gives "供应商:供方编码", or just 供方编码 when it has no supplier. The
                    // field is cleared when no row matches or the row has no 供方编码.
                    String code = tempSheathWire[5];
                    StringTable filteredTable = dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { code });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];
                        if (record["供方编码"] != "")
                        {
                            if (record["供应商"] != "")
                            {
                                tempSheathWire[5] = record["供应商"] + ":" + record["供方编码"];
                            }
                            else
                            {
                                tempSheathWire[5] = record["供方编码"];
                            }

                        }
                        else
                        {
                            tempSheathWire[5] = "";
                        }
                    }
                    else
                    {
                        tempSheathWire[5] = "";
                    }
                }

                if (tempSheathWire[10] != "")
                {
                    String code = tempSheathWire[10];
                    StringTable filteredTable = dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { code });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];
                        if (record["供方编码"] != "")
                        {
                            if (record["供应商"] != "")
                            {
                                tempSheathWire[10] = record["供应商"] + ":" + record["供方编码"];
                            }
                            else
                            {
                                tempSheathWire[10] = record["供方编码"];
                            }

                        }
                        else
                        {
                            tempSheathWire[10] = "";
                        }
                    }
                    else
                    {
                        tempSheathWire[10] = "";
                    }
                }


                //来料处理
                if (tempSheathWire[7] != "")
                {
                    // Seal codes at indexes 7 and 12 follow the same lookup.
                    String code = tempSheathWire[7];
                    StringTable filteredTable = dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { code });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];
                        if (record["供方编码"] != "")
                        {
                            if (record["供应商"] != "")
                            {
                                tempSheathWire[7] = record["供应商"] + ":" + record["供方编码"];
                            }
                            else
                            {
                                tempSheathWire[7] = record["供方编码"];
                            }

                        }
                        else
                        {
                            tempSheathWire[7] = "";
                        }
                        
                    }
                    else
                    {
                        tempSheathWire[7] = "";
                    }
                    
                }
                if (tempSheathWire[12] != "")
                {
                    String code = tempSheathWire[12];
                    StringTable filteredTable = dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { code });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];
                        if (record["供方编码"] != "")
                        {
                            if (record["供应商"] != "")
                            {
                                tempSheathWire[12] = record["供应商"] + ":" + record["供方编码"];
                            }
                            else
                            {
                                tempSheathWire[12] = record["供方编码"];
                            }

                        }
                        else
                        {
                            tempSheathWire[12] = "";
                        }
                    }
                    else
                    {
                        tempSheathWire[12] = "";
                    }
                }
                
                // Pre-assembly codes at indexes 8 and 13 follow the same lookup.
                if (tempSheathWire[8] != "")
                {
                    String code = tempSheathWire[8];
                    StringTable filteredTable = dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { code });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];
                        if (record["供方编码"] != "")
                        {
                            if (record["供应商"] != "")
                            {
                                tempSheathWire[8] = record["供应商"] + ":" + record["供方编码"];
                            }
                            else
                            {
                                tempSheathWire[8] = record["供方编码"];
                            }
                        }
                        else
                        {
                            tempSheathWire[8] = "";
                        }
                    }
                    else
                    {
                        tempSheathWire[8] = "";
                    }
                }
                if (tempSheathWire[13] != "")
                {
                    String code = tempSheathWire[13];
                    StringTable filteredTable = dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { code });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];
                        if (record["供方编码"] != "")
                        {
                            if (record["供应商"] != "")
                            {
                                tempSheathWire[13] = record["供应商"] + ":" + record["供方编码"];
                            }
                            else
                            {
                                tempSheathWire[13] = record["供方编码"];
                            }
                        }
                        else
                        {
                            tempSheathWire[13] = "";
                        }

                    }
                    else
                    {
                        tempSheathWire[13] = "";
                    }
                }
                #endregion

                #region 下线处理
                // 根据线号从下线分析中查询贴条内容 此处要保持线号和属性的严格对应，尤其注意端子1和端子2 刀模高宽反序情况 
                if (wire_info.Keys.Contains("线号") && wire_info["线号"] != "")
                {
                    // The blade-size lookup uses the wire number read directly from wire_info.
                    // Each size is appended only when non-empty, so the set of keys can differ
                    // from wire to wire.
                    xxh = wire_info["线号"];
                    StringTable filteredTable = xxfxContent ^ new StringPair(new[] { "线号" }, new[] { xxh });
                    if (filteredTable.Count() > 0)
                    {
                        StringPair record = filteredTable[0];

                        // Keys ending in 1 must come from the 1 columns of the record, because the
                        // renaming below turns suffix 1 into A and suffix 2 into B.
                        if (record.Keys.Contains("内刀高度1") && record["内刀高度1"] != "")
                        {
                            wireInfo.Add("内刀高度1");
                            tempSheathWire.Add(record["内刀高度1"]);
                        }

                        if (record.Keys.Contains("内刀宽度1") && record["内刀宽度1"] != "")
                        {
                            wireInfo.Add("内刀宽度1");
                            tempSheathWire.Add(record["内刀宽度1"]);
                        }
                        if (record.Keys.Contains("外刀高度1") && record["外刀高度1"] != "")
                        {
                            wireInfo.Add("外刀高度1");
                            tempSheathWire.Add(record["外刀高度1"]);
                        }
                        if (record.Keys.Contains("外刀宽度1") && record["外刀宽度1"] != "")
                        {
                            wireInfo.Add("外刀宽度1");
                            tempSheathWire.Add(record["外刀宽度1"]);
                        }



                        if (record.Keys.Contains("内刀高度2") && record["内刀高度2"] != "")
                        {
                            wireInfo.Add("内刀高度2");
                            tempSheathWire.Add(record["内刀高度2"]);
                        }

                        if (record.Keys.Contains("内刀宽度2") && record["内刀宽度2"] != "")
                        {
                            wireInfo.Add("内刀宽度2");
                            tempSheathWire.Add(record["内刀宽度2"]);
                        }
                        if (record.Keys.Contains("外刀高度2") && record["外刀高度2"] != "")
                        {
                            wireInfo.Add("外刀高度2");
                            tempSheathWire.Add(record["外刀高度2"]);
                        }
                        if (record.Keys.Contains("外刀宽度2") && record["外刀宽度2"] != "")
                        {
                            wireInfo.Add("外刀宽度2");
                            tempSheathWire.Add(record["外刀宽度2"]);
                        }

                    }
                }
                #endregion
                // i becomes the 1-based position of this wire in SheathWire.
                i++;
                // Renames the keys for wire i. A trailing 1 becomes iA and a trailing 2 becomes
                // iB; any other key just gets i. For example, with i = 2, 端子1 becomes 端子2A, 防水栓2
                // becomes 防水栓2B, and 线号 becomes 线号2.
                List<String> temporary_wire = (from p in wireInfo
                                               select (p.Substring(p.Length-1, 1) == "1" ?
                                               (p.Substring(0, p.Length-1) + i.ToString() + "A") : (p.Substring(p.Length-1, 1) == "2" ?
                                               (p.Substring(0, p.Length-1) + i.ToString() + "B") : (p + i.ToString())))).ToList();



                // Pairs the renamed keys with the values by position and adds them to the result.
                source = source + new StringPair(temporary_wire, tempSheathWire);

            }
            
            return source;
        }
        public override void Draw()
        {
            // A card without wires is an error, not an empty card.
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }


            StringPair sProperties = _get_wire_info();
            // Title block fields such as page number and total pages are merged into the wire
            // attributes.
            if (tilesContent != null && tilesContent.Count != 0)
            {
                sProperties = sProperties + tilesContent;
            }
            // The compile date is always today's date in yyyy-MM-dd format; any value that came
            // from the title data is replaced.
            if (!sProperties.Keys.Contains("编制日期"))
            {
                sProperties.Add("编制日期", DateTime.Now.ToString("yyyy-MM-dd"));
            }
            else
            {
                sProperties.Remove("编制日期");
                sProperties.Add("编制日期", DateTime.Now.ToString("yyyy-MM-dd")); ;
            }
            // The jacket strip lengths, jacket colour and cut length come from base-class helpers
            // that work on the whole group.
            String fork_length_1 = _get_fork_length_1();
            String fork_length_2 = _get_fork_length_2();

            sProperties.Add("外被剥皮1", fork_length_1);
            sProperties.Add("外被剥皮2", fork_length_2);
            sProperties.Add("外被颜色", _get_fork_infor("外被颜色"));
            sProperties.Add("裁线长度", _get_sheath_wire_length());

            sProperties.Add("块名", "护套线工艺卡");
            // The 插入点X/Y attributes are fixed at "0.0"; the block is actually placed at
            // insertPoint.
            sProperties.Add("插入点X", "0.0");
            sProperties.Add("插入点Y", "0.0");

            // The whole card is one attribute block whose attributes are all entries of
            // sProperties.
            entitys.Add(AttribBlock.InsertBlock(sProperties, insertPoint));
        }
    }
    #region 多张护套线工艺卡群体
    /// <summary>
    /// 多张护套线工艺卡群体
    /// </summary>
    public class QuadafenSheathCards : SheathCards
    {
        public StringTable dwgwireData { get; set; }
        public string curys { get; set; }

        public WireColor colorDict { get; set; }
        public QuadafenSheathCards()
        {
            dwgwireData = new StringTable();
            curys = "";

        }

        /// <summary>
        /// 处理之前的预检查函数
        /// </summary>
        /// <returns></returns>
        protected override string _precheck()
        {
            var err = base._precheck();
            if (err != "")
            {
                return err;
            }
            return "";
        }

        public override void Draw()
        {
            // The base precheck result is passed through unchanged.
            var err = _precheck();
            if (err != "")
            {
                // A precheck error is reported and drawing stops.
                ed.WriteMessage("\n" + err);
                return;
            }

            // Groups are formed from wireContent only; each group becomes one card.
            var sheathWireGrouper = new SpinSheathWire();
            sheathWireGrouper.wireContent = wireContent;
            sheathWireGrouper.prefix = new[] { "ht", "HT" }.ToList();
            sheathWireGrouper.SpinSheathGroup();

            #region 创建护套线工艺卡对象并绘制
            const double SPACE = 80;
            Point3d basePoint = startPoint + new Vector3d(0.0, 0.0, 0.0);
            // Existing 页码 and 总页 values are kept; 总页 defaults to the number of groups.
            if (!tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Add("页码", "");
            }
            if (!tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Add("总页", sheathWireGrouper.wireGroups.Count.ToString());
            }
            int k = 0;
            try
            {
                foreach (var temp_group in sheathWireGrouper.wireGroups)
                {
                    k++;
                    // 页码 is written into tilesContent just before the card is built and drawn, so
                    // each card shows its own number from 1 to the group count.
                    tilesContent["页码"] = k.ToString();
                    SheathCard dan = new QuadafenSheathCard
                    {
                        SheathWire = temp_group,
                        tilesContent = tilesContent,
                        dwgterminalData = dwgterminalData,
                        dwgwireData = dwgwireData,
                        xxfxContent = xxfxContent,
                        colorDict = colorDict,
                        curys = curys,
                        insertPoint = basePoint + new Vector3d(0.0, 0.0, 0.0)
                    };
                    // Each next card goes 80 units lower in Y, so the first card sits at
                    // startPoint.
                    basePoint += new Vector3d(0, -SPACE, 0.0);
                    // Draw runs before the next loop pass changes 页码.
                    dan.Draw();
                    cards.Add(dan);
                }
            }
            catch (System.Exception ex)
            {
                // An exception stops the loop; cards drawn before it stay in cards and later
                // groups are not drawn.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }

            #endregion
        }
    }
    #endregion
}
