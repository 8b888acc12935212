/*
 * Specializes the group for ShortNodeSeldanor nodes fed from a wire table. TryParent links parents
 * as the base does, then has each node look up its wire row and its short row, and Draw collects
 * every node's entity ids into spentitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    //短路处理
    public class ShortGroupSeldanor : ShortGroup
    {

        StringTable _wireTable;

        // 放置引线的句柄
        public List<ObjectId> spentitys { get; set; }
        public ShortGroupSeldanor()
        {
             spentitys = new List<ObjectId>();
        }

        public ShortGroupSeldanor(StringTable wireTable)
        {
            this._wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }



        public override void TryParent()
        {

            base.TryParent();

            foreach (var n1 in _group)
            {

                // Every node in this group is expected to be a ShortNodeSeldanor; any other type
                // gives null here.
                var n = n1 as ShortNodeSeldanor;

                // The lookups read each node's spliter, which base.TryParent has just assigned, so
                // the base call must stay first.
                n.wireContent = this._wireTable;
                n.ExtractWireRow(_wireTable);
                n.ExtractShortRow(_wireTable);
            }

        }

        public override void Draw()
        {
            // Nodes are drawn only when a spliter is set, but their entity ids are collected in
            // either case, and a repeated Draw appends them again.
            foreach (var n1 in _group)
            {
                if (spliter != null)
                {
                    n1.Draw();
                }

                var _entitys = n1.allEntity;
                for (int i = 0; i < _entitys.Count(); i++)
                {
                    var q = new ObjectId();

                    q = _entitys[i];
                    spentitys.Add(q);
                }
            }

        }


        
    }
}
