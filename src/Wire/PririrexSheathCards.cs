/*
 * Turns sheathed-wire groups into process cards, each inserted as an attribute block.
 * PririrexSheathCards.Draw runs the precheck and copies "构成号" values from wireConstruct onto the
 * wire rows. It then groups the rows with SpinSheathWire using the prefixes "ht" and "HT", and
 * draws one PririrexSheathCard per group, placing each card 100 units below the previous one. Each
 * card gathers its wire fields, looks up the group's combined construct number in spinConstruct,
 * adds sheath strip lengths, colour, cut length and title fields, then inserts the "护套线工艺卡" block.
 * The title dictionary is shared by all cards and gets its page number updated just before each
 * card draws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
namespace Wire
{
    public class PririrexSheathCard : SheathCard
    {
        /// <summary>
        /// Candidate records for the combined construct number: each inner list may hold several
        /// "电线构成号" entries and one "绞线、护套线构成号" entry.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        public PririrexSheathCard()
        {
            
            // Set in the constructor so the field list is in place before Draw asks for the wire
            // info.
            wireInfo = new List<String>() {"构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内刀高度1","内刀高度2", "端子2", "剥皮2", "防水栓1", "防水栓2",
                "预装1", "预装2", "辅助1","辅助2"
            };
        }

        /// <summary>
        /// Matches the group's construct numbers as a multiset; for example, a group with "B","A"
        /// matches a record whose "电线构成号" values are "A","B", because both sorted lists become A,B.
        /// A wire without "构成号" counts as "" and only matches an empty "电线构成号" value. The first
        /// matching record wins, and "" means no match.
        /// </summary>
        private string _get_construct()
        {
            List<string> main_construct = SheathWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            main_construct.Sort();
            // A null list is replaced by an empty one, so the loop is skipped and the result is
            // "".
            if (spinConstruct == null) spinConstruct = new List<List<KeyValuePair<string, string>>>();
            foreach (List<KeyValuePair<string, string>> construct in spinConstruct)
            {
                List<string> construct2list = construct.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                construct2list.Sort();
                if (main_construct.Count == construct2list.Count)
                {
                    List<KeyValuePair<string, string>> strings = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < main_construct.Count; i++)
                    {
                        strings.Add(new KeyValuePair<string, string>(main_construct[i], construct2list[i]));
                    }
                    // The record matches only when every sorted position holds equal values; a
                    // list of the same length with different members is rejected.
                    if (strings.FindAll(p => p.Key == p.Value).Count == construct2list.Count)
                    {
                        string constr = construct.Find(p => p.Key == "绞线、护套线构成号").Value;
                        return constr;
                    }

                }
            }
            return "";
        }

        public override void Draw()
        {
            // An empty group is an error here, not an empty card.
            if (SheathWire == null || SheathWire.Count == 0) throw new System.Exception("护套线组内没有一根电线");
            StringPair conn = _get_wire_info();
            conn.Add("构成号", _get_construct());
            // Title fields are merged only when there are some.
            if(tilesContent != null && tilesContent.Count !=0)
            {
                conn += tilesContent;
            }
            string i1 = _get_fork_length_1();
            conn.Add("外被剥皮1", i1);
            string i2 = _get_fork_length_2();
            conn.Add("外被剥皮2", i2);
            conn.Add("外被颜色", _get_fork_infor("外被颜色"));
            conn.Add("裁线长度", _get_sheath_wire_length());
            conn.Add("块名", "护套线工艺卡");
            conn.Add("插入点X", "0.0");
            conn.Add("插入点Y", "0.0");
            // The block is placed at insertPoint, while the "插入点X/Y" attributes are always 0.0.
            entitys.Add(AttribBlock.InsertBlock(conn, insertPoint));

        }
    }

    public class PririrexSheathCards : SheathCards
    {
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        protected override string _precheck()
        {
            string re1 = base._precheck();
            if (re1 != "") return re1;



            return "";
        }

        /// <summary>
        /// For each wire row, takes the first wireConstruct row with the same "线号" and copies its
        /// "构成号". A value the row already has is kept.
        /// </summary>
        private void _merge_wire_construct()
        {
            var enumerator = wireContent.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string Code = enumerator.Current["线号"];
                StringPair wc = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (wc != null && !enumerator.Current.Keys.Contains ("构成号"))
                {
                    enumerator.Current.Add("构成号", wc["构成号"]);
                }
            }


        }

        public override void Draw()
        {
            string re1 = _precheck();
            if (re1 != "")
            {
                ed.WriteMessage("\n" + re1);
                return;
            }

            _merge_wire_construct();
            SpinSheathWire ssw = new SpinSheathWire();
            ssw.wireContent = wireContent;
            ssw.prefix = new List<string>() { "ht" ,"HT"};
            ssw.SpinSheathGroup();

            Point3d startp = startPoint + new Vector3d(0, 0, 0);
            // Defaults are added only when missing; "总页" becomes the number of groups, e.g. 3
            // groups gives "3".
            if (!tilesContent.Keys.Contains("页码")) tilesContent.Add("页码", "");
            if (!tilesContent.Keys.Contains ("总页")) tilesContent.Add("总页", ssw.wireGroups.Count.ToString());
            Int32 k = 0;
            try
            {
                foreach (StringTable c in ssw.wireGroups)
                {
                    // The shared dictionary is overwritten each pass, and the card reads it in its
                    // own Draw before the next pass changes it.
                    k++;
                    tilesContent["页码"] = k.ToString();
                    SheathCard sheathCard = new PririrexSheathCard() {
                        SheathWire = c,
                        tilesContent = this.tilesContent,
                        spinConstruct = this.spinConstruct,
                        insertPoint = startp + new Vector3d(0, 0, 0)
                    };

                    // Each following card is moved 100 units down.
                    startp = startp + new Vector3d(0, -100, 0);

                    sheathCard.Draw();
                   
                    cards.Add(sheathCard);


                }
            }
            catch (System.Exception es)
            {
                // An exception from any card ends the loop; cards drawn before it stay in cards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + es.Message);

            }
        }
    }
}
