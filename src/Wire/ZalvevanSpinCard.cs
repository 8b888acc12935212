/*
 * Builds the attribute set for one spin card and inserts it as a block at insertPoint. The wire
 * fields come from the base, followed by the tile fields and four spin values looked up through
 * the xxfx helpers. The block name depends on how many wires the group holds.
 */
using System.Collections.Generic;
using System.Linq;

using Fenbevia;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class ZalvevanSpinCard : SpinCard
    {
        public StringTable wireConstruct { get; set; }

        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        public ZalvevanSpinCard()
        {
            wireInfo = new string[] {
                "线号",
                "颜色",
                "裁线长度",
                "端子1",
                "剥皮1",
                "内刀高度1",
                "内刀宽度1",
                "内刀高度2",
                "内刀宽度2",
                "外刀高度1",
                "外刀宽度1",
                "外刀高度2",
                "外刀宽度2",
                "剥皮2",
                "端子2",
                "辅助1",
                "辅助2",
                "防水栓1",
                "防水栓2",
                "闭口管1",
                "闭口管2"}.ToList();
        }


        public override void Draw()
        {
            // A missing or empty wire group throws instead of drawing a blank card.
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new System.Exception("绞线组内没有一根电线");
            }

            StringPair attribs = _get_wire_info();

            // Unlike the sheath card, tile fields are merged even when the table is empty.
            if (tilesContent != null)
            {
                attribs = attribs + tilesContent;
            }

            attribs.Add("绞距", _get_xxfx_spin_infor("绞距"));
            attribs.Add("绞后长度", _get_xxfx_spin_infor("绞后长度"));
            // 绞线方向 uses _get_xxfx_spin_infor_str, while the other three use _get_xxfx_spin_infor.
            attribs.Add("绞线方向", _get_xxfx_spin_infor_str("绞线方向"));
            attribs.Add("开叉长度", _get_xxfx_spin_infor("开叉长度"));

            // A group of one or two wires uses 绞线工艺卡2, and a group of three uses 绞线工艺卡3. A group
            // of four or more gets no 块名.
            if (spinWire.Count <= 2)
            {
                attribs.Add("块名", "绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                attribs.Add("块名", "绞线工艺卡3");
            }

            attribs.Add("插入点X", "0.0");
            attribs.Add("插入点Y", "0.0");

            entitys.Add(AttribBlock.InsertBlock(attribs, insertPoint));
        }
    }
}
