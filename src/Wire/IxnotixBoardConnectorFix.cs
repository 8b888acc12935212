/*
 * Draws one board connector's wires and attachment blocks into the AutoCAD drawing by overriding
 * the two drawing steps of BoardConnectorFix. _draw_wire keeps the source rows that carry a wire
 * number for position gx and resolves their colors through WireColor when colorDict is set. It
 * then draws every row twice with BoardWireFix: first the color ring, which honors mirror, then
 * the text. _draw_attachment inserts one attribute block per attachment row at that position. Both
 * methods append the ObjectIds they create to entitys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

using Fenbevia;
using _AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using _Db = Autodesk.AutoCAD.DatabaseServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.Remoting.Messaging;

using Autodesk.AutoCAD.Windows;
using Aspose.Cells;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using System.Runtime.Remoting.Lifetime;

namespace Wire
{
    public class IxnotixBoardConnectorFix : BoardConnectorFix
    {
        public IxnotixBoardConnectorFix(
            string WorkCode,
            string Posit,
            StringTable SourceContent,
            StringPair TilesContent,
            Point3d StartPoint,
            List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
        }
        protected override void _draw_wire()
        {
            StringTable draw_data = sourceContent + new StringTable();
            // Rows without a 线号 key are dropped, so the 颜色 and 线号 lookups below and the wire
            // objects only ever see wire rows.
            draw_data.RemoveAll(p => !(p.Keys.Contains("线号")));
            // The StringTable ^ operator with a 位置 pair ties the remaining rows to this
            // connector's position gx.
            draw_data ^= new StringPair(new[] { "位置" }, new[] { gx });
            string Errorwiretitle = "";

            if (colorDict != null)
            {
                WireColor wirecolor = new WireColor(colorDict);

                // Color parsing runs only when a color dictionary was supplied; without one, rows
                // go to drawing exactly as read.
                for (int j = 0; j < draw_data.Count; j++)
                {
                    if (draw_data[j]["颜色"] != "")
                    {
                        draw_data[j] = wirecolor.RecordColorParse(draw_data[j]);
                    }
                    else
                    {
                        // Wire numbers of rows with an empty color are collected with a trailing
                        // space each, so wires W1 and W2 produce "W1 W2 " for a single combined
                        // alert.
                        Errorwiretitle += draw_data[j]["线号"] + " ";
                    }
                }
                if (Errorwiretitle != "")
                {
                    // This is only a warning, and the rows with no color are still drawn below.
                    Application.ShowAlertDialog("图纸上\"" + Errorwiretitle + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // The first pass draws the color-ring block of every row, using the mirror flag,
            // before any text is drawn.
            foreach (var item in draw_data)
            {
                var wire = new BoardWireFix(item, _shift);
                wire.mirror = mirror;
                wire.DrawSeHuan();
                _wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
            // The second pass uses a fresh BoardWireFix per row for the text and hands it
            // colorDict, tilesContent and curys, so each row adds two wire objects to _wires.
            foreach (var item in draw_data)
            {
                var wire = new BoardWireFix(item, _shift);
                wire.colorDict = this.colorDict;
                wire.tilesContent = this.tilesContent;
                wire.curys = this.curys;
                wire.DrawText();
                _wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
        }

        protected override void _draw_attachment()
        {
            // The rows are tied to block name 附件 and position gx.
            StringTable temp = sourceContent ^ new StringPair(new[] { "块名", "位置" }, new[] { "附件", gx });
            // The Keys check keeps rows that have no 名称 key, which would otherwise fail the index
            // lookup. Only rows named 端子 or 防水栓 are removed.
            temp.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
            temp.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");


            int N = temp.Count();
            if (N > 0)
            {
                for (int i = 0; i < N; i++)
                {
                    StringPair TempData = temp[i];
                    ObjectId id = AttribBlock.InsertBlock(TempData, _shift);
                    entitys.Add(id);
                    // Each inserted block also goes into allentitys as its own one-item list, so
                    // every attachment stays a separate group.
                    List<ObjectId> AllDwgG = new List<ObjectId> { id };
                    allentitys.Add(AllDwgG);
                }
            }
        }
    }
}
