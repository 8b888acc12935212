/*
 * Builds one twisted-wire process card from the wires in spinWire. Draw flattens every wire's
 * attributes into one StringPair keyed by wire index, replaces terminal codes with supplier codes
 * found in dwgterminalData, and adds the joined wire types and wire numbers plus fork,
 * twist-length and pitch values. It then picks a card block by wire count, inserts it below and
 * right of insertPoint, and adds two hidden corner lines. All inserted ids go into entitys, which
 * QuadafenSpinCards.Pack later lays out on pages.
 */
using Fenbevia;
using Wire;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using AppException = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Linq;

namespace Wire
{
    public class QuadafenSpinCard : SpinCard
    {
        public WireColor colorDict { get; set; }
        /// <summary>
        /// Joins this key's value from every wire with "&amp;", using an empty string where a wire
        /// lacks the key, so wires holding A and B give "A&amp;B" and a missing second value gives
        /// "A&amp;". Aggregate throws on an empty list, so spinWire needs at least one row; Draw
        /// checks this before any join runs.
        /// </summary>
        string _get_total_construct()
        {
            var layers = this.spinWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            return layers.Aggregate((n, p) => n = n + "&" + p);
        }
        //线种
        string _get_total_wiretype()
        {
            // Same join as above over 线种; Draw stores the result as the card's 线种 attribute.
            var layers = this.spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "").ToList();
            return layers.Aggregate((n, p) => n = n + "&" + p);
        }
        //线号
        string _get_total_wirecode()
        {
            // Same join over 线号; the result becomes the card's combined 线号 attribute.
            var layers = this.spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            return layers.Aggregate((n, p) => n = n + "&" + p);
        }
        /// <summary>
        /// Produces one flat StringPair for the whole group, with every wireInfo key renamed per
        /// wire so the wires' values cannot collide in the card block's attributes.
        /// </summary>
        protected override StringPair _get_wire_info()
        {
            StringPair spin1 = new StringPair(); ;
            this.wireInfo = (new[] { "线号1", "线径1", "裁线长度1", "端子1",
            	                     "线号2", "线径2", "裁线长度2", "端子2",
                                     "构成号", "颜色"}).ToList();


            spin1 = new StringPair();
            // i is incremented before the keys are renamed, so the first wire's keys carry index
            // 1.
            int i = 0;
            foreach (StringPair p in this.spinWire)
            {
                i++;
                // A row holding only the plain key gets its value copied to both end keys, so one
                // 线号 fills both ends. This changes the rows in spinWire in place. If either
                // suffixed key is already present, nothing is copied.
                if (p.Keys.Contains("线号") && !p.Keys.Contains("线号1") && !p.Keys.Contains("线号2"))
                {
                    p.Add("线号1", p["线号"]);
                    p.Add("线号2", p["线号"]);
                }
                if (p.Keys.Contains("线径") && !p.Keys.Contains("线径1") && !p.Keys.Contains("线径2"))
                {
                    p.Add("线径1", p["线径"]);
                    p.Add("线径2", p["线径"]);
                }
                if (p.Keys.Contains("裁线长度") && !p.Keys.Contains("裁线长度1") && !p.Keys.Contains("裁线长度2"))
                {
                    p.Add("裁线长度1", p["裁线长度"]);
                    p.Add("裁线长度2", p["裁线长度"]);
                }
                //只保留所需内容
                var keepKey = (p ^ this.wireInfo).ToList();
                // Renames each wireInfo key for wire i: a trailing 1 becomes iA, a trailing 2
                // becomes iB, and other keys get i appended. For the third wire, 线号1 gives 线号3A,
                // 端子2 gives 端子3B and 构成号 gives 构成号3.
                var mapfun = wireInfo.Select(key => {
                    if (key.Substring(key.Length - 1, 1) == "1")
                    {
                        return key.Substring(0, key.Length-1) + i.ToString() + "A";
                    }
                    else if (key.Substring(key.Length - 1, 1) == "2")
                    {
                        return key.Substring(0, key.Length - 1) + i.ToString() + "B";
                    }
                    else
                    {
                        return key + i.ToString();
                    }
                }).ToList();
                // The renamed keys are paired in order with keepKey, the values the row yields for
                // wireInfo, and merged into the running result.
                spin1 += new StringPair(mapfun, keepKey);
            }
            return spin1;
        }

