/*
 * Provides an AutoLISP-callable check of Region. It lets the user pick drawing objects, builds a
 * Region from them, asks for one hole's centre and outline at a given position, and prints both to
 * the command line. Arranges keeps a list of entity ids and can narrow a list of ids down to
 * curves and single-line text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;


namespace Fenbevia
{
    public class RegionTest
    {


        /// <summary>
        /// Registered as the AutoLISP function wire:region-test. Text arguments give the position
        /// and the hole, and the incoming buffer is returned unchanged.
        /// </summary>
        [LispFunction("wire:region-test")]
        public static ResultBuffer region_test(ResultBuffer rbArgs)
        {


            var entedi = AttribBlock.SelectDwg();


            var reg = new Region(entedi);

            var argstrings = new List<string>();

            // Only text-typed arguments are collected; numbers and other LISP types are ignored.
            if (rbArgs != null)
            {
                IEnumerator enumerator = rbArgs.GetEnumerator();


                while (enumerator.MoveNext())
                {
                    TypedValue value = (TypedValue)enumerator.Current;
                    if (value.TypeCode == (int)LispDataType.Text)
                    {
                        argstrings.Add(value.Value.ToString());
                    }
                }
            }
            // With fewer than two text arguments the defaults are used. For example, calling
            // (wire:region-test) with no arguments queries position P07, hole 2, and a single text
            // argument is discarded.
            if( argstrings.Count < 2)
            {
                argstrings.Clear();
                argstrings.Add("P07");
                argstrings.Add("2");
            }

            
            // { 输出结果 }
            var coords = reg.getHoleCoord(argstrings[0], argstrings[1]);
            var boxes = reg.getHolePerimeter(argstrings[0], argstrings[1]);
            
            // {调试程序}

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // coords is read at indexes 0 and 1 as the two coordinate values of the hole centre.
            doc.Editor.WriteMessage("在位置{0}, 孔位{1} 的坐标是: {2}, {3}" + System.Environment.NewLine,argstrings[0], argstrings[1], coords[0], coords[1]);
            doc.Editor.WriteMessage("在位置{0}, 孔位{1} 的边界是: " + System.Environment.NewLine, argstrings[0], argstrings[1]);
            
            // Each outline point is printed on its own line as X , Y.
            foreach(var p in boxes)
            {
                doc.Editor.WriteMessage("{0} , {1} " + System.Environment.NewLine,p.X, p.Y);
            }








            return rbArgs;


        }
    }
    public class Arranges
    {

        List<ObjectId> entitys { get; set; }

        //过滤对象
        //过滤不在列表中的对象
        private List<ObjectId> filtEntity(List<ObjectId> entObjs)
        {
            var objlist = new List<ObjectId>();

            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (var id in entObjs)
                {
                    var ent = trans.GetObject(id, OpenMode.ForRead) as Entity;

                    // Keeps only ids that open as a Curve (lines, arcs, polylines and similar) or
                    // as DBText. Other entities, including block references and MText, are
                    // dropped.
                    if (ent is Curve || ent is DBText)
                    {
                        objlist.Add(id);
                    }

                }
            }

            return objlist;
        }

        public Arranges(List<ObjectId> _entitys)
        {
            entitys = _entitys;
        
        }   


    }   
}
