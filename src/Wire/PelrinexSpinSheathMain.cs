/*
 * Gathers everything a combined spin-card and sheath-card drawing needs at construction time, then
 * draws both sets. The constructor selects drawing entities, builds a table of their attribute
 * data, asks the user to window-select the wire table and then to pick a start point. Draw hands
 * these shared tables to PelrinexSpinCards and then to PelrinexSheathCards, drawing and packing
 * each set in turn.
 */
using System;
using Fenbevia;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Wire
{
    public class PelrinexSpinSheathMain
    {
        Autodesk.AutoCAD.ApplicationServices.Document doc;
        Autodesk.AutoCAD.EditorInput.Editor ed;

        public Fenbevia.StringTable wireContent { get; set; }//接线表内容

        public Fenbevia.StringTable wireConstruct { get; set; }//旋转卡片捆扎结构表

        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }//旋转卡片捆扎结构表

        public StringTable xxfxContent { set; get; }

        public List<ObjectId> dwgContent { get; set; }
        public Fenbevia.StringTable dwgSourceContent { get; set; }

        public Fenbevia.StringPair tilesContent { get; set; }//标题栏信息

        public WireColor colorDict { set; get; }//颜色字典
        public Point3d startPoint{set; get;}

        public PelrinexSpinSheathMain()//构造函数，赋初值
        {

            doc = Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
            tilesContent = new StringPair();
            dwgContent = AttribBlock.SelectDwg();
            dwgSourceContent = new Fenbevia.StringTable(AttribBlock.DataSourceFromEntitys(dwgContent));
            try
            {
                // Any failure while parsing the table is replaced by an exception with a fixed
                // message. The original reason is lost and construction aborts.
                wireContent = TableProcess.ParseDrawingTable("\n请框选接线表");
            }
            catch
            {
                throw new System.Exception("没有框选接线表");
            }


            // startPoint is not yet assigned here, so it still equals the origin and the user is
            // always prompted.
            if (startPoint == new Point3d(0, 0, 0))
            {
                //获取绘图起始点
                PromptPointResult ppr = ed.GetPoint("\n请点选绘图起点:");
                // On cancel or any other non-OK result, startPoint stays at the origin and
                // construction ends without error, so Draw would start at the origin.
                if (ppr.Status != PromptStatus.OK)
                {
                    startPoint = new Point3d(0, 0, 0);
                    return;
                }
                startPoint = ppr.Value;
            }
        }

        public void Draw()
        {
            SpinCards rotatecard = new PelrinexSpinCards();
            rotatecard.wireContent = wireContent;
            rotatecard.tilesContent = tilesContent;
            rotatecard.sourceContent = dwgSourceContent;
            rotatecard.startPoint = startPoint;
            rotatecard.Draw();
            rotatecard.Pack();

            SheathCards sheathcard = new PelrinexSheathCards();
            sheathcard.wireContent = wireContent;
            sheathcard.tilesContent = tilesContent;
            sheathcard.colorDict = colorDict;
            sheathcard.sourceContent = dwgSourceContent;
            // Sheath cards start 300 drawing units along X from the spin cards' start point. Only
            // the sheath cards receive colorDict.
            sheathcard.startPoint=startPoint+new Vector3d(300,0,0);
            sheathcard.Draw();
            sheathcard.Pack();

        }
    }
}
