/*
 * Draws the wires of one connector position: wire records are taken from the source content,
 * colour-parsed when a colour dictionary is set, and each becomes a PrivevikWireFix drawn at the
 * connector's _shift, with its entities gathered into this connector's lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    public class PrivevikConnectorFix : ConnectorFix
    {
        public PrivevikConnectorFix(string WorkCode, string Posit, StringTable SourceContent,
                                 StringPair TilesContent, Point3d StartPoint, List<ObjectId> AllDwg) :
            base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg)
        { }

        protected override void _draw_wire()
        {
            var st = sourceContent + new StringTable();
            st.RemoveAll(p => !p.Keys.Contains("线号"));
            StringPair sp = new StringPair(new string[] { "位置", "工位" }, new string[] { gx, workCode });
            var data = st ^ sp;
            // An empty work code discards the position and station condition entirely, so every
            // source record that has a "线号" key is drawn.
            if (workCode == "")
            {
                data = st;
            }

            #region 设置线颜色

            // Colour parsing replaces each record in data, so the wire objects below receive the
            // parsed records.
            if (colorDict != null)
            {
                var col = new WireColor(colorDict);

                for (int i = 0; i < data.Count; i++)
                {
                    data[i] = col.RecordColorParse(data[i]);
                }
            }
            #endregion

            WireFix line;
            foreach (var d in data)
            {
                // All wires share the connector's _shift as their insertion point.
                line = new PrivevikWireFix(d, _shift);

                #region 设置线颜色

                line.colorDict = colorDict;
                line.curys = curys;

                #endregion

                line.Draw();
                _wires.Add(line);
                entitys.AddRange(line.entitys);
            }
        }
    }
}
