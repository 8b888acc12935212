/*
 * Builds one twisted-wire group card from the wires in spinWire and inserts it twice. The first
 * copy uses a block chosen by wire count, or by blockName when that is set, offset by (95, -42).
 * The second copy uses a fixed card block at the insert point itself. _get_wire_info flattens
 * every wire's fields into numbered keys, and Draw adds group-level values such as the matched
 * construct number and the &-joined 构成号, 线种 and 线号 of all wires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class BrabetorSpinCard:SpinCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        /// <summary>
        /// Joins every wire's 构成号 with &amp;, in spinWire order; for example, A, B, C gives
        /// A&amp;B&amp;C. Aggregate throws on an empty list, which Draw rules out before calling.
        /// </summary>
        private string _get_total_construct()
        {
            var consts = this.spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            var oConst = consts.Aggregate((n, p) => n = n + "&" + p);
            return oConst;
        }
        private string _get_total_wiretype()
        {
            var consts = this.spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "").ToList();
            var oConst = consts.Aggregate((n, p) => n = n + "&" + p);
            return oConst;
        }
        private string _get_total_wirecode()
        {
            var consts = this.spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            var oConst = consts.Aggregate((n, p) => n = n + "&" + p);
            return oConst;
        }
        /// <summary>
        /// Replaces wireInfo on every call, so a list set by the caller beforehand is not used
        /// here. Unsuffixed 线号, 线径 and 裁线长度 are copied into the wire's own dictionary under both
        /// the 1 and 2 keys, and the guard keeps a repeat call from adding them twice.
        /// </summary>
        protected override Fenbevia.StringPair _get_wire_info()
        {
            this.wireInfo = new List<string> { "线号1", "线径1", "裁线长度1", "端子1", "线号2", "线径2", "裁线长度2", "端子2", "构成号", "颜色" };

            Fenbevia.StringPair res = new Fenbevia.StringPair();
            int i = 0;
            foreach (Fenbevia.StringPair w in spinWire)
            {
                i++;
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
                var values = w ^ this.wireInfo;
                // Renames keys per wire with the 1-based counter i: a trailing 1 becomes i
                // followed by A, a trailing 2 becomes i followed by B, and any other key gets i
                // appended. For the second wire, 端子1 becomes 端子2A, 线径2 becomes 线径2B and 颜色 becomes
                // 颜色2.
                List<string> keys = this.wireInfo.Select(p =>
                {
                    if (p.Substring(p.Length - 1, 1) == "1")
                    {
                        return p.Substring(0, p.Length - 1) + i + "A";
                    }
                    else if (p.Substring(p.Length - 1, 1) == "2")
                    {
                        return p.Substring(0, p.Length - 1) + i + "B";
                    }
                    else
                    {
                        return p + i;
                    }
                }).ToList();
                res += new Fenbevia.StringPair(keys, values);

            }
            
            return res;
        }
        /// <summary>
        /// Uses the same matching as the sheath card, but spinConstruct is not defaulted here, so
        /// it must be set before Draw runs.
        /// </summary>
        private string _get_construct()
        {
            var wireCon=this.spinWire.Select(p=>p.Keys.Contains("构成号")?p["构成号"]:"").ToList();
            wireCon.Sort();
            foreach (List<KeyValuePair<string, string>> sp in this.spinConstruct)
            {
                var spinCon= sp.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                spinCon.Sort();
                if (wireCon.Count == spinCon.Count)
                {
                    List<KeyValuePair<string, string>> temp = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < wireCon.Count; i++)
                    {
                        temp.Add(new KeyValuePair<string, string>(wireCon[i], spinCon[i]));
                    }
                    if (temp.FindAll(p => p.Key == p.Value).Count == spinCon.Count)
                    {
                        return sp.Find(p => p.Key == "绞线、护套线构成号").Value;
                    }
                }
                
            }
            return "";
        }
        public override void Draw()
        {
            if (this.spinWire == null || this.spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            var wireInfo = this._get_wire_info();
            wireInfo.Add("构成号", this._get_construct());
            wireInfo.Add("单支构成号", this._get_total_construct());
            wireInfo.Add("线种", this._get_total_wiretype());
            wireInfo.Add("线号", this._get_total_wirecode());
            wireInfo.Add("开叉长度1", this._get_fork_length_1());
            wireInfo.Add("开叉长度2", this._get_fork_length_2());
            wireInfo.Add("绞后长度", this._get_spin_length());
            wireInfo.Add("绞距", this._get_spin_interval());
            // Two or fewer wires, exactly three, and four or more each select a different card
            // block.
            if (spinWire.Count <= 2)
            {
                wireInfo.Add("块名", "山东时风绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                wireInfo.Add("块名", "山东时风绞线工艺卡3");
            }
            else
            {
                wireInfo.Add("块名", "山东时风绞线工艺卡4");
            }
            wireInfo.Add("插入点X", "0.0");
            wireInfo.Add("插入点Y", "0.0");
            if (tilesContent != null)
            {
                wireInfo += tilesContent;
            }
            // A non-empty blockName overrides the count-based choice, but only for the offset
            // block.
            if (this.blockName != null && this.blockName != "")
            {
                wireInfo.Remove("块名");
                wireInfo["块名"] = this.blockName;
            }

            entitys.Add(Fenbevia.AttribBlock.InsertBlock(wireInfo, insertPoint + new Autodesk.AutoCAD.Geometry.Vector3d(95, -42, 0)));
            // The second insertion reuses all the attributes, with the block name switched to the
            // fixed card block.
            wireInfo.Remove("块名");
            wireInfo["块名"] = "山东时风绞线卡片";
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(wireInfo, insertPoint));
        }
    }
}
