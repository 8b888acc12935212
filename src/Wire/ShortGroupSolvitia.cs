/*
 * Short-circuit group that keeps its wire table and its nodes' entity ids. TryParent passes the
 * table to each node and has it extract its wire and short rows. Draw draws nodes when a spliter
 * is set and collects every node's allEntity ids into spentitys, which ShortGroupBaseSolvitia
 * measures and packs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ShortGroupSolvitia : ShortGroup
    {
        /// <summary>
        /// Filled only by Draw and never cleared, so a second Draw appends the ids again.
        /// </summary>
        public List<ObjectId> spentitys { get; set; }
        private StringTable _wireTable;

        /// <summary>
        /// This constructor leaves _wireTable null, and TryParent then hands that null to each
        /// node.
        /// </summary>
        public ShortGroupSolvitia()
        {
            spentitys = new List<ObjectId>();
        }

        public ShortGroupSolvitia(StringTable wireTable)
        {
            _wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }

        public override void TryParent()
        {
            base.TryParent();
            // Every node in this group is cast to ShortNodeSolvitia without a check; the cast
            // yields null for any other node type and the next line then throws.
            foreach (var node in _group)
            {
                var tmp = node as ShortNodeSolvitia;
                tmp.wireContent = _wireTable;
                tmp.ExtractWireRow(_wireTable);
                tmp.ExtractShortRow(_wireTable);
            }
        }

        public override void Draw()
        {
            foreach (var node in _group)
            {
                if (spliter != null)
                {
                    node.Draw();
                }
                // allEntity is collected whether or not the node was drawn in this call.
                List<ObjectId> objects = node.allEntity;

                for (int i = 0; i < objects.Count(); i++)
                {
                    var entity = objects[i];
                    spentitys.Add(entity);
                }
            }
        }

    }
}
