/*
 * Lays out short-circuit groups onto process-card pages. ProcessShortCut draws each group side by
 * side, 400 units apart from a starting point, with single-node groups first, and stores every
 * drawn group in allShortGroup. Packdlz then sorts the groups by width and tests each alone
 * against the card's packing shifts. Groups that fit are packed onto successive framed pages 210
 * units apart, the pages are numbered, and groups that fit no page go to Packall below them.
 * colorDict and curys are handed to every node before it is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;

namespace Wire
{
    public class ShortGroupBaseSolvitia : ShortGroupBase
    {
        public WireColor colorDict { get; set; }
        public List<ShortGroupSolvitia> allShortGroup { get; set; }
        /// <summary>
        /// Attributes copied into each page's frame block, with "块名" and the insertion point
        /// replaced; when null, the frame carries only the block name.
        /// </summary>
        public StringPair tilesContent { get; set; }
        public string curys { get; set; }
        protected StringTable constructContent;
        protected StringTable shortConstruct;

        public ShortGroupBaseSolvitia()
        {
            tilesContent = new StringPair();
            allShortGroup = new List<ShortGroupSolvitia>();
        }

        protected override void DrawOneGroup(StringTable oneGroup, StringTable wireTable, Point3d middlePoint)
        {
            // The spliter gets sourceContent and is filled by _one_group_info through ref before
            // the group takes it; ShortGroupSolvitia.Draw draws nodes only when a spliter is set.
            var tmp_spliter = new SpliceSpliter(wireTable, oneGroup);
            tmp_spliter.sourceContent = sourceContent;

            var skitch_info = _one_group_info(oneGroup, wireTable, middlePoint, ref tmp_spliter);
            var group = new ShortGroupSolvitia(wireTable);
            group.spliter = tmp_spliter;

            foreach (var info in skitch_info)
            {
                // Each info entry becomes one node sharing the base's colour, terminal and fss
                // data and curys.
                var shortnode = new ShortNodeSolvitia(info.ToArray());
                shortnode.colorDict = colorDict;
                shortnode.dwgterminalData = dwgterminalData;
                shortnode.dwgfssData = dwgfssData;
                shortnode.curys = curys;

                group.Add(shortnode);
            }

            // Groups with no node info are neither drawn nor recorded. TryParent must run before
            // Draw because it hands the wire table to each node, and Shift comes after Draw, once
            // spentitys is filled.
            if (skitch_info.Count() > 0)
            {
                group.TryParent();
                group.Draw();
                allShortGroup.Add(group);

                group.Shift(middlePoint);
            }
        }
        public override void ProcessShortCut() {
            var tmp_group = _get_short_group();
            // FindAll keeps list order, so single-node groups come first, followed by multi-node
            // groups, each in their original order.
            var single = tmp_group.FindAll(p => p.Count == 1);
            var mult = tmp_group.FindAll(p => p.Count > 1);
            single.AddRange(mult);

            var tmp_middle = _get_point();
            // tmp_y keeps the starting point for packing while tmp_middle advances 400 per group,
            // so the third group is drawn at start + (800,0,0).
            var tmp_y = tmp_middle;
            foreach (var group in single)
            {
                DrawOneGroup(group, wireContent, tmp_middle);
                tmp_middle += new Vector3d(400, 0, 0);
            }

            Packdlz(allShortGroup,tmp_y);
        }
        /// <summary>
        /// Width is the X span of the group's collected entities; min X 10 and max X 95 give 85,
        /// and a group with no entities gives 0.
        /// </summary>
        public double GroupGetWidth(ShortGroupSolvitia ShortGroup)
        {
            var width = 0.0;
            var tmp_objs = ShortGroup.spentitys;
            if (tmp_objs.Count() > 0)
            {
                var minpoint = EntityQuery.MinCorner(tmp_objs);

                var maxpoint = EntityQuery.MaxCorner(tmp_objs);
                width = maxpoint.X - minpoint.X;
            }
            return width;
        }

        public void Packdlz(List<ShortGroupSolvitia> ShortGroups, Point3d insertpoint)
        {
            // Sorts ascending by width, narrowest first. ProcessShortCut passes allShortGroup
            // itself, so the loop below, which reads allShortGroup, sees the sorted order.
            ShortGroups.Sort((p1, p2) =>
            {
            var width = GroupGetWidth(p1);

                if (width.CompareTo(GroupGetWidth(p2)) > 0)
                {
                    return 1;
                }

                if (GroupGetWidth(p1).CompareTo(GroupGetWidth(p2)) < 0)
                {
                    return -1;
                }
                return 0;
            });

            List<List<ObjectId>> AllObject = new List<List<ObjectId>>();

            foreach (ShortGroupSolvitia ShortGroup in allShortGroup)
            {
                AllObject.Add(ShortGroup.spentitys);
            }

            {
                var outFrame = new StringPair();

                if (tilesContent != null)
                {
                    outFrame += tilesContent;
                    outFrame.Remove("块名");
                    outFrame.Remove("插入点X");
                    outFrame.Remove("插入点Y");
                    // 修改块名和插入点
                    outFrame.Add("块名", "短路工艺卡外框");
                }
                else
                {
                    outFrame = new StringPair(new string[] { "块名" }, new string[] { "短路工艺卡外框" });

                }

                {
                    var tmp_objects = new List<List<ObjectId>>();

                    {
                        var tmp_outobjects = new List<List<ObjectId>>();
                        {
                        var tmp_blockPackIn = new List<List<ObjectId>>();
                        // In this trial pass each group is packed alone with the page shifts but
                        // no frame. A group that fails even alone goes to tmp_outobjects, and the
                        // rest go to tmp_blockPackIn.
                        for (var i = 0; i < AllObject.Count(); i++)
                        {
                                tmp_objects.Add(AllObject[i]);
                                var test1 = new EntityPack
                                {minShift = new Point2d(35, -164.5)
                                                ,
                                                maxShift = new Point2d(281.2, -20.8)
                                                ,
                                                vertical = true
                                                ,
                                                vertShift = new Point2d(0, 15)
                                                ,
                                                insertPoint = new Point2d(insertpoint.X, insertpoint.Y) //新建工艺卡外框插入图纸的位置
                            };
                                if (!test1.Pack(tmp_objects))
                                {
                                    tmp_outobjects.Add(AllObject[i]);
                                }
                                else
                                {
                                    tmp_blockPackIn.Add(AllObject[i]);

                                }

                                tmp_objects.Clear();
                                
                            }
                        int tmpint = 0;
                        
                        {
                        var centers = new List<EntityPack>();

                        // Each pass packs tmp_blockPackIn into one new framed page, and on success
                        // the next page's insert point moves 210 down. On failure an alert is
                        // shown and the first remaining group is dropped. The loop ends only when
                        // tmp_blockPackIn is empty.
                        while (tmp_blockPackIn.Count() > 0)
                        {
                            var test1 = new EntityPack()
                                {
                                    outFrame = outFrame,
                                    minShift = new Point2d(35, -164.5)
                                    ,
                                    maxShift = new Point2d(281.2, -20.8)
                                    ,
                                    vertical = true
                                    ,
                                    vertShift = new Point2d(0, 15)
                                    ,
                                    insertPoint = new Point2d(insertpoint.X, insertpoint.Y) //新建工艺卡外框插入图纸的位置
                                };

                                if (test1.Pack(tmp_blockPackIn))
                                {
                                    centers.Add(test1);
                                    insertpoint = insertpoint - new Vector3d(0, 210, 0);    //动态更改工艺卡外框插入图纸的位置，从上向下插入
                                }
                                else
                                {
                                    Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                                    if (tmp_blockPackIn.Count > 0)
                                    {
                                        tmp_blockPackIn.RemoveAt(0);
                                    }
                                }

                            }

                        // Pages are numbered once the total is known: with three pages SetPage
                        // gets 1, 2 and 3, and TotalPage gets 3 each time.
                        for (tmpint = 0; tmpint < centers.Count(); tmpint++)
                            {
                            centers[tmpint].SetPage(1 + tmpint);
                            centers[tmpint].TotalPage(centers.Count());
                            }
                            // Groups that failed the trial go below the pages: a bare frame block
                            // is inserted at the current insert point, and Packall lays them out
                            // 220 further down.
                            if (tmp_outobjects.Count() > 0)
                            {
                            AttribBlock.InsertBlock(outFrame, insertpoint);
                            Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                            insertpoint = insertpoint - new Vector3d(0, 220, 0);
                            Packall(tmp_outobjects,insertpoint);
                        }
                    }
                    }
                    }
                }

            }
            }

    }
}
