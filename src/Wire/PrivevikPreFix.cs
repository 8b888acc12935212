/*
 * Two route-label drawers share this file. PrivevikPreFix places one PrivevikWorkFix per work code
 * from the picked point, stepping 500 along X, with each page numbered by its position in
 * workCodes. PrivevikAllPreFix draws a single AllWorkFix with an empty work code as page 1 of 1.
 * It then turns each entity list in that drawer's workfixlist into a named AutoCAD group, so each
 * list's entities can be selected together.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;


namespace Wire
{
    /// <summary>
    /// 路线标识。一次性工位标识和总标识--从导表数据
    /// </summary>
    public class PrivevikPreFix: PreFix
    {
        public override void Draw()
        {
            //插入点查询
            startPoint = _get_point();
            _current_insert_point = startPoint;
            //确定步进值。---按块定义
            stride = 500;

            int current_work_index = 0 ;

            foreach (string workcode in workCodes)
            {
                current_work_index++;
                //单工位标识生成器
               WorkFix Worker = new PrivevikWorkFix(workcode, sourceContent,tilesContent, _current_insert_point, allDwg);
                if (colorDict != null)
                {
                    Worker.colorDict = this.colorDict;
                }
                Worker.curys = this.curys;
                // Total pages is the work-code count, and each station's page is its 1-based
                // position.
                Worker.totalPage= workCodes.Count;
                Worker.currentPage = current_work_index;
                Worker.Draw();
                //确定下一个插入位置
                _current_insert_point += new Vector3d(stride, 0, 0);
            }


        }
    }

    /// <summary>
    /// 路线标识。 组件标识一次性完成--从导表数据
    /// </summary>
    public class PrivevikAllPreFix : PreFix
    {
        /// <summary>
        /// Builds a selectable group from the given ids and stores it in the drawing's group
        /// dictionary under posit. This happens within one transaction on the active document's
        /// database, and AddNewlyCreatedDBObject and Commit make the group part of the drawing.
        /// </summary>
        public void _group_entitys(List<ObjectId> entitys, string posit)
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //使用Addappend函数来进行成组选中
                Group NewGroup = new Group();
                foreach(ObjectId id  in entitys)
                {
                    NewGroup.Append(id);
                }
                //用ObjectId来标识组
                //把实体组放进字典中
                //打开Group字典
                DBDictionary groupDict = trans.GetObject(db.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;

                //把组设为选中状态
                NewGroup.Selectable = true;

                groupDict.SetAt(posit, NewGroup);
                //记录修改
                trans.AddNewlyCreatedDBObject(NewGroup, true);

                //关闭图形，使改变有效
                trans.Commit();

            }
        }
        public override void Draw()
        {
            //插入点查询
            startPoint = _get_point();
            _current_insert_point = startPoint;
            //单工位标识生成器
            WorkFix Worker = new AllWorkFix("", sourceContent, tilesContent, _current_insert_point, allDwg);
            if (colorDict != null)
            {
                Worker.colorDict = this.colorDict;
            }
            Worker.totalPage = 1;
            Worker.currentPage = 1;
            Worker.Draw();

            //得到的是把实体按照组别进行存储---后面需要进行组别选择；
            List<List<ObjectId>> NewGroup = Worker.workfixlist;

            int i = 0;

            //直接使用实体来创建组；
            foreach(List<ObjectId> entitys in NewGroup)
            {
                 i = i + 1;

                 // Group names follow list order as Group1g, Group2g and so on, numbering from 1
                 // on each Draw call.
                 string Name_stri = "Group" + i.ToString() + "g";

                _group_entitys(entitys, Name_stri);
            }

            //确定下一个插入位置
            _current_insert_point += new Vector3d(stride, 0, 0);
        }
    }
}
