/*
 * Builds the attribute set for one sheathed-wire group card and inserts it as a single block named
 * 护套线工艺卡 at the card's insert point. Draw throws when the group is empty. Otherwise it starts from
 * the base wire info and adds the matched group construct number, any title content, both fork
 * lengths (each under two keys), the sheath colour and length, and both prefix sets, then inserts
 * the block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wire
{
    public class BrabetorSheathCard : SheathCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }

        public BrabetorSheathCard()
            : base()
        {
            this.wireInfo = new List<string> { "构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "内力高度1","外刀高度1","内刀宽度1","外刀宽度1","内刀高度2","外刀高度2","内刀宽度2","外刀宽度2","端子2","剥皮2" };
        }

        /// <summary>
        /// Finds the group construct number. The group's 构成号 values are sorted and compared
        /// position by position with the sorted 电线构成号 values of each spinConstruct entry, and the
        /// first entry whose list matches exactly supplies its 绞线、护套线构成号 value. Example: wires B
        /// and A sort to [A, B] and match an entry listing A then B. A wire lacking 构成号 takes part
        /// in the comparison as an empty string.
        /// </summary>
        private string _get_construct()
        {
            var wireCon = this.SheathWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            wireCon.Sort();
            // A missing table is replaced by an empty list, so the method then returns an empty
            // string instead of throwing.
            if (spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (List<KeyValuePair<string, string>> sp in this.spinConstruct)
            {
                var spinCon = sp.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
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
            if (this.SheathWire == null || this.SheathWire.Count == 0)
            {
                throw new Exception("护套线组内没有一根电线");
            }
            var wireInfo = this._get_wire_info();
            wireInfo.Add("构成号", this._get_construct());
            if (this.tilesContent != null && this.tilesContent.Count != 0)
            {
                wireInfo += this.tilesContent;
            }
            var leftLengthMsg = this._get_fork_length_1();
            wireInfo.Add("外被剥皮1", leftLengthMsg);
            wireInfo.Add("外被剥皮1P", leftLengthMsg);
            var rightLengthMsg = this._get_fork_length_2();
            wireInfo.Add("外被剥皮2", rightLengthMsg);
            wireInfo.Add("外被剥皮2P", rightLengthMsg);
            wireInfo.Add("外被颜色", this._get_sheath_color());
            wireInfo.Add("裁线长度", this._get_sheath_wire_length());
            wireInfo += this._get_all_prefix();
            wireInfo += this._get_all_prefix2();
            


            wireInfo.Add("块名", "护套线工艺卡");
            wireInfo.Add("插入点X", "0.0");
            wireInfo.Add("插入点Y", "0.0");
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(wireInfo, insertPoint));
            
        }
    }
}
