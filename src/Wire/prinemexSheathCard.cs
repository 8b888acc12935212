/*
 * Draws one sheath-wire process card as AutoCAD attribute blocks: a header block, one data block
 * for each wire in SheathWire, then a picture block that reuses the header data. Header values
 * come from tilesContent plus values computed by the base class. Each wire row is enriched from
 * xxfxContent (tension values), dwgterminalData (supplier terminal codes) and colorDict (colors).
 * Each inserted block goes into its own one-item list, and the set is handed to EntityPack.
 * Callers must assign SheathWire, and also colorDict whenever the sheath or a wire has a color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Aspose.Cells;
using System.Windows.Forms;
using Fenbevia;
using Exception = System.Exception;

namespace Wire
{
    public class PrinemexSheathCard :SheathCard
    {
        #region "属性"

        //绞线部分数据
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }                 //绞线结构
        public WireColor colorDict { get; set; }
        #endregion

        #region "函数"

        public PrinemexSheathCard() : base()
        {
            // These are the keys of a wire row on this card. The two lookup tables start empty, so
            // until a caller replaces them no wire finds tension or terminal data.
            wireInfo = new List<string>
                {"线号","颜色","线径","裁线长度","端子1","剥皮1",
                    "拉力1","拉力2","辅助1","辅助2",
                    "备注1","备注2","内力高度1","内刀高度2","端子2","剥皮2"
            };

            xxfxContent = new Fenbevia.StringTable();
            dwgterminalData = new Fenbevia.StringTable();
        }


        public override void Draw()
        {
            //如果没有电线，则报错
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw (new Exception("护套线组内没有一根电线"));
            }

            StringPair all_data = new StringPair();

            //table
            if (tilesContent != null && tilesContent.Count != 0)
            {
                all_data += tilesContent;
            }

            // Each fork length goes under the plain key and under a P-suffixed key with the same
            // value, so the block receives it under both names. The cut length below is stored the
            // same way.
            string fork_length_1 = _get_fork_length_1();
            all_data.Add("外被剥皮1", fork_length_1);
            all_data.Add("外被剥皮1P", fork_length_1);
            string fork_length_2 = _get_fork_length_2();
            all_data.Add("外被剥皮2", fork_length_2);
            all_data.Add("外被剥皮2P", fork_length_2);
            all_data.Add("父编码", _get_sheath_fbm());
            all_data.Add("供方编码", _get_sheath_gfbm());
            string sheath_color = _get_sheath_color();
            string colorTrans = "";
            // With no sheath color there is no 外被颜色 entry at all. Otherwise the colorDict
            // translation is used, falling back to the raw value when the translation comes back
            // empty.
            if (sheath_color!="")
            {
                colorTrans = colorDict.ecColorTrans(sheath_color);
                if(colorTrans!="")
                {
                    all_data.Add("外被颜色", colorTrans);
                }
                else
                {
                    all_data.Add("外被颜色", sheath_color);
                }
            }

            string sheath_wire_length = _get_sheath_wire_length();
            all_data.Add("裁线长度", sheath_wire_length);
            all_data.Add("裁线长度P", sheath_wire_length);
            // Holds one single-block list for each inserted block, in insert order: header, each
            // wire row, then the picture.
            List<List<ObjectId>> _mroe = new List<List<ObjectId>>();
            all_data += _get_all_prefix();
            all_data.Add("块名", "工艺卡卡头");
            all_data.Add("插入点X", "0.0");
            all_data.Add("插入点Y", "0.0");
            ObjectId objId = Fenbevia.AttribBlock.InsertBlock(all_data, insertPoint);
            entitys.Add(objId);
            List<ObjectId> mroe1 = new List<ObjectId>();
            mroe1.Add(objId);
            _mroe.Add(mroe1);

            //卡体部分
            foreach (Fenbevia.StringPair st in SheathWire)
            {
                // The row is built in a new pair merged from st. The key-presence checks further
                // down look at st, while the value checks look at pair.
                Fenbevia.StringPair pair = new Fenbevia.StringPair();
                pair += st;

                pair.Add("块名", "工艺卡数据");
                pair.Add("插入点X", "0.0");
                pair.Add("插入点Y", "0.0");
                string no = pair["线号"];

                //寻找合适的选线分析数据拼接到pair中
                StringTable st_xxfx = xxfxContent ^ (new StringPair(new string[] { "线号" }, new string[] { no }));
                if(st_xxfx.Count!=0)
                {
                    StringPair spXxfx = st_xxfx[0];
                    if (pair.Keys.Contains("端子1") && pair["端子1"]!="")
                    {
                        // 拉力1 follows whichever end of the analysis row has the same terminal as
                        // this wire's 端子1. A match on its 端子1 takes its 拉力1, a match on its 端子2
                        // takes its 拉力2, and otherwise 拉力1 is left empty. The old value is removed
                        // first so only the chosen one remains.
                        pair.Remove("拉力1");
                        if (spXxfx.Keys.Contains("拉力1") && spXxfx["拉力1"] != "" && pair["端子1"] == spXxfx["端子1"])
                        {
                            pair.Add("拉力1",spXxfx["拉力1"]);

                        }else if(spXxfx.Keys.Contains("拉力2") && spXxfx["拉力2"] != "" && pair["端子1"] == spXxfx["端子2"])
                        {
                            pair.Add("拉力1", spXxfx["拉力2"]);
                        }
                        else
                        {
                            pair.Add("拉力1", "");
                        }
                    }
                    if (pair.Keys.Contains("端子2") && pair["端子2"] != "")
                    {
                        // The other end uses the same matching, so the ends may be swapped
                        // relative to the analysis row.
                        pair.Remove("拉力2");
                        if (spXxfx.Keys.Contains("拉力1") && spXxfx["拉力1"] != "" && pair["端子2"] == spXxfx["端子1"])
                        {
                            pair.Add("拉力2", spXxfx["拉力1"]);

                        }
                        else if (spXxfx.Keys.Contains("拉力2") && spXxfx["拉力2"] != "" && pair["端子2"] == spXxfx["端子2"])
                        {
                            pair.Add("拉力2", spXxfx["拉力2"]);
                        }
                        else
                        {
                            pair.Add("拉力2", "");
                        }
                    }
                }
                
                //获取剪后长度
                double total=0,shear1=0,shear2=0,rtn=0;
                if(pair.Keys.Contains("裁线长度")&&pair["裁线长度"]!="")
                {
                    total = Convert.ToDouble(pair["裁线长度"]);
                }
                if (pair.Keys.Contains("剪短尺寸1") && pair["剪短尺寸1"] != "")
                {
                    shear1 = Convert.ToDouble(pair["剪短尺寸1"]);
                }
                if (pair.Keys.Contains("剪短尺寸2") && pair["剪短尺寸2"] != "")
                {
                    shear2 = Convert.ToDouble(pair["剪短尺寸2"]);
                }
                rtn = total - (shear1 + shear2);
                pair.Remove("剪后长度1");
                pair.Remove("剪后长度2");
                pair.Add("剪后长度1", rtn.ToString());
                pair.Add("剪后长度2", rtn.ToString());

                //图纸中的端子数据，替换掉工艺卡中的端子数据
                if(st.Keys.Contains("端子1")&&pair["端子1"]!="")
                {
                    string t = pair["端子1"];
                    StringTable stTerminal = dwgterminalData ^ (new StringPair(new string[] { "编码" }, new string[] { t }));
                    if(stTerminal.Count()>0)
                    {
                        StringPair spTerminal = stTerminal[0];
                        if(spTerminal["供方编码"]!="")
                        {
                            pair.Remove("端子1");
                            pair.Add("端子1", spTerminal["供方编码"]);
                        }

                    }

                }
                if (st.Keys.Contains("端子2") && pair["端子2"] != "")
                {
                    string t = pair["端子2"];
                    StringTable stTerminal = dwgterminalData ^ (new StringPair(new string[] { "编码" }, new string[] { t }));
                    if (stTerminal.Count() > 0)
                    {
                        StringPair spTerminal = stTerminal[0];
                        if (spTerminal["供方编码"] != "")
                        {
                            pair.Remove("端子2");
                            pair.Add("端子2", spTerminal["供方编码"]);
                        }

                    }

                }

                //更改颜色编码
                if(st.Keys.Contains("颜色")&&pair["颜色"]!="")
                {
                    // A color that colorDict cannot translate keeps its original value.
                    string ec = pair["颜色"];
                    string rtc = "";
                    rtc = colorDict.ecColorTrans(ec);
                    if (rtc != "")
                    {
                        pair.Remove("颜色");
                        pair.Add("颜色", rtc);
                    }
                }
                objId = Fenbevia.AttribBlock.InsertBlock(pair, insertPoint);
                entitys.Add(objId);
                
                mroe1 = new List<ObjectId>();
                mroe1.Add(objId);
                _mroe.Add(mroe1);
            }

            //插图部分
            all_data.Remove("块名");
            all_data.Add("块名", "工艺卡卡图");
            objId = Fenbevia.AttribBlock.InsertBlock(all_data, insertPoint);
            entitys.Add(objId);
            mroe1 = new List<ObjectId>();
            mroe1.Add(objId);
            _mroe.Add(mroe1);

            EntityPack ep = new EntityPack();
            ep.minShift = new Point2d(0, -260);
            ep.maxShift = new Point2d(191.74, 0);
            ep.insertPoint = new Point2d(insertPoint.X, insertPoint.Y);
            ep.Pack(_mroe);
            // After packing, insertPoint moves 300 down, so drawing again with this object starts
            // lower. PrinemexSheathCards sets a fresh insertPoint for each card, so this move does
            // not change its spacing.
            insertPoint -= new Vector3d(0, 300, 0);
        }
        #endregion
    }
}
