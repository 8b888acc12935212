/*
 * Draws the twisted-wire and sheathed-wire process cards as attribute blocks. TorbeliaSpinCards
 * groups the wires whose names use the "jx"/"JX" prefixes, then draws one TorbeliaSpinCard per
 * group, each 100 units below the last, with shared title fields and running page numbers.
 * TorbeliaSheathCard fills one sheath card and looks up a combined construct number in
 * spinConstruct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class TorbeliaSpinCard : SpinCard
    {

        public TorbeliaSpinCard()
        {
           // Columns read from each wire by _get_wire_info.
           wireInfo = new string[] { "线号", "端子1", "剥皮1", "剥皮2", "端子2" }.ToList();
           return;
        }

        public override void Draw()
        {
            if (spinWire == null || spinWire.Count == 0)
            {
                throw (new Exception("绞线组内没有一根电线"));
            }

            StringPair attrPair = _get_wire_info();


            // 如果指定了图纸模板，把其中的属性加入到属性列表
            if (tilesContent != null)
            {
                // Title fields are merged after the wire attributes, so the page number set by
                // TorbeliaSpinCards is included.
                attrPair += tilesContent;
            }

            // 添加独有属性
            attrPair.Add("绞后长度", _get_spin_length());

            // The block variant depends on the wire count: 1–2 wires use the 2-wire block, 3 use
            // the 3-wire block, 4 or more use the 4-wire block.
            if (spinWire.Count <= 2)
            {
                attrPair.Add("块名", "绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                attrPair.Add("块名", "绞线工艺卡3");
            }
            else
            {
                attrPair.Add("块名", "绞线工艺卡4");
            }

            attrPair.Add("插入点X", "0.0");
            attrPair.Add("插入点Y", "0.0");

            entitys.Add(AttribBlock.InsertBlock(attrPair, insertPoint));
        }

    }

    public class TorbeliaSpinCards : SpinCards
    {
        protected override string _precheck()
        {
            string baseCheck = base._precheck();
            if (baseCheck != "")
            {
                return baseCheck;
            }
            return "";
        }

        public override void Draw()
        {
            string precheckErrorInfo = _precheck();
            // A failed precheck only writes a message and draws nothing.
            if (precheckErrorInfo != "")
            {
                ed.WriteMessage("\n" + precheckErrorInfo);
                return;
            }

            List<string> prefix = new List<string>() { "jx" , "JX" };

            SpinSheathWire sgp = new SpinSheathWire();
            sgp.wireContent = wireContent;
            sgp.prefix = prefix;
            sgp.SpinSheathGroup();


            Point3d p = startPoint + new Vector3d(0, 0,0);

            // 添加页数
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码", "");
            }
            // "总页" is set to the number of groups only when the template already has that key.
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                tilesContent.Add("总页", sgp.wireGroups.Count.ToString());
            }

            int pageCount = 0;
            SpinCard subCard;
            try
            {
                foreach (StringTable wireGroup in sgp.wireGroups)
                {
                    pageCount += 1;
                    // The same tilesContent object is shared by every card, so the page number is
                    // updated just before each card's Draw reads it.
                    tilesContent["页码"] = pageCount.ToString();
                    subCard = new TorbeliaSpinCard();
                    subCard.spinWire = wireGroup;
                    subCard.tilesContent = tilesContent;
                    subCard.insertPoint = p + new Vector3d(0, 0, 0);
                    p += new Vector3d(0, -100, 0);
                    subCard.Draw();

                    cards.Add(subCard);
                }

            }
            catch (Exception ex)
            {
                // An exception stops the remaining groups; cards drawn before it stay in cards.
                System.Windows.Forms.MessageBox.Show(@"应用程序发生异常:" + ex.Message);
            }
        }

    }

    public class TorbeliaSheathCard : SheathCard
    {
        /// <summary>
        /// Each inner list holds "电线构成号" entries and one "绞线、护套线构成号" entry.
        /// </summary>
        public List<List<System.Collections.Generic.KeyValuePair<string, string>>> spinConstruct { get; set; }
        public TorbeliaSheathCard()
        {
            wireInfo = new string[] { "构成号","线号", "颜色", "裁线长度", "端子1", "剥皮1", "内刀高度1","内刀高度2", "剥皮2", "端子2", "防水栓1", "防水栓2", "预装1", "预装2", "辅助1", "辅助2" }.ToList();
            return ;
        }

        /// <summary>
        /// 找到与当前工艺卡的所有电线构成号吻合的绞线、护套线构成号
        /// </summary>
        /// <returns></returns>
        private string _get_total_construct()
        {
            // Wires without "构成号" count as empty strings, so they must also be matched.
            List<string> allConstruct = SheathWire.Select(p => p.Keys.Contains("构成号")?p["构成号"]:"").ToList();
            allConstruct.Sort();
            if(spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>(); 
            }

            foreach(List<KeyValuePair<string,string>> eachConstruct in spinConstruct)
            {
                List<string> wireConstruct = eachConstruct.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                wireConstruct.Sort();

                // A match needs the same number of construct numbers and the same values after
                // sorting. For example, card wires A2, A1 match an entry listing A1, A2.
                if (allConstruct.Count == wireConstruct.Count)
                {
                    var cross = new List<KeyValuePair<string,string>>();
                    for (int i = 0; i < allConstruct.Count; i++)
                    {
                        cross.Add(new KeyValuePair<string, string>(allConstruct[i], wireConstruct[i]));
                    }

                    if (cross.FindAll(p => p.Key == p.Value).Count == wireConstruct.Count)
                    {
                        // If the entry has no such key, Find returns a default pair whose Value is
                        // null.
                        return eachConstruct.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }

            // No matching entry gives an empty construct number on the card.
            return "";
        }

        public override void Draw()
        {
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw (new Exception("护套线组内没有一根电线"));
            }

            StringPair attrPair = _get_wire_info();
            // The matched combined construct number overrides nothing before it; title fields
            // added next can still supply their own keys.
            attrPair.Add("构成号",_get_total_construct());
            // 如果指定了图纸模板，把其中的属性加入到属性列表
            if (tilesContent != null && tilesContent.Count != 0)
            {
                attrPair += tilesContent;
            }

            string fork_length_1 = _get_fork_length_1();
            attrPair.Add("外被剥皮1", fork_length_1);

            string fork_length_2 = _get_fork_length_2();
            attrPair.Add("外被剥皮2", fork_length_2);

            string fork_infor = _get_fork_infor("外被颜色");
            attrPair.Add("外被颜色", fork_infor);

            string cut_wire_length = _get_sheath_wire_length();
            attrPair.Add("裁线长度", cut_wire_length);

            // 添加独有属性
            attrPair.Add("块名", "护套线工艺卡");

            attrPair.Add("插入点X", "0.0");
            attrPair.Add("插入点Y", "0.0");

            // Inserted at insertPoint; the "插入点X/Y" of 0.0 are attribute values only.
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(attrPair, insertPoint));
        }
    }

}
