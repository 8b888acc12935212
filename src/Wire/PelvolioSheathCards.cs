/*
 * Builds sheath-wire material cards from the wire table and the down-line analysis table
 * (xxfxContent), then packs them into fixed-size outer frames. Draw first checks its inputs, then
 * copies construct numbers, crimp states, fixing part numbers and accessories onto each wire row.
 * It then groups the wires with SpinSheathWire and draws one PelvolioSheathCard per group, 150
 * units below the previous one. Pack must run after Draw, because it works on the entities of the
 * cards that Draw collected. Pack moves those entities into frames stacked 300 units apart and
 * numbers the frames' pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    //线束配料外框
    public class PelvolioSheathCards : SheathCards
    {
        public StringTable wireConstruct { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        //线束配料卡片前置检查
        override
        protected string _precheck()
        {
            // The base checks run first, and their message is returned unchanged, so the
            // analysis-table check only reports when everything else is present.
            string mes = base._precheck();
            if (mes != "")
                return mes;
            else if (xxfxContent == null || xxfxContent.Count == 0)
                return "\n没有选中下线分析表";
            return "";
        }

        //合并单芯线表构成号
        private void _merge_wire_construct()
        {
            foreach (var line_Data in wireContent)
            {
                string wireCode = line_Data["线号"];
                // The construct number is matched on 线号 and never overwrites a 构成号 the row already
                // has. Rows with no match are left as they are.
                var construct_dict = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == wireCode);
                if ((construct_dict != null) && (!(line_Data.Keys.Contains("构成号"))))
                    line_Data.Add("构成号", construct_dict["构成号"]);
            }
        }
        //合并芯线表线端方向构成字典
        private void _merge_wire_xxfx(string infor)
        {
            foreach (var line_Data in wireContent)
            {
                string wireCode = line_Data["线号"];
                // The analysis table links to wire rows through 电路编号, not 线号.
                var xxfx_line = xxfxContent.Find(p => (p["电路编号"] == wireCode));
                //判断左右端是否有方向都无异议，如果有则删除原来的类型定义，写表里配的
                if (line_Data.Keys.Contains(infor))
                    line_Data.Remove(infor);
                // The existing field is always removed first, so the analysis table wins. If the
                // analysis row or its column is missing, the wire ends up without that field at
                // all.
                if ((xxfx_line!=null) && (xxfx_line.Keys.Contains(infor)))
                  line_Data.Add(infor, xxfx_line[infor]);
            }
        }
        private void _merge_wire_fsp()
        {
            foreach (var line_Data in wireContent)
            {
                string wireCode = line_Data["线号"];
                string leftConstruct = "";
                var xxfx_line = xxfxContent.Find(p => (p["电路编号"] == wireCode));
                if ((xxfx_line != null) && (xxfx_line.Keys.Contains("左附属品")))                
                    leftConstruct = xxfx_line["左附属品"];
                // The two accessories on a side are joined with "&". For example, 左附属品 "A" with
                // 左附属品2 "B" gives "A&B", and an empty or missing first value with "B" gives just
                // "B".
                if ((xxfx_line != null) && (xxfx_line.Keys.Contains("左附属品2")) && (!string.IsNullOrEmpty(xxfx_line["左附属品2"])))
                {
                    if (leftConstruct!="")
                        leftConstruct = leftConstruct + "&" + xxfx_line["左附属品2"];
                    else
                        leftConstruct = xxfx_line["左附属品2"];
                }

                // Unlike the crimp fields, an existing 预装附属品1 value is kept and is not replaced
                // from the analysis table.
                if (!(line_Data.Keys.Contains("预装附属品1")))
                    line_Data.Add("预装附属品1", leftConstruct);

                string rightConstruct = "";
                if ((xxfx_line != null) && (xxfx_line.Keys.Contains("右附属品")))
                    rightConstruct = xxfx_line["右附属品"];
                if ((xxfx_line != null) && (xxfx_line.Keys.Contains("右附属品2")) && (!string.IsNullOrEmpty(xxfx_line["右附属品2"])))
                {
                    if (rightConstruct != "")
                        rightConstruct = rightConstruct + "&" + xxfx_line["右附属品2"];
                    else
                        rightConstruct = xxfx_line["右附属品2"];
                }

                if (!(line_Data.Keys.Contains("预装附属品2")))
                    line_Data.Add("预装附属品2", rightConstruct);
            }
        }

        //线束配料外框绘制
 public override void Draw()
        {
            // A failed precheck only prints a message, and nothing is drawn or merged.
            string mes = _precheck();
            if (mes != "")
            {
                ed.WriteMessage("\n" + mes);
                return;
            }
            _merge_wire_construct();
            // Every merge step must finish before grouping, because the cards read these fields
            // from the grouped rows.
            _merge_wire_xxfx("左压接状态");
            _merge_wire_xxfx("右压接状态");
            _merge_wire_xxfx("左分叉固定/地线固定料号");
            _merge_wire_xxfx("右分叉固定/地线固定料号");
            _merge_wire_fsp();

            //绞线
            SpinSheathWire _spinsheathwire = new SpinSheathWire();            
            _spinsheathwire.wireContent = wireContent;
            // Wires are grouped by SpinSheathWire using the prefixes "ht" and "HT". Each resulting
            // group becomes one card.
            _spinsheathwire.prefix =new List<string> {"ht","HT"};
            _spinsheathwire.SpinSheathGroup();
            //Cards的startPoint是基点.
            Point3d card_start = startPoint + new Vector3d(0, 0, 0);
            // 页码 and 总页 are reset to empty entries so that the indexer assignments in the loop
            // below find keys that already exist.
            if (tilesContent.Keys.Contains("页码"))
            {
                tilesContent.Remove("页码");
                tilesContent.Add("页码","");
            }
            if (tilesContent.Keys.Contains("总页"))
            {
                tilesContent.Remove("总页");
                tilesContent.Add("总页","");
            }
            int i = 0;
            try
            {
                foreach (var hll in _spinsheathwire.wireGroups)
                {
                    i++;
                    // The same tilesContent object is given to every card, and its page fields are
                    // rewritten just before each card is drawn. For example, with 3 groups the
                    // second card is drawn with 页码 "2" and 总页 "3".
                    tilesContent["页码"] = i.ToString();
                    tilesContent["总页"] = _spinsheathwire.wireGroups.Count.ToString();
                    SheathCard card = new PelvolioSheathCard();
                    card.SheathWire = hll;
                    card.tilesContent = tilesContent;
                    ((PelvolioSheathCard)card).spinConstruct = spinConstruct;
                    ((PelvolioSheathCard)card).xxfxContent = xxfxContent;
                    card.insertPoint = (card_start + new Vector3d(0, 0, 0));
                    // Each following card is placed 150 units lower on Y.
                    card_start = card_start + (new Vector3d(0, -150, 0));
                    card.Draw();
                    cards.Add(card);
                }
            }
            catch (System.Exception ex)
            {
                // An exception stops the loop, but the cards already drawn stay in cards, so Pack
                // still works on them.
                MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }
        //线束配料外框共箱
        public override void Pack()
        {

            //获取卡片中entitys的ObjectId
            List<List<ObjectId>> item_entitys = new List<List<ObjectId>>();
            foreach (var card in cards)
            {
                item_entitys.Add(card.entitys); 
            }
            StringPair outFrame = null;
            if (tilesContent != null)
            { 
                // The frame attributes copy the title-block values. The block name and insert
                // point are then replaced so that the fixed outer-frame block is used.
                outFrame = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outFrame.Remove("块名");
                outFrame.Remove("插入点X");
                outFrame.Remove("插入点Y");
                outFrame.Add("块名", "护套线工艺卡外框");
            }
            else
                outFrame = new StringPair(new[] { "块名" }, new[] { "护套线工艺卡外框" });
            int pageItem = 0;
            List<EntityPack> entityPacks = new List<EntityPack>();
            Point3d insert_Card = startPoint;
            Point3d insert_entityPack = new Point3d(insert_Card.X, startPoint.Y, startPoint.Z);
            // The loop ends only when Pack has emptied item_entitys or when a Pack call returns
            // false.
            while (item_entitys.Count > 0)
            {
                EntityPack one_card = new EntityPack();
                one_card.outFrame = outFrame;
                //块内左下角offset
                one_card.minShift = new Point2d(5, -295);
                //块内右上角offset
                one_card.maxShift = new Point2d(215, -5);
                //XY方向的offset距离
                one_card.vertShift = new Point2d(0, 5);
                //插入点
                one_card.insertPoint = new Point2d(insert_entityPack.X, insert_entityPack.Y);
                // The shift values set above give a usable area from (5,-295) to (215,-5) relative
                // to the frame's insert point, which is why the next frame is placed 300 units
                // lower.
                bool result = one_card.Pack(item_entitys);
                //如果生成失败则返回
                if (result != true)
                {
                    // On failure the remaining entities stay unpacked. The frames already filled
                    // are still kept and numbered.
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("当前芯线超出护套线工艺卡外框，请核查！");
                    break;
                }
                entityPacks.Add(one_card);                
                //放置下一张卡片
                insert_entityPack = insert_entityPack - new Vector3d(0, 300, 0);
            }
            // Pages are numbered from 1 after all frames exist, so every frame can show the final
            // total.
            for (pageItem = 0; pageItem < entityPacks.Count; pageItem++)
            {
                entityPacks[pageItem].SetPage(1+pageItem);
                entityPacks[pageItem].TotalPage(entityPacks.Count);
            }

        }
    }
}
