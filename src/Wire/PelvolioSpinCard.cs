/*
 * Builds one twisted-wire process card for a group of wires and inserts it as an attribute block.
 * Draw starts from the wire table values produced by _get_wire_info and adds title-block values, a
 * construct code matched from spinConstruct, twist direction and length, fork/ground fixing part
 * numbers, a tape flag and the current date and time. It then picks one of three block layouts by
 * the number of wires. spinWire must be non-empty; PelvolioSpinCards sets it, together with the
 * title values and analysis rows, before calling Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class PelvolioSpinCard : SpinCard
    {
        public PelvolioSpinCard() : base()
        {
            // Column keys read from each wire's row for the card table. The cut and post-twist
            // length and tolerance entries are filled on each wire row by PelvolioSpinCards before
            // the card is drawn.
            this.wireInfo = new string[] { "线号",
                                           "线种", 
                                           "线径", 
                                           "颜色", 
                                           "位置1", 
                                           "端子1", 
                                           "位置2", 
                                           "端子2", 
                                           "裁切线长(MM)/单位用量", 
                                           "裁切正公差", 
                                           "裁切负公差", 
                                           "绞后长度", 
                                           "绞后正公差", 
                                           "绞后负公差"
                                         }.ToList();
        }

        public StringTable wireConstruct { set; get; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { set; get; }

        /// <summary>
        /// Uses the same multiset match as the sheathed-wire card. The sorted 构成号 values of
        /// spinWire must equal, position by position, the sorted 电线构成号 values of one entry, whose
        /// 绞线、护套线构成号 is returned; otherwise an empty string is returned.
        /// </summary>
        private string _get_total_construct()
        {
            var wireCode = this.spinWire.Select(p => { return p.Keys.Contains("构成号") ? p["构成号"] : ""; }).ToList();
            wireCode.Sort();
            if (this.spinConstruct == null)
            {
                this.spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (var con in this.spinConstruct)
            {
                var spinCodes = con.FindAll(p => { return p.Key == "电线构成号"; }).Select(p => { return p.Value; }).ToList();
                spinCodes.Sort();
                int index = 0;
                if (wireCode.Count() == spinCodes.Count())
                {
                    for (int i = 0; i < wireCode.Count(); ++i)
                    {
                        if (wireCode[i] == spinCodes[i])
                        {
                            ++index;
                        }
                    }
                    if (index == spinCodes.Count)
                    {
                        return con.Find(p=>{return p.Key == "绞线、护套线构成号";}).Value;
                    }
                }
            }
            return "";
        }
        
        public override void Draw()
        {
            if (this.spinWire == null ||this.spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }
            StringPair info = _get_wire_info();
            if (this.tilesContent != null)
            {
                info += this.tilesContent;
            }

            info.Add("构成号", _get_total_construct());

            info.Add("绞线方向", _get_xxfx_spin_infor_str("绞线方向"));
            info.Add("绞后长度P", _get_xxfx_spin_infor_str("绞后长度"));
            string leftAuxiliary = _get_xxfx_spin_infor_str("左分叉固定/地线固定料号");
            string rightAuxiliary = _get_xxfx_spin_infor_str("右分叉固定/地线固定料号");

            info.Add("左分叉固定/地线固定料号", leftAuxiliary);
            info.Add("右分叉固定/地线固定料号", rightAuxiliary);

            // The tape flag is √ when 父级辅助1 contains 胶布 or 胶带, and 父级辅助2 is examined only when
            // 父级辅助1 is null or empty. For example, an empty 父级辅助1 with 父级辅助2 = 胶带 gives √, while
            // any non-empty 父级辅助1 without those words leaves the flag empty whatever 父级辅助2 holds.
            string isTape = "";
            string fu1 = _get_fork_infor("父级辅助1");
            string fu2 = _get_fork_infor("父级辅助2");
            if (string.IsNullOrEmpty(fu1) == false)
            {
                if (fu1.IndexOf("胶布") != -1 || fu1.IndexOf("胶带") != -1)
                {
                    isTape = "√";
                }
            }
            else if (string.IsNullOrEmpty(fu2) == false)
            {
                if (fu2.IndexOf("胶布") != -1 || fu2.IndexOf("胶带") != -1)
                {
                    isTape = "√";
                }
            }
            info.Add("包胶布", isTape);

            // Dates are removed and re-added so they show when this card is drawn, overriding any
            // value that came in with the title content.
            if (info.Keys.Contains("制作日期"))
            {
                info.Remove("制作日期");
            }
            info.Add("制作日期", System.DateTime.Now.ToString("yyyy-MM-dd"));
            if (info.Keys.Contains("打印日期"))
            {
                info.Remove("打印日期");
            }
            info.Add("打印日期", System.DateTime.Now.ToString("yyyy-MM-dd"));
            if (info.Keys.Contains("打印时间"))
            {
                info.Remove("打印时间");
            }
            info.Add("打印时间", System.DateTime.Now.ToString("HH:mm:ss"));
            // The block layout follows group size: one or two wires use 绞线工艺卡2, three use 绞线工艺卡3,
            // and four or more use 绞线工艺卡4.
            if (this.spinWire.Count <= 2)
            {
                info.Add("块名", "绞线工艺卡2");
            }
            else if (this.spinWire.Count == 3)
            {
                info.Add("块名", "绞线工艺卡3");
            }
            else
            {
                info.Add("块名", "绞线工艺卡4");
            }
            info.Add("插入点X", "0.0");
            info.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(info, this.insertPoint));
        }
    }
}
