/*
 * Fills and inserts one sheath-wire process card. Draw gathers the group's wire attributes, a
 * combined construct number matched against spinConstruct, the title fields, the strip lengths,
 * and the sheath colour and length. It then inserts one attribute block at insertPoint and adds
 * the result to entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using Newtonsoft.Json;


namespace Wire
{
    public class BrarenixSheathCard:SheathCard
    {

        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public BrarenixSheathCard()
        {
            // This is the default column list; BrarenixSheathCards replaces it with its own list
            // before Draw.
            wireInfo = new List<string> { "构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内力高度1", "外刀高度1", "内刀宽度1", "外刀宽度1", "内刀高度2", "外刀高度2", "内刀宽度2", "外刀宽度2", "端子2", "剥皮2" }.ToList();
        }

        /// <summary>
        /// Matches the group's sorted per-wire construct numbers against each spinConstruct row's
        /// sorted "电线构成号" values as a multiset. For example, wires B and A give [A, B], which
        /// matches a row listing A and B but not one listing A, A or A, B, C; the matching row's
        /// "绞线、护套线构成号" is returned. No match, or a null or empty spinConstruct, gives an empty
        /// string.
        /// </summary>
        private string _get_construct()
        {
            List<string> single = SheathWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            single.Sort();
            if (spinConstruct == null) 
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (List<KeyValuePair<string, string>> info in spinConstruct)
            {
                List<string> multi = info.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                multi.Sort();
                if (single.Count == multi.Count)
                {
                    List<KeyValuePair<string, string>> kvs = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < single.Count; i++)
                    {
                        kvs.Add(new KeyValuePair<string, string>(single[i], multi[i]));
                    }
                    
                    if (kvs.FindAll(p => p.Key == p.Value).Count == multi.Count)
                    {
                        return info.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
            }
            return "";
        }

        public override void Draw()
        {
            if (SheathWire == null || SheathWire.Count == 0)
            {
                // An empty group is an error here; BrarenixSheathCards catches it and shows a
                // message box.
                throw(new System.Exception("护套线组内没有一根电线"));
           
            }
            StringPair sp = _get_wire_info();
            sp.Add("构成号", _get_construct());
            if (tilesContent != null && tilesContent.Count != 0)
            {
                sp = sp + tilesContent;
            }
            string f1 = _get_fork_length_1();
            sp.Add("外被剥皮1", f1);
            sp.Add("外被剥皮1P", f1);
            string f2 = _get_fork_length_2();
            sp.Add("外被剥皮2", f2);
            sp.Add("外被剥皮2P", f2);
            sp.Add("外被颜色", _get_sheath_color());
            sp.Add("裁线长度", _get_sheath_wire_length());
            sp = sp + _get_all_prefix();
            sp = sp + _get_all_prefix2();

            sp.Add("块名", "护套线工艺卡");
            sp.Add("插入点X", "0.0");
            sp.Add("插入点Y", "0.0");

            entitys.Add(AttribBlock.InsertBlock(sp, insertPoint));



        }


        
    }
}
