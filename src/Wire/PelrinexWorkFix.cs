/*
 * Draws one station's pre-assembly card. DrawTable inserts the header block and sets where the
 * first connector table goes. DrawConnector then draws each connector's table below the previous
 * one. Each call adds its entities to workfixlist as a separate list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

using System.Linq;
using System;
using System.Collections.Generic;



namespace Wire
{
    public class PelrinexWorkFix : WorkFix
    {
        public PelrinexWorkFix(string WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }

        protected override void DrawTable()
        {
            List<ObjectId> entitys = new List<ObjectId>();
            //填写工艺卡头
            StringPair work = new StringPair(tilesContent);
            work.Add("工位", workCode);
            if (work.Keys.Contains("总页")) work.Remove("总页");
            if (work.Keys.Contains("页码")) work.Remove("页码");
            work.Add("总页", totalPage.ToString());
            work.Add("页码", currentPage.ToString());
            work.Remove("块名");
            work.Remove("插入点X");
            work.Remove("插入点Y");
            work.Add("块名", "分装工艺卡");
            work.Add("插入点X", "0.0");
            work.Add("插入点Y", "0.0");
            StringTable temp = new StringTable();
            temp.Add(work);
            // Aggregate over a one-row table returns that row without calling the lambda, so delta
            // holds the same pairs as work.
            StringPair delta = temp.Aggregate((p, n) => n = n + p);
            ObjectId tableHead = AttribBlock.InsertBlock(delta, startPoint);
            entitys.Add(tableHead);

            workfixlist.Add(entitys);
            // The first connector table goes 130 units below the header's insertion point.
            _current_insert_point = startPoint - new Vector3d(0, 130, 0);
        }

        protected override void DrawConnector(string posit)
        {
            // The connector gets colorDict only when it is set, plus curys. It is drawn at
            // _current_insert_point, which is left there by DrawTable or by the previous
            // connector.
            ConnectorFix temp = new PelrinexConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                temp.colorDict = colorDict;
            }
            temp.curys = curys;
            temp.Draw();
            List<ObjectId> connectorents = temp.entitys;
            workfixlist.Add(connectorents);
            _current_insert_point = temp.MinCorner() - new Vector3d(0, 20, 0);  //根据工艺卡的底线坐标确定了下一张表的插入点
        }

    }
}
