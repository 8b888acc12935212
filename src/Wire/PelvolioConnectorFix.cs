/*
 * Builds the pre-assembly drawing for one workstation. It keeps the source rows that carry a 线号
 * and selects those matching the position gx and the work code. When colorDict is set, it rewrites
 * their colours through it. It then creates two PelvolioWireFix objects per row: the first set
 * draws the colour rings and the second draws the leader text, and both are added to _wires with
 * their entities added to entitys. PelvolioWireFix differs from WireFix only in the block name it
 * assigns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class PelvolioWireFix: WireFix
    {
        /// <summary>
        /// blockName is assigned in the body, which runs after the base constructor has finished.
        /// </summary>
        public PelvolioWireFix(StringPair Describ, Point3d InsertPoint):base(Describ, InsertPoint)
        {
            blockName = "乐荣预装";
        }
    }

    public class PelvolioConnectorFix : ConnectorFix
    {
        public PelvolioConnectorFix(string WorkCode, string Posit, StringTable SourceContent, StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg)
            : base( WorkCode,  Posit,  SourceContent,  TilesContent,  StartPoint,  AllDwg)
        {
        }


        protected override void _draw_wire()
        {
            //初始化现有表格
            StringTable sourceTable = sourceContent + new StringTable();
            // Rows without a 线号 key are dropped before the position filter, so the 线号 lookups
            // below only meet rows that have it.
            sourceTable.RemoveAll(p => !p.Keys.Contains("线号"));

            //绘制工位对应电线
            StringPair pair = new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            StringTable tmpTable = sourceTable ^ pair;

            //由于可能是线束颜色，对于颜色为空的线号，需要提示
            string blankLine = "";
            // With no colorDict, colours stay as read and no blank-colour alert is shown.
            if (colorDict != null)
            {
                WireColor c = new WireColor(colorDict);
                for (int i = 0; i < tmpTable.Count; i++)
                {
                    if (tmpTable[i]["颜色"] != "")
                    {
                        tmpTable[i] = c.RecordColorParse(tmpTable[i]);
                    }
                    else
                    {
                        // A row with an empty colour is left unparsed and its wire number is
                        // collected. For example, blank rows W1 and W3 give "W1 W3 ", which is
                        // reported in a single alert after the loop.
                        blankLine = blankLine + tmpTable[i]["线号"] + " ";
                    }
                }
                if (blankLine != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + blankLine + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            //绘制引线
            foreach (StringPair p in tmpTable)
            {
                // First pass: each fix draws only its colour ring at _shift.
                WireFix w = new PelvolioWireFix(p, _shift);
                w.DrawSeHuan();
                _wires.Add(w);
                entitys.AddRange(w.entitys);
            }

            //绘制电线引线及文本
            foreach (StringPair p in tmpTable)
            {
                // Second pass: a fresh fix per row gets colorDict and curys before DrawText. Since
                // both passes add to _wires, each row appears there twice.
                WireFix w = new PelvolioWireFix(p, _shift);
                w.colorDict = colorDict;
                w.curys = curys;
                w.DrawText();
                _wires.Add(w);
                entitys.AddRange(w.entitys);
            
            }
            
        }

    }
}
