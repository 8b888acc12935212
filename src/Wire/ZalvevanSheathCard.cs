/*
 * Builds the attribute set for one sheath card and inserts it as the 护套线工艺卡 block at insertPoint.
 * The wire fields come from the base helpers, and tile fields are merged in when present. The
 * sheath strip lengths, sheath colour and cut length are taken from the xxfx-based helpers.
 */
using System.Linq;

using Fenbevia;
using Wire;

namespace Wire
{
    public class ZalvevanSheathCard : SheathCard
    {
        public ZalvevanSheathCard()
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
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }

            StringPair attribs = _get_wire_info();

            // Tile fields are merged only when present, so a null or empty tilesContent is allowed
            // here.
            if (tilesContent != null && tilesContent.Count != 0)
            {
                attribs = attribs + tilesContent; //+ 图框信息
            }

            string row_fork_length1 = _get_xxfx_fork_length_1();
            attribs.Add("外被剥皮1", row_fork_length1);

            string row_fork_length2 = _get_xxfx_fork_length_2();
            attribs.Add("外被剥皮2", row_fork_length2);

            string color_sheath_wire = _get_xxfx_sheath_infor("外被颜色");
            attribs.Add("外被颜色", color_sheath_wire);

            string sheath_wire_length = _get_sheath_wire_length();

            attribs.Add("裁线长度", sheath_wire_length);

            attribs.Add("块名", "护套线工艺卡");

            // The insertion-point attributes are fixed at 0.0, and the real position comes from
            // insertPoint.
            attribs.Add("插入点X", "0.0");
            attribs.Add("插入点Y", "0.0");

            entitys.Add(AttribBlock.InsertBlock(attribs, insertPoint));
        }
    }
}