        public QuadafenSpinCard()
        {
            this.dwgterminalData = new StringTable();
        }
        public override void Draw()
        {
            // An empty group is rejected here, before the "&" joins below can run on an empty
            // list.
            if (this.spinWire == null || this.spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }

            var spin1 = this._get_wire_info();
            var dBuffer = new StringPair();
            var spinCards1 = spin1
                .Select(p=>p)
                .ToList();
            // Keeps only the terminal entries (端子iA, 端子iB), the only values looked up in the
            // terminal table.
            spinCards1.RemoveAll(p => p.Key.Substring(0, 2) != "端子");
            dBuffer = new StringPair(spinCards1.Select(p => p.Key), spinCards1.Select(p => p.Value));

            var spin1Bak = dBuffer.ToList();
            // The loop runs over a separate list, so removing and re-adding entries in spin1
            // cannot disturb it.
            foreach (KeyValuePair<string, string> eachKp in spin1Bak)
            {
                var p = eachKp.Value;
                if (!string.IsNullOrEmpty(p))
                {
                    // Looks up the terminal-table rows whose 编码 equals the terminal code. Only the
                    // first matching row is used.
                    var tableSelect = this.dwgterminalData ^ new StringPair(new[] { "编码" }, new[] { p });
                    if (tableSelect.Count() > 0)
                    {
                        var line = tableSelect[0];
                        // A found row with an empty 供方编码 leaves the original code in place. A code
                        // with no row at all is blanked in the else branch. Empty codes are
                        // skipped entirely.
                        if (line["供方编码"] != "")
                        {
                            spin1.Remove(eachKp.Key);
                            spin1.Add(eachKp.Key, line["供方编码"]);
                        }
                    }
                    else
                    {
                        spin1.Remove(eachKp.Key);
                        spin1.Add(eachKp.Key, "");
                    }
                }
            }
            spin1.Add("线种", this._get_total_wiretype());
            spin1.Add("线号", this._get_total_wirecode());
            spin1.Add("开叉长度1", this._get_fork_length_1());
            spin1.Add("开叉长度2", this._get_fork_length_2());
            spin1.Add("绞后长度", this._get_spin_length());
            spin1.Add("绞距", this._get_spin_interval());

            // Chooses the card layout by wire count: one or two wires use 绞线工艺卡2, three use
            // 绞线工艺卡3, and four or more use 绞线工艺卡4.
            if (this.spinWire.Count <= 2)
            {
                spin1.Add("块名", "绞线工艺卡2");
                
            }
            else if (this.spinWire.Count == 3){
                spin1.Add("块名", "绞线工艺卡3");
            }
            else
            {
                spin1.Add("块名", "绞线工艺卡4");
            }

            //插入点
            spin1.Add("插入点X", "0.0");
            spin1.Add("插入点Y", "0.0");
            if (this.tilesContent != null)
            {
                spin1 += tilesContent;
            }
            // Runs after tilesContent is merged, so a non-empty blockName replaces whatever 块名 the
            // steps above left.
            if (this.blockName != null && this.blockName != "")
            {
                spin1.Remove("块名");
                spin1["块名"] = this.blockName;
            }
            //插入块
            var point = this.insertPoint + new Vector3d(75, -42, 0);
            this.entitys.Add(AttribBlock.InsertBlock(spin1, point));

            var sSkitch = new CadSimpleSkitch();
            // a1 and a2 are opposite corners of a 170 by 56 rectangle centred on the block point.
            // Each gets a 0.01-long line, so entitys also holds entities at those corners.
            var a1 = point + new Vector3d(-85, -28, 0);
            var a2 = point + new Vector3d(85, 28, 0);
            var a1a = point + new Vector3d(-85.01, -28, 0);
            var a2a = point + new Vector3d(85.01, 28, 0);
            this.entitys.Add(sSkitch.DrawLine(a1, a1a));
            this.entitys.Add(sSkitch.DrawLine(a2, a2a));
            // The lines are committed before a second sketch hides them. The last two entries of
            // entitys are these two lines, because they were just added.
            sSkitch.Commit();
            sSkitch = new CadSimpleSkitch();
            sSkitch.Hide(this.entitys[this.entitys.Count - 1]);
            sSkitch.Hide(this.entitys[this.entitys.Count - 2]);
            sSkitch.Commit();
        }


    }
}
