/*
 * Draws one twisted-wire card as a single attribute block. The block holds per-wire columns from
 * _get_wire_info, the group's wire types and wire numbers joined with &, and the fork length,
 * twisted length and twist pitch from the base class. It is inserted at insertPoint offset by (95,
 * -42).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Aspose.Cells;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Exception = System.Exception;

namespace Wire
{
    public class PrinemexSpinCard : SpinCard
    {
        /// <summary>
        /// 获取总线种
        /// </summary>
        /// <returns></returns>
        private string _get_total_wiretype()
        {
            // Missing keys give empty segments, so types A, none and C join to "A&&C". Aggregate
            // throws on an empty list, which Draw rules out before calling this.
            List<string> vs = (spinWire.Select(p => p.Keys.Contains("线种") ? p["线种"] : "")).ToList();
            return vs.Aggregate((n, p) => n += "&" + p);
        }

        /// <summary>
        /// 获取总线号
        /// </summary>
        /// <returns></returns>
        private string _get_total_wirecode()
        {
            List<string> vs = (spinWire.Select(p => p.Keys.Contains("线号") ? p["线号"] : "")).ToList();
            return vs.Aggregate((n, p) => n += "&" + p);
        }
        /// <summary>
        /// 获取电线信息，大连团中线号是成对出现的
        /// </summary>
        /// <returns></returns>
        protected override Fenbevia.StringPair _get_wire_info()
        {
            wireInfo = new List<string>
            {
                "线号1", "端子1", "颜色1",
                "线号2", "端子2", "颜色2"
            };

            Fenbevia.StringPair sp = new Fenbevia.StringPair();
            int i = 0;
            foreach (Fenbevia.StringPair _sp in spinWire)
            {
                i++;
                // A wire with only 线号 or only 颜色 gets that value copied to both numbered keys, so
                // each end shows it.
                if (_sp.Keys.Contains("线号") && !_sp.Keys.Contains("线号1") && !_sp.Keys.Contains("线号2"))
                {
                    _sp.Add("线号1", _sp["线号"]);
                    _sp.Add("线号2", _sp["线号"]);
                }
                if (_sp.Keys.Contains("颜色") && !_sp.Keys.Contains("颜色1") && !_sp.Keys.Contains("颜色2"))
                {
                    _sp.Add("颜色1", _sp["颜色"]);
                    _sp.Add("颜色2", _sp["颜色"]);
                }
                // z holds this wire's values for the wireInfo keys, paired by position with the
                // renamed keys in y.
                List<string> z = _sp ^ wireInfo;
                // Keys are renumbered by the wire's 1-based position i: a trailing 1 becomes i
                // plus A, and a trailing 2 becomes i plus B. For the second wire, 线号1 becomes 线号2A
                // and 颜色2 becomes 颜色2B.
                List<string> y = wireInfo.Select(p =>
                {
                    p = p.Substring(p.Length - 1, 1) == "1" ? p.Substring(0, p.Length - 1) + i.ToString()+"A" :
                    p.Substring(p.Length-1,1)=="2"?p.Substring(0,p.Length-1)+i.ToString()+"B":
                    p + i.ToString();
                    return p;
                }).ToList();
                sp += new Fenbevia.StringPair(y, z);
            }
            return sp;
        }
        public override void Draw()
        {
            if (spinWire == null || spinWire.Count == 0)
            {
                throw new Exception("绞线组内没有一根电线");
            }
            Fenbevia.StringPair _spinWire = _get_wire_info();
            _spinWire.Add("线种", _get_total_wiretype());
            _spinWire.Add("线号", _get_total_wirecode());
            _spinWire.Add("分叉长度1", _get_fork_length_1());
            _spinWire.Add("分叉长度2", _get_fork_length_2());
            _spinWire.Add("绞后长度", _get_spin_length());
            _spinWire.Add("绞距", _get_spin_interval());
            _spinWire.Add("块名", "大连绞线工艺卡");
            _spinWire.Add("插入点X", "0.0");
            _spinWire.Add("插入点Y", "0.0");
            entitys.Add(Fenbevia.AttribBlock.InsertBlock(_spinWire, insertPoint + new Vector3d(95, -42, 0)));
        }
    }
}
