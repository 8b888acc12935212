/*
 * Builds one sheath-wire process card as a single attribute block. Per-wire columns are gathered
 * for every wire in the group, and terminal-like fields are replaced by codes found in the
 * drawing's terminal data. Headers are renamed with each wire's position so that all wires fit
 * into one set of attributes. The group's combined construct number comes from comparing the
 * wires' own construct numbers with each twisted/sheath construct entry. Card-level values are
 * added last, and the block is inserted at insertPoint.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aspose.Cells;
using Fenbevia;

namespace Wire
{
    public class SeldanorSheathCard : SheathCard
    {
        // 多束绞线构成  key值为成员key  value值为成员构成号
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        public SeldanorSheathCard()
        {
            // The column order is fixed because _get_wire_info reads fields by index, e.g. 4 is
            // 端子1 and 13 is 预装2.
            this.wireInfo = new string[]{ "构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内刀高度1", "内刀高度2", "端子2", "剥皮2",
                                            "防水栓1", "防水栓2", "预装1", "预装2", "辅助1", "辅助2" } .ToList();//导出线信息
        }

        private string _get_construct()
        {
            // A wire without 构成号 contributes an empty string, so it still counts toward the size
            // match.
            List<string> SingleWireList = SheathWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            SingleWireList.Sort();
            if (this.spinConstruct == null)
            {
                this.spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (List<KeyValuePair<string, string>> oneConstruct in this.spinConstruct)
            {
                List<string> lineConstruct = oneConstruct.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                lineConstruct.Sort();
                // An entry matches only when both sorted lists have the same length and are equal
                // item by item, e.g. wires {B, A} match an entry listing A and B but not one
                // listing A, B and C.
                if (SingleWireList.Count == lineConstruct.Count)
                { 
                    //验证成员是否一致
                    List<KeyValuePair<string,string>> verifyList = new List<KeyValuePair<string,string>>();
                    for (int i = 0; i < SingleWireList.Count; i++)
                    {
                        verifyList.Add(new KeyValuePair<string, string>( SingleWireList[i], lineConstruct[i]));
                    }
                    if (verifyList.FindAll(p => p.Key == p.Value).Count == lineConstruct.Count)
                    {
                        // If the matching entry has no 绞线、护套线构成号 pair, Find returns a default pair
                        // and the value is null.
                        string spinConStr = oneConstruct.Find(p=>p.Key == "绞线、护套线构成号" ).Value;
                        return spinConStr;
                    }
                    
                }
            }
            // Reached when no entry matched or spinConstruct was empty.
            return "";
        }

        protected override StringPair _get_wire_info()
        {
            StringPair SheathWireData = new StringPair();
            int i = 0; //记录处理第几组线
            foreach (StringPair wire in base.SheathWire)
            {
                // The values come back in wireInfo order, and the fixed indexes below depend on
                // that order.
                List<string> SingleWireInfo = wire ^ this.wireInfo;
                StringPair buf = new StringPair();
                buf += new StringPair(this.wireInfo, SingleWireInfo);

                string t = "";
                // Indexes 4, 8, 10, 11, 12 and 13 are 端子1, 端子2, 防水栓1, 防水栓2, 预装1 and 预装2; each
                // non-empty one is replaced by the drawing code found under type 端子.
                if (SingleWireInfo[4] != "") //查找端子1
                { t = ""; t = _get_dwgterminalcode("端子", SingleWireInfo[4]); SingleWireInfo[4] = t; }
                if (SingleWireInfo[8] != "") //查找端子2
                { t = ""; t = _get_dwgterminalcode("端子", SingleWireInfo[8]); SingleWireInfo[8] = t; }
                if (SingleWireInfo[10] != "") //查找防水栓1
                { t = ""; t = _get_dwgterminalcode("端子", SingleWireInfo[10]); SingleWireInfo[10] = t; }
                if (SingleWireInfo[11] != "") //查找防水栓2
                { t = ""; t = _get_dwgterminalcode("端子", SingleWireInfo[11]); SingleWireInfo[11] = t; }
                if (SingleWireInfo[12] != "") //查找预装1
                { t = ""; t = _get_dwgterminalcode("端子", SingleWireInfo[12]); SingleWireInfo[12] = t; }
                if (SingleWireInfo[13] != "") //查找预装2
                { t = ""; t = _get_dwgterminalcode("端子", SingleWireInfo[13]); SingleWireInfo[13] = t; }
                // The counter is raised before renaming, so the first wire is numbered 1.
                i++;

                // Names ending in 1 or 2 get the wire number plus A or B, and other names get just
                // the number; for wire 2, 端子1 becomes 端子2A, 剥皮2 becomes 剥皮2B and 颜色 becomes 颜色2.
                List<string> inforendtag = this.wireInfo.Select(p => { return p.Substring(p.Length - 1, 1) == "1" ? p.Substring(0, p.Length - 1) + i + "A" : p.Substring(p.Length - 1, 1) == "2" ? p.Substring(0, p.Length - 1) + i + "B" : p + i; }).ToList(); //重命名头，使相同信息的表头可共用
                SheathWireData += new StringPair(inforendtag, SingleWireInfo);
            }
            return SheathWireData;
        }

        public override void Draw()
        {
            if (this.SheathWire == null || this.SheathWire.Count == 0)
            {
                throw (new Exception("护套线组内没有一根电线"));
            }
            StringPair c = this._get_wire_info();

            // Every per-wire key carries a number, so the card-level 构成号 and 裁线长度 keys do not
            // clash with them.
            c.Add("构成号", this._get_construct()); ;
            if (this.tilesContent != null && this.tilesContent.Count != 0) { c += this.tilesContent; }
            string footer1 = _get_fork_length_1();
            c.Add("外被剥皮1", footer1);
            string footer2 = _get_fork_length_2();
            c.Add("外被剥皮2", footer2);
            c.Add("外被颜色", _get_fork_infor("外被颜色"));
            c.Add("裁线长度", _get_sheath_wire_length());

            c.Add("块名", "护套线工艺卡"); 
            
            // The insert-point attributes are set to 0.0, while the block itself is placed at
            // insertPoint.
            c.Add("插入点X", "0.0");
            c.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(c, this.insertPoint));
        }
    }
}
