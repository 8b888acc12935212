/*
 * Builds the attribute-block content for one sheath-wire process card and inserts it at
 * insertPoint. Draw takes the wire rows from the base class and adds a construct number. That
 * number comes from matching the group's 构成号 values against spinConstruct. It then layers fork,
 * colour, length, prefix and title-block values and names the block "护套线工艺卡", keeping the inserted
 * entity in entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class RaldazoSheathCard : SheathCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct
        { get; set; }

        /// <summary>
        /// The constructor replaces wireInfo with the column list for the card's wire table, in the
        /// order listed here.
        /// </summary>
        public RaldazoSheathCard() : base() {
            wireInfo = (new string[]{"构成号","线号","颜色","裁线长度","端子1","剥皮1","内力高度1","外刀高度1","内刀宽度1",
            "外刀宽度1","内刀高度2","外刀高度2","内刀宽度2","外刀宽度2","端子2","剥皮2"}
            ).ToList();
        }

        // Yzht绞线计算构成号
        private string _get_construct()
        {
            // Rows without a 构成号 key contribute "", so they still count toward the group size
            // compared below.
            List<string> strings = (
                from p in SheathWire
                select p.Keys.Contains("构成号") ? p["构成号"] : ""
                ).ToList();
            strings.Sort();
            // A null table is treated as empty, so no entry matches and the method returns "".
            if (spinConstruct == null)
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            foreach (var c in spinConstruct)
            {
                List<string> eleCons = (
                    from p in c.FindAll(p => p.Key == "电线构成号")
                    select p.Value
                    ).ToList();
                eleCons.Sort();
                if (strings.Count == eleCons.Count)
                {
                    List<KeyValuePair<string, string>> temp = new List<KeyValuePair<string,string>>();
                    // Both lists are sorted, so pairing by index compares them as multisets: group
                    // {B, A} and entry values {A, B} both become [A, B] and match, while {A, A}
                    // against {A, B} does not.
                    for (int i = 0; i < strings.Count; i++)
                    {
                        temp.Add(new KeyValuePair<string, string>(strings[i], eleCons[i]));
                    }
                    if (temp.FindAll(p => p.Key == p.Value).Count == eleCons.Count)
                        return c.Find(p => p.Key == "绞线、护套线构成号").Value;
                }
            }
            return "";
        }

        // 绘制护套线工艺卡
        public override void Draw()
        {
            // 如果什么都不做的话，肯定是有问题的
            if (SheathWire == null || SheathWire.Count == 0)
            {
                // An empty or missing group throws instead of drawing a blank card.
                throw new System.Exception("护套线组内没有一根电线");
            }
            else
            {
                // 绘制工艺卡
                StringPair content = _get_wire_info();
                content.Add("构成号", _get_construct());
                // 如果有续编信息，加上续编信息
                if (tilesContent != null && tilesContent.Count != 0)
                {
                    content += this.tilesContent;
                }
                // 本质上开叉的长度是假的
                if (_get_fork_length_1() != "")
                {
                    // Each fork length is stored under two keys, the plain name and a "P"-suffixed
                    // copy, both with the same value.
                    content.Add("外被剥皮1", _get_fork_length_1());
                    content.Add("外被剥皮1P", _get_fork_length_1());
                }
                if (_get_fork_length_2() != "")
                {
                    content.Add("外被剥皮2", _get_fork_length_2());
                    content.Add("外被剥皮2P", _get_fork_length_2());
                }
                // 外被颜色和总长的标注都是一致的
                content.Add("外被颜色", _get_sheath_color());
                if (_get_sheath_wire_length() != "")
                    content.Add("长度", _get_sheath_wire_length());
                content += _get_all_prefix();
                // 绘制工艺卡
                content.Add("块名", "护套线工艺卡");
                // The insert point inside content is fixed at the origin; the actual placement
                // comes from insertPoint passed to InsertBlock.
                content.Add("插入点X", "0.0");
                content.Add("插入点Y", "0.0");
                if (this.tilesContent != null)
                {
                    content += this.tilesContent;
                }

                this.entitys.Add(
                    AttribBlock.InsertBlock(content, this.insertPoint));
            }
        }
    }
}
