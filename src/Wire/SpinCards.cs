/*
 * Turns the wire table into a column of twisted-wire cards. Draw checks that wireContent has rows,
 * then lets SpinSheathWire split it into groups using the "jx" and "JX" prefixes. It creates one
 * SpinCard per group showing "线号", "端子1" and "端子2", each placed 100 units below the previous one,
 * starting at startPoint. Drawn cards are kept in cards, and the first exception stops the loop
 * and is shown in a message box.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
namespace Wire
{
    public class SpinCards
    {
        public StringTable wireContent { get; set; }
        public StringTable xxfxContent { get; set; }
        public StringTable sourceContent { get; set; }
        public StringTable dwgterminalData { get; set; }
        public StringTable dwgfssData { get; set; }
        public StringPair tilesContent { get; set; }
        public List<SpinCard> cards { get; set; }
        public Point3d startPoint { get; set; }
        public SpinCards()
        {
            wireContent = new StringTable();
            xxfxContent = new StringTable();
            dwgterminalData = new StringTable();
            dwgfssData = new StringTable();
            tilesContent = new StringPair();
            cards = new List<SpinCard>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ed = doc.Editor;
        }
        protected Editor ed;
        /// <summary>
        /// Returns an error message, or "" when the table can be drawn; a null or empty wireContent
        /// fails.
        /// </summary>
        protected virtual string _precheck()
        {
            if (wireContent == null || wireContent.Count == 0)
            {
                return "接线表内无内容";
            }
            return "";
        }

        public virtual void Draw()
        {
            string info=_precheck();
            if(info!="")
            {
                ed.WriteMessage("\n" + info);
                return;
            }
            SpinSheathWire nsp = new SpinSheathWire();
            nsp.wireContent = wireContent;
            nsp.prefix = new List<string> { "jx", "JX" };
            nsp.sourceContent = sourceContent;
            nsp.SpinSheathGroup();
            // If no groups are found, nothing is drawn and no message is written.
            if (nsp.wireGroups.Count < 1)
                return;

            List<StringTable> sptable = nsp.wireGroups;
            Point3d insertpoint = startPoint;
            Point3d pt = insertpoint + new Vector3d(0, 0, 0);
            try
            {
                foreach (StringTable newSpinWire in sptable)
                {
                    SpinCard spinCard = new SpinCard();
                    spinCard.spinWire = newSpinWire;
                    spinCard.tilesContent = tilesContent;
                    spinCard.wireInfo = new List<string> { "线号", "端子1", "端子2" };
                    // The card takes the current pt, and then pt moves down 100 units, so cards
                    // land at Y offsets 0, -100, -200 and so on from startPoint.
                    spinCard.insertPoint = pt + new Vector3d(0, 0, 0);
                    pt = pt + new Vector3d(0, -100, 0);
                    spinCard.Draw();
                    // A card is added only after its Draw returns. A card that throws is not kept,
                    // and the groups after it are not drawn.
                    cards.Add(spinCard);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("应用程序发生异常:" + ex.Message);
            }
        }
        /// <summary>
        /// Does nothing in this class; because it is virtual, a derived class can supply its own
        /// layout step.
        /// </summary>
        public virtual void Pack()
        {

        }
    }
}
