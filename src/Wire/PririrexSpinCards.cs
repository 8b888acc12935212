/*
 * Builds one process card per twisted-wire group, following the same flow as the sheath cards but
 * with the prefixes "jx" and "JX". PririrexSpinCards.Draw prechecks the input and writes "构成号"
 * from wireConstruct onto every matching wire row. It groups the rows with SpinSheathWire and
 * draws each PririrexSpinCard 100 units below the previous one. A card flattens its wires into
 * numbered attribute names, finds the twisted construct number by matching sorted construct lists
 * against spinConstruct, and adds the twisted length and an optional twist pitch. The wire count
 * picks one of three block names. The title dictionary is passed as it is; no page fields are set
 * here.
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
    public class PririrexSpinCard : SpinCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        /// <summary>
        /// Joins the construct numbers of all wires with "&amp;", for example "A1","A2","A3"
        /// becomes "A1&amp;A2&amp;A3". A wire without the key adds an empty segment. Aggregate
        /// without a seed throws on an empty group.
        /// </summary>
        private string _get_total_construct()
        {
            List<string> constructs = spinWire.Select(p => p.Keys.Contains("构成号")?p["构成号"]:"").ToList();
            return constructs.Aggregate((n, p) => n = n + "&" + p);
        }

        /// <summary>
        /// Same "&amp;" join over "线种".
        /// </summary>
        private string _get_total_wiretype()
        {
            List<string> wiretypes = spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "").ToList();
            return wiretypes.Aggregate((n, p) => n = n + "&" + p);
        }

        /// <summary>
        /// Same "&amp;" join over "线号".
        /// </summary>
        private string _get_total_wirecode()
        {
            List<string> wirecode = spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            return wirecode.Aggregate((n, p) => n = n + "&" + p);

        }

        /// <summary>
        /// Flattens every wire into one attribute set. Wires are numbered from 1, and each field
        /// name is renamed by its last character: a trailing "1" becomes number+"A", a trailing "2"
        /// becomes number+"B", anything else gets the number appended. For wire 2, "端子1" becomes
        /// "端子2A", "线号2" becomes "线号2B" and "颜色" becomes "颜色2".
        /// </summary>
        protected override StringPair _get_wire_info()
        {
            StringTable total = new StringTable();
            StringPair spath;

            // The field list is replaced on every call, so this order sets both the values read
            // and the names produced.
            wireInfo = new List<string>() { "颜色", "线号1", "线径1", "裁线长度1", "单支构成号1", "端子1", "剥皮1", "线号2", "线径2", "裁线长度2",  "端子2", "剥皮2", "单支构成号2" };
            
            spath = new StringPair();
            int i = 0;
            foreach (StringPair w in spinWire)
            {
                i++;
                // A single-value field is copied to both its "1" and "2" forms, but only when
                // neither form exists yet. These Adds change the wire rows themselves, so repeated
                // calls find the copies and skip them.
                if (w.Keys.Contains("线号") && !w.Keys.Contains("线号1") && !w.Keys.Contains("线号2"))
                {
                    w.Add("线号1", w["线号"]);
                    w.Add("线号2", w["线号"]);
                }
                if (w.Keys.Contains("线径") && !w.Keys.Contains("线径1") && !w.Keys.Contains("线径2"))
                {
                    w.Add("线径1", w["线径"]);
                    w.Add("线径2", w["线径"]);
                }
                if (w.Keys.Contains("裁线长度") && !w.Keys.Contains("裁线长度1") && !w.Keys.Contains("裁线长度2"))
                {
                    w.Add("裁线长度1", w["裁线长度"]);
                    w.Add("裁线长度2", w["裁线长度"]);
                }
                if (w.Keys.Contains("构成号") && !w.Keys.Contains("单支构成号1") && !w.Keys.Contains("单支构成号2"))
                {
                    w.Add("单支构成号1", w["构成号"]);
                    w.Add("单支构成号2", w["构成号"]);
                }
                // The renamed keys are built in the same order as wireInfo, so each new name lines
                // up with the value read under the original name.
                List<string> pairline = w ^ wireInfo;
                List<string> keys = wireInfo.Select(p => {
                    // Only the last character is checked, so "单支构成号1" and "裁线长度1" are renamed like
                    // any other name ending in 1.
                    if (p.Substring(p.Length - 1, 1) == "1")
                    {
                        return p.Substring(0, p.Length - 1) + i.ToString() + "A";
                    }
                    else if (p.Substring(p.Length - 1, 1) == "2")
                    {
                        return p.Substring(0, p.Length - 1) + i.ToString() + "B";
                    }
                    else
                    {
                        return p + i.ToString();
                    }
                }
                ).ToList();
                
                // Each wire's renamed fields are merged into the result; the numbers keep the
                // names of different wires apart.
                spath += new StringPair(keys, pairline);

            }
            return spath;
        }

        /// <summary>
        /// Same lookup as the sheath card: both the group's construct numbers and each record's
        /// "电线构成号" values are sorted, and a record matches only if every position is equal. The
        /// first match returns its "绞线、护套线构成号", and "" means none matched.
        /// </summary>
        private string _get_construct()
        {
            List<string> main_construct = spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            main_construct.Sort();
            foreach (List<KeyValuePair<string,string>> construct in spinConstruct)
            {
                List<string> construct2list = construct.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                construct2list.Sort();
                if (main_construct.Count == construct2list.Count)
                {
                    List<KeyValuePair<string, string>> strings = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < main_construct.Count; i++)
                    {
                        strings.Add(new KeyValuePair<string, string>( main_construct[i], construct2list[i]));
                    }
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
            // An empty group is an error, not an empty card.
            if (spinWire == null || spinWire.Count == 0) throw new System.Exception("绞线组内没有一根电线");
            StringPair conn = _get_wire_info();
            conn.Add("绞线构成号", _get_construct());
            conn.Add("绞后长度", _get_spin_length());
            string i = _get_spin_interval();
            // The twist pitch attribute is added only when a value was found.
            if (i != "")
            {
                conn.Add("绞距", i);
            }
            // Block choice by wire count: 1 or 2 wires use "绞线工艺卡2", 3 use "绞线工艺卡3", and 4 or more
            // use "绞线工艺卡4".
            if(spinWire.Count <= 2)
            {
                conn.Add("块名", "绞线工艺卡2");
            }else if(spinWire.Count == 3)
            {
                conn.Add("块名", "绞线工艺卡3");
            }
            else
            {
                conn.Add("块名", "绞线工艺卡4");
            }
            // Title fields are merged whenever the dictionary is not null, even when it is empty.
            if(tilesContent != null)
            {
                conn += tilesContent;
            }
            conn.Add("插入点X", "0.0");
            conn.Add("插入点Y", "0.0");
            entitys.Add(AttribBlock.InsertBlock(conn, insertPoint));
        }
    }


    public class PririrexSpinCards : SpinCards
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
        /// Copies "构成号" from the first wireConstruct row with the same "线号". Unlike the sheath
        /// version, it does not first check whether the row already has the key.
        /// </summary>
        private void _merge_wire_construct()
        {
            var enumerator = wireContent.GetEnumerator();
            while(enumerator.MoveNext())
            {
                string Code = enumerator.Current["线号"];
                StringPair wc = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (wc != null)
                {
                    enumerator.Current.Add ("构成号", wc["构成号"]);
                }
            }

           
        }
        public override void Draw()
        {
            string re1 = _precheck();
            if (re1 != "")
            {
                // A failed precheck is reported and drawing stops.
                ed.WriteMessage("\n" + re1);
                return;
            }

            // Construct numbers must be on the rows before grouping, because each card's construct
            // lookup reads "构成号" from its wires.
            _merge_wire_construct();

            SpinSheathWire ssw = new SpinSheathWire();
            ssw.wireContent = wireContent;
            ssw.prefix = new List<string>(){ "jx", "JX" };
            ssw.SpinSheathGroup();

            Point3d startp = startPoint + new Vector3d(0, 0, 0);
            try
            {
                foreach (StringTable c in ssw.wireGroups)
                {

                    // Every card gets the same title dictionary and the same spinConstruct list.
                    SpinCard spinCard = new PririrexSpinCard() {
                        spinWire = c,
                        tilesContent = tilesContent,
                        spinConstruct = this.spinConstruct,
                        insertPoint = startp + new Vector3d(0, 0, 0)
                    };

                    // Each following card is moved 100 units down.
                    startp = startp + new Vector3d(0, -100, 0);

                    spinCard.Draw();
                    
                    cards.Add(spinCard);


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
