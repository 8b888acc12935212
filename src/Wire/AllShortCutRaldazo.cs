/*
 * Builds a short-circuit process card. The override at the top creates a ShortCutRaldazo from the
 * tables and point it is given. Pack takes a point from _get_point, inserts the frame block there,
 * then draws a terminal and strip-length table 200 units to the right. The frame's attributes come
 * from the first source row that has both "线束名称" and "线束编号". When no such row exists, the frame
 * carries only its block name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class AllShortCutRaldazo : AllShortCut
    {
        /// <summary>
        /// Returns the card as the ShortCut base type, with its content tables, description and
        /// centre point set from the arguments.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut sCut = new ShortCutRaldazo();
            sCut.wireContent = wireContent;
            sCut.sourceContent = sourceContent;
            sCut.wireEnds = _wireEnds;
            sCut.shortDescrib = shortDescrib;
            sCut.center = insertPoint;
            return sCut;
        }
        private void drawCadTable(Point3d insertPoint)
        {
            //搜索端子、剥皮
            Fenbevia.StringTable terminalsAndPeels = new Fenbevia.StringTable();
            // Each wire row adds up to two rows, one per end. An end is added only when both its
            // "端子" and "剥皮" keys exist, so a row with "端子2" but no "剥皮2" adds just its first end.
            foreach (Fenbevia.StringPair wire in wireContent)
            {
                if (wire.Keys.Contains("端子1") && wire.Keys.Contains("剥皮1"))
                {
                    terminalsAndPeels.Add(new Fenbevia.StringPair(new List<string>() { "端子", "剥皮" }, new List<string>() { wire["端子1"], wire["剥皮1"] }));
                }
                if (wire.Keys.Contains("端子2") && wire.Keys.Contains("剥皮2"))
                {
                    terminalsAndPeels.Add(new Fenbevia.StringPair(new List<string>() { "端子", "剥皮" }, new List<string>() { wire["端子2"], wire["剥皮2"] }));
                }
            }
            terminalsAndPeels = terminalsAndPeels / (new string[] {"端子", "剥皮" } .ToList());
            List<List<string>> datas = new List<List<string>>();
            datas.Add(new string[] { "型号", "剥头长度", "型号", "剥头长度" }.ToList());
            // Pads with an empty pair so the count is even, so the pairing loop never reads past
            // the end. Five rows become six, which gives three data lines.
            if(terminalsAndPeels.Count%2!=0)
                terminalsAndPeels.Add(new Fenbevia.StringPair(new List<string>() { "端子", "剥皮" }, new List<string>() { "",""}));
            // Each output line holds two consecutive rows. For i=1, key=2 reads rows 0 and 1; for
            // i=2 it reads rows 2 and 3.
            for (int i = 1; i <= terminalsAndPeels.Count / 2; i++)
            {
                int key = i * 2;
                datas.Add(new string[] { terminalsAndPeels[key - 2]["端子"], terminalsAndPeels[key - 2]["剥皮"], terminalsAndPeels[key - 1]["端子"], terminalsAndPeels[key - 1]["剥皮"] }.ToList());
            }

            Fenbevia.CreateTable.CreateCadTable(datas, insertPoint);
        }
        public override void Pack()
        {
            Point3d insertPoint = _get_point();
            //插入外框
            Fenbevia.StringPair frame = sourceContent.Find(p => p.Keys.Contains("线束名称") && p.Keys.Contains("线束编号") );
            if (frame != null)
            {
                // Keeps the matched row's keys but drops its insertion-point entries and replaces
                // "块名", so the frame is drawn from the frame block at the point chosen here.
                frame = new Fenbevia.StringPair(frame.Keys, frame ^ frame.Keys);
                frame.Remove("块名");
                frame.Remove("插入点X");
                frame.Remove("插入点Y");
                frame.Add("块名", "短路工艺卡外框");
            }
            else
            {
                frame = new Fenbevia.StringPair(new List<string>() { "块名" }, new List<string>() { "短路工艺卡外框" });
            }
            AttribBlock.InsertBlock(frame, insertPoint);
            insertPoint = insertPoint + new Vector3d(200, 0, 0);
            drawCadTable(insertPoint);
        }
    }
}
