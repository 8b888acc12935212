/*
 * Draws the wire part of a connector pre-assembly diagram and supplies a wire object that uses a
 * fixed block name. The connector's source rows are reduced to those that have a 线号 key and match
 * this connector's 位置 (gx) and 工位 (workCode). When a colour dictionary is set, each row's 颜色 value
 * is parsed before drawing. Every selected wire is then drawn in two passes: all colour rings
 * first, then all text. Each drawn object and its entities are collected in the shared _wires and
 * entitys lists.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using Fenbevia;

namespace Wire
{
    public class CyderelWireFix:WireFix
    {
        //默认构造
        public CyderelWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            // Every wire from this class inserts the same fixed block, so the block name is set
            // here rather than taken from the row.
            blockName = "日盈预装";
        }
    }
    public class CyderelConnectorFix:ConnectorFix
    {
        //构造预装图所有导入内容
        public CyderelConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        { }
        //处理管单差异读取的芯线绘制预装图，线在上(外行),重写_draw_wire
        override protected void _draw_wire()
        {
            //差异表数据处理
            StringTable allWire = sourceContent + new StringTable();
            // Rows without a 线号 key are dropped first, because the colour warning and the drawing
            // both read that field directly.
            allWire.RemoveAll(p => (!p.Keys.Contains("线号")));
            //strDesc相关的线
            StringPair strDesc = new StringPair(new[] { "位置", "工位" }, new[] { gx, workCode });            
            //必须全部不为0的字段属性
            StringTable allInterest = allWire ^ strDesc;
            //无颜色属性的线号
            string warning_color = "";
            //颜色转换
            if (colorDict != null)
            {                
                WireColor c = new WireColor(colorDict);
                // Rows with an empty 颜色 are left unparsed and their wire numbers are collected for
                // a single alert, e.g. "12 15 ".
                for (int i = 0; i < allInterest.Count; i++)
                {
                    //颜色属性不为空
                    if (allInterest[i]["颜色"] != "")
                        allInterest[i] = c.RecordColorParse(allInterest[i]);
                    else
                        warning_color = warning_color + allInterest[i]["线号"] + " ";
                }
                //提示颜色属性为""或者没读到的属性
                if (warning_color != "")
                    Application.ShowAlertDialog("图纸上\"" + warning_color + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }
            //根据差异表绘制线号
            foreach (var aPair in allInterest)
            {
                // First pass: only the colour rings are drawn, for every wire, before any text is
                // placed.
                var onewire = new CyderelWireFix(aPair, _shift);
                //绘制色幻                
                onewire.DrawSeHuan();
                _wires.Add(onewire);
                entitys.AddRange(onewire.entitys);
            }
            foreach (var aPair in allInterest)
            {
                // Second pass: fresh objects for the same rows carry colorDict and curys so the
                // text fits the ring area. As a result, _wires holds two entries per wire.
                var onewire = new CyderelWireFix(aPair, _shift);
                //填写色幻区内容
                onewire.colorDict = colorDict;
                onewire.curys = curys;
                onewire.DrawText();
                _wires.Add(onewire);
                entitys.AddRange(onewire.entitys);
            }
        }          
    }
}
