/*
 * Short group that passes its wire table to its nodes in TryParent and gathers their drawn entity
 * ids in spentitys. ShortGroupBaseQuadafen measures and packs that list.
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
    public class ShortGroupQuadafen : ShortGroup
    {
        public List<ObjectId> spentitys { get; set; }
        Fenbevia.StringTable _wireTable;
        public ShortGroupQuadafen()
        {
            spentitys = new List<ObjectId>();
        }
        public ShortGroupQuadafen(Fenbevia.StringTable wireTable)
        {
            _wireTable = wireTable;
            spentitys = new List<ObjectId>();
        }

        /// <summary>
        /// The base TryParent runs first, then every node receives the wire table and extracts its
        /// wire and short rows from it.
        /// </summary>
        public override void TryParent()
        {
            base.TryParent();
            // Every member must be a ShortNodeQuadafen; any other node type makes the cast null and
            // the next line throws.
            foreach (var p in this._group)
            {
                var v = p as ShortNodeQuadafen;
                v.wireContent = _wireTable;
                v.ExtractWireRow(_wireTable);
                v.ExtractShortRow(_wireTable);
            }
        }

        /// <summary>
        /// Nodes are drawn only when a spliter is set, but their allEntity ids are collected in
        /// every case. The ids are appended, so a second Draw call adds them to spentitys again.
        /// </summary>
        public override void Draw()
        {
            //绘制并添加入栈
            foreach (var p in this._group)
            {
                if (this.spliter != null)
                    p.Draw();
                var vlist = p.allEntity;
                for (int k = 0; k < vlist.Count(); k++)
                {
                    ObjectId gg = vlist[k];
                    spentitys.Add(gg);
                }
            }
        }

    }
}
