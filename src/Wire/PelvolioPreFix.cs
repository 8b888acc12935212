/*
 * Draws the assembly drawing as one column per work station. PelvolioPreFix.Draw creates a
 * PelvolioWorkFix for each work code, gives it its page number out of the code count and places
 * the columns 350 units apart. In each station, DrawTable inserts the title block and
 * DrawConnector inserts each connector. Both record their entities in workfixlist and advance
 * _current_insert_point, which sets where the next piece goes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Colors;
namespace Wire
{
    /// <summary>
    /// 结合图
    /// </summary>
    public class PelvolioWorkFix : WorkFix
    {
        public PelvolioWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint,List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent,StartPoint,AllDwg)
        {
        }
        protected override void DrawTable()
        {
            List<ObjectId> entis = new List<ObjectId>();

            StringPair tileContent = new StringPair(tilesContent);

            tileContent.Add("工位", workCode);

            // Existing page keys are removed first, so this station's total and current page
            // replace them.
            if (tileContent.Keys.Contains("总页"))
            {
                tileContent.Remove("总页");
            }
            tileContent.Add("总页", totalPage.ToString());

            if (tileContent.Keys.Contains("页码"))
            {
                tileContent.Remove("页码");
            }
            tileContent.Add("页码", currentPage.ToString());

            StringTable ST = new StringTable();

            tileContent.Remove("块名");
            tileContent.Remove("插入点X");
            tileContent.Remove("插入点Y");

            // The block is inserted as the station's process drawing with zeroed insertion point
            // attributes; its real location is the startPoint passed to InsertBlock.
            tileContent.Add("块名", "分装工艺图");
            tileContent.Add("插入点X", "0.0");
            tileContent.Add("插入点Y", "0.0");

            ST.Add(tileContent);

            // ST holds exactly one row, so Aggregate returns that row without calling the lambda.
            StringPair allTileContent = ST.Aggregate((StringPair p, StringPair n) => { return n += p; });

            ObjectId tableId = AttribBlock.InsertBlock(allTileContent, startPoint);
            entis.Add(tableId);
            workfixlist.Add(entis);
            // Subtracting (-130, 50) puts the first connector 130 units right of the title block's
            // point and 50 units below it.
            _current_insert_point = startPoint - new Vector3d(-130, 50.0, 0.0);
        }

        protected override void DrawConnector(string posit)
        {
            ConnectorFix cf = new PelvolioConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point,allDwg);
            // colorDict is passed only when it is set; otherwise the connector keeps its own
            // value.
            if (colorDict != null)
            {
                cf.colorDict = colorDict;
            }
            cf.curys = curys;
            cf.Draw();
            List<ObjectId> entis = cf.entitys;

            workfixlist.Add(entis);

            // Each next connector starts 20 units below the lowest corner of the one just drawn,
            // so connectors stack downward.
            _current_insert_point = cf.MinCorner() - new Vector3d(0.0, 20.0, 0.0);
        }
    }

    /// <summary>
    /// 结合图
    /// </summary>
    public class PelvolioPreFix : PreFix
    {
        /// <summary>
        /// 绘制
        /// </summary>
        public override void Draw()
        {
            startPoint = _get_point();
            _current_insert_point = startPoint;
            // Station columns are 350 units apart; the third of five codes starts 700 units right
            // of the start point and shows page 3 of 5.
            stride = 350.0;
            int i = 0;
            foreach (var item in workCodes)
            {
                i++;
                WorkFix df = new PelvolioWorkFix(item, sourceContent, tilesContent, _current_insert_point,allDwg);
                if (colorDict != null)
                {
                    df.colorDict = colorDict;
                }
                df.curys = curys;
                df.totalPage = workCodes.Count;
                df.currentPage = i;
                df.Draw();
                _current_insert_point += new Vector3d(stride, 0.0, 0.0);
            }
        }
    }
}
