/*
 * Reads fixture-board branch data from user-selected polylines. SelectDwg gathers picked ids and
 * passes them through delete_socket_frame, which keeps polylines carrying zx-start-end extended
 * data and erases frame rectangles. _one_branch_info turns one kept polyline into a pair of start
 * and end position names and coordinates. WorkBoardInfo runs the chain and throws when the
 * selection or the extracted rows come back empty.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Fenbevia;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace Wire {
    public class WorkBoard {
        public static List<ObjectId> SelectDwg() {

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = doc.Editor;

            PromptSelectionOptions pso = new PromptSelectionOptions();

            //设置过滤器
            TypedValue[] filList = new TypedValue[2];
            SelectionFilter filter = new SelectionFilter(filList);//创建一个过滤链

            //设置提示信息
            pso.MessageForAdding = "\n请框选工装板:";
            pso.AllowDuplicates = false;//不允许接受重复选择
            pso.AllowSubSelections = true;//允许子选择（按住SHIFT键可以进入子选择）
            pso.RejectObjectsFromNonCurrentSpace = true;//不允许不是来自当前空间的对象
            pso.RejectObjectsOnLockedLayers = false;//不拒绝锁定图层上的对象


            //开始选择
            PromptSelectionResult psr = ed.GetSelection(pso);
            List<ObjectId> _result = new List<ObjectId>();
            // A cancelled selection returns an empty list, which WorkBoardInfo turns into an
            // error.
            if (psr.Status != PromptStatus.OK) {
                return _result;
            }

            for (int i = 0; i < psr.Value.Count; i++) {
                _result.Add(psr.Value[i].ObjectId);
            }

            //为了适应2022年的需求增加一个手动删除选择列表中拉线矩形框的功能 2023.6.19
            _result = delete_socket_frame(_result);

            return _result;
        }

        /// <summary>
        /// 处理框选列表中的图元， 将多段线去掉 判断读取属性块中的XDATA，如果有为真实数据 将拉矩形框直接删除。
        /// </summary>
        /// <param name="ids">框选列表</param>
        /// <returns></returns>
        static public List<ObjectId> delete_socket_frame(List<ObjectId> ids) {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            List<ObjectId> new_ids = new List<ObjectId>();

            using (Transaction trans = db.TransactionManager.StartTransaction()) {
                // Three outcomes per id: a polyline with zx-start-end data is kept; a polyline
                // with zx-board but no zx-start-end data is erased from the drawing; anything else
                // stays in the drawing but is dropped from the list.
                foreach (var id in ids) {
                    var db_obj = trans.GetObject(id, OpenMode.ForRead);
                    
                    var xdata = db_obj.GetXDataForApplication("zx-board");
                    var xdata_start_end = db_obj.GetXDataForApplication("zx-start-end");
                    
                    if(xdata_start_end != null && db_obj is Polyline) {
                        db_obj.Close();
                        new_ids.Add(id);//只有在真实数据模式下才可以加进绘制列表里去。
                    }
                    else if (xdata_start_end == null && xdata != null && db_obj is Polyline) {  //删除拉矩形框
                        db_obj.UpgradeOpen();
                        db_obj.Erase();
                        db_obj.Close();
                    }
                    else {
                        db_obj.Close();
                    }
                }
                trans.Commit();
            }
            return new_ids;
        }

        static public StringPair _one_branch_info(ObjectId id) {
            StringPair result = new StringPair();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Transaction db_trans = doc.TransactionManager.StartTransaction();
            var db_obj = db_trans.GetObject(id, OpenMode.ForRead);

            // Without zx-start-end data an empty pair is returned, which
            // _workboard_info_from_entitys skips.
            ResultBuffer xdata_start_end = db_obj.GetXDataForApplication("zx-start-end");

            TypedValue[] datas;
            if(xdata_start_end != null) {
                datas = db_obj.GetXDataForApplication("zx-start-end").AsArray();
            }
            else {
                return result;
            }

            // Element 0 of an xdata buffer is the registered application name, so the start
            // position is element 1 and the optional end position element 2, each read only when
            // it is an ASCII string.
            if (datas[1].TypeCode == (int)DxfCode.ExtendedDataAsciiString) {
                string start_pos = datas[1].Value.ToString();
                result.Add("起点位置", start_pos);
            }

            if(datas.Count() >= 3 && datas[2].TypeCode == (int)DxfCode.ExtendedDataAsciiString) {
                string end_pos = datas[2].Value.ToString();
                result.Add("终点位置", end_pos);
            }

            // The entity is read as a curve for its end points, stored as strings under separate X
            // and Y keys.
            Curve db_obj_curve = db_obj as Curve;
            Point3d start_point = db_obj_curve.StartPoint;

            Point3d end_point = db_obj_curve.EndPoint;
            db_trans.Commit();
            result.Add("起点X坐标", start_point.X.ToString());
            result.Add("起点Y坐标", start_point.Y.ToString());
            result.Add("终点X坐标", end_point.X.ToString());
            result.Add("终点Y坐标", end_point.Y.ToString());

            return result;
        }
        /// <summary>
        /// 根据ids列表获取一系列的工装板线所有信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        static public StringTable _workboard_info_from_entitys(List<ObjectId> ids) {
            StringTable result = new StringTable();

            foreach (var id in ids) {
                var t = _one_branch_info(id);
                // Ids yielding no keys are skipped, so the table holds only branches with
                // zx-start-end data.
                if (t.Keys.Count() != 0) {
                    result.Add(t);
                }
            }
            return result;
        }

        //对外接口
        static public StringTable WorkBoardInfo() {
            var entitys = SelectDwg();
            if (entitys.Count() == 0) {
                throw new System.Exception("没有选中一个分支段，可能你没有框选到工装板1:1图");
            }
            var brs = _workboard_info_from_entitys(entitys);
            //报错检查 放到外面抛出去 
            if (brs.Count() == 0) {
                throw new System.Exception("没有从图纸中提取到任何有用信息，请确认你选择的是一个有效的工装板图纸...");
            }
            
            return brs;
        }
    }
}
