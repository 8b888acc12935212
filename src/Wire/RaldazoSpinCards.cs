/*
 * Draws twisted-wire process cards, one per wire group. RaldazoSpinCards.Draw first copies each
 * wire's 构成号 from wireConstruct into wireContent. It then groups the wires through SpinSheathWire
 * using the "jx"/"JX" prefixes and creates a RaldazoSpinCard per group. The cards are stacked 100
 * units apart downward and numbered through the shared tilesContent. Each card picks a construct
 * number by matching its wires' 构成号 values against spinConstruct, and a block name by wire count.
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
    public class RaldazoSpinCard : SpinCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct
        { get; set; }

        public RaldazoSpinCard() :
            base()
        {
            // Default column list; RaldazoSpinCards.Draw overwrites it with a list that adds 线径
            // and reorders the blade columns.
            wireInfo = (new string[]{"构成号","线号","颜色","裁线长度","端子1","剥皮1","内力高度1","外刀高度1","内刀宽度1",
            "外刀宽度1","内刀高度2","外刀高度2","内刀宽度2","外刀宽度2","端子2","剥皮2"}
            ).ToList();
        }

        // Yzht绞线计算构成号
        private string _get_construct()
        {
            List<string> strings = (
                from p in spinWire
                select p.Keys.Contains("构成号") ? p["构成号"] : ""
                ).ToList();
            strings.Sort();
            // Unlike the sheath card, a null spinConstruct is not replaced here, so foreach would
            // throw; RaldazoSpinCards.Draw assigns it before each card draws.
            foreach (var c in spinConstruct)
            {
                List<string> eleCons = (
                    from p in c.FindAll(p => p.Key == "电线构成号")
                    select p.Value
                    ).ToList();
                eleCons.Sort();
                if (strings.Count == eleCons.Count)
                {
                    // The sorted lists are given to StringPair as keys and values. The entry
                    // matches when every resulting pair has equal key and value, e.g. group [A, B]
                    // against entry [A, B].
                    if ((new StringPair(strings, eleCons)).ToList().FindAll( p => p.Key == p.Value).Count == eleCons.Count)
                        return c.Find(p => p.Key == "绞线、护套线构成号").Value;
                }
            }
            return "";
        }

        // 绘制绞线工艺卡
        public override void Draw()
        {
            // 如果什么都不做的话，肯定是有问题的
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }
            else
            {
                // 绘制工艺卡
                StringPair content = _get_wire_info();
                content.Add("构成号", _get_construct());
                if (_get_fork_length_1() != (""))
                    content.Add("开叉长度1", _get_fork_length_1());
                if (_get_fork_length_2() != (""))
                    content.Add("开叉长度2", _get_fork_length_2());
                if (_get_spin_length() != (""))
                    content.Add("绞后长度", _get_spin_length());
                if (_get_spin_interval() != (""))
                    content.Add("绞距", _get_spin_interval());
                // Groups of one, two, or four or more wires use the "绞线工艺卡2" block; only exactly
                // three wires use "绞线工艺卡3".
                if (spinWire.Count <= 2)
                    content.Add("块名", "绞线工艺卡2");
                else if (spinWire.Count == 3)
                    content.Add("块名", "绞线工艺卡3");
                else
                    content.Add("块名", "绞线工艺卡2");
                content.Add("插入点X", "0.0");
                content.Add("插入点Y", "0.0");
                // Title-block values are merged last, including the 页码 the caller set for this
                // card.
                if (this.tilesContent != null)
                {
                    content += this.tilesContent;
                }
                this.entitys.Add(
                    AttribBlock.InsertBlock(content, this.insertPoint));
            }
        }
    }

    public class RaldazoSpinCards : SpinCards
    {
        public StringTable wireConstruct
        { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct
        { get; set; }

        /// <summary>
        /// Returns the base check's message unchanged; an empty string means drawing may proceed.
        /// </summary>
        protected override string _precheck()
        {
            string base_check = base._precheck();
            if (base_check != "")
            {
                return base_check;
            }
            return "";
        }

        // 合并导线构成
        private void _merge_wire_construct()
        {
            var wireEmu = this.wireContent.GetEnumerator();
            StringPair temp;
            while (wireEmu.MoveNext())
            {
                // Each wire row is matched to the first wireConstruct row with the same 线号. That
                // row's 构成号 is added to the wire row itself, so the groups and cards built
                // afterward read it from their wire rows.
                string Code = (string)wireEmu.Current["线号"];
                temp = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);
                if (temp != null)
                {
                    wireEmu.Current.Add("构成号", temp["构成号"]);
                }
            }
        }
        
        // 绘制绞线工艺卡
        public override void Draw()
        {
            // 检测能否构造
            var preStr = _precheck();
            // A failed precheck is reported in the editor and nothing is drawn.
            if (preStr != "")
            {
                ed.WriteMessage("\n" + preStr);
                return;
            }
            // 合并构成号
            _merge_wire_construct();
            // 将绞线打包依次绘制
            SpinSheathWire spinWire = new SpinSheathWire() ;
            spinWire.wireContent = this.wireContent;
            spinWire.prefix = new string[] { "jx", "JX" }.ToList();
            spinWire.SpinSheathGroup();
            // With no groups, no page values are set and no card is drawn.
            if (spinWire.wireGroups.Count < 1)
                return;
            Point3d drawpoint = startPoint + new Vector3d(0, 0, 0);
            // Existing 页码 and 总页 values are kept; otherwise 总页 becomes the group count, e.g. 3
            // groups give "3".
            if (!tilesContent.Keys.Contains("页码"))
                tilesContent.Add("页码", "");
            if (!tilesContent.Keys.Contains("总页"))
                tilesContent.Add("总页", spinWire.wireGroups.Count.ToString());
            int index = 0;
            SpinCard card;
            foreach (var s in spinWire.wireGroups)
            {

                index++;
                // All cards share the same tilesContent object, so 页码 is overwritten on each pass.
                // It holds this card's number only while that card's Draw runs inside the same
                // iteration.
                tilesContent["页码"] = index.ToString();
                card = new RaldazoSpinCard();
                card.spinWire = s;
                card.tilesContent = this.tilesContent;
                (card as RaldazoSpinCard).spinConstruct = spinConstruct;
                card.wireInfo = new string[]{"构成号","线号","颜色","线径","裁线长度","剥皮1","端子1","内刀高度1","内刀宽度1",
            "外刀高度1","外刀宽度1","剥皮2","端子2","内刀高度2","内刀宽度2","外刀高度2","外刀宽度2"}.ToList();
                card.insertPoint = drawpoint + new Vector3d(0, 0, 0);
                // Each card is placed 100 units below the previous one; the offset advances even
                // when the card later fails.
                drawpoint = drawpoint + new Vector3d(0, -100, 0);
                try
                {
                    card.Draw();
                }
                catch (System.Exception ex)
                {
                    // A card whose Draw throws is reported and left out of cards, and the
                    // remaining groups are still drawn.
                    ed.WriteMessage("\n" + ex.Message);
                    continue;
                }
                this.cards.Add(card);
            }
        }
    }
}
