/*
 * Builds the whole-vehicle pre-assembly drawing by creating one AlvotroWorkFix per workstation
 * code and drawing each 350 units to the right of the previous one. It then repacks every
 * workstation's entity group, starting from the picked start point. Draw fills allAlvotroWorkFix
 * and firstpoint, and pack reads both, so pack only has work to do after Draw.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    public class AlvotroPreFix : PreFix
    {
        public List<AlvotroWorkFix> allAlvotroWorkFix { get; set; }
        /// <summary>
        /// Packing origin shared by Draw and pack; pack moves it 300 units right after every pass.
        /// </summary>
        Point3d firstpoint = new Point3d();
        /// <summary>
        /// 构造函数，生成全车预装图
        /// </summary>
        public AlvotroPreFix():base()
        {
            //存储所有工位预装图
            allAlvotroWorkFix = new List<AlvotroWorkFix>();
        }
        public override void Draw()
        {
            startPoint = _get_point();
            firstpoint = startPoint;
            _current_insert_point = startPoint;
            stride = 350;
            int j = 0;
            //按工位生成预装图，并放置在合适的位置
            foreach (string item in workCodes)
            {
                // Page numbers are 1-based: with three workstation codes the pages are 1/3, 2/3
                // and 3/3.
                j++;
                AlvotroWorkFix _workfix = new AlvotroWorkFix(item, sourceContent, tilesContent, _current_insert_point, allDwg);
                // Only a non-null colour dictionary is passed down; otherwise the child keeps its
                // own value.
                if(colorDict != null)
                {
                    _workfix.colorDict = colorDict;
                }
                _workfix.curys = curys;
                allAlvotroWorkFix.Add(_workfix);
                _workfix.totalPage = workCodes.Count;
                _workfix.currentPage = j;
                _workfix.Draw();
                _current_insert_point = _current_insert_point + new Vector3d(stride, 0, 0);

            }
            pack();

        }
        /// <summary>
        ///图纸排序
        /// </summary>
        public void pack()
        {
            List<List<ObjectId>> workfixToPack = new List<List<ObjectId>>();
            foreach (var item in allAlvotroWorkFix)
            {
                workfixToPack.Add(item.workentitys);
            }
            while (workfixToPack.Count > 0)
            {
                if (!(new EntityPack()
                {
                    //工装图纸排列时候j间距
                    minShift = new Point2d(25, -30000),
                    maxShift = new Point2d(30000, -20),
                    //工装图纸插入位置
                    insertPoint = new Point2d(firstpoint.X, firstpoint.Y)
                }).Pack(workfixToPack))
                {
                    // A failed pass shows one alert and ends packing, so no further passes run.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前工位信息超出预设边界，请核查！");
                    return;
                }
                firstpoint = firstpoint + new Vector3d(300, 0, 0);
            }
        }
    }
}
