/*
 * Draws one position of one work station on a preinstall sheet: terminal blocks first, then the
 * wires that end there. Every inserted block and every wire's drawn entities are appended to
 * entitys, and each wire helper is also kept in _wires. When a colour mapping is set, it rewrites
 * each wire record's colour before any wire is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using winform = System.Windows.Forms;

namespace Wire
{
    /// <summary>
    /// 重载函数_draw_attachment()和_draw_wire()
    /// </summary>
    public class BelratiaConnectorFix : ConnectorFix
    {
        public BelratiaConnectorFix(string WorkCode, string Posit,
                             StringTable SourceContent,
                             StringPair TilesContent,
                             Point3d StartPoint,
                             List<ObjectId> AllDwg) : base(WorkCode, Posit,
                                                           SourceContent, TilesContent,
                                                           StartPoint, AllDwg)
        {
        }


        /// <summary>
        /// Inserts every record whose 块名 is 端子 and whose 位置 is gx, offset by _shift. If no record
        /// matches, nothing is inserted.
        /// </summary>
        protected override void _draw_attachment()
        {
            StringPair atta_pair = new StringPair(new[] { "块名", "位置" },
                                                  new[] { "端子", gx });

            StringTable atta_or = sourceContent ^ atta_pair;    //查找所有满足“块名”，“位置”这两个要求的语典对象

            if (atta_or.Count > 0)
            {
                for (int i = 0; i < atta_or.Count; i++)         //循环将atta_or中的内容插入，并且将块加入到对象列表里。
                {
                    StringPair atta_one = atta_or[i];
                    entitys.Add(AttribBlock.InsertBlock(atta_one, this._shift));    //插入块并且加入到器件的对象列表里
                }
            }
        }

        protected override void _draw_wire()
        {
            //只保留带线号的记录
            var _filter = sourceContent + new StringTable();    
            _filter.RemoveAll(delegate (StringPair p)
            {
                return !p.Keys.Contains("线号");
            });

            // Narrows the wires to this position and this station, keeping only records whose 位置
            // is gx and whose 工位 is workCode.
            StringTable _curPartFilter = _filter ^ new StringPair(new[] { "位置", "工位" }, new[] { gx, workCode });
            
            string warning = "";

            if (this.colorDict != null)
            {
                WireColor worker = new WireColor(this.colorDict);
                for (int p = 0; p < _curPartFilter.Count; p++)          //这里有可能包含了颜色映射表中找不到的颜色。
                {
                    // A record with an empty colour is left unparsed. Its wire number is collected
                    // with a trailing space, giving for example "W1 W2 ", for one alert after the
                    // loop.
                    if (_curPartFilter[p]["颜色"] != "")
                    {
                        _curPartFilter[p] = worker.RecordColorParse(_curPartFilter[p]);
                    }
                    else {
                        warning = warning + _curPartFilter[p]["线号"] + " ";
                    }        
                }
                if (warning != "")
                {
                    Application.ShowAlertDialog("图纸上\"" + warning + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
                }
            }

            // The first pass draws only the colour bands of every wire.
            foreach (var item in _curPartFilter)
            {
                WireFix _wireFix = new BelratiaWireFix(item, this._shift);
                _wireFix.DrawSeHuan();   //获得这一根线的sehuan，并且绘制换色竖线。
                this._wires.Add(_wireFix);
                entitys.AddRange(_wireFix.entitys);
            }

            // The second pass builds a fresh helper per record, this time with the colour mapping
            // and curys, and draws the text. The entities from both passes end up in entitys.
            foreach (var item in _curPartFilter)
            {
                WireFix _wireFix = new BelratiaWireFix(item, this._shift);
                _wireFix.colorDict = colorDict;
                _wireFix.curys = this.curys;
                _wireFix.DrawText();
                this._wires.Add(_wireFix);
                entitys.AddRange(_wireFix.entitys);
            }
        }
    }
}
