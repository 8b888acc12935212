/*
 * Draws one work station's sheet: a title frame block carrying the station, page and total-page
 * values, followed by one IxnotixConnectorFix per position stacked downward. DrawTable places the
 * frame at startPoint and sets the first connector point 300 units below it. DrawConnector then
 * moves the point 40 units below each drawn connector's minimum corner. Each block group is added
 * to workfixlist, and all of their ObjectIds are also collected in workentitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Fenbevia;
using System.Runtime.Remoting.Messaging;

namespace Wire
{
    public class IxnotixWorkFix : WorkFix
    {
        public List<ObjectId> workentitys { get; set; }

        public IxnotixWorkFix(
            string WorkCode,
            StringTable SourceContent,
            StringPair TilesContent,
            Point3d StartPoint,
            List<ObjectId> AllDwg) : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            workentitys = new List<ObjectId>();

        }
        /// <summary>
        /// Returns true only when every character is an ASCII digit, 48 through 57. "12" passes,
        /// "1a" fails, and an empty string returns true.
        /// </summary>
        public bool bolNum(string temp)
        {
            for (int i = 0; i < temp.Length; i++)
            {
                int asciiCode = temp[i];

                if (!((asciiCode >= 48) && (asciiCode <= 57)))
                {
                    return false;
                }
            }
            return true;
        }


        protected override void DrawTable()
        {
            List<ObjectId> DrawObject = new List<ObjectId>();

            StringPair data = new StringPair(tilesContent);//工装板表格
            data.Add("工位", this.workCode);
            // The page values are removed before they are added, so they replace any values
            // already present in the title data.
            if (data.Keys.Contains("总页")) { data.Remove("总页"); }
            data.Add("总页", totalPage.ToString());
            if (data.Keys.Contains("页码")) { data.Remove("页码"); }
            data.Add("页码", currentPage.ToString());
            StringTable dataa = new StringTable();

            // The block name and insert offsets are replaced, so the frame block is placed exactly
            // at startPoint.
            data.Remove("块名");data.Remove("插入点X");data.Remove("插入点Y");
            data.Add("块名", ("昆山葓桥预装外框"));data.Add("插入点X","0.0");data.Add("插入点Y", "0.0");
            dataa.Add(data);
            // With a single row, Aggregate returns that row as is and never calls the lambda.
            StringPair index = dataa.Aggregate((p, n) => n = n + p);
            ObjectId p1 = AttribBlock.InsertBlock(index, this.startPoint);
            workentitys.Add(p1);
            DrawObject.Add(p1);
            this.workfixlist.Add(DrawObject);
            // The first connector starts 300 units below the frame's insert point.
            _current_insert_point = startPoint - new Vector3d(0, 300, 0);
        }

        protected override void DrawConnector(string posit)
        {
            ConnectorFix wf = new IxnotixConnectorFix(workCode, posit, sourceContent, tilesContent, _current_insert_point, allDwg);
            if (this.colorDict != null)
            {
                wf.colorDict = this.colorDict;
            }
            // curys is always passed on, while colorDict is set only when present.
            wf.curys = curys;
            wf.Draw();
            List<ObjectId> Main_entitys = wf.entitys;
            workfixlist.Add(Main_entitys);
            for (int i = 0; i < Main_entitys.Count(); i++)
            {
                workentitys.Add(Main_entitys[i]);
            }
            // Connectors stack downward: a MinCorner of (10,-420) puts the next one at (10,-460),
            // which also takes its X from that corner.
            _current_insert_point = wf.MinCorner() - new Vector3d(0, 40, 0);
        }
    }
}
