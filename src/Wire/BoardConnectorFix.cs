/*
 * Draws one fixture-board connector position by copying the outline entities tagged with gx to the
 * start point, inserting the matching connector block, and drawing each wire's color ring and
 * text. The constructor reads mirroring and scale from the title pair. Draw runs the base drawing,
 * then pack, then _group_entitys. _auto_locate_skitchs sets _shift and insertPoint, which the
 * wire, connector and pack steps use, and entitys collects every new id so the final group holds
 * them all.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fenbevia;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace Wire {
    public class BoardConnectorFix : ConnectorFix {
        /// <summary>
        /// Chooses the anchor in _auto_locate_skitchs: 右, 左, 上 or 下; any other value keeps the
        /// lower-left corner.
        /// </summary>
        public string dic { get; set; }
        /// <summary>
        /// Each inner list is one unit for pack; _draw_connector adds the connector block as a
        /// single-id unit.
        /// </summary>
        public List<List<ObjectId>> allentitys = new List<List<ObjectId>>();
        public Point2d insertPoint = new Point2d();


        //参数工位号  起始点    额外信息  工装板所有图号
        public BoardConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) {
            // Defaults are set before the try so a failing lookup leaves them in place: with no 镜像
            // key the lookup throws and factor stays 1.0; with a non-numeric 比例因子, mirror is
            // already set and factor stays 1.0. Values other than 是 or 否 keep mirror false.
            this.mirror = false;
            this.factor = 1.0;

            try {
                if (TilesContent["镜像"] == "是") {
                    this.mirror = true;
                }
                else if (TilesContent["镜像"] == "否") {
                    this.mirror = false;
                }

                if (TilesContent.Keys.Contains("比例因子")&& TilesContent["比例因子"]!="") {
                    this.factor =Convert.ToDouble(TilesContent["比例因子"]);
                }
                else {
                    this.factor = 1.0;
                }
            }
            catch {

            }
        }

        public override void Draw() {

            // pack and grouping come after base.Draw because they read insertPoint, allentitys and
            // entitys, which in this class only the drawing overrides fill in.
            base.Draw();
            
                this.pack();


            this._group_entitys();

        }

        public void _group_entitys() {

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction tr = db.TransactionManager.StartTransaction();

            using (tr) {
                //创建组
                Group group = new Group();
                // Members come from entitys, so every id the drawing steps added ends up in one
                // selectable group.
                foreach(var item in this.entitys) {
                    group.Append(item);
                }

                DBDictionary groups = tr.GetObject(db.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;

                group.Selectable = true;
                // The group is keyed by the position gx; SetAt replaces any existing entry of that
                // name.
                groups.SetAt(this.gx, group);

                tr.AddNewlyCreatedDBObject(group, true);
                tr.Commit();

            }
        }

        protected override void _draw_wire() {    //绘制导线
            // Rows without a 线号 key are dropped, then ^ with the 位置 pair gives the rows for this
            // position.
            var wireRows = this.sourceContent + new StringTable();
            wireRows.RemoveAll(p => !p.Keys.Contains("线号"));
            string[] field = new string[] { "位置" };
            string[] value = new string[] { this.gx};
            var position = new StringPair(field, value);

            var positionWires = wireRows^position;

            //如果颜色字典不为空，那么根据颜色字典对原先读取的线色进行解析
            string not_record_color = "";
            if(this.colorDict != null) {
                //实例化颜色对象
                WireColor color = new WireColor(this.colorDict);


                // Rows with a 颜色 value are rewritten by RecordColorParse; rows without one add
                // their wire number, e.g. "12 15 ", to a single alert after the loop.
                for(int i= 0; i < positionWires.Count; i++) {
                    if(positionWires[i]["颜色"]!="") {
                        positionWires[i] = color.RecordColorParse(positionWires[i]); //将颜色字典中的解析录入到接线记录中去
                    }
                    else {
                        not_record_color += positionWires[i]["线号"]+" ";                //记录下为空的线色以供用户提醒
                    }
                }
                //提示颜色为空的线号 
                if (not_record_color != "") {
                    Application.ShowAlertDialog("图纸上\"" + not_record_color + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            // Two passes over the same rows: the first draws color rings, the second builds a
            // fresh BoardWireFix per row for the text, so _wires gains two objects per row. Only
            // the text pass gets colorDict, curys and tilesContent, and setting tilesContent can
            // change its block name.
            foreach (var item in positionWires) {
                WireFix wire = new BoardWireFix(item, this._shift);
                wire.DrawSeHuan();
                this._wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
            foreach (var item in positionWires) {
                WireFix wire = new BoardWireFix(item, this._shift);
                wire.colorDict = colorDict;
                ((BoardWireFix)wire).tilesContent = this.tilesContent;
                wire.curys = this.curys;
                wire.DrawText();
                this._wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
            
            

        }


        //自动定位 支持向左 向右
        protected override void _auto_locate_skitchs() {

            //获取图元边界
            var entitys_all = ConnectorFix._get_end_skitchs(this.gx, this.allDwg);
            // No outline entity carries this position, so drawing stops with an error.
            if (entitys_all.Count() == 0) {
                throw new System.Exception("程序没有发现护套外形图有位置 " + this.gx + "归属， 请确认已经将护套位置的图元赋位置值了。");
            }

            // The anchor is the point moved onto startPoint: 右 uses the middle of the left edge, 左
            // the right edge, 上 the bottom center, 下 the top center, others the lower-left corner.
            // Example: extents (10,20)-(50,60) with 右 give anchor (10,40); with startPoint
            // (100,100), _shift becomes (90,60).
            Point3d min_point = EntityQuery.MinCorner(entitys_all);
            Point3d max_point = EntityQuery.MaxCorner(entitys_all);
            //两种对齐方式 设置不同的锚定点

            if (this.dic == "右") {
                min_point = new Point3d(min_point.X, (min_point.Y + max_point.Y) / 2, 0);
            }
            else if (this.dic == "左") {
                min_point = new Point3d(max_point.X, (min_point.Y + max_point.Y) / 2, 0);
            }
            else if (this.dic == "上") {
                min_point = new Point3d((min_point.X + max_point.X) / 2, min_point.Y, 0);
            }
            else if (this.dic == "下") {
                min_point = new Point3d((min_point.X + max_point.X) / 2, max_point.Y, 0);
            }

            //根据left_bottonmap的差值平移图元 到绘图区 并返回绘制好的图元对象 以备调整用
            this._shift = this.startPoint - new Vector3d(min_point.X, min_point.Y, 0);


            this.entitys = _copy_end_skitchs(this.gx, this._shift, entitys_all);
            Point3d maxPoint = EntityQuery.MaxCorner(this.entitys);
            // Measured on the copied outline: 5 right of and 10 above its top-right corner.
            this.insertPoint = new Point2d(maxPoint.X + 5, maxPoint.Y + 10);

        }


        //从拼板图中拾取连接器
        protected override void _draw_connector() {


            // Both 连接器 and 虚拟连接器 rows at this position count; only the first is inserted, shifted
            // by _shift, and added to entitys and as its own unit in allentitys.
            var connectors = this.sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", this.gx});
            connectors += this.sourceContent ^ new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", this.gx });
            if(connectors.Count() > 0) {
                var description = connectors[0];
                var id = AttribBlock.InsertBlock(description, this._shift);
                this.entitys.Add(id);
                var connectorGroup = new List<ObjectId>();
                connectorGroup.Add(id);
                this.allentitys.Add(connectorGroup);
            }
            else {
                throw new System.Exception("在位置"+this.gx+"没有找到对应的连接器属性块请核查。");
            }
        }

        public virtual void pack() {
            
            var insertPoint = this.insertPoint;

            // insertPoint is read once, so each pass packs from the same point, and the loop ends
            // only once allentitys is empty, which relies on Pack consuming the units.
            while (this.allentitys.Count() > 0) {
                var eP = new EntityPack() {

                    //最小偏移图元向左
                    minShift = new Point2d(25, -30000),
                    //最大偏移图元向右
                    maxShift = new Point2d(30000, -20),
                    //向下偏移
                    vertical = true,
                    vertShift = new Point2d(0, 2),

                    insertPoint = new Point2d(insertPoint.X, insertPoint.Y)
                };

                eP.Pack(this.allentitys);
                
            }
            
        }
    }
}
