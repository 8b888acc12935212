/*
 * Lays out the intermediate crimp cards for short-circuit points. ProcessShortCut gets the short
 * groups and draws single-entry groups before multi-entry ones, 400 units apart, through
 * DrawOneGroup. DrawOneGroup turns a group's rows into ShortNodeQuadafen nodes inside a
 * ShortGroupQuadafen and records it in allShortGroup. Packdlz then sorts the recorded groups by
 * drawn width and packs those that fit a page onto 中间压接卡片 pages. Groups that do not fit even alone
 * go to Packall after a separate frame.
 */
using Fenbevia;
using Wire;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using AppException = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Linq;

namespace Wire
{
    /// <summary>
    /// 代表一次短路工艺卡的绘制,绘制对象是短路点
    /// </summary>
    public class ShortGroupBaseQuadafen : ShortGroupBase
    {
        protected Fenbevia.StringTable constructContent;
        protected Fenbevia.StringTable shortConstruct;
        public WireColor colorDict { get; set; }
        public List<ShortGroupQuadafen> allShortGroup { get; set; }
        public Fenbevia.StringPair tilesContent { get; set; }
        public string curys { get; set; }
        public ShortGroupBaseQuadafen()
        {
            tilesContent = new Fenbevia.StringPair();
            allShortGroup = new List<ShortGroupQuadafen>();
        }
        protected override void DrawOneGroup(Fenbevia.StringTable oneGroup, Fenbevia.StringTable wireTable, Point3d middlePoint)
        {
            // The spliter gets the group and wire table plus sourceContent. _one_group_info
            // receives it by ref, and the ShortGroup keeps it; ShortGroupQuadafen.Draw draws nodes
            // only when it is set.
            var spliter = new SpliceSpliter(wireTable, oneGroup);
            spliter.sourceContent = this.sourceContent;//设置拆点专用表

            List<List<string>> ans = this._one_group_info(oneGroup, wireTable, middlePoint, ref spliter);
            ShortGroup sg = new ShortGroupQuadafen(wireTable);
            sg.spliter = spliter;
            ShortNode sn;
            foreach (var p in ans)
            {
                // Each row of ans becomes one node, and every node shares the same colour,
                // terminal, fss and curys settings.
                sn = new ShortNodeQuadafen((p.ToArray()));
                ((ShortNodeQuadafen)sn).colorDict = this.colorDict;
                ((ShortNodeQuadafen)sn).dwgterminalData = dwgterminalData;
                ((ShortNodeQuadafen)sn).dwgfssData      = dwgfssData;
                ((ShortNodeQuadafen)sn).curys = this.curys;
                sg.Add(sn);

            }
            // A group that yields no rows is neither drawn nor recorded, so it takes no place on
            // the pages. Its 400-unit slot is still skipped.
            if (ans.Count() > 0)
            {
                // TryParent must run before Draw, because it gives each node its wire table and
                // extracted rows.
                sg.TryParent();
                //绘制
                sg.Draw();

                //加入栈里
                allShortGroup.Add((ShortGroupQuadafen)sg);

                //位移
                sg.Shift(middlePoint);
            }
        }
        public override void ProcessShortCut()
        {
            List<Fenbevia.StringTable> shortGroup = this._get_short_group();
            // Groups with exactly one entry come first, then larger ones, each keeping its
            // original order. Groups with no entries match neither filter and are dropped.
            List<Fenbevia.StringTable> first_type = shortGroup.FindAll(p => p.Count() == 1);
            List<Fenbevia.StringTable> second_type = shortGroup.FindAll(p => p.Count() > 1);
            first_type.AddRange(second_type);

            //配置起始偏移量
            Point3d offset = this._get_point();
            Point3d min = offset;
            foreach (StringTable p in first_type)
            {
                this.DrawOneGroup(p, this.wireContent, offset);

                offset += (new Vector3d(400, 0, 0));
            }

            // Packing starts at the first group's offset, and allShortGroup holds only the groups
            // DrawOneGroup recorded.
            this.Packdlz(allShortGroup, min);
        }

