/*
 * Builds the attribute values for one short-point process card and inserts them as a single 结合图工艺卡
 * block. Draw first splits the wires into left and right groups. It then merges the title values,
 * numbered per-wire fields from _get_wire_info, the wire gauge sum, and the strip, fold and
 * auxiliary data from the short description. Next come terminal crimp data and accessory lists,
 * looked up in xxfxContent by wire number, then the composition number, looked up in shortContent,
 * and finally the current dates. The block id is appended to entitys, which the caller later packs
 * into frames.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Colors;

namespace Wire
{
    /// <summary>
    /// 短路
    /// </summary>
    public class ShortCutPelvolio:ShortCut
    {
        public WireColor colorDict
        {
            get;
            set;
        }

        /// <summary>
        /// 线信息分析库
        /// </summary>
        public StringTable xxfxContent;
        /// <summary>
        /// 短路对应数据
        /// </summary>
        public StringTable shortContent;

        /// <summary>
        /// Point where Draw inserts the card block; the caller sets it before calling Draw.
        /// </summary>
        public Point3d insertPoint
        {
            get;
            set;
        }

        /// <summary>
        /// 获取左右线束信息
        /// </summary>
        /// <param name="stinfor"></param>
        /// <returns></returns>
        protected StringPair _get_wire_info(char flag, StringTable stinfor)
        {
            // Collects the fields of every wire on one side, numbered from 1 in table order.
            StringPair lwiretInfor = new StringPair();

            // The order of these keys matters: the values returned for them are read back by
            // index, and indexes 5 and 6 are the two positions.
            List<string> lkeys_src = new string[] { "线号", "线种", "线径", "颜色", "裁线长度", "位置1", "位置2" }.ToList();

            int i = 0;
            foreach (var item in stinfor)
            {
                i++;
                List<string> rt = item ^ lkeys_src;

                // Renames each key with the side flag and the wire number: with flag 'L', the
                // second wire's 线号 becomes 线号L2, 位置1 becomes 位置L2A and 位置2 becomes 位置L2B.
                List<string> srckeys = lkeys_src.Select(p => { if (p.Substring(p.Length - 1, 1) == "1") { return p.Substring(0, p.Length - 1) + flag + i.ToString() + "A"; } else if (p.Substring(p.Length - 1, 1) == "2") { return p.Substring(0, p.Length - 1) + flag + i.ToString() + "B"; } else { return p + flag + i.ToString(); } }).ToList();

                List<string> dstkeys = rt;

                StringPair rt2 = new StringPair(srckeys, dstkeys);

                // Also adds a combined key such as 位置L2A/位置L2B, whose value joins both positions
                // with a slash, for example "3/7".
                string key4 = "位置" + flag + i + "A/" + "位置" + flag + i + "B";
                string val4 = dstkeys[5] + "/" + dstkeys[6];
                rt2.Add(key4, val4);

                lwiretInfor += rt2;
            }
            return lwiretInfor;
        }

        public override void Draw()
        {
            _left_right_wire();
            // A short point with no wires on either side cannot be drawn and stops with an
            // exception.
            if (_leftWire.Count() == 0 && _rightWire.Count() == 0)
            {
                throw new Exception("该短路点没有一根电线");
            }
            StringPair sourceToTags = new StringPair();
            // Title values go in first, and the wire fields and computed values below are layered
            // on top of them.
            if (tilesContent != null)

                sourceToTags += tilesContent;

            if (_leftWire.Count() > 0)
                sourceToTags += _get_wire_info('L', _leftWire);

            if (_rightWire.Count() > 0)
                sourceToTags += _get_wire_info('R', _rightWire);

            StringTable wires = _leftWire + _rightWire;

            double radio = 0.0;

            if (wires.Count() > 0)
            {
                foreach (var item in wires)
                {
                    if (item.Keys.Contains("线径")
                            && item["线径"] != "")
                    {
                        radio += Convert.ToDouble(item["线径"]);
                    }
                }
            }
            // Added even when no wire has a gauge, in which case the value is "0".
            sourceToTags.Add("线径和", radio.ToString());

            // E1 and the matching reed are copied only when the short description has them.
            if (shortDescrib.Keys.Contains("E1"))
            {
                sourceToTags.Add("E1", shortDescrib["E1"]);
            }
            if (shortDescrib.Keys.Contains("对应簧片"))
            {
                sourceToTags.Add("对应簧片", shortDescrib["对应簧片"]);
            }

            string czr = "";
            if (shortDescrib.Keys.Contains("剥皮"))
            {
                czr = shortDescrib["剥皮"];
            }
            // 剥皮 is always added, as an empty string when the description lacks it; tolerances are
            // added only for a non-empty value.
            sourceToTags.Add("剥皮", czr);
            if (!string.IsNullOrEmpty(czr))
            {
                // The strip length picks a symmetric tolerance. Up to 100 gives 2, 101 to 300
                // gives 3, 301 to 700 gives 5, 701 to 1000 gives 7 and above 1000 gives 15, so 250
                // yields ±3. A value that is not an integer makes int.Parse throw.
                if (int.Parse(czr) <= 100)
                {
                    sourceToTags.Add("剥皮长度正公差", "2");
                    sourceToTags.Add("剥皮长度负公差", "2");
                }
                else if (int.Parse(czr) > 100 && int.Parse(czr) <= 300)
                {
                    sourceToTags.Add("剥皮长度正公差", "3");
                    sourceToTags.Add("剥皮长度负公差", "3");
                }
                else if (int.Parse(czr) > 300 && int.Parse(czr) <= 700)
                {
                    sourceToTags.Add("剥皮长度正公差", "5");
                    sourceToTags.Add("剥皮长度负公差", "5");
                }
                else if (int.Parse(czr) > 700 && int.Parse(czr) <= 1000)
                {
                    sourceToTags.Add("剥皮长度正公差", "7");
                    sourceToTags.Add("剥皮长度负公差", "7");
                }
                else if (int.Parse(czr) > 1000)
                {
                    sourceToTags.Add("剥皮长度正公差", "15");
                    sourceToTags.Add("剥皮长度负公差", "15");
                }
            }

            // Fold data is copied only when it is non-empty.
            if (shortDescrib.Keys.Contains("回折") && shortDescrib["回折"] != "")
            {
                sourceToTags.Add("回折", shortDescrib["回折"]);
            }

            string fzf = "";
            if (shortDescrib.Keys.Contains("辅助") && shortDescrib["辅助"] != "")
            {
                fzf = shortDescrib["辅助"];
                sourceToTags.Add("辅助", shortDescrib["辅助"]);
            }

            // A heat-shrink mention marks both pre-assembly and heat shrink, and either tape
            // wording marks taping. With no auxiliary value fzf stays empty and neither test
            // matches.
            if (fzf.IndexOf("热缩") != -1)
            {
                sourceToTags.Add("预装", "√");
                sourceToTags.Add("热缩", "√");
            }
            if (fzf.IndexOf("胶布") != -1 || fzf.IndexOf("胶带") != -1)
            {
                sourceToTags.Add("包胶布", "√");
            }


            // The reference wire is the first left wire when there is one, read with the
            // 右-prefixed columns; otherwise it is the first right wire, read with the 左-prefixed
            // columns.
            StringPair lefOROrig = new StringPair();
            string lor = "右";
            if (_leftWire.Count() > 0)
            {
                lefOROrig = _leftWire[0];
            }
            else if (_rightWire.Count() > 0)
            {
                lefOROrig = _rightWire[0];
                lor = "左";
            }

            string dll = "";
            if (lefOROrig.Keys.Contains("线号") && lefOROrig["线号"] != "")
            {
                dll = lefOROrig["线号"];
            }
            // Selects the wire-analysis rows whose 电路编号 equals the reference wire number; only the
            // first match is used below.
            StringTable result = xxfxContent ^ new StringPair(new string[] { "电路编号" }, new string[] { dll });

            if (result.Count > 0)
            {
                #region 端子 前足高，后足高，前后足宽，拉力，焊锡长度

                StringPair wireInfo = result[0];
                #region
                // Each crimp height, width, tolerance and pull-force value is copied under its
                // unprefixed name, and only when it is present and non-empty.
                if (wireInfo.Keys.Contains(lor + "前足高") && wireInfo[lor + "前足高"] != "")
                {
                    sourceToTags.Add("前足高", wireInfo[lor + "前足高"]);
                }
                if (wireInfo.Keys.Contains(lor + "前足高正公差") && wireInfo[lor + "前足高正公差"] != "")
                {
                    sourceToTags.Add("前足高正公差", wireInfo[lor + "前足高正公差"]);
                }
                if (wireInfo.Keys.Contains(lor + "前足高负公差") && wireInfo[lor + "前足高负公差"] != "")
                {
                    sourceToTags.Add("前足高负公差", wireInfo[lor + "前足高负公差"]);
                }
                if (wireInfo.Keys.Contains(lor + "前足宽") && wireInfo[lor + "前足宽"] != "")
                {
                    sourceToTags.Add("前足宽", wireInfo[lor + "前足宽"]);
                }
                if (wireInfo.Keys.Contains(lor + "前足宽正公差") && wireInfo[lor + "前足宽正公差"] != "")
                {
                    sourceToTags.Add("前足宽正公差", wireInfo[lor + "前足宽正公差"]);
                }
                if (wireInfo.Keys.Contains(lor + "前足宽负公差") && wireInfo[lor + "前足宽负公差"] != "")
                {
                    sourceToTags.Add("前足宽负公差", wireInfo[lor + "前足宽负公差"]);
                }

                if (wireInfo.Keys.Contains(lor + "后足高") && wireInfo[lor + "后足高"] != "")
                {
                    sourceToTags.Add("后足高", wireInfo[lor + "后足高"]);
                }
                if (wireInfo.Keys.Contains(lor + "后足高正公差") && wireInfo[lor + "后足高正公差"] != "")
                {
                    sourceToTags.Add("后足高正公差", wireInfo[lor + "后足高正公差"]);
                }
                if (wireInfo.Keys.Contains(lor + "后足高负公差") && wireInfo[lor + "后足高负公差"] != "")
                {
                    sourceToTags.Add("后足高负公差", wireInfo[lor + "后足高负公差"]);
                }
                if (wireInfo.Keys.Contains(lor + "后足宽") && wireInfo[lor + "后足宽"] != "")
                {
                    sourceToTags.Add("后足宽", wireInfo[lor + "后足宽"]);
                }
                if (wireInfo.Keys.Contains(lor + "后足宽正公差") && wireInfo[lor + "后足宽正公差"] != "")
                {
                    sourceToTags.Add("后足宽正公差", wireInfo[lor + "后足宽正公差"]);
                }
                if (wireInfo.Keys.Contains(lor + "后足宽负公差") && wireInfo[lor + "后足宽负公差"] != "")
                {
                    sourceToTags.Add("后足宽负公差", wireInfo[lor + "后足宽负公差"]);
                }

                if (wireInfo.Keys.Contains(lor + "拉力") && wireInfo[lor + "拉力"] != "")
                {
                    sourceToTags.Add("拉力", wireInfo[lor + "拉力"]);
                }

                #endregion

                #region 是否有锡

                // Tin is reported only when both the terminal and accessory part numbers exist; 锡
                // in either gives 是, otherwise 否.
                if (wireInfo.Keys.Contains(lor + "端子料号") && wireInfo.Keys.Contains(lor + "附属品料号"))
                {
                    if (wireInfo[lor + "端子料号"].IndexOf("锡") != -1 || wireInfo[lor + "附属品料号"].IndexOf("锡") != -1)
                    {
                        sourceToTags.Add("是否有锡", "是");
                    }
                    else
                    {
                        sourceToTags.Add("是否有锡", "否");
                    }
                }

                #endregion

                #region 压接/超声/焊锡

                // Crimping is judged from the terminal part number alone and is marked when it
                // mentions neither ultrasonic nor tin. Ultrasonic welding and soldering below
                // check both part numbers, so one card can mark more than one method.
                if (wireInfo.Keys.Contains(lor + "端子料号") && wireInfo[lor + "端子料号"].IndexOf("超声波") == -1 && wireInfo[lor + "端子料号"].IndexOf("锡") == -1)
                {
                    sourceToTags.Add("压接", "√");
                }
                if (wireInfo.Keys.Contains(lor + "端子料号") && wireInfo.Keys.Contains(lor + "附属品料号"))
                {
                    if (wireInfo[lor + "端子料号"].IndexOf("超声波") != -1 || wireInfo[lor + "附属品料号"].IndexOf("超声波") != -1)
                    {
                        sourceToTags.Add("超声波熔接", "√");
                    }
                }
                if (wireInfo.Keys.Contains(lor + "端子料号") && wireInfo.Keys.Contains(lor + "附属品料号"))
                {
                    if (wireInfo[lor + "端子料号"].IndexOf("锡") != -1 || wireInfo[lor + "附属品料号"].IndexOf("锡") != -1)
                    {
                        sourceToTags.Add("焊锡", "√");
                    }
                }

                #endregion


                #endregion
            }

            #region 附属品,后足状态


            string fsp = "";
            StringTable frs;
            // Accessories and back-foot state are gathered only when all wires are on one side;
            // with wires on both sides frs is empty and neither field is added.
            if (_leftWire.Count() == 0 && _rightWire.Count() != 0)
            {
                frs = _rightWire;
            }
            else if (_leftWire.Count() != 0 && _rightWire.Count() == 0)
            {
                frs = _leftWire;
            }
            else
            {
                frs = new StringTable();
            }

            if (frs.Count() > 0)
            {
                string fspResult = "";

                List<string> mstrs = new List<string>();

                string fhzt = "";

                List<string> mstrs2 = new List<string>();

                // For each wire, the four accessory columns of the first matching analysis row are
                // joined with "&" in first-seen order, skipping empty values and repeats: A, B,
                // then A again gives "A&B". The two back-foot state columns are joined the same
                // way.
                foreach (var item in frs)
                {
                    string dllrs = "";
                    if (item.Keys.Contains("线号") && item["线号"] != "")
                    {
                        dllrs = item["线号"];
                    }
                    StringTable rsfs = xxfxContent ^ new StringPair(new string[] { "电路编号" }, new string[] { dllrs });

                    if (rsfs.Count > 0)
                    {
                        StringPair rsf = rsfs[0];

                        if (rsf.Keys.Contains("左附属品") && rsf["左附属品"] != "")
                        {
                            if (fspResult == "")
                            {
                                fspResult = rsf["左附属品"];
                                mstrs.Add(rsf["左附属品"]);
                            }
                            else
                            {
                                if (!mstrs.Contains(rsf["左附属品"]))
                                {
                                    fspResult = fspResult + "&" + rsf["左附属品"];
                                    mstrs.Add(rsf["左附属品"]);
                                }
                            }

                        }

                        if (rsf.Keys.Contains("左附属品2") && rsf["左附属品2"] != "")
                        {
                            if (fspResult == "")
                            {
                                fspResult = rsf["左附属品2"];
                                mstrs.Add(rsf["左附属品2"]);
                            }
                            else
                            {
                                if (!mstrs.Contains(rsf["左附属品2"]))
                                {
                                    fspResult = fspResult + "&" + rsf["左附属品2"];
                                    mstrs.Add(rsf["左附属品2"]);
                                }
                            }

                        }

                        if (rsf.Keys.Contains("右附属品") && rsf["右附属品"] != "")
                        {
                            if (fspResult == "")
                            {
                                fspResult = rsf["右附属品"];
                                mstrs.Add(rsf["右附属品"]);
                            }
                            else
                            {
                                if (!mstrs.Contains(rsf["右附属品"]))
                                {
                                    fspResult = fspResult + "&" + rsf["右附属品"];
                                    mstrs.Add(rsf["右附属品"]);
                                }
                            }

                        }

                        if (rsf.Keys.Contains("右附属品2") && rsf["右附属品2"] != "")
                        {
                            if (fspResult == "")
                            {
                                fspResult = rsf["右附属品2"];
                                mstrs.Add(rsf["右附属品2"]);
                            }
                            else
                            {
                                if (!mstrs.Contains(rsf["右附属品2"]))
                                {
                                    fspResult = fspResult + "&" + rsf["右附属品2"];
                                    mstrs.Add(rsf["右附属品2"]);
                                }
                            }

                        }

                        if (rsf.Keys.Contains("左后足状态") && rsf["左后足状态"] != "")
                        {
                            if (fhzt == "")
                            {
                                fhzt = rsf["左后足状态"];
                                mstrs2.Add(rsf["左后足状态"]);
                            }
                            else
                            {
                                if (!mstrs2.Contains(rsf["左后足状态"]))
                                {
                                    fhzt = fhzt + "&" + rsf["左后足状态"];
                                    mstrs2.Add(rsf["左后足状态"]);
                                }
                            }

                        }

                        if (rsf.Keys.Contains("右后足状态") && rsf["右后足状态"] != "")
                        {
                            if (fhzt == "")
                            {
                                fhzt = rsf["右后足状态"];
                                mstrs2.Add(rsf["右后足状态"]);
                            }
                            else
                            {
                                if (!mstrs2.Contains(rsf["右后足状态"]))
                                {
                                    fhzt = fhzt + "&" + rsf["右后足状态"];
                                    mstrs2.Add(rsf["右后足状态"]);
                                }
                            }

                        }
                    }

                }

                fsp = fspResult;

                string whzt = fhzt;

                // Values already supplied by the title content are kept; the collected ones only
                // fill keys that are missing.
                if (!sourceToTags.Keys.Contains("附属品"))
                {
                    sourceToTags.Add("附属品", fsp);
                }

                if (!sourceToTags.Keys.Contains("外刀形状"))
                {
                    sourceToTags.Add("外刀形状", whzt);
                }
            }

            #endregion
            #region 构成号，制作日期，打印日期，块名



            string zlx = "";

            if (shortDescrib.Keys.Contains("E1"))
            {
                zlx = shortDescrib["E1"];
            }

            string gch = "";
            // The composition number comes from the first shortContent row whose 位置 equals the E1
            // value; it is empty when there is no E1 or no match.
            StringTable result2 = shortContent ^ new StringPair(new string[] { "位置" }, new string[] { zlx });

            if (result2.Count() > 0)
            {
                if (result2[0].Keys.Contains("构成号"))
                {
                    gch = result2[0]["构成号"].ToString();
                }
            }

            sourceToTags.Add("构成号", gch);

            // Any date or time carried in from the title content is removed, so the card shows the
            // moment it was drawn, for example 2 March as yyyy-MM-dd and the time as HH:mm:ss.
            if (sourceToTags.Keys.Contains("制作日期"))
                sourceToTags.Remove("制作日期");
            sourceToTags.Add("制作日期", DateTime.Now.ToString("yyyy-MM-dd"));

            if (sourceToTags.Keys.Contains("打印日期"))
                sourceToTags.Remove("打印日期");
            sourceToTags.Add("打印日期", DateTime.Now.ToString("yyyy-MM-dd"));

            if (sourceToTags.Keys.Contains("打印时间"))
                sourceToTags.Remove("打印时间");
            sourceToTags.Add("打印时间", DateTime.Now.ToString("HH:mm:ss"));

            sourceToTags.Add("块名", "结合图工艺卡");

            // Insertion point attributes are zeroed; the actual position is the insertPoint passed
            // to InsertBlock.
            sourceToTags.Add("插入点X", "0.0");
            sourceToTags.Add("插入点Y", "0.0");

            // The block id is added to entitys, the list that AllShortCutPelvolio.Pack later
            // collects for this card.
            entitys.Add(AttribBlock.InsertBlock(sourceToTags, insertPoint));
            #endregion
        }
    }
}
