/*
 * Draws one station sheet: a title frame block whose attributes come from the title content, then
 * the connector views stacked downward beneath it. DrawTable and DrawConnector share
 * _current_insert_point. The frame sets it 20 units below the start point, and each connector view
 * moves it 40 units below that view's minimum corner, so the call order decides the layout. Every
 * connector's entities are kept both as a group in workfixlist and flat in workentitys.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    public class SelveraWorkFix : WorkFix
    {
        /// <summary>
        /// Flat list of entity ids from every connector view drawn on this sheet, in drawing order.
        /// </summary>
        public List<ObjectId> workentitys { get; set; }

        public SelveraWorkFix(String WorkCode, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            workentitys = new List<ObjectId>();
        }

        protected override void DrawTable()
        {
            List<ObjectId> objIds = new List<ObjectId>();
            // The frame attributes start from the title content plus the station code.
            StringPair attri = new StringPair(tilesContent);

            attri.Add("工位", workCode);

            //主项目代号
            String main = "";

            String linenumber = "";

            if (attri.Keys.Contains("主项目代号") && (attri["主项目代号"].Length > 0))
            {
                main = attri["主项目代号"];
            }
            if (attri.Keys.Contains("线束编号") && (attri["线束编号"].Length > 0))
            {
                linenumber = attri["线束编号"];

                // The code becomes the project code, the last five characters of 线束编号, and a
                // two-digit station: "AB", "X123456" and station "3" give "AB-23456-03". A harness
                // number shorter than five characters adds only the dash, and an absent or empty
                // 线束编号 skips that segment.
                if (linenumber.Length >= 5)
                {
                    main = main + "-" + linenumber.Remove(0, linenumber.Length - 5);
                }
                else
                {
                    main = main + "-";
                }
            }

            if (workCode.Length > 0)
            {
                if (workCode.Length == 1)
                {
                    main = main + "-0" + workCode;
                }
                else
                {
                    main = main + "-" + workCode;
                }
            }

            // The composed code and the page counters replace any values that came from the title
            // content.
            if (attri.Keys.Contains("主项目代号"))
            {
                attri.Remove("主项目代号");
            }

            attri.Add("主项目代号", main);

            if (attri.Keys.Contains("总页"))
            {
                attri.Remove("总页");
            }

            attri.Add("总页", totalPage.ToString());

            if (attri.Keys.Contains("页码"))
            {
                attri.Remove("页码");
            }

            attri.Add("页码", currentPage.ToString());

            StringTable insert = new StringTable();

            // The block name and the 插入点X and 插入点Y attributes are overwritten with a fixed frame
            // name and 0.0, whatever the title content held; the block itself is placed at
            // startPoint.
            attri.Remove("块名");
            attri.Remove("插入点X");
            attri.Remove("插入点Y");
            attri.Add("块名", "芜湖瑞昌分装外框");
            attri.Add("插入点X", "0.0");
            attri.Add("插入点Y", "0.0");

            insert.Add(attri);

            // With a single row in the table, Aggregate returns that row unchanged.
            StringPair aggsp = insert.Aggregate((p, n) => n += p);

            var objid = AttribBlock.InsertBlock(aggsp, startPoint);
            objIds.Add(objid);

            workfixlist.Add(objIds);

            _current_insert_point = startPoint - new Vector3d(0, 20, 0);
        }

        /// <summary>
        /// Gathers the info lines for one position, draws its connector view at the current insert
        /// point, and moves the point below it. The lines go in this order: the position when
        /// non-empty, the 功能 of the first connector row, that row's 名称:编码, then 名称:编码 for each
        /// accessory not named 端子 or 防水栓.
        /// </summary>
        protected override void DrawConnector(string posit)
        {
            List<string> allinfors = new List<string>();

            if (posit != "")
            {
                allinfors.Add(posit);
            }

            // 1. 提取信息
            // 1.1 插头名称、英文代号、col
            String name = "";

            var spline = new StringPair(new[] { "块名", "位置" }, new[] { "连接器", posit });
            var splinev = new StringPair(new[] { "块名", "位置" }, new[] { "虚拟连接器", posit });
            var stline = (this.sourceContent ^ spline) + (this.sourceContent ^ splinev);

            if (stline.Count() > 0)
            {
                StringPair tempsp = stline[0];

                if (tempsp.Keys.Contains("功能"))
                {
                    if (tempsp["功能"] != "")
                    {
                        allinfors.Add(tempsp["功能"]);
                    }
                }

                if (tempsp.Keys.Contains("名称"))
                {
                    if (tempsp["名称"] != "")
                    {
                        name = tempsp["名称"];
                    }
                }

                if (tempsp.Keys.Contains("编码"))
                {
                    if (tempsp["编码"] != "")
                    {
                        name = name + ":" + tempsp["编码"];
                    }
                }
                // The name line is added whenever a connector row exists, even if 名称 and 编码 are
                // both empty; with only a code it reads ":code".
                allinfors.Add(name);
            }

            // 1.2 附件信息：名称、col
            var sp = new StringPair(new[] { "块名", "位置" }, new[] { "附件", posit });

            StringTable temtable = this.sourceContent ^ sp;
            
            temtable.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
            temtable.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");

            if (temtable.Count() > 0)
            {
                for (var i = 0; i < temtable.Count(); i++)
                {
                    String accessoryname = "";
                    StringPair temp = temtable[i];

                    if (temp.Keys.Contains("名称"))
                    {
                        if (temp["名称"] != "")
                        {
                            accessoryname = temp["名称"];
                        }
                    }

                    if (temp.Keys.Contains("编码"))
                    {
                        if (temp["编码"] != "")
                        {
                            accessoryname = accessoryname + ":" + temp["编码"];
                        }
                    }
                    // Added for every remaining accessory row, in the same name:code form as the
                    // connector line.
                    allinfors.Add(accessoryname);
                }
            }

            ConnectorFix workconnector = new SelveraConnectorFix(workCode, posit, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);

            if (this.colorDict != null)
            {
                workconnector.colorDict = this.colorDict;
            }
            workconnector.curys = this.curys;
            ((SelveraConnectorFix)workconnector).allinfors = allinfors;
            workconnector.Draw();

            List<ObjectId> objs = workconnector.entitys; //连接器子类外框
            workfixlist.Add(objs);

            int index = objs.Count();

            for (int i = 0; i < index; ++i)
            {
                workentitys.Add(objs[i]);
            }

            // The next connector view starts 40 units below this one's minimum corner.
            _current_insert_point = workconnector.MinCorner() - new Vector3d(0, 40, 0);
        }
    }
}
