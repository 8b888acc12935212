/*
 * Lays out one short-circuit fixture drawing per short description, in a row across the drawing.
 * Draw first gathers the connector ends and the short and merge descriptions, then reads a start
 * point through _get_point. It builds each fixture through _init_one_short, hands it the shared
 * colour translator and title text, draws it and keeps it in _shortCuts.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 简单短接工装布局逻辑的统一实现，主要提供编号脚位的颜色业务逻辑
    /// </summary>
    public class AllShortCutCyderel : AllShortCut
    {
        /// <summary>
        /// 为所有的短接工装统一颜色逻辑提供颜色类
        /// </summary>
        public WireColor colorDict { get; set; }

        protected List<ShortCut> _mshortCuts { get; set; }

        /// <summary>
        /// 制造一个 ShortCutJsry对象，对应短接工装，并且设置该对象的各种参数。
        /// </summary>
        /// <param name="wireContent">该短接工装需要绘制的线束相关信息</param>
        /// <param name="sourceContent">该短接工装需要绘制的线缆来源信息</param>
        /// <param name="wireEnds">线束两端对应的连接器信息</param>
        /// <param name="shortDescrib">该短接工装本身的描述信息，即哪些线缆需要进行短接</param>
        /// <param name="insertPoint">该短接工装的插入坐标点</param>
        /// <returns></returns>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            // The concrete ShortCutCyderel instance is what lets Draw cast the result back to set
            // colorDict and tilesContent.
            ShortCut sc = new ShortCutCyderel();
            sc.wireContent = wireContent;
            sc.sourceContent = sourceContent;
            sc.wireEnds = _wireEnds;
            sc.shortDescrib = shortDescrib;
            sc.center = insertPoint;
            return sc;
        }

        /// <inheritdoc />
        public override void Draw()
        {
            //分别调用两个私有方法取得所有的connector ends 和 简单短接工装的描述信息
            _extract_wire_ends();
            StringTable shortDescribs = _extract_short_describ();
            // Merge descriptions are appended after the plain short descriptions, so they are
            // drawn to their right.
            shortDescribs.AddRange(_extract_merge_describ());

            //start from here
            Point3d p3d = _get_point();
            Point2d start = new Point2d(p3d.X, p3d.Y);
            //接下来就是交付 wireContent ， sourceContent ，wireEnds ，shortDescrib，InsertPoint 五个参数给各个短接图纸
            foreach (var p in shortDescribs)
            {
                ShortCut sc = _init_one_short(wireContent, sourceContent, _wireEnds, p, start);
                ((ShortCutCyderel)sc).colorDict = colorDict;
                ((ShortCutCyderel)sc).tilesContent = tilesContent;
                sc.Draw();
                _shortCuts.Add(sc);
                // Each fixture sits 150 drawing units right of the previous one; three
                // descriptions starting at x = 0 land at 0, 150 and 300.
                start += new Vector2d(150.0, 0.0);
            }
        }

        /// <inheritdoc />
        public override void Pack()
        {
            return;
        }
    }
}
