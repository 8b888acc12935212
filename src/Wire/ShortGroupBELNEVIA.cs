/*
 * Holds the nodes of one short-circuit group and gives each node the full wire table before
 * drawing. It also gathers the ids of every node's entities into spentitys, so the packing code
 * can measure and lay out the group as one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;

namespace Wire
{
    public class ShortGroupBelnevia : ShortGroup
    {
        /// <summary>
        /// Null when the parameterless constructor is used; TryParent passes it to every node.
        /// </summary>
        StringTable _wireTable;
        /// <summary>
        /// Read by ShortGroupBaseBelnevia for width measurement and packing.
        /// </summary>
        public List<ObjectId> spentitys { get; set; }
        public ShortGroupBelnevia()
        {
            spentitys = new List<ObjectId>();
        }
        public ShortGroupBelnevia(StringTable wireTable)
        {
            _wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }
        /// <summary>
        /// Every node must be a ShortNodeBelnevia; any other node type makes the cast yield null and
        /// the assignment below throw.
        /// </summary>
        public override void TryParent()
        {
            base.TryParent();
            foreach (ShortNode oneNode in _group)
            {
                ShortNodeBelnevia shortNode = oneNode as ShortNodeBelnevia;
                shortNode.wireContent = _wireTable;
                shortNode.ExtractWireRow(_wireTable);
                shortNode.ExtractShortRow(_wireTable);
            }
        }
        public override void Draw()
        {    
            // Nodes are drawn only when a spliter is set, but their allEntity ids are collected
            // either way. spentitys is not cleared here, so a repeated Draw adds the ids again.
            foreach (ShortNode oneNode in _group)
            {
                if (spliter != null)
                {
                    oneNode.Draw();
                }
                List<ObjectId> entitys = oneNode.allEntity;

                for(int x = 0; x < entitys.Count(); x++)
                {
                    ObjectId oldllt = entitys[x];
                    spentitys.Add(oldllt);
                }
            }


          
        }
    }
}
