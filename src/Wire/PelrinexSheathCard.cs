/*
 * Fills the attribute block of one sheathed-wire process card from its wire group. Draw merges the
 * per-wire information with the title data, adds the sheath strip lengths, sheath colour and cut
 * length, and inserts the 护套线工艺卡 block at insertPoint. The block's ObjectId is kept in entitys.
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
    public class PelrinexSheathCard : SheathCard
    {
        public List<List<KeyValuePair<string,string>>> spinConstruct { get; set; }
        public PelrinexSheathCard()
        {
            // These are the columns read from each wire for the card. Unlike the twisted-wire
            // card, this list begins with 构成号.
            wireInfo = new string[] { "构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1", "防水栓1", "端子2", "剥皮2", "防水栓2",
            "预装1","预装2","辅助1","辅助2"}.ToList();
        }
        public override void Draw()
        {
            if (SheathWire == null || SheathWire.Count == 0) throw new System.Exception("护套线组内没有一根电线");
            StringPair SheathInfo = _get_wire_info();
            // Title data is merged only when it is present and non-empty. Each optional sheath
            // value is added only when its getter returns a non-empty string, while 裁线长度 is always
            // added.
            if (tilesContent != null && tilesContent.Count != 0)
                SheathInfo = SheathInfo + tilesContent;
            string temp = _get_fork_length_1();
            if (temp != "")
                SheathInfo.Add("外被剥皮1", temp);
            temp = _get_fork_length_2();
            if (temp != "")
                SheathInfo.Add("外被剥皮2", temp);
            temp = _get_fork_infor("外被颜色");
            if (temp != "")
                SheathInfo.Add("外被颜色", temp);
            string length = _get_sheath_wire_length();
            SheathInfo.Add("裁线长度", length);
            //绘制块
            SheathInfo.Add("块名", "护套线工艺卡");
            SheathInfo.Add("插入点X", "0.0");
            SheathInfo.Add("插入点Y", "0.0");
            this.entitys.Add(AttribBlock.InsertBlock(SheathInfo, insertPoint));
        }
    }
}