        /// <summary>
        /// Returns the X span of the group's entity extents, or 0 when it has no entities.
        /// </summary>
        public double GroupGetWidth(ShortGroupQuadafen ShortGroup)
        {
            double width = 0.0;
            if (ShortGroup.spentitys.Count() > 0)
            {
                Point3d minpoint = ShortGroup.spentitys.MinCorner();
                Point3d maxpoint = ShortGroup.spentitys.MaxCorner();
                width = maxpoint.X - minpoint.X;
            }
            return width;
        }

        public void Packdlz(List<ShortGroupQuadafen> ShortGroups, Point3d insertpoint)
        {
            // Sorts narrowest first. In ProcessShortCut the list passed in is allShortGroup
            // itself, so ent below follows this order.
            ShortGroups.Sort((p, q) =>
            {
                var an = GroupGetWidth(p);
                if (an.CompareTo(GroupGetWidth(q)) > 0)
                {
                    return 1;
                }
                else if (GroupGetWidth(p).CompareTo(GroupGetWidth(q)) < 0)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
            List<List<ObjectId>> ent = new List<List<ObjectId>>();
            foreach (ShortGroupQuadafen sg in allShortGroup)
            {
                ent.Add(sg.spentitys);
            }

            StringPair outframe = new StringPair();
            if (this.tilesContent != null)
            {
                outframe += this.tilesContent;
                outframe.Remove("块名");
                outframe.Remove("插入点X");
                outframe.Remove("插入点Y");
                outframe.Add("块名", "中间压接卡片");
            }
            else
            {
                outframe = new StringPair(new string[] { "块名" }, new string[] { "中间压接卡片" });
            }
            List<List<ObjectId>> bufferr = new List<List<ObjectId>>();
            List<List<ObjectId>> buffers = new List<List<ObjectId>>();
            List<List<ObjectId>> bufferf = new List<List<ObjectId>>();
            // Trial pass: each group is packed alone in a frameless EntityPack with the page's
            // limits. Groups that fit go to bufferf, and those that do not go to buffers.
            for (int i = 0; i < ent.Count(); i++)
            {
                bufferr.Add(ent[i]);
                EntityPack entpack1 = new EntityPack()
                {
                    minShift = new Point2d(10,-164.5),
                    maxShift = new Point2d(256.2,-20.8),
                    vertical = true,
                    vertShift = new Point2d(0, 15),
                    insertPoint = new Point2d(insertpoint.X,insertpoint.Y),
                };
                if (entpack1.Pack(bufferr))
                {
                    bufferf.Add(ent[i]);
                }
                else
                {
                    buffers.Add(ent[i]);
                }
                bufferr.Clear();
            }
            int page = 0;
            List<EntityPack> entpackers = new List<EntityPack>();
            // Real pages pack bufferf with the frame. Each successful page moves the insert point
            // 210 units down.
            while (bufferf.Count() > 0)
            {
                EntityPack entpack = new EntityPack();
                entpack.outFrame = outframe;
                entpack.minShift = new Point2d(10, -164.5);
                entpack.maxShift = new Point2d(256.2, -20.8);
                entpack.vertical = true;
                entpack.vertShift = new Point2d(0, 15);
                entpack.insertPoint = new Point2d(insertpoint.X, insertpoint.Y);
                if (!entpack.Pack(bufferf))
                {
                    AcadApp.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    //删除一个实体
                    if (ent.Count() > 0)
                        ent.RemoveAt(0);
                }
                else
                {
                    entpackers.Add(entpack);
                    insertpoint -= new Vector3d(0, 210, 0);
                }
            }
            for (page = 0; page < entpackers.Count; page++)
            {
                entpackers[page].SetPage(1 + page);
                entpackers[page].TotalPage(entpackers.Count);
            }
            // Groups too large for a page get a frame of their own and an alert, and are handed to
            // Packall 220 units further down.
            if (buffers.Count() > 0)
            {
                AttribBlock.InsertBlock(outframe, insertpoint);
                AcadApp.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                insertpoint -= new Vector3d(0, 220, 0);
                Packall(buffers, insertpoint);
            }
        }
    }        
}
