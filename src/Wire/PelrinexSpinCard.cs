/*
 * Fills the attribute block of one twisted-wire process card. Draw merges the wire information
 * with the title data and derives the length after twisting from the cut lengths. It picks a block
 * variant by the number of wires and inserts that block at insertPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Forms;
using Fenbevia;

namespace Wire
{
    public class PelrinexSpinCard : SpinCard
    {
        public PelrinexSpinCard()
        {
            wireInfo = new string[] { "线号", "颜色", "裁线长度", "端子1", "剥皮1", "防水栓1", "端子2", "剥皮2", "防水栓2",
            "预装1","预装2","辅助1","辅助2"}.ToList();
        }

        public override void Draw()
        {
            if (spinWire == null || spinWire.Count == 0) throw new System.Exception("绞线组内没有一根电线");
            StringPair spinInfo = this._get_wire_info();
            if (tilesContent != null) spinInfo = spinInfo + tilesContent;
            
            double length = 0;
            List<double> list = new List<double>();
            // Every key containing 裁线长度 adds one number. At least two such keys are needed,
            // because the formula below uses the two largest values.
            foreach (string k in spinInfo.Keys)
            {
                if (k.IndexOf("裁线长度") != -1)
                    list.Add(Convert.ToDouble(spinInfo[k].ToString()));
            }
            
            list.Sort();
            // Length after twisting = second largest / 1.05 + (largest − second largest). For cut
            // lengths 500 and 520 this gives 476.19 + 20 = 496.19.
            length = list[list.Count() - 2] / 1.05 + list[list.Count() - 1] - list[list.Count() - 2];
            // Math.Round without a mode rounds halves to even, so 496.5 becomes 496.
            length = Math.Round(length, 0);
            string lenstr = length.ToString();
            // The rounded length is raised according to its last digit. 496 splits into "49" and
            // "6", and 6 > 5 gives 500; 493 gives 495. A last digit of 0 also moves up, so 490
            // becomes 500.
            string one = lenstr.Substring(0, lenstr.Length - 1);
            string two = lenstr.Substring(lenstr.Length - 1, 1);
            if (Convert.ToInt32(two) > 0 && Convert.ToInt32(two) <= 5)
                length = Convert.ToInt32(one + "5");
            else
                length = Convert.ToInt32((Convert.ToInt32(one) + 1).ToString() + "0");

            // After this length is added, the block is chosen by wire count: up to 2 wires use
            // 绞线工艺卡2, 3 wires use 绞线工艺卡3, and anything more uses 绞线工艺卡4.
            spinInfo.Add("绞后长度", length.ToString());
            //绘制块
            if (spinWire.Count <= 2)
                spinInfo.Add("块名", "绞线工艺卡2");
            else if (spinWire.Count == 3)
            {
                spinInfo.Add("块名", "绞线工艺卡3");
            }
            else
            {
                spinInfo.Add("块名", "绞线工艺卡4");
            }
            spinInfo.Add("插入点X", "0.0");
            spinInfo.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(spinInfo,insertPoint));
        }
    }
}
