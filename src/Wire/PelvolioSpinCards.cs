/*
 * Produces the twisted-wire cards for a selection and lays them out in outer frames. Draw first
 * checks that analysis rows are present and copies each wire's construct code and its cut and
 * post-twist figures into the wire rows. It then groups the rows with SpinSheathWire using the
 * jx/JX prefixes and draws one PelvolioSpinCard per group, each 100 units below the last. Pack
 * gathers each card's entities into frames stacked 300 units apart and numbers the frames, working
 * on the cards list that Draw fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class PelvolioSpinCards : SpinCards
    {
        public PelvolioSpinCards() : base()
        {
        }

        public StringTable wireConstruct { set; get; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { set; get; }

        /// <summary>
        /// Adds to the base checks a requirement for at least one analysis row; an empty string
        /// means every check passed.
        /// </summary>
        protected override string _precheck()
        {
            string res = base._precheck();
            if (res != "")
            {
                return res;
            }
            if (this.xxfxContent == null || this.xxfxContent.Count == 0)
            {
                return "\n没有选中下线分析表";
            }
            return "";
        }

        /// <summary>
        /// Copies 构成号 from the first wireConstruct row with the same 线号 into each wire row. A row
        /// that already has 构成号 keeps it, and rows with no match are left unchanged. wireConstruct
        /// must be set, as Find is called on it directly.
        /// </summary>
        private void _merge_wire_construct()
        {

            var enumerator = this.wireContent.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var Code = enumerator.Current["线号"];
                var res = this.wireConstruct.Find(p => { return p.Keys.Contains("线号") && p["线号"] == Code; });
                if (res != null && !enumerator.Current.Keys.Contains("构成号"))
                {
                    enumerator.Current.Add("构成号", res["构成号"]);
                }
            }
        }
        /// <summary>
        /// Replaces the given column in each wire row with the value from the first analysis row
        /// whose 电路编号 equals the wire's 线号. The old value is removed first, so a wire with no
        /// matching row, or a match lacking the column, ends up without that key.
        /// </summary>
        private void _merge_wire_xxfx(string infor)
        {
            var enumerator = this.wireContent.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var Code = enumerator.Current["线号"];
                var res = this.xxfxContent.Find(p => { return p["电路编号"] == Code; });
                if (enumerator.Current.Keys.Contains(infor))
                    enumerator.Current.Remove(infor);
                if (res != null && res.Keys.Contains(infor))
                {
                    enumerator.Current.Add(infor, res[infor]);
                }
            }
        }

        public override void Draw()
        {
            string res = _precheck();
            if (res != "")
            {
                this.ed.WriteMessage("\n" + res);
                return;
            }
            _merge_wire_construct();
            _merge_wire_xxfx("裁切线长(MM)/单位用量");
            _merge_wire_xxfx("裁切正公差");
            _merge_wire_xxfx("裁切负公差");
            _merge_wire_xxfx("绞后长度");
            _merge_wire_xxfx("绞后正公差");
            _merge_wire_xxfx("绞后负公差");
            SpinSheathWire s = new SpinSheathWire();
            s.wireContent = this.wireContent;
            s.prefix = new string[] { "jx", "JX" }.ToList();
            s.SpinSheathGroup();
            Point3d p = this.startPoint + new Vector3d(0, 0, 0);
            // The page keys are reset to empty strings so both are present before the loop assigns
            // them through the indexer.
            if (this.tilesContent.Keys.Contains("页码"))
            {
                this.tilesContent.Remove("页码");
                this.tilesContent.Add("页码", "");
            }
            if (this.tilesContent.Keys.Contains("总页"))
            {
                this.tilesContent.Remove("总页");
                this.tilesContent.Add("总页", "");
            }
            int pageIndex = 0;
            try
            {
                // Each card receives this.tilesContent and reads it during its own Draw call, so
                // the page values are set just before that call. With three groups, the cards are
                // drawn with 页码 1, 2, 3 and 总页 3.
                foreach (var wir in s.wireGroups)
                {
                    ++pageIndex;
                    this.tilesContent["页码"] = pageIndex.ToString();
                    this.tilesContent["总页"] = s.wireGroups.Count.ToString();

                    SpinCard snp = new PelvolioSpinCard();
                    snp.spinWire = wir;
                    (snp as PelvolioSpinCard).wireConstruct = this.wireConstruct;
                    (snp as PelvolioSpinCard).spinConstruct = this.spinConstruct;
                    snp.xxfxContent = this.xxfxContent;
                    snp.tilesContent = this.tilesContent;
                    snp.insertPoint = p + new Vector3d(0, 0, 0);
                    // Each following card's insertion point is 100 units lower.
                    p += new Vector3d(0, -100, 0);
                    snp.Draw();
                    this.cards.Add(snp);
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any group's card stops the loop and is reported in a message box;
                // cards already drawn stay in cards.
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }

        public override void Pack()
        {
            List<List<ObjectId>> cards = new List<List<ObjectId>>();
            foreach (SpinCard c in this.cards)
            {
                cards.Add(c.entitys);
            }
            // The frame block reuses the title values without the card block name and insertion
            // point attributes, under the block name 绞线工艺卡外框. Without title values, only the block
            // name is set.
            StringPair tiles;
            if (this.tilesContent != null)
            {
                tiles = new StringPair(this.tilesContent.Keys, this.tilesContent ^ this.tilesContent.Keys);
                tiles.Remove("块名");
                tiles.Remove("插入点X");
                tiles.Remove("插入点Y");
                tiles.Add("块名", "绞线工艺卡外框");
            }
            else
            {
                tiles = new StringPair(new string[]{"块名"}, 
                                       new string[]{"绞线工艺卡外框"}
                                       );
            }

            int pageIndex = 0;
            List<EntityPack> clufs = new List<EntityPack>();
            Point3d p3d = new Point3d(this.startPoint.X, this.startPoint.Y, this.startPoint.Z);
            // Each pass fills one frame starting at p3d within the given shift bounds, and the
            // next frame sits 300 units lower. The loop ends when cards is empty or a Pack call
            // returns false, which also shows an alert.
            while (cards.Count > 0)
            {
                EntityPack clu = new EntityPack();
                clu.outFrame = tiles;
                clu.minShift = new Point2d(5, -285);
                clu.maxShift = new Point2d(205, -5);
                clu.vertShift = new Point2d(0, 5);
                clu.insertPoint = new Point2d(p3d.X, p3d.Y);

                if (clu.Pack(cards) == false)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                clufs.Add(clu);
                p3d -= new Vector3d(0, 300, 0);
            }
            // Frames are numbered only after all of them are built, so each knows the total; three
            // frames get pages 1, 2 and 3 of 3.
            pageIndex = 0;
            while (pageIndex < clufs.Count)
            {
                clufs[pageIndex].SetPage(1 + pageIndex);
                clufs[pageIndex].TotalPage(clufs.Count);
                pageIndex++;
            }
        }
    }
}
