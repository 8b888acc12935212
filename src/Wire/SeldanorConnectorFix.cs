/*
 * Draws one connector position of a workstation by overriding three drawing steps of ConnectorFix.
 * Wire rows that carry a 线号 are drawn twice, first as colour rings and then as wire-number text.
 * The connector block and any attachment blocks at the same position are inserted with the 编码
 * attribute hidden. Every created object is appended to the shared entitys list, and each wire
 * drawer also goes into _wires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Fenbevia;

namespace Wire
{
    public class SeldanorConnectorFix : ConnectorFix
    {
        /// <summary>
        /// Attribute tags hidden on every block this class inserts; each instance gets its own
        /// list.
        /// </summary>
        List<string> curHidelist = new List<string>();
        public SeldanorConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent,
            Point3d StartPoint, List<ObjectId> AllDwg)
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        {
            curHidelist.Add("编码");
        }
        protected override void _draw_wire()
        {
            StringTable contentTable = sourceContent + new StringTable();
            // Only rows that carry a 线号 key count as wire rows; the ^ with 位置 = gx and 工位 =
            // workCode then narrows them to this position and workstation.
            contentTable.RemoveAll(p => !(p.Keys.Contains("线号")));
            StringPair contentPair = new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            StringTable curWireTable = contentTable ^ contentPair;
            string s = ""; ;
            // Colour parsing runs only when a colour dictionary was supplied; without one, rows
            // are drawn as they are.
            if (colorDict != null)
            {
                WireColor wc = new WireColor(colorDict);
                for (int i = 0; i < curWireTable.Count; i++)
                {

                    if (curWireTable[i]["颜色"] != "")
                    {
                        curWireTable[i] = wc.RecordColorParse(curWireTable[i]);
                    }
                    else
                    {
                        // Rows with an empty 颜色 are left unparsed and their wire numbers are
                        // gathered, e.g. wires A1 and B2 give "A1 B2 ", so one alert lists them
                        // all and drawing still goes on.
                        s = s + curWireTable[i]["线号"] + " ";
                    }
                }
                if (s != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + s + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }
            // All rings are drawn before any text, and each pass makes a fresh SeldanorWireFix per
            // row, so _wires ends up with two entries per wire row; only the text pass is given
            // colorDict and curys.
            foreach (StringPair p in curWireTable)//绘制色环
            {
                WireFix wf = new SeldanorWireFix(p, _shift);

                wf.DrawSeHuan();
                _wires.Add(wf);
                entitys.AddRange(wf.entitys);
            }
            foreach (StringPair p in curWireTable)//绘制线号文字
            {
                WireFix wf = new SeldanorWireFix(p, _shift);
                wf.colorDict = colorDict;
                wf.curys = curys;
                wf.DrawText();
                _wires.Add(wf);
                entitys.AddRange(wf.entitys);
            }
        }
        protected override void _draw_connector()
        {
            StringPair curConnector = new StringPair(new string[] { "块名", "位置" }, new string[] { "连接器", gx });
            StringPair curVconnector = new StringPair(new string[] { "块名", "位置" }, new string[] { "虚拟连接器", gx });
            StringTable cur = sourceContent ^ curConnector;
            cur = cur + (sourceContent ^ curVconnector);
            if (cur.Count() > 0)
            {
                // Only the first matching row is drawn; real connector rows were added before
                // virtual ones, so a real connector is used when both exist at this position.
                StringPair connector = cur[0];
                ObjectId dwg = AttribBlock.InsertBlock(connector, _shift);
                AttribBlock.HideAttribForBlock(dwg, curHidelist);
                entitys.Add(dwg);
            }
            else
            {
                // A position with no connector block is an error, unlike attachments below.
                throw (new Exception("在位置" + gx + "没有找到对应的连接器属性块请核查。"));
            }
        }
        protected override void _draw_attachment()
        {
            StringPair curAttachment = new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", gx });
            StringTable cur = sourceContent ^ curAttachment;
            // Every attachment row at this position is inserted, and having none is not an error.
            if (cur.Count() > 0)
            {
                for (int j=0;j<cur.Count();j++)
                {
                    StringPair attachment = cur[j];
                    ObjectId dwg = AttribBlock.InsertBlock(attachment, _shift);
                    AttribBlock.HideAttribForBlock(dwg, curHidelist);
                    entitys.Add(dwg);
                }
                
            }
           
        }
       
    }
}
