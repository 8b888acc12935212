/*
 * A ConnectorFix subclass whose wire step selects this connector's wire records, resolves their
 * colours and draws one IxtetoWireFix per record. Colour resolution runs only when colorDict is
 * set, and records with an empty colour are still drawn after one warning. The entities of each
 * wire are added to the connector's entities.
 */
using System;
using System.Linq;
using Fenbevia;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    /// <summary>
    /// Connector fixture for company code 17 that draws its wires with IxtetoWireFix.
    /// </summary>
    public class IxtetoConnectorFix:ConnectorFix
    {
        public IxtetoConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent,Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent,StartPoint, AllDwg)
        {

        }

        protected override void _draw_wire()
        {
            StringTable Source = sourceContent + new StringTable();//连接器信息
            // Drops records without a 线号 key, so they never reach the colour step or the drawer.
            Source.RemoveAll((StringPair p) => { return !p.Keys.Contains("线号"); });

            //select content by posit
            string[] Keys = new string[2] { "位置", "工位" };
            // The filter pairs 位置 with gx and 工位 with workCode, in the order given by Keys.
            StringPair sp_filter = new StringPair(Keys, new string[] { this.gx, this.workCode });

            StringTable Source0 = Source ^ sp_filter;
            //这里定颜色表
            string wiress = "";
            if (this.colorDict != null)
            {
                WireColor wcl = new WireColor(colorDict);
                for (int i = 0; i < Source0.Count; i++)
                {
                    // A record with a non-empty 颜色 is replaced by the parsed result. An empty one
                    // is kept as it is and its 线号 is appended, so wires 3 and 7 without colour
                    // produce "3 7 " in a single alert.
                    if (Source0[i]["颜色"] != "")
                    {
                        Source0[i] = wcl.RecordColorParse(Source0[i]);
                    }
                    else
                    {
                        wiress = wiress + Source0[i]["线号"] + " ";
                    }
                }
                if (wiress != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + wiress + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            foreach (StringPair sp in Source0)
            {
                // Every wire is created at the same _shift point and inherits colorDict and curys
                // from the connector.
                IxtetoWireFix cnj = new IxtetoWireFix(sp, this._shift);
                cnj.colorDict = this.colorDict;
                cnj.curys=this.curys;
                cnj.Draw();
                this._wires.Add(cnj);
                this.entitys.AddRange(cnj.entitys);
            }
        } 
    }
}
