/*
 * Draws the Solmenia short-circuit diagrams in a row. Draw extracts the wire-end table and gathers
 * the short-circuit descriptions from both imported and generated sources. For each description it
 * builds a ShortCutSolmenia through _init_one_short, gives it the colour dictionary and title
 * content, draws it and keeps it in _shortCuts. Pack does nothing, so the drawn entities stay in
 * place.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace Wire
{
    public class AllShortCutSolmenia : AllShortCut
    {
        public WireColor colorDict { get; set; }
        protected List<ShortCut> _mshortCuts { get; set; }//短接图的字典

        /// <summary>
        /// The wire-end table is taken from the _wireEnds field that _extract_wire_ends fills, so
        /// that extraction has to run before any diagram is built.
        /// </summary>
        protected override ShortCut _init_one_short(Fenbevia.StringTable wireContent, Fenbevia.StringTable sourceContent, Fenbevia.StringTable wireEnds, Fenbevia.StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut short1 = new ShortCutSolmenia();
            short1.wireContent = wireContent;
            short1.sourceContent = sourceContent;
            short1.wireEnds = _wireEnds;

            short1.shortDescrib = shortDescrib; short1.center = insertPoint; return short1;
        }//初始化短路图
        public override void Draw()
        {
            _extract_wire_ends();//提取线头字典
            Fenbevia.StringTable shorts = _extract_short_describ();//提取“系统参数表中”所有的属于（外部导入）短接图的描述
            shorts.AddRange(this._extract_merge_describ());//提取“系统参数表中”所有的属于（系统根据短接说明生成）短接图的描述
            Point3d insertPoint = _get_point();
            Point2d insertPoint1 = new Point2d(insertPoint.X, insertPoint.Y);
            // Each short-circuit diagram is placed 150 units to the right of the previous one. The
            // cast requires _init_one_short to return a ShortCutSolmenia.
            foreach (Fenbevia.StringPair sp in shorts)
            {
                ShortCut short1 = this._init_one_short(this.wireContent, this.sourceContent, _wireEnds, sp, insertPoint1);
                ((ShortCutSolmenia)short1).colorDict = colorDict;
                ((ShortCutSolmenia)short1).tilesContent = tilesContent;

                //绘制短接
                short1.Draw();
                _shortCuts.Add(short1);//将绘制好的短路放入到short字典中
                insertPoint1 = insertPoint1 + new Vector2d(150, 0);
            }
        }
        public override void Pack() { }//y预装图需要始终内存中
    }//多个短接图
}
