/*
 * Builds a bill-of-materials window and turns its settings into a table written to Excel, to the
 * drawing, or to both. On load the form stacks a banner, a settings panel and a tail panel top to
 * bottom. The tail gets a reference back to the form. When OK is clicked, onButtonOkClick reads
 * the banner and settings from those panels and hands them to BomCacu for the rows. It then sorts
 * and numbers the rows, lays them out under a header row, and sends that grid to the outputs the
 * settings turn on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Fenbevia;
using System.Windows;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Wire
{
    public class Bom : Form
    {
        /// <summary>
        /// Top-left corner for the next packed control; it moves down by each control's preferred
        /// height.
        /// </summary>
        private Point currentInsertPoint;
        private System.ComponentModel.IContainer components;

        public Bom()
        {
            this.InitializeComponent();
            this.currentInsertPoint = new Point(0, 0);
        }

        /// <summary>
        /// Places the control at the current point, then moves that point down by the control's
        /// preferred height. Example: a control 80 high packed at (0,0) moves the next one to
        /// (0,80).
        /// </summary>
        private void pack(UserControl control)
        {
            control.Location = this.currentInsertPoint;
            this.Controls.Add(control);
            Size preferred = control.GetPreferredSize(default(Size));
            this.currentInsertPoint = new Point(this.currentInsertPoint.X, this.currentInsertPoint.Y + preferred.Height);
        }//放进去特定大小的控件

        private void Bom_Load(object sender, EventArgs e)
        {
            BomBanner ban = new BomBanner();
            this.pack(ban);

            BomSetting options = new BomSetting();
            this.pack(options);

            BomTail tail = new BomTail();
            this.pack(tail);
            // The tail gets a reference back to this form.
            tail.parentBom = this;
        }

        /// <summary>
        /// Packs the same three panels as Bom_Load, below any controls already on the form.
        /// </summary>
        public void load()
        {
            BomBanner ban = new BomBanner();
            this.pack(ban);

            BomSetting options = new BomSetting();
            this.pack(options);

            BomTail tail = new BomTail();
            this.pack(tail);
            tail.parentBom = this;
        }


        public void onButtonOkClick()
        {
            StringTable wiresBoms = new StringTable();
            StringTable tmpWiresBoms = new StringTable();
            List<string> outItems = new List<string>();
            List<string> detailItems = new List<string>();
            List<string> outTitle = new List<string>();
            StringPair purchase = new StringPair();
            StringPair banners = new StringPair();
            // If more than one banner or settings panel is present, the last one in Controls
            // supplies the values.
            foreach (UserControl control in this.Controls)
            {
                if (control is BomBanner)
                {
                    BomBanner banner = control as BomBanner;
                    banners = banner.content;
                }
                else if(control is BomSetting)
                {
                    BomSetting setting = control as BomSetting;
                    wiresBoms = setting.sourceContent;
                    tmpWiresBoms = setting.wireContent;
                    outItems = setting.outType;
                    detailItems = setting.detailType;
                    outTitle = setting.outTitle;
                    purchase = setting.purchaseSet;
                }
            }

            BomCacu cacu = new BomCacu(new List<string> {"编码","名称","线种","线径","颜色","供应商","自带线"});
            cacu.SourceContent = wiresBoms;
            cacu.WireContent = tmpWiresBoms;
            cacu.matNames = outItems;
            cacu.detailNames = detailItems;
            // The banner and purchase pairs are joined with StringPair's + operator.
            cacu.MiscSetting = banners + purchase;
            StringTable mats = cacu.Caculate();

            // Rows are ordered by their name value. A row without that key sorts as an empty
            // string, so it comes first.
            mats.Sort(delegate(StringPair p, StringPair q)
            {
                string n1 = "";
                string n2 = "";
                if (p.Keys.Contains("名称"))
                {
                    n1 = p["名称"];
                }
                if (q.Keys.Contains("名称"))
                {
                    n2 = q["名称"];
                }
                return n1.CompareTo(n2);
            });
            // Only rows with no serial get one, counting from 1 in sorted order. A row that
            // already has a serial keeps it and does not advance the counter. Example: rows A
            // (none), B (has 5), C (none) become A=1, B=5, C=2.
            int seriel = 0;
            mats.ForEach(delegate(StringPair p)
            {
                if (!p.Keys.Contains("序号"))
                {
                    seriel++;
                    p.Add("序号",seriel.ToString());
                }

            });

            // Columns are the serial first, then the chosen output titles, then the five fixed
            // wire columns. Example: titles [编码, 名称] give [序号, 编码, 名称, 线种, 线径, 颜色, 用量, 汇总].
            List<string> titles = new List<string>();
            titles.AddRange(outTitle);
            titles.AddRange(new string[5] { "线种", "线径", "颜色", "用量", "汇总" });
            titles.Insert(0,"序号");
            List<List<string>> wirematArrayStuff = new List<List<string>>();
            foreach(StringPair p in mats)
            {
                List<string> tmp = new List<string>();
                foreach (string item in titles)
                {
                    // A missing or empty value becomes "", so every row has exactly as many cells
                    // as there are titles.
                    if (p.Keys.Contains(item) && !string.IsNullOrEmpty(p[item]))
                    {
                        tmp.Add(p[item]);
                    }
                    else
                    {
                        tmp.Add("");
                    }
                }
                wirematArrayStuff.Add(tmp);
            }
            // The header row goes in at index 0 after the data rows are built.
            wirematArrayStuff.Insert(0, titles);

            // Each output runs only when its flag is exactly "1". Excel is written first, so
            // cancelling the point prompt below does not undo it.
            if (cacu.MiscSetting.Keys.Contains("输出到excel") && cacu.MiscSetting["输出到excel"] == "1")
            {

                SimpleExcel excel = new SimpleExcel();
                string filename = excel.WriteExcel("BOM表", wirematArrayStuff);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("输出的BOM表位于" + filename + "。");
            }
            if (cacu.MiscSetting.Keys.Contains("输出到图纸") && cacu.MiscSetting["输出到图纸"] == "1")
            {
                // Focus is moved to the drawing window so the point prompt can be answered there.
                SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);
                
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                PromptPointResult ppr = ed.GetPoint("\n请点选表格插入点");
                if (ppr.Status != PromptStatus.OK)
                {
                    return;
                }
                Point3d p3d = ppr.Value;//最终坐标
                // The table is created inside a document lock because it writes to the drawing
                // from a form handler.
                using(DocumentLock docLck = doc.LockDocument())
                {
                    CreateTable.CreatSimpleTable(wirematArrayStuff,"BOM表",p3d);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern int SetFocus(IntPtr hWnd);


        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // Bom
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 362);
            this.Name = "Bom";
            this.Load += new System.EventHandler(this.Bom_Load);
            this.ResumeLayout(false);
        }


    }
}
