/*
 * Lays out one drawing sheet per work code in a row, then packs the drawn entities. Draw picks a
 * start point and creates a TeltadorWorkFix for each work code at insertion points 350 units apart
 * along X. Each one gets the shared colors, curys and page numbers before it draws itself. pack
 * then hands every sheet's entity id list to EntityPack, anchored at the first picked point. After
 * each pass it moves that anchor 300 units right, and it stops with an alert when a pass fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    public class TeltadorPreFix : PreFix
    {
        // 工位Fix
        public List<TeltadorWorkFix> allTeltadorWorkFix { get; set; }
        
        /// <summary>
        /// Holds the picked start point for pack; Draw sets it and pack moves it right after each
        /// successful pass.
        /// </summary>
        private Point3d firstpoint = new Point3d();

        public TeltadorPreFix()
        {
            this.allTeltadorWorkFix = new List<TeltadorWorkFix>();
        }

        public override void Draw()
        {
            // 设定起始点
            this.startPoint = this._get_point();
            // 记录起始点
            firstpoint = startPoint;
            // this._current_insert_point一开始是startpoint
            _current_insert_point = this.startPoint;

            // With stride 350, the third work code is drawn at startPoint + (700, 0, 0).
            this.stride = 350;
            int i = 0;
            // 绘制工位
            foreach (var workcode in this.workCodes)
            {
                i++;
                var fix = new TeltadorWorkFix(workcode, this.sourceContent, this.tilesContent, this._current_insert_point, this.allDwg);
                if (this.colorDict != null)
                    fix.colorDict = this.colorDict;
                fix.curys = curys;

                // 将fix加入allfix
                this.allTeltadorWorkFix.Add(fix);

                // 为fix设置两个总页码参数
                fix.totalPage = workCodes.Count();
                // Page numbers are 1-based: with three work codes the sheets are pages 1, 2 and 3
                // of 3.
                fix.currentPage = i;

                // 画图
                fix.Draw();
                // 计算下一个插入点
                _current_insert_point += new Vector3d(this.stride, 0, 0);
            }
            // Must run after the loop, because pack reads each sheet's workentitys, which are
            // filled only by fix.Draw.
            this.pack();
        }

        /// <summary>
        /// 摆放实体
        /// </summary>
        public void pack()
        {
            // 获取每一个工位实例的workentitys
            List<List<ObjectId>> list = new List<List<ObjectId>>();
            foreach (var each in allTeltadorWorkFix)
            {
                list.Add(each.workentitys);
            }
            // Keeps packing while the list still has entries, reusing the current anchor point
            // each time.
            while (list.Count > 0)
            {
                EntityPack temppack = new EntityPack();
                // Shift bounds passed to EntityPack: X from 25 to 30000 and Y from -30000 to -20,
                // relative to the insert point.
                temppack.minShift = new Point2d(25, -30000);
                temppack.maxShift = new Point2d(30000, -20);
                temppack.insertPoint = new Point2d(firstpoint.X, firstpoint.Y);
                var deal = temppack.Pack(list);
                if (!deal)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前工位信息超出预设边界，请核查！");
                    // On failure the remaining entities stay where they were drawn.
                    return;
                }
                // 用300dis的距离的x变量进行移动，避免文字遮挡
                firstpoint += new Vector3d(300, 0, 0);
            }
        }
    }
}
