/*
 * Builds one connector's part of a pre-assembly drawing in the active AutoCAD document. Draw runs
 * a fixed sequence, and each step relies on state the earlier ones set. First, outline entities
 * tagged with this position are copied into model space. Their copy offset is stored in _shift,
 * which the connector and wire steps reuse to place their blocks. Every new entity id is collected
 * in entitys, which the mirror, scale and extend steps then transform as one group. Wire records
 * are filtered from sourceContent by position and work code, and each is drawn as a WireFix kept
 * in _wires. The optional extend step looks those up by wire number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.OleDb;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using CLM = Autodesk.AutoCAD.Colors.ColorMethod;
using Fenbevia;


namespace Wire
{
    // 护套类
    public class ConnectorFix
    {
        /// <summary>
        /// Displacement from the source outline's top-left corner to startPoint. It is set by
        /// _auto_locate_skitchs and read by _draw_connector and _draw_wire, so those must run after
        /// it.
        /// </summary>
        protected Point3d _shift;
        protected string _posit;
        // The position code, read as gx by the subclasses.
        public string gx { get { return _posit; } }
        /// <summary>
        /// WireFix objects drawn by _draw_wire; _wire_block_extend matches wire blocks against
        /// these by their 线号 value.
        /// </summary>
        protected List<WireFix> _wires;

        public string workCode { get; set; } //工序代号
        public StringTable sourceContent { get; set; }  //预装图源文本内容
        public StringPair tilesContent { get; set; }  //属性表格内容
        public StringTable colorDict { get; set; }    //颜色对照表

        public Point3d startPoint { get; set; }
        /// <summary>
        /// Source entities searched for outline geometry belonging to _posit; they are cloned,
        /// never modified.
        /// </summary>
        public List<ObjectId> allDwg { get; set; }
        /// <summary>
        /// Ids of every entity this connector has created; the mirror, scale and extend steps act
        /// on exactly this list.
        /// </summary>
        public List<ObjectId> entitys { get; set; }
        public bool mirror { get; set; }
        public bool extend { get; set; }
        /// <summary>
        /// Scale factor applied about basePoint after mirroring; a value within 1e-6 of 1 skips
        /// scaling.
        /// </summary>
        public double factor { get; set; }
        public string curys { get; set; }
        public Point3d basePoint { get; set; }
        public string curyztx { get; set; }

        public StringTable ljqtable { get; set; }
        public StringTable tsljqtable { get; set; }

        public ConnectorFix()
        {
            workCode = "";
            sourceContent = new StringTable();
            tilesContent = new StringPair();
            ljqtable = new StringTable();
            tsljqtable = new StringTable();
            startPoint = new Point3d(0, 0, 0);
            allDwg = new List<ObjectId>();
            entitys = new List<ObjectId>();
            mirror = true;
            extend = false; factor = 1;
            basePoint = new Point3d(0, 0, 0);
            _wires = new List<WireFix>();
            _posit = "";
        }
        /// <summary>
        /// colorDict is not assigned here, so it stays null unless set later, and _draw_wire then
        /// skips colour parsing.
        /// </summary>
        public ConnectorFix(string WorkCode, string Posit, StringTable SourceContent
            , StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
        {
            workCode = WorkCode;
            sourceContent = SourceContent;
            tilesContent = TilesContent;
            ljqtable = new StringTable();
            tsljqtable = new StringTable();
            startPoint = StartPoint;
            allDwg = AllDwg;
            entitys = new List<ObjectId>();
            mirror = true;
            extend = false; factor = 1;
            try
            {
                // Only the exact values 是 and 否 change mirror; any other value, or an exception
                // from the lookup, leaves it true.
                if (TilesContent["镜像"] == "是") { mirror = true; }
                if (TilesContent["镜像"] == "否") { mirror = false; }
            }
            catch { }
            _wires = new List<WireFix>();
            _posit = Posit;
        }

        // 获取所有护套位置的图元
        protected static List<ObjectId> _get_end_skitchs(string posit,
            List<ObjectId> skitchs)
        {
            Database currentDatabase = Application.DocumentManager.MdiActiveDocument.Database;
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;

            // Collects the entities whose wire-position XData value equals posit. Reading is done
            // in a transaction that is never committed, which is enough because nothing is opened
            // for write.
            List<ObjectId> skitchlst = new List<ObjectId>();

            using (Transaction tran = currentDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId skitch in skitchs)
                {
                    Entity ent = tran.GetObject(skitch, OpenMode.ForRead) as Entity;

                    TypedValue[] tvs = { };
                    try
                    {
                        // The buffer for a registered application begins with the application
                        // name, so the position value is the element at index 1.
                        ResultBuffer resultBuffer = ent.GetXDataForApplication("wire-position");
                        if (resultBuffer != null)
                        {
                            tvs = resultBuffer.AsArray();
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        Application.ShowAlertDialog("Error:\n" + ex.Message);
                    }

                    // Entities without this XData keep the empty array and are ignored; a read
                    // error is shown in an alert and the loop continues.
                    if (tvs.Count() > 0)
                    {
                        string opos = tvs[1].Value.ToString();
                        if (opos == posit)
                        {
                            if (ent is BlockReference)
                            {
                                var brf = ent as BlockReference;
                                var dic = AttribBlock.ExtractBlockAttrib(brf);
                                // Block references carrying a 位置 attribute are skipped, so only
                                // outline geometry is copied from the source.
                                if (dic.Keys.Contains("位置")) { continue; }
                                skitchlst.Add(ent.ObjectId);

                            }
                            else
                            {
                                skitchlst.Add(ent.ObjectId);
                            }
                        }
                    }


                }
            }
            return skitchlst;
        }
        // 复制护套外形图元
        protected static List<ObjectId> _copy_end_skitchs(string posit,
            Point3d shift, List<ObjectId> allDwg)
        {
            // One displacement shared by all clones keeps the copied outline's internal layout
            // intact.
            Matrix3d move = Matrix3d.Displacement(new Vector3d(shift.X, shift.Y, shift.Z));
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            List<ObjectId> lstent = new List<ObjectId>();

            List<ObjectId> srcent = allDwg;
            using (Transaction tran = database.TransactionManager.StartTransaction())
            {
                BlockTable bt = tran.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tran.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                foreach (ObjectId stch in srcent)
                {
                    Entity entity = tran.GetObject(stch, OpenMode.ForRead) as Entity;
                    // The clone is moved and appended to model space, leaving the source entity
                    // where it was; the returned ids are the new copies in source order.
                    Entity clone = (entity as Entity).Clone() as Entity;
                    clone.TransformBy(move);
                    btr.AppendEntity(clone);
                    tran.AddNewlyCreatedDBObject(clone, true);
                    lstent.Add(clone.ObjectId);
                }
                tran.Commit();
            }
            return lstent;
        }

        // 获取多线段面积
        private double _get_area(List<Point2d> perimeter)
        {
            // Shoelace formula, with the closing edge (last to first) as the start term. For the
            // square (0,0),(10,0),(10,10),(0,10) the terms are 0, 0, 100 and 100, which gives
            // 200/2 = 100. The absolute value makes the winding order irrelevant. An empty list
            // would index -1, so callers check Count first.
            int n = perimeter.Count;
            double area = perimeter[n - 1].X * perimeter[0].Y
                - perimeter[0].X * perimeter[n - 1].Y;
            for (int i = 1; i < perimeter.Count; i++)
            {
                area += perimeter[i - 1].X * perimeter[i].Y
                    - perimeter[i].X * perimeter[i - 1].Y;
            }
            if (area < 0) { area = -area; }
            return area / 2;
        }

        protected virtual void _wire_block_extend()
        {
            // Fits each wire, together with its wire-number block, into the region around that
            // block's position. The region is found through the Region built from the connector's
            // entities. Only regions whose polygon area is under 3000 are refitted.
            var ps = new Fenbevia.Region(entitys);
            var wires = new List<Entity>();
            var wireDescs = new StringTable();

            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tran = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId pt in entitys)
                {
                    Entity ent = tran.GetObject(pt, OpenMode.ForRead, false) as Entity;
                    if (ent is BlockReference)
                    {
                        BlockReference brf = ent as BlockReference;
                        var desc = new StringPair(AttribBlock.ExtractBlockAttrib(brf));
                        if (desc.Keys.Contains("线号"))
                        {
                            wires.Add(ent);
                            wireDescs.Add(desc);
                        }
                    }
                }

                // 打断的孔位
                List<string> holes = (from p in wireDescs
                                      select p.Keys.Contains("孔位") ? p["孔位"] : "").ToList();
                // Blank 孔位 values are dropped so wires without a hole are not grouped together.
                holes.RemoveAll(p => { if (p == "") { return true; } return false; });
                var merge_holes = holes.Distinct().ToList();
                // A hole is kept in merge_holes only if two or more wires name it; e.g. holes A,
                // A, B gives merge_holes = [A].
                merge_holes = merge_holes.FindAll(p => { return holes.FindAll(q => q == p).Count() >= 2; });
                // Wires sharing a hole are removed from both lists, so their blocks are left
                // unfitted.
                wireDescs.RemoveAll(p => p.Keys.Contains("孔位") && merge_holes.Contains(p["孔位"]));
                wires.RemoveAll(p => { var add = new StringPair(AttribBlock
                    .ExtractBlockAttrib(p)); return add.Keys.Contains("孔位") && merge_holes.Contains(add["孔位"]); });



                foreach (Entity wire in wires)
                {
                    var blockRef = wire as BlockReference;
                    StringPair wireDesc = new StringPair(AttribBlock.ExtractBlockAttrib(blockRef));
                    if (wireDesc.Keys.Contains("线号"))
                    {
                        // 找到对应的线图元
                        var wireFix = _wires.Find(p => p.describ["线号"] == wireDesc["线号"]);
                        // Wire blocks with no drawn WireFix of the same wire number are left
                        // untouched.
                        if (wireFix != null)
                        {
                            var blpp = blockRef.Position;
                            // p is treated as the region polygon; an empty result means no region
                            // was found and the wire is not moved.
                            var p = ps.getCoordPerimeter(_posit, new Point2d(blpp.X, blpp.Y));

                            var entIds = wireFix.entitys.Select(q => q).ToList();
                            entIds.Add(wire.Id);
                            // The fitted group is the WireFix entities plus the wire-number block
                            // itself, measured together by BoundQuery.
                            if (p.Count > 0)
                            {
                                try
                                {
                                    var qer = new BoundQuery(entIds);//这个区的图元
                                    var maxPt = qer.maxCorner;
                                    var minPt = qer.minCorner;
                                    var width = maxPt.X - minPt.X;
                                    var height = maxPt.Y - minPt.Y;
                                    var cente = qer.center;

                                    double area = _get_area(p);
                                    // Regions of 3000 or more square drawing units are left as
                                    // drawn.
                                    if (area < 3000)
                                    {
                                        var maxX = p.Select(pp => pp.X).Max();
                                        var minX = p.Select(pp => pp.X).Min();
                                        var soX = maxX - minX;
                                        var maxY = p.Select(pp => pp.Y).Max();
                                        var minY = p.Select(pp => pp.Y).Min();
                                        var soY = maxY - minY;

                                        // The smaller of the two fit ratios is used, with 5%
                                        // margin, so the group fits both ways. E.g. a region 40×20
                                        // and a group 50×10 give 0.76 and 1.9, so the scale is
                                        // 0.76.
                                        var scaleX = new List<double> { soX / width * 0.95, soY / height * 0.95 }.Min();
                                        var sc = new Point3d((maxX + minX) / 2, (maxY + minY) / 2, 0);

                                        var to = Matrix3d.Displacement(new Point3d(sc.X, sc.Y, 0) - new Point3d(cente.X, cente.Y, 0));
                                        // The composed matrix first scales about the group's old
                                        // centre, then moves that centre onto the centre of the
                                        // polygon's bounding box.
                                        to  *= Matrix3d.Scaling(scaleX, new Point3d(cente.X, cente.Y, 0));

                                        // Duplicates are removed so no entity is transformed
                                        // twice.
                                        entIds = entIds.Distinct().ToList();
                                        foreach (ObjectId etid in entIds)
                                        {
                                            var eti = tran.GetObject(etid, OpenMode.ForWrite, false) as Entity;
                                            eti.TransformBy(to);
                                            eti.Close();
                                        }
                                    }
                                }
                                catch (System.Exception)
                                {
                                }
                            }

                        }
                    }
                }


                tran.Commit();
            }

        }

        // 自动匹配位置
        protected virtual void _auto_locate_skitchs()
        {
            // Finds the outline for _posit and sets _shift from it. A position with no tagged
            // entities throws, since nothing later can be placed.
            var srcent = _get_end_skitchs(_posit, allDwg);
            if (srcent.Count() == 0)
            {
                throw new System.Exception("程序没有发现护套外形图有位置 " + _posit + "归属，"
                    + " 请确认已经将护套位置的图元赋位置值了。");
            }
            Point3d minpt = srcent.MinCorner();
            Point3d maxpt = srcent.MaxCorner();
            // The anchor is the top-left corner: minimum X with maximum Y.
            Point2d insPt = new Point2d(minpt.X, maxpt.Y);

            // E.g. startPoint (100,200) with outline bounds (10,5)–(60,40) gives anchor (10,40)
            // and shift (90,160).
            this._shift = new Point3d(startPoint.X - insPt.X, startPoint.Y - insPt.Y, 0);
            entitys = _copy_end_skitchs(_posit, this._shift, srcent);
        }

        protected virtual void _draw_connector()
        {
            StringPair skitch = new StringPair(new string[] { "块名", "位置" }
                , new string[] { "连接器", _posit });
            StringPair virtual_skitch = new StringPair(new string[] { "块名", "位置" }
                , new string[] { "虚拟连接器", _posit });

            // Records at this position whose block name is either 连接器 or 虚拟连接器 are combined into
            // one table.
            var filter = sourceContent ^ skitch;
            filter += sourceContent ^ virtual_skitch;

            if (filter.Count() > 0)
            {
                // 暂时只能考虑单连接器
                var desc = filter[0];
                // Only the first matching record is inserted, offset by the same _shift as the
                // outline; further matches are ignored.
                this.entitys.Add(AttribBlock.InsertBlock(desc, this._shift));
            }
            else
            {
                throw new System.Exception("在位置" + _posit + "没有找到对应的连接器属性块请核查。");
            }
        }

        protected virtual void _draw_attachment()
        {
        }


        protected virtual void _draw_wire()
        {
            // Only records with a 线号 key are kept as wire rows.
            StringTable wires = this.sourceContent + new StringTable();
            wires.RemoveAll(p => { return !p.Keys.Contains("线号"); });

            StringPair filters = new StringPair(new string[] { "位置", "工位" }
                , new string[] { this._posit, this.workCode });

            // Wire rows are narrowed to those matching both this position and the current work
            // code.
            StringTable query = wires ^ filters;

            // 颜色加载
            var noc = "";
            // When a colour table exists, rows with a colour are replaced by their parsed form.
            // Rows with an empty colour keep their text, and their wire numbers are reported
            // together in one alert.
            if (colorDict != null)
            {
                WireColor wc = new WireColor(colorDict);

                for (int i = 0; i < query.Count(); i++)
                {
                    if (query[i]["颜色"] != "")
                    {
                        query[i] = wc.RecordColorParse(query[i]);
                    }
                    else { noc += query[i]["线号"] + " "; }                                   
                }
                if (noc != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + noc + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
                               
            }

            foreach (StringPair wire in query)
            {
                // Each wire is offset by _shift, like the outline and connector, so all parts stay
                // aligned.
                WireFix fix = new WireFix(wire, this._shift);
                // The wire block named by the title content, as AllConnectorFix takes it, else 预装.
                fix.blockName = this.tilesContent.Keys.Contains("电线块名") ? this.tilesContent["电线块名"] : "预装";
                fix.colorDict = colorDict;
                fix.curys = curys;
                fix.Draw();
                _wires.Add(fix);
                // The wire's entities join entitys so that mirroring and scaling move them with
                // the rest.
                this.entitys.AddRange(fix.entitys);
            }
        }

        protected virtual void _mirror()
        {
            // When mirroring is off, or nothing has been drawn, the entities stay as they are.
            if (!mirror) { return; }
            if (entitys.Count == 0) { return; }
            Point3d maxpt = entitys.MaxCorner();
            Point3d minpt = entitys.MinCorner();
            // The axis is the vertical centre line of the whole group. E.g. bounds X 100..300 give
            // axis x = 200, so a point at x = 120 moves to 280.
            double mirror_x = (maxpt.X + minpt.X) / 2;
            Matrix3d mirrorMatrix = this._mirror_matrix(mirror_x);

            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tran = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId entId in entitys)
                {
                    Entity ent = tran.GetObject(entId, OpenMode.ForWrite) as Entity;
                    this._mirror_shift(ent, mirrorMatrix);
                }
                tran.Commit();
            }

        }

        // [函数]计算底框左下角坐标
        public Point3d MinCorner()
        {
            return entitys.MinCorner();
        }

        // 返回镜像距离是x的镜像矩阵
        protected Matrix3d _mirror_matrix(double mirror_X)
        {
            // A line through (x,0) and (x,10) is vertical, so a point in the XY plane keeps its Y
            // while its X becomes 2x − X.
            Matrix3d matrix =
                Matrix3d.Mirroring(new Line3d(
                    new Point3d(mirror_X, 0, 0), new Point3d(mirror_X, 10, 0)));
            return matrix;
        }

        // 镜像缩放
        protected void _mirror_shift(Entity ent, Matrix3d mirrorMatrix)
        {
            // Block references are only moved to the mirror image of their insertion point, so
            // their contents are not reversed.
            if (ent is BlockReference)
            {
                BlockReference block = ent as BlockReference;
                Point3d insPt = block.Position;
                Point3d mirrorPt = insPt.TransformBy(mirrorMatrix);

                Matrix3d displacement = Matrix3d.Displacement(mirrorPt - insPt);
                block.TransformBy(displacement);
            }
            else if (ent is DBText)
            {
                DBText dbText = ent as DBText;
                var ext = dbText.GeometricExtents;
                var mins = ext.MinPoint;
                var maxs = ext.MaxPoint;
                var mirrorMatrix1 = this._mirror_matrix(maxs.X);

                // Two reflections across the same line cancel, so the text keeps its reading
                // direction. The extents measured afterwards give shiftOne, which is half the
                // change in right edge plus half the text height.
                ent.TransformBy(mirrorMatrix1); // 先hack 镜像
                ext = dbText.GeometricExtents;
                ent.TransformBy(mirrorMatrix1);
                var height = dbText.Height;
                var maxs1 = ent.GeometricExtents.MaxPoint;
                var shiftOne = (maxs1.X - maxs.X+height) / 2;


                // The point shiftOne left of the original right edge is mirrored across the group
                // axis, and the text is moved by that point's displacement.
                var mirsh = new Point3d(maxs.X-shiftOne,maxs.Y, maxs.Z);
                var mirpt = mirsh.TransformBy(mirrorMatrix);
                Matrix3d displacement = Matrix3d.Displacement(mirpt - mirsh);
                ent.TransformBy(displacement);
            }
            else if (ent is MText)
            {
                MText dbText = ent as MText;
                // The text is reflected across the group axis, then reflected again about the
                // centre of its own bounding points. This puts it back in readable form at the
                // mirrored position.
                ent.TransformBy(mirrorMatrix);
                var mtexts = dbText.GetBoundingPoints();
                var minStX = new List<Point3d>();
                var maxStX = new List<Point3d>();
                foreach (Point3d p in mtexts) { minStX.Add(p); maxStX.Add(p); }
                minStX.Sort((p, q) => p.X.CompareTo(q.X));
                maxStX.Sort((p, q) => q.X.CompareTo(p.X));
                // The first element of each sorted list is the minimum and maximum X, so mirror_x
                // is the midpoint of the text's horizontal extent.
                var mirror_x = (minStX[0].X + maxStX[0].X) / 2;
                var mirrorMatrix2 = this._mirror_matrix(mirror_x);
                ent.TransformBy(mirrorMatrix2);
            }
            else
            {
                // All other entity types are reflected geometrically across the group axis.
                ent.TransformBy(mirrorMatrix);
            }
        }

        // 进行缩放的队形矩阵
        protected Matrix3d _scale_matrix(Point3d basePt, double factor)
        {
            Matrix3d matrix =
                Matrix3d.Scaling(factor, basePt);
            return matrix;
        }

        // 经行缩放
        protected void _scale_factor(Entity ent, Matrix3d scaleMatrix)
        {
            ent.TransformBy(scaleMatrix);
        }

        // 缩放源跳图元
        protected void _scale(Point3d basePt, double factor)
        {
            // A factor within 1e-6 of 1 does nothing, which avoids opening every entity for write.
            if (Math.Abs(factor - 1) < 1e-6) { return; }
            Matrix3d scaleMatrix = this._scale_matrix(basePt, factor);

            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tran = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId entId in entitys)
                {
                    Entity entity = tran.GetObject(entId, OpenMode.ForWrite) as Entity;
                    this._scale_factor(entity, scaleMatrix);
                }
                tran.Commit();
            }


        }


        protected virtual List<string> _connector_handles()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database; // 获取当前操作数据库           

            List<string> handles = new List<string>();
            // Returns the handles of the curves and single-line texts among the drawn entities;
            // other entity types are left out.
            using (Transaction tran = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in entitys)
                {
                    Entity ent = tran.GetObject(id, OpenMode.ForWrite) as Entity;
                    if (ent is Curve || ent is DBText)
                    {
                        handles.Add(ent.Handle.ToString());
                    }
                }
            }
            return handles;
        }


        /// <summary>
        /// The call order is required. _auto_locate_skitchs sets _shift before the connector and
        /// wires use it, _draw_wire fills _wires before the extend step reads it, and scaling about
        /// basePoint happens after mirroring.
        /// </summary>
        public virtual void Draw()
        {
            // 区域图元种图复制
            _auto_locate_skitchs();

            // 绘制连接器
            _draw_connector();

            // 绘制附件
            _draw_attachment();

            // 绘制线
            _draw_wire();

            // 镜像操作
            _mirror();

            // 放缩操作
            _scale(this.basePoint, this.factor);

            //护套的线器长度延伸
            if (extend)
            {
                // Extension runs after mirroring and scaling, so regions and wire groups are
                // measured at their final positions.
                this._wire_block_extend();
            }
        }
    }

}
