/*
 * Draws the 端子台 variant of the preinstalled wiring diagram by overriding two drawing steps of
 * BoardConnectorFix. _draw_wire keeps rows that have a 线号 key and narrows them by the position
 * code lu. When colorDict is set, it rewrites their colors through WireColor. It then draws each
 * row twice: once via DrawSeHuan 0.4 units below _shift, and once via DrawText2 at _shift.
 * _draw_attachment inserts one attribute block per attachment row of the same position, skipping
 * 端子 and 防水栓. All ObjectIds created go into the inherited entitys list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using Fenbevia;
#pragma warning disable CS0108
namespace Wire
{
    /// <summary>
    /// 醒目的预装图"端子台"接线图元素
    /// </summary>
    public class ThBoardConnectorFix : BoardConnectorFix
    {
        public ThBoardConnectorFix(string WorkCode, string Posit, //工程代号 位置代号
                               StringTable SourceContent, StringPair TilesContent, //端子内容 瓷砖
                               Point3d StartPoint, //起始点
                               List<ObjectId> AllDwg)//所有图元
            : base(WorkCode, Posit, SourceContent, TilesContent, StartPoint, AllDwg) { }

        /// <summary>
        /// 绘制线图标
        /// </summary>
        protected override void _draw_wire()
        {
            StringTable content = this.sourceContent + new StringTable();
            //只保留带线号的记录
            content.RemoveAll(p => !p.Keys.Contains("线号"));
            // Pair keyed 位置 with the current position code lu; combining it with content through ^
            // gives the rows both drawing passes use.
            var deleteOthers = new StringPair(new string[] { "位置" }, new string[] { this.lu });
            StringTable tempContent = content ^ deleteOthers; //有锁定数据的表

            #region 处理有锁定数据的表中的有颜色链接数据
            string errorinfo = "";
            // Without colorDict the rows skip color parsing and the alert, and are drawn with
            // their 颜色 values as they are.
            if (this.colorDict != null)
            {
                //此处有颜色信息需要处理：对象编号：颜色_SO_二级编号, 如颜色在字典中没有， 就用白色; 颜色为空时，不作记录为错误进行提示
                WireColor wirecolor = new WireColor(this.colorDict);
                for (int i = 0; i < tempContent.Count; i++)
                {
                    // Rows with an empty 颜色 stay unparsed but are still drawn; their 线号 values are
                    // collected, separated by spaces, for one alert after the loop.
                    if (tempContent[i]["颜色"] != "") tempContent[i] = wirecolor.RecordColorParse(tempContent[i]);
                    else errorinfo += tempContent[i]["线号"] + " ";
                }

                if (errorinfo != "") Application.ShowAlertDialog("图纸上\"" + errorinfo + "\"线号属性块中颜色为空，绘制的预装图可能不正确，请核查！");
            }
            #endregion

            foreach (StringPair dic in tempContent)
            {
                // This first pass gets no colorDict, tilesContent or curys. Both passes add to
                // _wires, so _wires ends with two entries per row.
                BoardWireFix wire = new BoardWireFix(dic, this._shift + new Vector3d(0, -0.4, 0));
                wire.DrawSeHuan();
                _wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
            foreach (StringPair dic in tempContent)
            {
                //创建图线
                BoardWireFix wire = new BoardWireFix(dic, this._shift);
                wire.colorDict = this.colorDict;
                wire.tilesContent = this.tilesContent;
                wire.curys = this.curys;
                wire.DrawText2();
                _wires.Add(wire);
                this.entitys.AddRange(wire.entitys);
            }
        }

        /// <summary>
        /// 只是绘制附件
        /// </summary>
        protected override void _draw_attachment()
        {
            // Pair of 块名 附件 and 位置 lu, used with ^ to pick this position's attachment rows.
            var deleteOthers = new StringPair(new string[] { "块名", "位置" }, new string[] { "附件", this.lu });
            StringTable tempContent = sourceContent ^ deleteOthers; //有锁定数据的表

            //剔除端子和防水栓
            tempContent.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "端子");
            tempContent.RemoveAll(p => p.Keys.Contains("名称") && p["名称"] == "防水栓");
            if (tempContent.Count() > 0)
            {
                for (int i = 0; i < tempContent.Count(); i++)
                {
                    StringPair dic = tempContent[i];
                    // Each block id goes into entitys, and also into allentitys as its own
                    // one-element list.
                    var id = Fenbevia.AttribBlock.InsertBlock(dic, _shift);
                    this.entitys.Add(id);

                    var idCol = new List<ObjectId>();
                    idCol.Add(id);
                    this.allentitys.Add(idCol);
                }
            }
        }
    }
}
