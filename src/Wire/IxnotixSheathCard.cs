/*
 * Builds one sheathed-wire process card. Draw rejects an empty group, then gets a single flat
 * key/value set from _get_wire_info that holds the per-wire columns and the blade dimensions from
 * the pin-analysis table. It merges in the shared title-block values and adds the end lengths,
 * jacket colour and total length. Finally it inserts one attribute block at insertPoint and
 * records its id in entitys. Each per-wire key carries the wire's 1-based position in the group,
 * and end-1 and end-2 fields are marked A and B, so the block template can address each core
 * separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;



namespace Wire
{
    public class IxnotixSheathCard : SheathCard
    {
        public IxnotixSheathCard()
        {
            // Column order matters: the rounding step reads index 3 as the cut length, and names
            // ending in 1 or 2 are the per-end fields that later get A or B suffixes.
            wireInfo = new string[] { "线种", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "端子2", "剥皮2", "辅助1", "辅助2", "先取1", "先取2", "防水栓1", "防水栓2" }.ToList<string>();
            xxfxContent = new StringTable();  
        }
        // 转换下线信息,增加个位电线
        protected override StringPair _get_wire_info()
        {
            StringPair info = new StringPair();
            int wireIndex = 0;
            foreach (var wire in this.SheathWire)
            {
                wireIndex = wireIndex + 1;

                // The code treats these values as being in wireInfo order, so positions in
                // wireCollect line up with the keys built below.
                List<string> wireCollect = wire ^ wireInfo;
                #region 裁线长度尾数取整为0或5
                if (wireCollect[3] != "")
                {
                    string tailHead = wireCollect[3];
                    // Digits after the decimal point are dropped before rounding; e.g. 123.7
                    // becomes 123, tail digit 3, result 125.
                    if (tailHead.IndexOf('.') > -1)
                    { tailHead = tailHead.Remove(tailHead.IndexOf('.')); }

                    string tailStr = tailHead.Substring(0, tailHead.Length - 1);
                    string tailEnd = tailHead.Substring(tailHead.Length - 1, 1);

                    // A last digit of 1 or 2 rounds down to 0, a last digit of 3, 4, 6 or 7 goes
                    // to 5, and 8 or 9 carries into the next ten (1238 becomes 1240). A tail of 0
                    // or 5 leaves the original text, decimals included.
                    if ((tailEnd == "1") || (tailEnd == "2"))
                    { wireCollect[3] = tailStr + "0"; }

                    else if ((tailEnd == "3") || (tailEnd == "4"))
                    { wireCollect[3] = tailStr + "5"; }

                    else if ((tailEnd == "6") || (tailEnd == "7"))
                    { wireCollect[3] = tailStr + "5"; }

                    else if ((tailEnd == "8") || (tailEnd == "9"))
                    { wireCollect[3] = (Convert.ToInt32(tailStr) + 1).ToString() + "0"; }
                }
                #endregion
                // For wire 2, 端子1 becomes 端子2A, 端子2 becomes 端子2B and 线种 becomes 线种2.
                List<string> keys = wireInfo.Select((p) =>
                { if (p.Substring(p.Length - 1, 1) == "1") { return p.Substring(0, p.Length - 1) + wireIndex.ToString() + "A"; } else if (p.Substring(p.Length - 1, 1) == "2") { return p.Substring(0, p.Length - 1) + wireIndex.ToString() + "B"; } else { return p + wireIndex.ToString(); } }).ToList<string>();
                info = info + new StringPair(keys,wireCollect);
            }
            // The pin table may label blade dimensions with left/right abbreviations; converter
            // maps each of those to the matching end-1 or end-2 name, so both spellings end up
            // under one key set.
            List<string> StringtableAdd= new List<string> { "外刀高度1", "内刀高度1", "内刀宽度1", "外刀宽度1",
                    "外刀高度2", "内刀高度2", "内刀宽度2", "外刀宽度2"};
            List<string> newStringtableAdd = new List<string> { "左C/H","左I/H",
                    "左I/W", "左C/W", "右C/H","右I/H","右I/W","右C/W" };
            StringPair converter = new StringPair(newStringtableAdd,StringtableAdd);
            // 转换销钉分析表
            StringTable pinTable = this._get_xxfx_SheathWire();
            // Only keys found in converter are renamed; every other entry passes through
            // untouched.
            pinTable = new StringTable(pinTable.Select((p) => new StringPair(p.Select((q) =>
            { if (converter.Keys.Contains(q.Key)) { return new KeyValuePair<string, string>(converter[q.Key], q.Value); } else { return q; } }))).ToList<StringPair>());
            // 向info中注入护套线下线相关信息
            int wireIndexx = 0;
            foreach (var embed in pinTable)
            {
                // Counting restarts here, so the nth pin-table row gets the same index suffix as
                // the nth wire above.
                wireIndexx = wireIndexx + 1;

                List<string> wireCollect = embed ^ StringtableAdd;
                List<string> keys = StringtableAdd.Select((p) =>
                { if (p.Substring(p.Length - 1, 1) == "1") { return p.Substring(0, p.Length - 1) + wireIndexx.ToString() + "A"; } else if (p.Substring(p.Length - 1, 1) == "2") { return p.Substring(0, p.Length - 1) + wireIndexx.ToString() + "B"; } else { return p + wireIndexx.ToString(); } }).ToList<string>();
                info = info + new StringPair(keys, wireCollect);
            }


            return info;
        }

        public override void Draw()
        {
            // A group without wires raises an exception instead of drawing an empty card.
            if ((this.SheathWire == null) || (this.SheathWire.Count == 0))
            { throw new Exception("护套线组内没有一根电线"); }

            //图签处理
            var newTilesContent = this._get_wire_info();
            if ((tilesContent != null) && (tilesContent.Count != 0))
            { newTilesContent = newTilesContent + tilesContent; }
            //标题栏处理
            string lft = this._get_fork_length_1();
            // Each end length is written under two keys, so both title-block fields show the same
            // value.
            newTilesContent.Add("L左", lft);
            newTilesContent.Add("左外剥皮", lft);

            //字典项的更新
            string rgt = this._get_fork_length_2();
            newTilesContent.Add("L右", rgt);
            newTilesContent.Add("右外剥皮", rgt);

            newTilesContent.Add("外被颜色", this._get_fork_infor("外被颜色"));
            newTilesContent.Add("L", this._get_sheath_wire_length_ixnotix());

            //块名更改为护套线卡
            newTilesContent.Add("块名", "护套线工艺卡");
            newTilesContent.Add("插入点X", "0.0");
            newTilesContent.Add("插入点Y", "0.0");
            // This card contributes only this one block id to entitys, and that list is what the
            // pack step later frames.
            this.entitys.Add(AttribBlock.InsertBlock(newTilesContent, insertPoint));
        }



    }
}
