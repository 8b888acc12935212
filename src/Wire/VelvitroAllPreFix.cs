/*
 * Draws a pre-assembly sheet in AutoCAD. VelvitroAllPreFix.Draw asks for a point and draws an
 * AllWorkFix there. It then copies the first frame block found in the drawing so that the frame's
 * top-left corner sits on that same point, and packs the work card's entity groups inside the
 * copy. When there are more than 20 groups, the copied frame is split into four quarters by two
 * lines, and each quarter packs one slice of the groups. VelvitroConnectorFix draws the wires of
 * one station and work code, then writes its info lines to their right, in the fixed order set by
 * its Draw.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using Fenbevia;

using CSMath = System.Math;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using AcRx = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using SInt = System.Int32;

using AA = Autodesk.AutoCAD.ApplicationServices;
namespace Wire
{
    public class VelvitroAllPreFix : PreFix
    {
        //所有预装图块类
        public override void Draw()
        {
            
            // startPoint is a field that packToFrame reads later as the frame's target corner, so
            // it must be set here before packToFrame runs.
            startPoint = _get_point();
            _current_insert_point = startPoint;
            WorkFix wf = new AllWorkFix("", sourceContent, tilesContent, _current_insert_point, allDwg);
            // colorDict is handed over only when present, so a null dictionary leaves the work
            // card's own value untouched.
            if (colorDict != null)
            {
                wf.colorDict = colorDict;
            }
            // The whole card is drawn as a single page: page 1 of 1.
            wf.totalPage = 1;
            wf.currentPage = 1;
            wf.Draw();
            //保定亿源图框位置是随意的，取消插入点配置
            packToFrame(wf);
        }

        ObjectId findFrame()
        {
            //找到当前图纸空间中的图框
            AcAp.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = doc.Editor;
            // Matches block references that carry attributes (DXF 66 = 1) and whose block name is
            // 图框 exactly or has 图框 as a suffix or prefix; the comma-separated wildcard lists these
            // three alternatives.
            SelectionFilter sp = new SelectionFilter(new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"INSERT"),
                new TypedValue((int)DxfCode.HasSubentities, 1),
                new TypedValue((int)DxfCode.BlockName, "图框,*图框,图框*")
            }
            );
            PromptSelectionResult ss = ed.SelectAll(sp);
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();

            // A failed or empty selection throws, which aborts Draw before any packing. Otherwise
            // the first matching reference is used, even if several frames exist.
            if (ss.Status != PromptStatus.OK || ss.Value.Count < 1)
            {
                throw new System.Exception("在图纸中没有查找到一个图框图块, 退出......");
            }else
            {
                return ss.Value[0].ObjectId;
            }
        }

        ObjectId copyTo(ObjectId id, Point3d insertPoint)
        {
            //把一个已经有的图形复制到插入点,并返回复制后对象的id引用
            BoundQuery bq = new BoundQuery(new List<AcDb.ObjectId>(new AcDb.ObjectId[]{id}));
            Point3d min = bq.minCorner;
            Point3d max = bq.maxCorner;
            // The anchor is the top-left corner of the bounding box, so the displacement moves
            // that corner onto insertPoint. Example: bounds (0,0)-(420,297) and insertPoint
            // (1000,500) give a shift of (1000,203), and the copy spans (1000,203)-(1420,500).
            Point3d startPoint = new Point3d(min.X, max.Y, 0.0);
            Matrix3d mt = Matrix3d.Displacement(insertPoint-startPoint);
            AcAp.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = doc.Editor;
            TransactionManager tm = db.TransactionManager;
            ObjectId newId = new ObjectId();
            using (Transaction myT = tm.StartTransaction())
            {
                BlockTable bt = myT.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // The copy always goes into model space, wherever the source entity lives.
                BlockTableRecord btr = myT.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Entity ent = (Entity)myT.GetObject(id, OpenMode.ForRead);
                Entity newEnt = ent.GetTransformedCopy(mt);
                btr.AppendEntity(newEnt);
                myT.AddNewlyCreatedDBObject(newEnt, true);
                newId = newEnt.Id;
                newEnt.Close();
                myT.Commit();
            }
            return newId;
        }
        void packToFrame(WorkFix fix)
        {
            ObjectId id = findFrame();
            ObjectId newId = copyTo(id, startPoint);
            //获取插入图形的尺寸
            BoundQuery bq = new BoundQuery(new List<AcDb.ObjectId>(new AcDb.ObjectId[] { newId }));
            Point3d min = bq.minCorner;
            Point3d max = bq.maxCorner;
            Point2d maxPoint = new Point2d(max.X, max.Y);
            Point2d minPoint = new Point2d(min.X, min.Y);
            //把工艺卡砌入图框内部
            //如果元素超过20个，把图框画成田字形分解到四个部分分别盛放
            if(fix.workfixlist.Count > 20)
            {
                // These are half the frame's width and height; for an 840 x 594 frame they are 420
                // and 297.
                double maxShiftx = (max.X - min.X)/2;
                double maxShifty = (max.Y - min.Y)/2;
 
                CadSimpleSkitch css = new CadSimpleSkitch();
                // The first line is a vertical line through the frame's horizontal midpoint,
                // running from bottom to top; the second is a horizontal line through the vertical
                // midpoint. Together they cut the frame into four quarters.
                css.DrawLine(new Point3d(minPoint.X + maxShiftx, minPoint.Y, 0.0), new Point3d(max.X - maxShiftx, max.Y, 0.0));
                css.DrawLine(new Point3d(minPoint.X , minPoint.Y + maxShifty, 0.0), new Point3d(max.X, max.Y - maxShifty, 0.0));
                css.Commit();
                // Slice size is count/4 + 1 in integer division. For example, 21 groups give 6,
                // and the slices hold 6, 6, 6 and 3. For any count above 20 this always yields
                // exactly four slices, so packList[0] through packList[3] all exist.
                int divide = fix.workfixlist.Count / 4 + 1;

                List<List<List<ObjectId>>> packList = new List<List<List<ObjectId>>>();
                List<List<ObjectId>> tempList;
                for(int i = 0; i < fix.workfixlist.Count; i+= divide)
                {
                    tempList = fix.workfixlist.Skip(i).Take(divide).ToList();
                    packList.Add(tempList);
                }
                //第一象限
                Point2d tpPoint = new Point2d(minPoint.X, max.Y);
                EntityPack ep = new EntityPack();
                // Each insertPoint is the top-left corner of its quarter. The shifts are offsets
                // from that corner: x runs from 100 to half-width minus 25, and y runs from 37
                // below the top down to 25 above the quarter's bottom edge.
                ep.vertShift = new Point2d(10.0, 10.0);
                ep.minShift = new Point2d(100.0, -(maxShifty - 25.0));
                ep.maxShift = new Point2d(maxShiftx - 25.0, -37.0);
                ep.insertPoint = tpPoint;
                if(!ep.Pack(packList[0]))
                {
                    // An overflow only raises an alert; the remaining quarters are still packed.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前护套图形超出回路图外框，请核查！");
                }
                //第二象限
                tpPoint = new Point2d(minPoint.X + maxShiftx, max.Y);
                ep = new EntityPack();
                ep.vertShift = new Point2d(10.0, 10.0);
                // This quarter starts its x window at 95, where the other quarters use 100.
                ep.minShift = new Point2d(95.0, -(maxShifty - 25.0));
                ep.maxShift = new Point2d(maxShiftx - 25.0, -37.0);
                ep.insertPoint = tpPoint;
                if (!ep.Pack(packList[1]))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前护套图形超出回路图外框，请核查！");
                }
                //第三象限
                tpPoint = new Point2d(minPoint.X, max.Y - maxShifty);
                ep = new EntityPack();
                ep.vertShift = new Point2d(10.0, 10.0);
                ep.minShift = new Point2d(100.0, -(maxShifty - 25.0));
                ep.maxShift = new Point2d(maxShiftx - 25.0, -37.0);
                ep.insertPoint = tpPoint;
                if (!ep.Pack(packList[2]))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前护套图形超出回路图外框，请核查！");
                }
                //第四象限
                tpPoint = new Point2d(minPoint.X + maxShiftx, max.Y - maxShifty);
                ep = new EntityPack();
                ep.vertShift = new Point2d(10.0, 10.0);
                ep.minShift = new Point2d(100.0, -(maxShifty - 25.0));
                ep.maxShift = new Point2d(maxShiftx - 25.0, -37.0);
                ep.insertPoint = tpPoint;
                if (!ep.Pack(packList[3]))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前护套图形超出回路图外框，请核查！");
                }
            }else
            {
                // With 20 or fewer groups, the whole frame is a single window using the same
                // margins. For a 420 x 297 frame, x runs from 100 to 395 and y from -272 to -37
                // relative to the top-left corner.
                Point2d tpPoint = new Point2d(minPoint.X, max.Y);
                EntityPack ep = new EntityPack();
                ep.vertShift = new Point2d(10.0, 10.0);
                double maxShiftx = max.X - min.X;
                double maxShifty = max.Y - min.Y;
                ep.minShift = new Point2d(100.0, -(maxShifty - 25.0));
                ep.maxShift = new Point2d(maxShiftx - 25.0, -37.0);
                ep.insertPoint = tpPoint;
                if (!ep.Pack(fix.workfixlist))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前短路点超出短路工艺卡外框， 请核查");
                }
            }

        }
    }

    public class VelvitroWireFix : WireFix
    {
        public VelvitroWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            // This is assigned after the base constructor has run, so this block name is the one
            // the instance holds.
            blockName = "保定亿源预装";
        }
    }

    public class VelvitroConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Each string becomes one text line drawn by _draw_connector; the list starts empty, so no
        /// text appears unless a caller fills it.
        /// </summary>
        public List<string> allinfors { get; set; }     
        public VelvitroConnectorFix(string WorkCode, string Posit,
   StringTable SourceContent, StringPair TilesContent,
   Point3d StartPoint, List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            allinfors = new List<string>();
        }

        protected override void _draw_wire()//绘制线条方法
        {
            StringTable tempContent = sourceContent + new StringTable();
            //先检测所有条目中有无“线号“字段
            tempContent.RemoveAll(new Predicate<StringPair>(p => { return !p.Keys.Contains("线号"); }));
            //筛选出所有的条目，符合当前工位和工作代码

            //添加工作代码和工位取值字段, 生成一个StringPair对象
            StringPair retrictPair = new StringPair(new string[] {"位置", "工位"}, new string[] { gx, workCode });

            StringTable workConetnt = tempContent ^ retrictPair;
            string nullColor = "";
            if (colorDict != null)
            {
                WireColor wc = new WireColor(colorDict);
                //首先筛选出保定亿源的颜色字段， 如果线号颜色缺失，需要进行提示
                for (int i = 0; i < workConetnt.Count; i++)
                {
                    // Records with a colour are rewritten through WireColor. Records without one
                    // keep their data, and their wire numbers are collected, space-separated, into
                    // a single alert shown after the loop. None of this runs when colorDict is
                    // null.
                    if (workConetnt[i]["颜色"] != "")
                    {
                        workConetnt[i] = wc.RecordColorParse(workConetnt[i]);
                    }
                    else
                    {
                        nullColor += workConetnt[i]["线号"] + " ";
                    }

                }

                if(nullColor != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + nullColor + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // The records are walked twice: first through TorbeliaWireFix.DrawSeHuan, then through
            // VelvitroWireFix.DrawText. Each record therefore adds two entries to _wires, and all
            // resulting entities land in entitys, which _draw_connector later measures.
            foreach(StringPair pair in workConetnt)
            {
                WireFix wf = new TorbeliaWireFix(pair, _shift);
                wf.DrawSeHuan();
                _wires.Add(wf);
                this.entitys.AddRange(wf.entitys);
            }


            foreach (StringPair pair in workConetnt)
            {
                WireFix wf = new VelvitroWireFix(pair, _shift);
                wf.colorDict = colorDict;
                wf.curys = curys;
                wf.DrawText();
                _wires.Add(wf);
                this.entitys.AddRange(wf.entitys);
            }
        }

        protected override void _draw_connector()
        {
            Point3d maxPoint = EntityQuery.MaxCorner(entitys);
            // Text starts 5 units right of and 5 below the top-right corner of everything drawn so
            // far. Example: a max corner at (50,20) puts the first line at (55,15) and the second
            // at (55,11.5).
            Point2d currentPoint = new Point2d(maxPoint.X + 5 , maxPoint.Y - 5);
            if (allinfors.Count() > 0)
            {
                foreach (string infor in allinfors)
                {
                    Point2d tempPoint = new Point2d(currentPoint.X, currentPoint.Y);
                    _draw_squre_text(tempPoint, infor, 'L');//这是定义出名称框的位置_draw_squre_text，其中第二个infor是信息文本
                    currentPoint = new Point2d(tempPoint.X, tempPoint.Y - 3.5);//如果信息多行的话换行
                }
            }
        }

        protected void _draw_squre_text(Point2d insert, string infor, char mirr)
        {
            ObjectId mtextId = new ObjectId();
            char Stringmirr = mirr;
            CadSimpleSkitch css = new CadSimpleSkitch();
            // The same point is passed as both positions. The returned id is kept in entitys so
            // the text is counted with the other drawn entities.
            mtextId = css.DrawText(infor, insert, insert, 2.5, 0.8, Stringmirr);
            entitys.Add(mtextId);
            css.Commit();
        }

        public override void Draw()
        {
            // Wires are drawn and mirrored first, so the info text placed afterwards is positioned
            // beside the mirrored geometry and is not part of that mirror step. Scaling about
            // basePoint by factor comes after all drawing.
            _auto_locate_skitchs();
            _draw_wire();
            _mirror();
            _draw_connector();
            _scale(basePoint, factor);
            _wire_block_extend();
        }
        
    }
}
