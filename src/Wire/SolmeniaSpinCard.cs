/*
 * Draws one twisted-wire process card. Draw needs a non-empty spinWire group and builds numbered
 * per-wire attributes in _get_wire_info. It adds the twisted length and, when not empty, the
 * pitch, picks one of three block names by wire count, merges in the title attributes and inserts
 * the block at insertPoint. The _get_total_ helpers join one column across the group with "&".
 * _get_construct looks up the group's construct number in spinConstruct by the same matching rule
 * as the sheath card.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;


namespace Wire
{
    public class SolmeniaSpinCard:SpinCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        private string _get_total_construct()
        {
            List<string> allStrings = spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            // Aggregate without a seed throws on an empty group. A wire missing the column
            // contributes an empty segment, so values A, none and C give "A&&C".
            return allStrings.Aggregate((n, p) => n = n + "&" + p);
        }

        private string _get_total_wiretype()
        {
            List<string> allStrings = spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "").ToList();
            return allStrings.Aggregate((n, p) => n = n + "&" + p);
        }

        private string _get_total_wirecode()
        {
            List<string> allStrings = spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            return allStrings.Aggregate((n, p) => n = n + "&" + p);
        }


        protected override StringPair _get_wire_info()
        {
            //对于4芯以内的绞线
            wireInfo = new List<string> { "颜色", "线号1", "线径1", "裁线长度1", "单支构成号1", "端子1", "剥皮1", "线号2", "线径2", "裁线长度2", "端子2", "剥皮2", "单支构成号2"};

            // answer accumulates the renamed attributes of every wire. i is the 1-based wire index
            // used in the key names.
            StringPair answer = new StringPair();
            int i = 0;
            foreach (StringPair p in spinWire)
            {
                i++;
                StringPair a = p;

                //处理线号
                if (a.Keys.Contains("线号") && !a.Keys.Contains("线号1") && !a.Keys.Contains("线号2"))
                {
                    a.Add("线号1", a["线号"]);
                    a.Add("线号2", a["线号"]);
                }

                //处理线径
                if (a.Keys.Contains("线径") && !a.Keys.Contains("线径1") && !a.Keys.Contains("线径2"))
                {
                    a.Add("线径1", a["线径"]);
                    a.Add("线径2", a["线径"]);
                }

                //处理裁线长度
                if (a.Keys.Contains("裁线长度") && !a.Keys.Contains("裁线长度1") && !a.Keys.Contains("裁线长度2"))
                {
                    a.Add("裁线长度1", a["裁线长度"]);
                    a.Add("裁线长度2", a["裁线长度"]);
                }

                //处理构成号
                if (a.Keys.Contains("构成号") && !a.Keys.Contains("构成号1") && !a.Keys.Contains("构成号2"))
                {
                    // 构成号 is copied under the 单支构成号 names that wireInfo lists.
                    a.Add("单支构成号1", a["构成号"]);
                    a.Add("单支构成号2", a["构成号"]);
                }

                //去掉无关属性字段
                List<string> pp = a ^ wireInfo;
                //key类型处理
                List<string> shardKeys = wireInfo.Select((key) => { return (key.Substring(key.Length - 1, 1)=="1")?key.Substring(0, key.Length -1) + i.ToString() + "A": (key.Substring(key.Length - 1, 1) == "2")? key.Substring(0, key.Length - 1) + i.ToString() + "B": key + i.ToString(); }).ToList();

                //合并后续数据
                answer += new StringPair(shardKeys, pp);
            }
            return answer;
        }

        private string _get_construct()
        {
            //获取绞线单支线的数量与构成号
            List<string>  allConstruct =  spinWire.Select(p => p.Keys.Contains("构成号")? p["构成号"]:"").ToList();
            // Sorting both lists makes the comparison independent of wire order.
            allConstruct.Sort();

            //找到绞线组下单支线构成号个数 与 绞线构成号个数相同 且 构成号相同的绞线构成号
            foreach (List<KeyValuePair<string, string>> s in spinConstruct)
            {
                List<string> oneGroupConstruct = s.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                oneGroupConstruct.Sort();
                if (allConstruct.Count == oneGroupConstruct.Count)
                {
                    List<KeyValuePair<string, string>> tmplist= new List<KeyValuePair<string,string>>();
                    for (int i = 0; i < allConstruct.Count; i++)
                    { 
                        tmplist.Add(new KeyValuePair<string,string>(allConstruct[i],oneGroupConstruct[i]));
                    }
                    if (tmplist.FindAll(p => p.Key == p.Value).Count == oneGroupConstruct.Count)
                    { 
                        string answer = s.Find(p => p.Key == "绞线、护套线构成号").Value;
                        return answer;
                    }
                }
            }
            return "";
        }

        public override void Draw()
        {
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }
            //1. process the inserted attributes
            StringPair pairs = _get_wire_info();

            pairs.Add("绞后长度", _get_spin_length());
            string pitch = _get_spin_interval();
            // An empty pitch is left out of the attributes entirely.
            if(pitch != "")
            { pairs.Add("绞距", pitch); }
            // One or two wires use 绞线工艺卡2, three use 绞线工艺卡3, and four or more use 绞线工艺卡4.
            if (spinWire.Count <= 2)
            {
                pairs.Add("块名","绞线工艺卡2");
            }
            else if(spinWire.Count == 3)
            {
                pairs.Add("块名", "绞线工艺卡3");
            }
            else
            {
                pairs.Add("块名", "绞线工艺卡4");
            }

            // The title attributes are merged after the wire attributes and block name.
            if (tilesContent != null)
            {
                pairs += tilesContent;
            }

            pairs.Add("插入点X", "0.0");
            pairs.Add("插入点Y", "0.0");
            entitys.Add(AttribBlock.InsertBlock(pairs, insertPoint));
        }

    }
}
