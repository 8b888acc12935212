/*
 * Builds a whole-drawing work header. The constructor offsets the insert point by the drawing's
 * lowest corner. Draw then collects connector positions, draws the table and draws one
 * AllConnectorFix per position at that offset point, storing each connector's entities in
 * workfixlist.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    //此类被全图预装所用
    // 基准头， 未区分是否带连接器， 是否有镜像位置关系，均将1个工位依序放在一个基准头上。

    public class AllWorkFix : WorkFix
    {
        public AllWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)//继承父类
        { //修正插入点。 其底图工位工艺数值线下方的部分应该在插入点的下方。
            Point3d iNile = EntityQuery.MinCorner(AllDwg);

            // The insert point is the start point minus the minimum corner of all drawing
            // entities, e.g. start (100, 50) and corner (20, 10) give (80, 40), so adding the
            // corner back lands on the start point.
            this._current_insert_point = new Point3d(startPoint.X - iNile.X, startPoint.Y - iNile.Y, 0);

        }

        protected override void _get_connector()
        {  // 取得所有连接器和虚拟连接器位置
            StringPair o1 = new StringPair(new string[]{"块名"}, new string[]{"连接器"});
            StringPair o2 = new StringPair(new string[] { "块名" }, new string[] { "虚拟连接器" });
            StringTable connector = this.sourceContent ^ o1;
            StringTable virtualConnector = this.sourceContent ^ o2;
            // Real and virtual connectors are merged so that both get drawn.
            connector += virtualConnector;
            this._all_posit = new List<string>();
            foreach (StringPair kv in connector)
            {
                string posit = kv["位置"];
                // Each position is kept once, in first-seen order, and the list is rebuilt on
                // every call.
                if (!this._all_posit.Contains(posit))
                {
                    this._all_posit.Add(posit);
                }
            }
        }

        protected override void DrawConnector(string posit)
        {
            ConnectorFix connectorFix = new AllConnectorFix(this.workCode, posit, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
            if (this.colorDict != null)
            {
                connectorFix.colorDict = this.colorDict;
            }
            //上边提到ConnectorFix中的插入点在连接器左下角，但在全图预装时代码要将连接器统一的放到那个接近接线表左侧的地方， 
            //在这里，这个地方就是作为基类的ConnectorFix的startPoint
            //而ConnectorFix中的startpoint 被这里代码都置为0。0点， 方便只绘动构建。
            //因为连接器是从属位置件， 所有放到这里，使得与接标处的操作一致。
            //从代码的角度来说是未统一的规范， 但从现场服务的角度 比较符合理解。 ---属于历史遗留代码
            connectorFix.extend = true;
            connectorFix.Draw();
            // Each connector's entity list is added to workfixlist as a whole.
            this.workfixlist.Add(connectorFix.entitys);

        }

        public override void Draw()
        {
            // _get_connector must run first, because the loop below reads _all_posit, which it
            // fills.
            _get_connector();
            DrawTable();
            foreach (string p in this._all_posit)
            {
                DrawConnector(p);
            }
        }
    }
}
