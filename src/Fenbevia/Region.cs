/// 功能: 为CAD加强 区域相关的 功能
/// 代码:  #UTF-8

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Fenbevia
{
    // 区域
    // 由 多个 DWG 图元 以及 块 组成
    // 
    public class Region
    {
        //  区域对象
        // 
        // - 包含的所有ObjectId 包括块以及线条
        // - 是否有必要细分为子图块区域等?
        // - 属性: 
        //    == 块名 块值
        //    == 字符串 编码 412   "*"


        // 从cell文件或者 DWG CAD文件中解析出区域来
        //        
        private bool generated;


        // 区域中包含的所有CAD 对象
        private List<ObjectId> allDwg{get;set;}

        // 计算得到的子区域
        private List<SubRegion> regions{get;set;}

        // 生成区域
        public Region(List<ObjectId> allSkitch)
        {
            // Sub-regions start empty and are built only once, on the first query made through any
            // of the three public methods, which then set generated to true.
            regions = new List<SubRegion>();
            // The caller's list is kept as given. It is the only source of entities for both the
            // location scan and the per-location entity search.
            allDwg = allSkitch;
            generated = false;
        }

        // 寻找打火图块

        private List<ObjectId> _get_end_skitchs(string posit,List<ObjectId> skitchs)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var ed = doc.Editor;

            // Collects the ids of entities tagged with posit. An empty result means that no
            // qualifying entity carries that position.
            var end_skitchs = new List<ObjectId>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // An entity is kept when the second value of its wire-position XData equals posit,
                // unless it is a block reference whose attributes include 位置. For example, a line
                // tagged P07 is kept for posit P07, but a connector block tagged P07 that has a 位置
                // attribute is skipped.
                foreach (var id in skitchs)
                {
                    var ent = tr.GetObject(id,OpenMode.ForRead) as Entity;
                    // 尝试获得扩展数据
                    TypedValue[] arr = new TypedValue[] { };
                    // If reading the XData throws an AutoCAD exception, an alert is shown and arr
                    // stays empty, so the entity is simply not selected.
                    try
                    {
                        var buffer = ent.GetXDataForApplication("wire-position");
                        if (buffer != null)
                        {
                            arr = buffer.AsArray();
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception err)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Error:\n" + err.Message);
                    }


                    // The first XData item is the registered application name, so the position
                    // string is read from index 1.
                    if (arr.Count() > 0 && arr[1].Value.ToString() == posit)
                    {
                        // 打火图块 , 判断属性 是否含有"位置"属性
                        if (!(ent is BlockReference && AttribBlock.ExtractBlockAttrib(ent).Keys.Contains("位置")))
                        {
                            end_skitchs.Add(ent.ObjectId);

                        }


                    }

                }
            }

            return end_skitchs;



        }




                // 解析出所有位置清单
        //  

        private List<string> get_locations()
        {


            // Locations come from two sources: the 位置 attribute of connector blocks, and the
            // second XData value of any entity tagged with wire-position.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            var tb = new StringTable(AttribBlock.DataSourceFromEntitys(allDwg));

            // The tables taken with ^ for 块名 连接器 and for 虚拟连接器 are joined with += before their 位置
            // column is read, so both kinds of connector contribute locations.
            var tb_jk = tb ^ new StringPair(new string[] { "块名" }, new string[] { "连接器" });
            var tb_nk = tb ^ new StringPair(new string[] { "块名" }, new string[] { "虚拟连接器" });

            tb_jk += tb_nk;

            var list = new List<string>();

            foreach (var line in tb_jk)
            {
                var stri = line["位置"];
                // The attribute pass adds each location only once.
                if (!list.Contains(stri))
                {
                    list.Add(stri);
                }
            }



            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (var id in allDwg)
                {
                    var ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                    // 尝试获得扩展数据
                    TypedValue[] arr = new TypedValue[] { };
                    try
                    {
                        var buffer = ent.GetXDataForApplication("wire-position");
                        if (buffer != null)
                        {
                            arr = buffer.AsArray();
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception err)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("Error:\n" + err.Message);
                    }

                    // Only non-empty position strings are added. This pass does not check for
                    // entries already in the list, so the same location can appear more than once.
                    if (arr.Count() > 0 && arr[1].Value.ToString() != "")
                    {
                        // 得到位置信息
                        list.Add(arr[1].Value.ToString());

                    }
                }
                list.Distinct();
                return list;

            }
        }


        // 自动生成子区域
        // 分解为 各个区域的实体
        private void _generage_sub_regions()
        {
            var locations_ = get_locations();

            // Duplicates from get_locations are removed here. Without this step, one location
            // would produce several identical sub-regions, and lookups would only ever reach the
            // first of them.
            locations_ = locations_.Distinct().ToList();
            foreach(var location in locations_)
            {
                // Every location triggers a full scan of all entities, so the work grows with the
                // number of locations times the number of entities.
                var ents = _get_end_skitchs(location, allDwg);
                var subreg = new SubRegion(ents,location);
                regions.Add(subreg);
            }

        }

        // 查询某个孔位中心坐标
        public List<double> getHoleCoord(string pos, string hole)
        {
            var ret = new List<double>();
            // The generated flag is shared by all three public queries, so whichever one runs
            // first builds the sub-regions and the others reuse them.
            if( generated == false )
            {
                _generage_sub_regions();
                generated = true;
            }

            // Matching is exact string equality on the location, so pos "P07" does not match
            // "p07". When nothing matches, the empty ret is returned.
            foreach(var reg in regions)
            {
                if (reg.location == pos)
                {
                    return reg.getHoleCoord(hole);
                }
            }
            return ret;
        }

        // 查询某个孔位大小 边框
        public List<Point2d> getHolePerimeter(string pos, string hole)
        {
            var ret = new List<Point2d>();
            if (generated == false)
            {
                _generage_sub_regions();
                generated = true;
            }

            // Uses the same lazy build and location lookup as getHoleCoord, and hands the
            // perimeter of the named hole to the matching sub-region.
            foreach (var reg in regions)
            {
                if (reg.location == pos)
                {
                    return reg.getHolePerimeter(hole);
                }
            }

            return ret;
        }

        // 查询任意坐标孔大小
        public List<Point2d> getCoordPerimeter(string pos,Point2d coord)
        {
            var ret = new List<Point2d>();
            if (generated == false)
            {
                _generage_sub_regions();
                generated = true;
            }

            // The first sub-region whose location matches is consulted; an unknown position
            // returns an empty list.
            foreach (var reg in regions)
            {
                if (reg.location == pos)
                {
                    return reg.getCoordPerimeter(coord);
                }
            }

            return ret;

        }


    }


}
