/*
 * Builds one sheathed-wire process card for a group of wires and inserts it into the drawing as an
 * attribute block. Draw collects attribute values into a StringPair in a fixed order. It first
 * adds parent and position data through _get_fork_infor and sheath cutting and stripping figures.
 * It then adds per-end terminal data for the core (芯) and ground (地) columns, yes/no and
 * check-mark flags, the wire table columns named in wireInfo, a construct code matched from
 * spinConstruct, title-block values and the current date and time. The result of
 * AttribBlock.InsertBlock is appended to entitys, and SheathWire must hold at least one wire
 * before Draw is called.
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
    public class PelvolioSheathCard : SheathCard
    {
        public PelvolioSheathCard() : base()
        {
            // Column keys taken from each wire's row for the card's wire table. Unlike the
            // twisted-wire card, this list carries crimp states, pre-installed accessories,
            // auxiliaries and the fork/ground fixing part numbers instead of cut and twist
            // lengths.
            this.wireInfo = new string[] { "线号",
                                           "线种", 
                                           "线径", 
                                           "颜色", 
                                           "位置1", 
                                           "端子1", 
                                           "位置2", 
                                           "端子2", 
                                           "左压接状态", 
                                           "右压接状态", 
                                           "预装附属品1", 
                                           "预装附属品2", 
                                           "辅助1",
                                           "辅助2",
                                           "左分叉固定/地线固定料号", 
                                           "右分叉固定/地线固定料号", 
                                         }.ToList();
        }


        /// <summary>
        /// Construct definitions. Each inner list holds one or more 电线构成号 entries naming member
        /// wire construct codes and a 绞线、护套线构成号 entry naming the combined construct;
        /// _get_total_construct looks the group up here.
        /// </summary>
        public List<List<KeyValuePair<string, string>>> spinConstruct { set; get; }
        /// <summary>
        /// Finds the combined construct whose member codes equal the group's wire codes as a
        /// multiset. Both lists are sorted and compared position by position, and a match needs
        /// every position equal. For wires with codes B and A, wireCode becomes [A, B]: an entry
        /// listing A and B matches, while one listing A, A or A, B, C does not. A wire without a
        /// 构成号 key counts as an empty code, the first matching entry wins, and with no match the
        /// result is an empty string.
        /// </summary>
        private string _get_total_construct()
        {
            var wireCode = this.SheathWire.Select(p => { return p.Keys.Contains("构成号") ? p["构成号"] : ""; }).ToList();
            wireCode.Sort();
            // A null spinConstruct is replaced by an empty list, so the property is left non-null
            // and the loop finds nothing.
            if (this.spinConstruct == null)
            {
                this.spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }
            foreach (var con in this.spinConstruct)
            {
                var spinCodes = con.FindAll(p => { return p.Key == "电线构成号"; }).Select(p => { return p.Value; }).ToList();
                spinCodes.Sort();
                int index = 0;
                // Entries with a different number of member codes are skipped without comparing.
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
                        return con.Find(p => { return p.Key == "绞线、护套线构成号"; }).Value;
                    }
                }
            }
            return "";
        }

        public override void Draw()
        {
            // An empty group has nothing to put in the table, so Draw fails with an exception
            // instead of drawing a blank card.
            if (this.SheathWire == null ||this.SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }
            StringPair spair = new StringPair();
            spair.Add("父级编码", _get_fork_infor("父编码"));
            spair.Add("外被颜色", _get_fork_infor("外被颜色"));
            spair.Add("父级线种", _get_fork_infor("父级线种"));
            spair.Add("父级供方编码", _get_fork_infor("父级供方编码"));
            spair.Add("裁切线长", _get_xxfx_sheath_infor("裁切线长(MM)/单位用量"));
            spair.Add("裁切正公差", _get_xxfx_sheath_infor("裁切正公差"));
            spair.Add("裁切负公差", _get_xxfx_sheath_infor("裁切负公差"));
            spair.Add("左剥外被", _get_xxfx_sheath_infor("左剥外被"));
            // The outer-sheath strip tolerances, and below them the ground wire length tolerances,
            // are fixed at 3 instead of being read from the analysis data.
            spair.Add("左剥外被正公差", "3");
            spair.Add("左剥外被负公差", "3");

            spair.Add("右剥外被", _get_xxfx_sheath_infor("右剥外被"));
            spair.Add("右剥外被正公差", "3");
            spair.Add("右剥外被负公差", "3");

            spair.Add("左地线长度", _get_xxfx_sheath_infor("左地线长度"));
            spair.Add("左地线正公差", "3");
            spair.Add("左地线负公差", "3");

            spair.Add("右地线长度", _get_xxfx_sheath_infor("右地线长度"));
            spair.Add("右地线正公差", "3");
            spair.Add("右地线负公差", "3");

            spair.Add("位置1", _get_fork_infor("位置1"));
            spair.Add("位置2", _get_fork_infor("位置2"));
            // Keys ending in 芯 are filled through _get_xxfx_sheath_infor_nodi, and the matching
            // keys ending in 地 further down are filled through _get_xxfx_sheath_infor_di, so the
            // same terminal measurements appear once for each set of columns.
            spair.Add("端子1芯", this._get_xxfx_sheath_infor_nodi("左端子料号"));
            spair.Add("端子2芯", this._get_xxfx_sheath_infor_nodi("右端子料号"));
            spair.Add("左剥皮长度芯", this._get_xxfx_sheath_infor_nodi("左剥皮长度"));
            spair.Add("左剥皮正公差芯", this._get_xxfx_sheath_infor_nodi("左剥皮正公差"));
            spair.Add("左剥皮负公差芯", this._get_xxfx_sheath_infor_nodi("左剥皮负公差"));

            spair.Add("右剥皮长度芯", this._get_xxfx_sheath_infor_nodi("右剥皮长度"));
            spair.Add("右剥皮正公差芯", this._get_xxfx_sheath_infor_nodi("右剥皮正公差"));
            spair.Add("右剥皮负公差芯", this._get_xxfx_sheath_infor_nodi("右剥皮负公差"));

            spair.Add("左后足状态芯", this._get_xxfx_sheath_infor_nodi("左后足状态"));
            spair.Add("右后足状态芯", this._get_xxfx_sheath_infor_nodi("右后足状态"));
            // The tin flag is 是 when either the terminal part number or the accessory part number
            // for that end contains 锡, and 否 otherwise. For example, a terminal code containing 锡
            // with an empty accessory code gives 是.
            if (this._get_xxfx_sheath_infor_nodi("左端子料号").IndexOf("锡") != -1 ||
                this._get_xxfx_sheath_infor_nodi("左附属品料号").IndexOf("锡") != -1)
            {
                spair.Add("左端子加锡芯", "是");
            }
            else
            {
                spair.Add("左端子加锡芯", "否");
            }
            if (this._get_xxfx_sheath_infor_nodi("右端子料号").IndexOf("锡") != -1 ||
                this._get_xxfx_sheath_infor_nodi("右附属品料号").IndexOf("锡") != -1)
            {
                spair.Add("右端子加锡芯", "是");
            }
            else
            {
                spair.Add("右端子加锡芯", "否");
            }

            spair.Add("左端子拉力芯", this._get_xxfx_sheath_infor_nodi("左拉力"));
            spair.Add("右端子拉力芯", this._get_xxfx_sheath_infor_nodi("右拉力"));

            spair.Add("左前足高芯", this._get_xxfx_sheath_infor_nodi("左前足高"));
            spair.Add("左前足高正公差芯", this._get_xxfx_sheath_infor_nodi("左前足高正公差"));
            spair.Add("左前足高负公差芯", this._get_xxfx_sheath_infor_nodi("左前足高负公差"));

            spair.Add("右前足高芯", this._get_xxfx_sheath_infor_nodi("右前足高"));
            spair.Add("右前足高正公差芯", this._get_xxfx_sheath_infor_nodi("右前足高正公差"));
            spair.Add("右前足高负公差芯", this._get_xxfx_sheath_infor_nodi("右前足高负公差"));

            spair.Add("左前足宽芯", this._get_xxfx_sheath_infor_nodi("左前足宽"));
            spair.Add("左前足宽正公差芯", this._get_xxfx_sheath_infor_nodi("左前足宽正公差"));
            spair.Add("左前足宽负公差芯", this._get_xxfx_sheath_infor_nodi("左前足宽负公差"));

            spair.Add("右前足宽芯", this._get_xxfx_sheath_infor_nodi("右前足宽"));
            spair.Add("右前足宽正公差芯", this._get_xxfx_sheath_infor_nodi("右前足宽正公差"));
            spair.Add("右前足宽负公差芯", this._get_xxfx_sheath_infor_nodi("右前足宽负公差"));

            spair.Add("左后足高芯", this._get_xxfx_sheath_infor_nodi("左后足高"));
            spair.Add("左后足高正公差芯", this._get_xxfx_sheath_infor_nodi("左后足高正公差"));
            spair.Add("左后足高负公差芯", this._get_xxfx_sheath_infor_nodi("左后足高负公差"));

            spair.Add("右后足高芯", this._get_xxfx_sheath_infor_nodi("右后足高"));
            spair.Add("右后足高正公差芯", this._get_xxfx_sheath_infor_nodi("右后足高正公差"));
            spair.Add("右后足高负公差芯", this._get_xxfx_sheath_infor_nodi("右后足高负公差"));

            spair.Add("左后足宽芯", this._get_xxfx_sheath_infor_nodi("左后足宽"));
            spair.Add("左后足宽正公差芯", this._get_xxfx_sheath_infor_nodi("左后足宽正公差"));
            spair.Add("左后足宽负公差芯", this._get_xxfx_sheath_infor_nodi("左后足宽负公差"));

            spair.Add("右后足宽芯", this._get_xxfx_sheath_infor_nodi("右后足宽"));
            spair.Add("右后足宽正公差芯", this._get_xxfx_sheath_infor_nodi("右后足宽正公差"));
            spair.Add("右后足宽负公差芯", this._get_xxfx_sheath_infor_nodi("右后足宽负公差"));

            spair.Add("端子1地", this._get_xxfx_sheath_infor_di("左端子料号"));
            spair.Add("端子2地", this._get_xxfx_sheath_infor_di("右端子料号"));
            spair.Add("左剥皮长度地", this._get_xxfx_sheath_infor_di("左剥皮长度"));
            spair.Add("右剥皮长度地", this._get_xxfx_sheath_infor_di("右剥皮长度"));
            spair.Add("左后足状态地", this._get_xxfx_sheath_infor_di("左后足状态"));
            spair.Add("右后足状态地", this._get_xxfx_sheath_infor_di("右后足状态"));
            // The ground-side tin flags follow the same rule, with values read through
            // _get_xxfx_sheath_infor_di.
            string leftTerminalCode = this._get_xxfx_sheath_infor_di("左端子料号");
            string leftAuxiliaryCode = this._get_xxfx_sheath_infor_di("左附属品料号");
            if (leftTerminalCode.IndexOf("锡") != -1 || 
                leftAuxiliaryCode.IndexOf("锡") != -1)
            {
                spair.Add("左端子加锡地", "是");
            }
            else
            {
                spair.Add("左端子加锡地", "否");
            }

            string rightTerminalCode = this._get_xxfx_sheath_infor_di("右端子料号");
            string rightAuxiliaryCode = this._get_xxfx_sheath_infor_di("右附属品料号");
            if (rightTerminalCode.IndexOf("锡") != -1 ||
                rightAuxiliaryCode.IndexOf("锡") != -1)
            {
                spair.Add("右端子加锡地", "是");
            }
            else
            {
                spair.Add("右端子加锡地", "否");
            }

            spair.Add("左端子拉力地", this._get_xxfx_sheath_infor_di("左拉力"));
            spair.Add("右端子拉力地", this._get_xxfx_sheath_infor_di("右拉力"));

            spair.Add("左前足高地", this._get_xxfx_sheath_infor_di("左前足高"));
            spair.Add("左前足高正公差地", this._get_xxfx_sheath_infor_di("左前足高正公差"));
            spair.Add("左前足高负公差地", this._get_xxfx_sheath_infor_di("左前足高负公差"));

            spair.Add("右前足高地", this._get_xxfx_sheath_infor_di("右前足高"));
            spair.Add("右前足高正公差地", this._get_xxfx_sheath_infor_di("右前足高正公差"));
            spair.Add("右前足高负公差地", this._get_xxfx_sheath_infor_di("右前足高负公差"));

            spair.Add("左前足宽地", this._get_xxfx_sheath_infor_di("左前足宽"));
            spair.Add("左前足宽正公差地", this._get_xxfx_sheath_infor_di("左前足宽正公差"));
            spair.Add("左前足宽负公差地", this._get_xxfx_sheath_infor_di("左前足宽负公差"));

            spair.Add("右前足宽地", this._get_xxfx_sheath_infor_di("右前足宽"));
            spair.Add("右前足宽正公差地", this._get_xxfx_sheath_infor_di("右前足宽正公差"));
            spair.Add("右前足宽负公差地", this._get_xxfx_sheath_infor_di("右前足宽负公差"));

            spair.Add("左后足高地", this._get_xxfx_sheath_infor_di("左后足高"));
            spair.Add("左后足高正公差地", this._get_xxfx_sheath_infor_di("左后足高正公差"));
            spair.Add("左后足高负公差地", this._get_xxfx_sheath_infor_di("左后足高负公差"));

            spair.Add("右后足高地", this._get_xxfx_sheath_infor_di("右后足高"));
            spair.Add("右后足高正公差地", this._get_xxfx_sheath_infor_di("右后足高正公差"));
            spair.Add("右后足高负公差地", this._get_xxfx_sheath_infor_di("右后足高负公差"));

            spair.Add("左后足宽地", this._get_xxfx_sheath_infor_di("左后足宽"));
            spair.Add("左后足宽正公差地", this._get_xxfx_sheath_infor_di("左后足宽正公差"));
            spair.Add("左后足宽负公差地", this._get_xxfx_sheath_infor_di("左后足宽负公差"));

            spair.Add("右后足宽地", this._get_xxfx_sheath_infor_di("右后足宽"));
            spair.Add("右后足宽正公差地", this._get_xxfx_sheath_infor_di("右后足宽正公差"));
            spair.Add("右后足宽负公差地", this._get_xxfx_sheath_infor_di("右后足宽负公差"));
 
            // The check-mark flags below are added only when their condition holds; otherwise the
            // key is left out of spair entirely instead of being set to an empty value.
            if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("左端子料号")) == false ||
                string.IsNullOrEmpty(this._get_xxfx_sheath_gx("右端子料号")) == false)
            {
                spair.Add("是否有端子", "√");
            }

            if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("中剥长度(MM)")) == false)
            {
                spair.Add("是否有中剥", "√");
            }
            if (this._get_fork_infor("辅助1").IndexOf("热缩") != -1 ||
                this._get_fork_infor("辅助2").IndexOf("热缩") != -1)
            {
                spair.Add("是否有热缩", "√");
            }
            if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("左附属品料号")) == false ||
                string.IsNullOrEmpty(this._get_xxfx_sheath_gx("右附属品料号")) == false)
            {
                spair.Add("是否有防/倒", "√");
            }
            // The second accessory pair can also set 是否有防/倒, but only if the first pair has not
            // already added it, so the key is added at most once.
            if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("左附属品2料号")) == false ||
                string.IsNullOrEmpty(this._get_xxfx_sheath_gx("右附属品2料号")) == false)
            {
                if (spair.Keys.Contains("是否有防/倒") == false)
                {
                    spair.Add("是否有防/倒", "√");
                }
            }
            // Only the exact value 是 on either end counts for the solder flag.
            if (this._get_xxfx_sheath_gx("左焊锡") == "是" ||
                this._get_xxfx_sheath_gx("右焊锡") == "是")
            {
                spair.Add("是否有锡", "√");
            }

            // When either fork/ground fixing part number is present, 是否有父级辅助 takes the right
            // accessory part number if it has one, and otherwise the left one. With neither
            // accessory set, the key is not added.
            if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("左分叉固定/地线固定料号")) == false ||
                string.IsNullOrEmpty(this._get_xxfx_sheath_gx("右分叉固定/地线固定料号")) == false)
            {
                if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("右附属品料号")) == false)
                {
                    spair.Add("是否有父级辅助", this._get_xxfx_sheath_gx("右附属品料号"));
                }
                if (string.IsNullOrEmpty(this._get_xxfx_sheath_gx("左附属品料号")) == false
                    && spair.Keys.Contains("是否有父级辅助") == false)
                {
                    spair.Add("是否有父级辅助", this._get_xxfx_sheath_gx("左附属品料号"));
                }
            }
            // Wire table values from _get_wire_info are combined into spair after all card-level
            // values.
            spair += this._get_wire_info();
            // The group number is the part of 线号1 before the first dot, so 线号1 = 12.3 gives 组号 =
            // 12; a value without a dot is used whole.
            var names = spair["线号1"].Split('.');
            spair.Add("组号", names[0]);
            spair.Add("构成号", _get_total_construct());



            // Title-block values are merged after the card's own values, and a null or empty
            // tilesContent is skipped.
            if (this.tilesContent != null && this.tilesContent.Count != 0)
            {
                spair += this.tilesContent;
            }

            // Each date and time key is removed before being re-added, so the card shows the
            // moment it was drawn even when tilesContent carried these keys.
            if (spair.Keys.Contains("制作日期"))
            {
                spair.Remove("制作日期");
            }
            spair.Add("制作日期", System.DateTime.Now.ToString("yyyy-MM-dd"));
            if (spair.Keys.Contains("打印日期"))
            {
                spair.Remove("打印日期");
            }
            spair.Add("打印日期", System.DateTime.Now.ToString("yyyy-MM-dd"));
            if (spair.Keys.Contains("打印时间"))
            {
                spair.Remove("打印时间");
            }
            spair.Add("打印时间", System.DateTime.Now.ToString("HH:mm:ss"));
            // The block name selects which block InsertBlock places. The insertion point
            // attributes are set to 0.0, and insertPoint is passed to InsertBlock separately.
            spair.Add("块名", "护套线工艺卡");
            spair.Add("插入点X", "0.0");
            spair.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(spair, this.insertPoint));
        }
    }
}
