/*
 * Draws a connector fixture for one position and station. The wire step draws colour rings and
 * then label text for each wire row that belongs here. The attachment step inserts one block for
 * each matching attachment row. All created entity ids are collected in entitys, and the wire
 * objects from both passes are kept in _wires.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Fenbevia;
using Autodesk.AutoCAD.DatabaseServices;
using Point = Autodesk.AutoCAD.Geometry.Point3d;
using Point2 = Autodesk.AutoCAD.Geometry.Point2d;


namespace Wire
{
    public class PririrexConnectorFix : ConnectorFix
    {
        public PririrexConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Autodesk.AutoCAD.Geometry.Point3d StartPoint
                        , List<ObjectId> AllDwg) : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        { 

        }

        #region 绘制芯线
        protected override void _draw_wire()
        {
            //1: 处理数据芯,使芯线信息和剔除其他信息
            StringTable dataSource = this.sourceContent + new StringTable();
            // Rows without a wire-number column are dropped, which separates wire rows from other
            // source rows such as attachments.
            dataSource.RemoveAll(p => { return !p.Keys.Contains("线号"); });
            string[] addItems = new string[] { "位置", "工位" };
            StringPair toolStation = new StringPair(addItems, new string[] { this.gx, this.workCode });
            // The position and station pair narrows the wire rows to those for this.gx and
            // this.workCode.
            StringTable drawSource = dataSource ^ toolStation;

            //1.5:对于绘制色环的信息,增加颜色转换的逻辑
            string noColorWireNumber = "";
            // Colour conversion only happens when a colour dictionary is set. Rows with an empty
            // colour are left unconverted, and their wire numbers are gathered, space-separated,
            // into one alert, after which drawing continues.
            if (this.colorDict != null)
            {
                WireColor wireColors = new WireColor(this.colorDict);
                for (int i = 0; i < drawSource.Count; i++)
                {
                    if (drawSource[i]["颜色"] != "")
                    { drawSource[i] = wireColors.RecordColorParse(drawSource[i]); }
                    else { noColorWireNumber += drawSource[i]["线号"] + " "; }
                }
                if (noColorWireNumber != "")
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("图纸上\"" + noColorWireNumber + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            //2: 绘制信息:
            //2.1绘制色码
            foreach (StringPair curWire in drawSource)
            {
                // Rings for all wires are drawn in one pass and text in a second, so each row adds
                // two PririrexWireFix objects to _wires.
                WireFix singleWire = new PririrexWireFix(curWire, this._shift);
                singleWire.DrawSeHuan();
                this._wires.Add(singleWire);
                this.entitys.AddRange(singleWire.entitys);
            }
            //2.2按线位置绘制下线文字
            foreach (StringPair curWire in drawSource)
            {
                WireFix singleWire = new PririrexWireFix(curWire, this._shift);
                singleWire.colorDict = this.colorDict; 
                // Only the text pass gets the colour dictionary and curys.
                singleWire.curys = this.curys;
                singleWire.DrawText();
                this._wires.Add(singleWire);
                this.entitys.AddRange(singleWire.entitys);
            }
        }
        #endregion

        #region 绘制附件
        protected override void _draw_attachment()
        {
            string[] keys = new string[] { "块名", "位置" };
            StringPair locationInfo = new StringPair(keys, new string[] { "附件", this.gx });
            StringTable attachMent = this.sourceContent ^ locationInfo;//数据源附件
            if (attachMent.Count() > 0)
            {
                for (int i = 0; i < attachMent.Count(); i++)
                {
                    StringPair detail = attachMent[i];
                    // Each attachment row is inserted as its own block at this fixture's shift, so
                    // attachments follow the position offset just like the wires.
                    this.entitys.Add(AttribBlock.InsertBlock(detail, this._shift));  //附件这么调整以后就可以一个工位一个工位地调整了
                }
            }
        }
        #endregion
    }
}
