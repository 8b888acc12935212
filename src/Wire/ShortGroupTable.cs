/*
 * Flattens the data for one block insertion into a single StringPair of attribute keys and values.
 * It covers the insertion point, the block name, the sum of the 线径 column, 构成号, 车型, 线束编号, and
 * every ShortWire row with its keys suffixed by a row number. ShortWire, ShortCut, TilesContent
 * and InsertPoint must all be set before TableInfo, which reads each of them. get_block_name,
 * TableInfo and Draw are virtual and may be overridden.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Layer = Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
using Autodesk.AutoCAD.EditorInput;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Fenbevia;

namespace Wire
{
    public class ShortGroupTable
    {
        /// <summary>
        /// Wire rows. Each must carry a 线径 value that double.Parse accepts.
        /// </summary>
        private StringTable _ShortWire;
        public StringTable ShortWire
        {
            get { return _ShortWire; }
            set { _ShortWire = value; }
        }
        /// <summary>
        /// Only the 构成号 entry is read from this pair.
        /// </summary>
        private StringPair _ShortCut;
        public StringPair ShortCut
        {
            get { return _ShortCut; }
            set { _ShortCut = value; }
        }
        /// <summary>
        /// Only the 车型 and 线束编号 entries are read from this pair.
        /// </summary>
        private StringPair _TilesContent;
        public StringPair TilesContent
        {
            get { return _TilesContent; }
            set { _TilesContent = value; }
        }
        private Point3d _InsertPoint;
        public Point3d InsertPoint
        {
            get { return _InsertPoint; }
            set { _InsertPoint = value; }
        }


        /// <summary>
        /// 返回对应的块名
        /// </summary>
        /// <returns></returns>

        public virtual StringPair get_block_name()
        {
            // Maps the key 块名 to a fixed block name.
            string[] t = new string[1] { "块名" };
            return new StringPair(t,new string[1]{"TALLADEX-短路工艺卡大"});
        }

        private StringPair _get_dia_sum()
        {
            double t = 0;//汇总表中的线径和
            foreach (var p in _ShortWire)
            {
                // Takes the first value the ^ operator yields for the key 线径. double.Parse uses
                // the current culture and throws FormatException on non-numeric text. For example,
                // rows with 0.5 and 0.75 give 1.25.
                var t1=(p ^ new string[]{"线径"}.ToList())[0];
               t+=double.Parse(t1);
            }
            
            return (new StringPair(new string[]{"线径和"},new string[]{t.ToString()}));
        }
        private StringPair _get_insert_x()
        {
            return (new StringPair(new string[]{"插入点X"},new string[]{InsertPoint.X.ToString()}));
        }
        private StringPair _get_insert_y()
        {
            return (new StringPair(new string[]{"插入点Y"},new string[]{InsertPoint.Y.ToString()}));
        }
        private StringPair _get_construct_number()
        {
            // A missing key yields an empty value instead of omitting the entry, so 构成号 is always
            // present. The next two getters follow the same rule.
            if (_ShortCut.ContainsKey("构成号"))
            {
                return new StringPair(new []{"构成号"},new []{_ShortCut["构成号"]});
            }
            else
            {
                return new StringPair(new[] { "构成号" }, new[] { "" });
            }
        }
        private StringPair _get_car_type()
        {
            if (_TilesContent.ContainsKey("车型"))
            {
                return new StringPair(new []{"车型"},new []{_TilesContent["车型"]});
            }
            else
            {
                return new StringPair(new[] { "车型" }, new[] { "" });
            }
        }
        private StringPair _get_wire_code()
        {
            if (_TilesContent.ContainsKey("线束编号"))
            {
                return new StringPair(new[] { "线束编号" }, new[] { _TilesContent["线束编号"] });
            }
            else
            {
                return new StringPair(new[] { "线束编号" }, new[] { "" });
            }
        }
        private StringTable _get_wire_table()
        {
            int t=0;
            StringTable b=new StringTable();
            foreach (var p in ShortWire)
            {
                StringPair a = new StringPair();
                // The counter starts at 1. For example, the second row's key 线号 becomes 线号2, which
                // keeps the keys distinct across rows once they are merged into one pair.
                t++;
                foreach (var m in p.Keys)
                {
                    a.Add(m + t.ToString(), p[m]);
                }
                b.Add(a);
            }
            return b;
        }
        /// <summary>
        /// 返回表格传入的数据
        /// </summary>
        /// <returns></returns>
        public virtual StringPair TableInfo()
        {
            // Entries are merged in a fixed order: point, block name, diameter sum, the three
            // title fields, then the numbered wire rows.
            StringPair sp = new StringPair();
            sp += _get_insert_x();
            sp += _get_insert_y();
            sp += get_block_name();
            sp += _get_dia_sum();
            sp += _get_construct_number();
            sp += _get_car_type();
            sp += _get_wire_code();
            StringTable a = _get_wire_table();
            foreach (var p in a)
            {
                sp += p;
            }
            return sp;
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void Draw()
        {
            
        }
    }
}
