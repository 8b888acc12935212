/*
 * Drives a group of ShortNodeTeltador nodes: TryParent gives each node the shared wire table and
 * has it extract its rows, then Draw draws the nodes and collects their entity ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Wire
{
    public class ShortGroupTeltador : ShortGroup
    {
        /// <summary>
        /// Null when the parameterless constructor was used; TryParent still passes it on to every
        /// node.
        /// </summary>
        private StringTable _wireTable;

        /// <summary>
        /// Filled by Draw from every node's allEntity and never cleared, so each Draw call appends
        /// the ids again.
        /// </summary>
        public List<ObjectId> spentitys
        {
            get;
            set;
        }

        public ShortGroupTeltador()
        {
            this.spentitys = new List<ObjectId>();
        }

        public ShortGroupTeltador(StringTable wireTable)
        {
            this._wireTable = wireTable;
            this.spentitys = new List<ObjectId>();
        }

        /// <summary>
        /// Base linking runs first; the table is then assigned to each node before its two
        /// extraction calls.
        /// </summary>
        public override void TryParent()
        {
            base.TryParent();
            foreach (ShortNode item in this._group)
            {
                // Every node in the group must be a ShortNodeTeltador; any other type makes this cast
                // null and the next line throws.
                ShortNodeTeltador shortNodeTeltador = item as ShortNodeTeltador;
                shortNodeTeltador.wireContent = this._wireTable;
                shortNodeTeltador.ExtractWireRow(this._wireTable);
                shortNodeTeltador.ExtractShortRow(this._wireTable);
            }
        }

        public override void Draw()
        {
            foreach (ShortNode item in this._group)
            {
                // Nodes draw only when spliter is set, but their allEntity ids are collected
                // either way.
                if (this.spliter != null)
                {
                    item.Draw();
                }
                List<ObjectId> allEntity = item.allEntity;
                int i = 0;
                while (i < allEntity.Count())
                {
                    ObjectId objectId = allEntity[i];
                    this.spentitys.Add(objectId);
                    int num = 1;
                    i += num;
                }
            }
        }
    }
}
