/*
 * Draws one twisted-wire process card for a group of wires. The wires' fields are flattened into
 * numbered attribute names, the first two wire colours are translated through colorDict, and the
 * fork, twist and pitch lengths are taken from the base class. An attribute block chosen by wire
 * count is then inserted at an offset from insertPoint. Two hidden, 0.01-long lines are added at
 * opposite corners, so the card's entity list spans the whole card footprint when it is packed.
 * spinWire and colorDict must be set before Draw, and the inserted ids collect in entitys for the
 * packer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Wire
{
    public class IxnotixSpinCard : SpinCard
    {
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Joins each wire's 线号 with "&amp;", using an empty string for a wire without one. Two
        /// wires A1 and B2 give "A1&amp;B2", and a wire lacking the field gives "A1&amp;".
        /// Aggregate with no seed throws on an empty spinWire.
        /// </summary>
        private string _get_total_wirecode()
        {
            List<string> wirecodes = spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "").ToList();
            return wirecodes.Aggregate<string>((n, p) => n = n + "&" + p);
        }

        protected override Fenbevia.StringPair _get_wire_info()
        {
            // Names ending in 1 or 2 refer to the wire's two ends, and 颜色 refers to the wire as a
            // whole.
            wireInfo = new List<string>() { "颜色", "线号1", "线径1", "线号2", "线径2" };
            Fenbevia.StringPair wireInfoSet = new Fenbevia.StringPair();
            int i = 0;
            foreach (Fenbevia.StringPair wire in spinWire)
            {
                // i is the 1-based position of the wire in the group and becomes part of every
                // attribute name.
                i += 1;
                // A wire with a single 线号 or 线径 gets that value copied to both ends, so the A and
                // B attributes are filled alike. Values already present for either end are left as
                // they are.
                if (wire.Keys.Contains("线号") && !wire.Keys.Contains("线号1") && !wire.Keys.Contains("线号2"))
                {
                    wire.Add("线号1", wire["线号"]);
                    wire.Add("线号2", wire["线号"]);
                }
                if (wire.Keys.Contains("线径") && !wire.Keys.Contains("线径1") && !wire.Keys.Contains("线径2"))
                {
                    wire.Add("线径1", wire["线径"]);
                    wire.Add("线径2", wire["线径"]);
                }

                List<string> currentInfo = wire ^ wireInfo;
                // Attribute names are rebuilt with the wire index. For wire 2, 颜色 becomes 颜色2, 线号1
                // becomes 线号2A and 线径2 becomes 线径2B.
                List<string> currentValue = wireInfo.Select(
                         p =>
                            p.Substring(p.Length - 1, 1) == "1"
                            ?
                            p.Substring(0, p.Length - 1) + i.ToString() + "A"
                            :
                            (p.Substring(p.Length - 1, 1) == "2"
                            ?
                            p.Substring(0, p.Length - 1) + i.ToString() + "B"   //板绞端两线号不一样端子一样，这里为了能获取线径
                            :
                            p + i.ToString())).ToList();
                // The renamed keys are paired with the values looked up from the same field list
                // in order, and the pairs are added to the set for the whole group.
                wireInfoSet += new Fenbevia.StringPair(currentValue, currentInfo);
            }

            return wireInfoSet;
        }
 
        public override void Draw()
        {
            // An empty group is rejected with an exception, because the block attributes would
            // have no wire data.
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            Fenbevia.StringPair spinSegInfo = _get_wire_info();

            string colour1 = "";
            string colour2 = "";

            // Only the first two wires' colours are translated. When colorDict returns an empty
            // string, the original value stays.
            if (spinSegInfo.Keys.Contains("颜色1") && spinSegInfo["颜色1"] != "")
            {
                colour1 = spinSegInfo["颜色1"];
                colour2 = colorDict.ecColorTrans(colour1);
                if (colour2 != "")
                {
                    spinSegInfo.Remove("颜色1");
                    spinSegInfo.Add("颜色1", colour2);
                }
            }

            if (spinSegInfo.Keys.Contains("颜色2") && spinSegInfo["颜色2"] != "")
            {
                colour1 = spinSegInfo["颜色2"];
                colour2 = colorDict.ecColorTrans(colour1);
                if (colour2 != "")
                {
                    spinSegInfo.Remove("颜色2");
                    spinSegInfo.Add("颜色2", colour2);
                }
            }
    
            // The fork lengths for both ends, the length after twisting and the twist pitch come
            // from the base class and are added as attributes.
            spinSegInfo.Add("开叉长度1", _get_fork_length_1());
            spinSegInfo.Add("开叉长度2", _get_fork_length_2());
            spinSegInfo.Add("绞后长度", _get_spin_length());
            spinSegInfo.Add("绞距", _get_spin_interval());

            // The block template follows the wire count: one or two wires use 绞线工艺卡2, three use
            // 绞线工艺卡3, and four or more use 绞线工艺卡4.
            if (spinWire.Count <= 2)
            {
                spinSegInfo.Add("块名", "绞线工艺卡2");
            }
            else if (spinWire.Count == 3)
            {
                spinSegInfo.Add("块名", "绞线工艺卡3");
            }
            else
            {
                spinSegInfo.Add("块名", "绞线工艺卡4");
            }

            // The attribute set carries a zero insertion point, and the actual position is passed
            // separately to InsertBlock.
            spinSegInfo.Add("插入点X", "0.0");
            spinSegInfo.Add("插入点Y", "0.0");

            if (tilesContent != null)
            {
                // Title fields are merged in after the card's own fields.
                spinSegInfo += tilesContent;
            }

            // A non-empty blockName replaces the template chosen by wire count.
            if (blockName != null && blockName != "")
            {
                spinSegInfo.Remove("块名");
                spinSegInfo["块名"] = blockName;
            }

            // The block sits 75 units right of and 42 units below insertPoint.
            Point3d basePoint = insertPoint + (new Vector3d(75, -42, 0));
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(spinSegInfo, basePoint));


            Fenbevia.CadSimpleSkitch cad = new Fenbevia.CadSimpleSkitch();
            Point3d leftBase = basePoint + new Vector3d(-85, -28,0);
            Point3d rightBase = basePoint + new Vector3d(85, 28, 0);
            Point3d hideLeftBase = basePoint + new Vector3d(-85.01, -28, 0);
            Point3d hideRightBase = basePoint + new Vector3d(85.01, 28, 0);
            // Each line starts at an opposite corner, 85 units by 28 units from the block point,
            // and is 0.01 units long, so the entity list reaches both corners.
            entitys.Add(cad.DrawLine(leftBase,hideLeftBase));
            entitys.Add(cad.DrawLine(rightBase,hideRightBase ));
            cad.Commit();

            // Hiding happens in a second sketch after the first commit, so both lines already
            // exist. They are the last two ids in entitys.
            cad = new Fenbevia.CadSimpleSkitch();
            cad.Hide(entitys[entitys.Count - 1]);
            cad.Hide(entitys[entitys.Count - 2]);
            cad.Commit();
        }
    }
}
