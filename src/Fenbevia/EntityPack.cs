/*
 * Places groups of entities one after another into a rectangular area through Pack, and can insert
 * an attributed frame block first. Once the frame exists, its page, workstation and total-page
 * attributes can be filled. Pack must run before the attribute setters, because they only act once
 * framObj holds the inserted frame. The area runs from insertPoint offset by minShift to
 * insertPoint offset by maxShift. Each placed group is moved in the drawing by the shift that
 * PackOne reports.
 */
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbevia
{
    public class EntityPack
    {
        /// <summary>
        /// Attribute tag to value pairs for the frame block; an empty dictionary means no frame is
        /// inserted.
        /// </summary>
        public Dictionary<string, string> outFrame { get; set; }
        public Point2d minShift { get; set; }
        public Point2d maxShift { get; set; }
        public Point2d insertPoint { get; set; }
        /// <summary>
        /// Extra margin, also given to Pack. After the first group, each group's box is widened to
        /// the left by X and raised by Y before PackOne sees it.
        /// </summary>
        public Point2d vertShift { get; set; }
        public ObjectId framObj { get; set; }
        public bool vertical { get; set; }

        public EntityPack()
        {
            outFrame = new Dictionary<string, string>();
            framObj = ObjectId.Null;
            vertShift = new Point2d(0, 0);
            vertical = false;
        }


        /// <summary>
        /// Moves every entity in ids by the vector from the origin to (shift.X, shift.Y, 0) and
        /// commits once, so a failed cast on any id drops all moves made in this call.
        /// </summary>
        private void _group_move(List<ObjectId> ids, Point2d shift)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            TransactionManager database = doc.Database.TransactionManager;
            using (Transaction trans = database.StartTransaction())
            {
                foreach (ObjectId mb in ids)
                {
                    Entity entity1 = (Entity)trans.GetObject(mb, OpenMode.ForWrite);
                    Point3d sourcePt = new Point3d(0,0,0);
                    Vector3d vec = sourcePt.GetVectorTo(new Point3d( shift.X, shift.Y, 0));
                    entity1.TransformBy(Matrix3d.Displacement(vec));
                }
                trans.Commit();
            }
        }

        //进行成组排版，至少排入一组时返回true
        public bool Pack(List<List<ObjectId>> tempList)
        {
            // A new frame is inserted at insertPoint on every call where outFrame has entries, and
            // framObj is overwritten with its id.
            if(outFrame != null && outFrame.Keys.Count() != 0 )
            {
                this.framObj = AttribBlock.InsertBlock(outFrame,
                    new Point3d(insertPoint.X, insertPoint.Y, 0));
            }

            Fenbevia.Pack pack = new Fenbevia.Pack(insertPoint + minShift.GetAsVector(), 
                insertPoint + maxShift.GetAsVector(), this.vertShift);
            //记录没有排版是第一次排版还是循环排版，如果第一次排版不能排进去，则肯定执行到这里
            int beginPack = 0;
            //进行循环成组排版
            while(tempList.Count > 0 )
            {
                // Groups are taken from the front of the caller's list and removed once placed, so
                // on return tempList holds only the groups that did not fit.
                List<ObjectId> temp = tempList[0];
                Point3d min = EntityQuery.MinCorner(temp);
                Point3d max = EntityQuery.MaxCorner(temp);

                Point2d minP = new Point2d();
                Point2d maxP = new Point2d();
                if (beginPack == 0)
                {
                    minP = new Point2d(min.X, min.Y);
                    maxP = new Point2d(max.X, max.Y);
                } else
                {
                    // For example, a box from (10,5) to (30,20) with vertShift (2,3) is offered to
                    // PackOne as (8,5) to (30,23).
                    minP = new Point2d(min.X - vertShift.X, min.Y);
                    maxP = new Point2d(max.X, max.Y + vertShift.Y);
                }

                Point2d realShift = new Point2d();
                bool p = pack.PackOne(minP, maxP, out realShift, vertical);
                if (p)
                {
                    _group_move(temp, realShift);
                    tempList.RemoveAt(0);
                    beginPack += 1;
                } else
                {
                    // The result is false only when the very first group fails to fit. Once any
                    // group has been placed, the result is true even if groups remain.
                    if (beginPack == 0)
                    {
                        return false;
                    } else
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        public virtual bool SetPage(int page)
        {
            // With no frame, because Pack has not run or outFrame was empty, there is no block to
            // update, so each setter returns false.
            if(this.framObj == ObjectId.Null)
            {
                return false;
            }
            Dictionary<string, string> frame = new Dictionary<string, string>();
            frame.Add("页码", page.ToString());
            AttribBlock.UpdateBlockAttrib(this.framObj, frame);
            return true;
        }

        /// <summary>
        /// The workstation value is an int, and it fills the frame's workstation attribute.
        /// </summary>
        public virtual bool SetWorkCode(int workCode)
        {
            if(this.framObj == ObjectId.Null)
            {
                return false;
            }
            Dictionary<string, string> frame = new Dictionary<string, string>();
            frame.Add("工位", workCode.ToString());
            AttribBlock.UpdateBlockAttrib(this.framObj, frame);
            return true;
        }

        public virtual bool TotalPage(int totalPage)
        {
            if(this.framObj == ObjectId.Null)
            {
                return false;
            }
            Dictionary<string, string> frame = new Dictionary<string, string>();
            frame.Add("总页", totalPage.ToString());
            AttribBlock.UpdateBlockAttrib(this.framObj, frame);
            return true;
        }
    }
}
