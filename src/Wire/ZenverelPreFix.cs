/*
 * Lays out one sub-assembly sheet per work code. Draw picks a start point and draws a
 * ZenverelWorkFix for each code, 350 units right of the previous one, numbered count of total, and
 * collects them. pack then hands every sheet's entity list to EntityPack, starting at the first
 * point.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;

namespace Wire
{
    public class ZenverelPreFix : PreFix
    {
        public List<ZenverelWorkFix> allZenverelWorkFix { get; set; }
        public ZenverelPreFix()
        {
           allZenverelWorkFix = new List<ZenverelWorkFix>();
            
        }

        private Point3d firstpoint = new Point3d();
        public override void Draw()
        {
            startPoint = _get_point();
            firstpoint = startPoint;
            _current_insert_point = startPoint;
            stride = 350;
            int count = 0;
            foreach (string code in this.workCodes)
            {
                count++;
                WorkFix workfix = new ZenverelWorkFix(code, sourceContent, this.tilesContent, _current_insert_point, allDwg);
                // colorDict is passed only when it is set; otherwise the work fix keeps its own
                // value.
                if (colorDict != null)
                {
                   workfix.colorDict = colorDict;
                }
                workfix.curys = curys;
                workfix.totalPage = this.workCodes.Count;
                workfix.currentPage = count;
                workfix.Draw();
                // The cast holds because workfix was created as a ZenverelWorkFix just above.
                allZenverelWorkFix.Add(((ZenverelWorkFix)workfix));
                _current_insert_point = _current_insert_point+ new Vector3d(stride, 0, 0);
            }
            pack();
        }
        public void pack()
        {
            List<List<ObjectId>> temp = new List<List<ObjectId>>();
            foreach (ZenverelWorkFix item in allZenverelWorkFix)
            {
                temp.Add(item.workentitys);
            }

            Boolean value = false;
            // The loop stops when temp is empty or when Pack returns false, which shows one alert;
            // each further pass moves the pack origin 300 units to the right.
            while (temp.Count > 0)
            {
                Fenbevia.EntityPack entitypack = new Fenbevia.EntityPack();
                // Every pass uses the same fixed shift bounds and the current firstpoint as its
                // origin.
                entitypack.minShift = new Point2d(25, -30000);
                entitypack.maxShift = new Point2d(30000, -20);
                entitypack.insertPoint = new Point2d(firstpoint.X, firstpoint.Y);

                value = entitypack.Pack(temp);

                if(value==false)
                {
                    CadApp.ShowAlertDialog("当前工位信息超出预设边界，请核查！");
                    break;
                }
               
                firstpoint = firstpoint + new Vector3d(300, 0, 0);
            }
        }
    }
}
