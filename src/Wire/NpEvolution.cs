/*
 * Defines the 耐普 variants of the wire, connector and work-layout drawers. NpWorkFix draws the
 * frame block with its title and page attributes. For each position it collects connector and
 * accessory text lines and hands them to an NpConnectorFix through allinfors. NpConnectorFix draws
 * the wires for its position and work code, mirrors them, prints those lines beside the drawing
 * and scales the result. Entity ids from the frame and from each connector are gathered in
 * workfixlist, and each next insert point is placed below what was just drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    public class NpWireFix : WireFix
    {
        /// <summary>
        /// Differs from WireFix only in setting the block name to 耐普预装.
        /// </summary>
        public NpWireFix(StringPair Describ, Point3d InsertPoint) : base(Describ, InsertPoint) { blockName = "耐普预装"; }
    }
    public class NpConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Text lines for the annotation block, with the first line printed larger; NpWorkFix
        /// replaces this list before Draw.
        /// </summary>
        public List<String> allinfors { get; set; }
        public NpConnectorFix(String WorkCode, String Posit,
                                StringTable SourceContent, StringPair TilesContent,
                                Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            allinfors = new List<string>();
        }
        protected override void _draw_wire()
        {
            // Rows without a 线号 key are dropped before the search. After it, only rows whose 位置
            // and 工位 match this connector's gx and work code remain.
            StringTable soure = sourceContent + new StringTable();
            soure.RemoveAll(p => { return !p.Keys.Contains("线号"); });
            StringTable wireDescrib = soure ^ new StringPair(new List<String>() { "位置", "工位" }, new List<String>() { gx, workCode });

            String s = "";
            // Color parsing runs only when a color dictionary is set. Rows with an empty 颜色 are
            // left as they are, and their wire numbers are collected, space-separated, into one
            // alert. Without a dictionary no alert is raised.
            if (colorDict != null)
            {
                WireColor cp = new WireColor(colorDict);
                for (int i1 = 0; i1 < wireDescrib.Count; i1++)
                {
                    if (wireDescrib[i1]["颜色"] != "")
                    {
                        wireDescrib[i1] = cp.RecordColorParse(wireDescrib[i1]);
                    }
                    else
                    {
                        s = s + wireDescrib[i1]["线号"] + " ";
                    }
                }
            }
            if (s != "")
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + s + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }
            // Every wire is drawn at the same _shift point, and its entity ids join this
            // connector's list, so the extents measured in _draw_connector include them.
            foreach (StringPair p in wireDescrib)
            {
                WireFix wire = new NpWireFix(p, _shift);
                wire.colorDict = colorDict;
                wire.curys = curys;
                wire.DrawText();
                _wires.Add(wire);
                entitys.AddRange(wire.entitys);
            }
        }
        protected override void _draw_connector()
        {
            // Annotation lines hang from the top-right corner of everything drawn so far. The
            // first sits 5 right and 5 down from that corner at height 3, and each later line is
            // 3.5 lower at height 2.5. Example: a corner at (100, 50) puts lines at (105, 45),
            // (105, 41.5) and (105, 38).
            Point3d max_corner = EntityQuery.MaxCorner(entitys);
            //基元插入点
            Point2d Describ = new Point2d(max_corner.X + 5, max_corner.Y - 5);
            //供方信息注释块
            if (allinfors.Count() > 0)
            {
                Int32 i = 0;
                foreach (var item in allinfors)
                {
                    Point2d inspot = new Point2d(Describ.X, Describ.Y);
                    if (i == 0)
                    {
                        _draw_squre_text(inspot, item, 'L', 3);
                    }
                    else
                    {
                        _draw_squre_text(inspot, item, 'L', 2.5);
                    }
                    i++;
                    Describ = new Point2d(inspot.X, inspot.Y - 3.5);
                }
            }

        }
        /// <summary>
        /// Draws one text at the given point with the given height and alignment, and commits it
        /// right away, so each line is written on its own.
        /// </summary>
        protected void _draw_squre_text(Point2d insert, String infor, Char al, Double h)
        {
            ObjectId id;
            Char ALIGN;
            id = new ObjectId();
            ALIGN = al;
            CadSimpleSkitch css = new CadSimpleSkitch();
            id = css.DrawText(infor, insert, insert, h, 0.8, ALIGN);
            entitys.Add(id);
            css.Commit();
        }
        /// <summary>
        /// Order matters: the annotations are placed after _mirror, so their position comes from
        /// the mirrored extents, and _scale with basePoint and factor runs last.
        /// </summary>
        public override void Draw()
        {
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _draw_connector();
            _scale(basePoint, factor);
        }
    }
    public class NpWorkFix : WorkFix
    {
        public NpWorkFix(String WorkCode, StringTable SourceContent, StringPair TilesContent,
                                Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg) { }

        ///绘制外框
        protected override void DrawTable()
        {
            List<ObjectId> t = new List<ObjectId>();
            // 总页 and 页码 are removed when present, then added again with this page's numbers.
            StringPair att = new StringPair(tilesContent);

            att.Add("工位", workCode);
            if (att.Keys.Contains("总页"))
            {
                att.Remove("总页");
            }
            att.Add("总页", totalPage.ToString());
            if (att.Keys.Contains("页码"))
            {
                att.Remove("页码");
            }
            att.Add("页码", currentPage.ToString());

            StringTable st = new StringTable();
            // The block name and insertion point are overwritten so the row describes the 耐普分装外框
            // block at 0.0, 0.0; the actual position comes from startPoint in InsertBlock.
            att.Remove("块名");
            att.Remove("插入点X");
            att.Remove("插入点Y");
            att.Add("块名", "耐普分装外框");
            att.Add("插入点X", "0.0");
            att.Add("插入点Y", "0.0");
            st.Add(att);
            // With a single row in st, Aggregate returns that row without calling the lambda.
            StringPair text = st.Aggregate((p, n) => n = n + p);

            ObjectId id = AttribBlock.InsertBlock(text, startPoint);
            t.Add(id);
            workfixlist.Add(t);
            // The first connector goes 300 units below the frame's insertion point.
            _current_insert_point = startPoint - new Vector3d(0, 300, 0);
        }

        ///绘制连接器及附件信息
        protected override void DrawConnector(String posit)
        {
            //需要同时获取连接器
            List<String> infors = new List<string>();
            // An empty position adds no line, but it is still used in the searches below.
            if (posit != "")
            {
                infors.Add(posit);
            }

            String infor = "";
            StringPair search = new StringPair(new List<string>() { "块名", "位置" }, new List<string>() { "连接器", posit });
            StringPair makesearch = new StringPair(new List<string>() { "块名", "位置" }, new List<string>() { "虚拟连接器", posit });
            // Rows from both searches are joined and only the first is used. It yields 功能 as one
            // line, then name, code and supplier as another; e.g. 名称 A, 编码 1, 供应商 S gives A：1(S),
            // with a full-width colon where accessories use ':'.
            StringTable result = ((sourceContent ^ search)) + (sourceContent ^ makesearch);
            if (result.Count() > 0)
            {
                StringPair s = result[0];
                if (s.Keys.Contains("功能") && s["功能"] != "") { infors.Add(s["功能"]); }
                if (s.Keys.Contains("名称") && s["名称"] != "") { infor = s["名称"]; }
                if (s.Keys.Contains("编码") && s["编码"] != "") { infor = infor + "：" + s["编码"]; }
                if (s.Keys.Contains("供应商") && s["供应商"] != "") { infor = infor + "(" + s["供应商"] + ")"; }
                infors.Add(infor);
            }

            //附件信息
            StringPair makesearch2 = new StringPair(new List<string>() { "块名", "位置" }, new List<string>() { "附件", posit });
            StringTable result2 = sourceContent ^ makesearch2;
            // Terminals and seals are left out here. Rows without a name key are kept.
            result2.RemoveAll(p => { return p.Keys.Contains("名称") && p["名称"] == "端子"; });
            result2.RemoveAll(p => { return p.Keys.Contains("名称") && p["名称"] == "防水栓"; });

            // Each remaining accessory gives one line in name:code(supplier) form; a row with none
            // of these values still adds an empty line.
            if (result2.Count() > 0)
            {
                for (int i = 0; i < result2.Count(); i++)
                {
                    String info = "";
                    StringPair duanzi = result2[i];
                    if (duanzi.Keys.Contains("名称") && duanzi["名称"] != "") { info = duanzi["名称"]; }
                    if (duanzi.Keys.Contains("编码") && duanzi["编码"] != "") { info = info + ":" + duanzi["编码"]; }
                    if (duanzi.Keys.Contains("供应商") && duanzi["供应商"] != "") { info = info + "(" + duanzi["供应商"] + ")"; }
                    infors.Add(info);
                }
            }
            // The collected lines replace the connector's allinfors before Draw prints them.
            ConnectorFix connector = new NpConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                connector.colorDict = colorDict;
            }
            connector.curys = curys;
            ((NpConnectorFix)connector).allinfors = infors;
            connector.Draw();

            List<ObjectId> c = connector.entitys;
            workfixlist.Add(c);
            // The next connector starts 40 units below the lowest point of this one.
            _current_insert_point = connector.MinCorner() - new Vector3d(0, 40, 0);
        }
    }
}
