using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    /// <summary>
    /// A short group whose nodes are ShortNodeEldevo; it collects every entity its nodes draw so
    /// the caller can measure the group's width.
    /// </summary>
    public class ShortGroupEldevo : ShortGroup
    {
        public List<ObjectId> spentitys { get; set; }
        public ShortGroupEldevo()
        {
            spentitys = new List<ObjectId>();
        }
        Fenbevia.StringTable _wireTable;
        public ShortGroupEldevo(Fenbevia.StringTable wireTable)
        {
            _wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }
        /// <summary>
        /// Every node in _group must be a ShortNodeEldevo, otherwise the cast yields null and the
        /// assignment below throws.
        /// </summary>
        public override void TryParent()
        {

            base.TryParent();
            // Runs after base.TryParent so each node has its parent set before the wire and short
            // rows are pulled from the table.
            foreach(ShortNode shortnode in _group)
            {
                ShortNodeEldevo shortnodezhtc = shortnode as ShortNodeEldevo;
                shortnodezhtc.wireContent = _wireTable;
                shortnodezhtc.ExtractWireRow(_wireTable);//新增接线表的内容
                shortnodezhtc.ExtractShortRow(_wireTable);
            }
            
        }
        /// <summary>
        /// Nodes are drawn only when a spliter is set, but their allEntity lists are collected
        /// either way.
        /// </summary>
        public override void Draw()
        {

            foreach (ShortNode shortNode in _group)
            {
                if (spliter!= null)
                {
                    shortNode.Draw();
                }

                // spentitys grows on every call, so calling Draw twice adds the same entities
                // again.
                List<ObjectId> entitys = shortNode.allEntity;
                for (int i = 0; i < entitys.Count(); i++)
                {
                    ObjectId entity = entitys[i];
                    spentitys.Add(entity);
                }
                
            }
        }
       


    }
}
