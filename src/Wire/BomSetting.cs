/*
 * Collects bill-of-materials export settings inside AutoCAD in a WinForms user control. The two
 * source buttons load attribute rows from the drawing into sourceContent, or a wiring table into
 * wireContent, and then call fillListAllType to list the distinct 名称 values in listAllType.
 * Entries move from there into listOutType, either one by one or all at once. Each change to
 * listOutType calls listBomTitleUpdate, which rebuilds listBomTitle from the attribute keys of the
 * matching rows. The public properties outType, outTitle, detailType and purchaseSet read the
 * current control state each time they are accessed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Forms;

namespace Wire
{
    public class BomSetting : UserControl
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox5;
        private GroupBox groupBox4;
        private GroupBox groupBox3;
        private CheckedListBox listBomTitle;
        private Button buttonRemoveType;
        private CheckedListBox listOutType;
        private Button buttonAddType;
        private ListBox listAllType;
        private Button buttonWireTable;
        private Button buttonDwg;
        private GroupBox groupBox7;
        private GroupBox groupBox6;
        private CheckBox checkDwgOut;
        private CheckBox checkExlOut;
        private RadioButton radioSpinSelf;
        private RadioButton radioSpinPurchase;
        private GroupBox groupBox8;
        private RadioButton radioCascadeSpringSelf;
        private RadioButton radioCascadeSpringPurchase;

        /// <summary>
        /// Both source buttons call this with the active AutoCAD document window handle before
        /// prompting for a pick, so keyboard focus moves from this control to the drawing.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll",
            EntryPoint = "SetFocus")]
        public static extern int SetFocus(IntPtr hWnd);

        /// <summary>
        /// Replaced on every drawing pick; fillListAllType and GetSelectedAttribs read it.
        /// </summary>
        public Fenbevia.StringTable sourceContent { get; set; }
        /// <summary>
        /// Only its row count is used here: when it is non-empty, fillListAllType adds a 电线 entry
        /// to the category list.
        /// </summary>
        public Fenbevia.StringTable wireContent { get; set; }
        /// <summary>
        /// Returns every listOutType item in list order, whether checked or not; detailType returns
        /// only the checked ones.
        /// </summary>
        public List<string> outType
        {
            get 
            {
                List<string> result = new List<string>();
                for (int i = 0, j = listOutType.Items.Count; i < j; i++)
                {
                    result.Add(listOutType.Items[i].ToString());
                }
                return result;

            }
        }
        /// <summary>
        /// Returns only the checked titles, in the order listBomTitle shows them.
        /// </summary>
        public List<string> outTitle
        {
            get 
            {
                List<string> result = new List<string>();
                for (int i = 0; i < this.listBomTitle.Items.Count; i++)
                {
                    if (this.listBomTitle.GetItemChecked(i))
                    {
                        result.Add(listBomTitle.GetItemText(listBomTitle.Items[i]));
                    }
                }
                return result; 
            }
        }
        public List<string> detailType
        {
            get 
            {
                List<string> detail = new List<string>();
                for (int i = 0, j = this.listOutType.Items.Count; i < j; i++)
                {
                    if(this.listOutType.GetItemChecked(i))
                    {
                        detail.Add(this.listOutType.GetItemText(listOutType.Items[i]));
                    }
                }
                return detail;
            }
        }
        /// <summary>
        /// Each selected option adds its key with value "1", and unselected options are left out
        /// rather than set to "0". Each radio pair sits in its own group box, so at most one key
        /// from each pair appears.
        /// </summary>
        public Fenbevia.StringPair purchaseSet
        {
            get 
            {
                Fenbevia.StringPair result = new Fenbevia.StringPair();
                if (radioSpinSelf.Checked)
                {
                    result.Add("绞线自产", "1");
                }
                if (radioSpinPurchase.Checked)
                {
                    result.Add("绞线外购", "1");
                }
                if (radioCascadeSpringSelf.Checked)
                {
                    result.Add("级联端子自产", "1");
                }
                if (radioCascadeSpringPurchase.Checked)
                {
                    result.Add("级联端子外购", "1");
                }
                if (checkExlOut.Checked)
                {
                    result.Add("输出到excel", "1");
                }
                if (checkDwgOut.Checked)
                {
                    result.Add("输出到图纸", "1");
                }
                return result;
            }
        }

        /// <summary>
        /// Both tables start empty rather than null, so the count checks elsewhere see zero until a
        /// source is chosen.
        /// </summary>
        public BomSetting()
        {
            InitializeComponent();
            this.sourceContent = new Fenbevia.StringTable();
            this.wireContent = new Fenbevia.StringTable();
        }
        
        private void buttonDwg_Click(object sender, EventArgs e)
        {
            SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);
            // The previous drawing data is discarded, even when this pick returns no rows.
            this.sourceContent = new Fenbevia.StringTable(Fenbevia.AttribBlock.DataSourceFromDwg());

            Fenbevia.StringTable filtered = new Fenbevia.StringTable();
            if (this.sourceContent != null && this.sourceContent.Count != 0)
            {
                foreach (Fenbevia.StringPair p in this.sourceContent)
                {
                    // A row is kept when its 块名 is 管 or 物料, or when it is 附件 and has a 名称 that is
                    // neither 端子 nor 防水栓. An 附件 row without a 名称 key is dropped.
                    if ((p.Keys.Contains("块名") && p["块名"] == "管")
                        || (p.Keys.Contains("块名") && p["块名"] == "物料")
                        || (p.Keys.Contains("块名") && p["块名"]=="附件" && p.Keys.Contains("名称") && p["名称"]!="端子" && p.Keys.Contains("名称") && p["名称"] !="防水栓"))
                    {
                        filtered.Add(p);
                    }
                }
            }

            if (filtered.Count != 0)
            {
                // filtered is used only for this check: a row with a missing or empty 编码 triggers
                // the alert, but loading still continues.
                if (filtered.FindAll(p => !p.Keys.Contains("编码") || string.IsNullOrEmpty(p["编码"])).Count != 0)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("您的图纸中有部分物料没有编码，这将影响BOM的正确统计");
                }  
            }

            // The category list is refreshed only when the pick returned rows; otherwise
            // listAllType keeps its old entries.
            if (this.sourceContent != null && this.sourceContent.Count > 0)
            {
                this.fillListAllType();
            }
        }
        /// <summary>
        /// Builds the distinct non-empty 名称 values in first-seen order. For example, names [管, "",
        /// 管, 物料] give [管, 物料], and 电线 is appended when a wiring table is loaded. listOutType and
        /// listBomTitle are not touched, so earlier choices stay in place.
        /// </summary>
        private void fillListAllType()
        {
            List<string> tv = new List<string>();
            if (this.sourceContent != null && this.sourceContent.Count !=0)
            {
                tv = (from p in this.sourceContent
                       select (p.Keys.Contains("名称") && !string.IsNullOrEmpty(p["名称"])) ? p["名称"] : "").ToList();
                tv.RemoveAll(p => p == "");
                tv = tv.Distinct().ToList();
            }
            if (this.wireContent != null && this.wireContent.Count > 0 && !tv.Contains("电线"))
            {
                tv.Add("电线");
            }

            // Empties listAllType one item at a time from the front before refilling it.
            while (this.listAllType.Items.Count != 0)
            {
                this.listAllType.Items.RemoveAt(0);
            }

            foreach (string str in tv)
            {
                this.listAllType.Items.Add(str);
            }
        }
        private void buttonAddType_Click(object sender, EventArgs e)
        {
            // Copies each listAllType entry that listOutType does not already hold, so repeated
            // clicks add no duplicates. New entries start unchecked.
            for (int i = 0, j = this.listAllType.Items.Count; i < j; i++)
            {
                string str = this.listAllType.Items[i].ToString();
                if (!listOutType.Items.Contains(str))
                {
                    listOutType.Items.Add(str);
                }
            }
          
            this.listBomTitleUpdate();
        }
        private void listAllType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The Text of a ListBox is the selected item's text. It is empty when nothing is
            // selected, and that case adds nothing.
            string tn = this.listAllType.Text;
            if (!string.IsNullOrEmpty(tn))
            {
                if (!this.listOutType.Items.Contains(tn))
                {
                    this.listOutType.Items.Add(tn); 
                }
            }
            this.listBomTitleUpdate();
        }
        protected void listBomTitleUpdate()
        {
            // These keys are never offered as BOM titles.
            List<string> excludeTitles = new string[] { "插入点X", "插入点Y","块名",
                "位置", "功能", "工位", "选项", "*" }.ToList();

            // The titles are the keys of the source rows whose 名称 is in listOutType.
            List<string> titles = GetSelectedAttribs();
            titles.RemoveAll(p => excludeTitles.Contains(p));

            //保存原有的被选中的项
            List<string> saveChecked = new List<string>();
            // Check states are saved before Items.Clear, because clearing the list discards them.
            for (int i = 0; i < this.listBomTitle.Items.Count; i++)
            {

                if (this.listBomTitle.GetItemChecked(i))
                {
                    saveChecked.Add(listBomTitle.GetItemText(listBomTitle.Items[i]));
                }
            }

            //添加所有的选中后的条目
            this.listBomTitle.Items.Clear();
            foreach (string str in titles)
            {
                this.listBomTitle.Items.Add(str);
            }


            //加入默认的属性
            string[] saveTitles = new string[] { "规格", "名称","供应商",
                "编码", "数量",  "备注", "单位" }.ToList().ToArray();
            foreach (string st in saveTitles)
            {
                if (!saveChecked.Contains(st))
                {
                    saveChecked.Add(st);
                }
            }

            // Example: titles [规格, 长度, 颜色] with previously checked {颜色} give 规格 (a default) and 颜色
            // checked, and 长度 unchecked.
            for (int i = 0; i < this.listBomTitle.Items.Count; i++)
            {
                string str = this.listBomTitle.GetItemText(listBomTitle.Items[i]);
                if (saveChecked.Contains(str))
                {
                    this.listBomTitle.SetItemChecked(i, true);
                }
                else
                {
                    this.listBomTitle.SetItemChecked(i, false);
                }
            }
        }
        /// <summary>
        /// Returns the union of keys from source rows whose 名称 matches any listOutType item, in
        /// first-seen order without repeats. Rows without 名称 contribute nothing, and wireContent is
        /// not consulted, so 电线 adds keys only if a drawing row carries that name.
        /// </summary>
        protected List<string> GetSelectedAttribs()
        {
            List<string> mats = new List<string>();
            foreach(string str in this.listOutType.Items)
            {
                mats.Add(str);
            }
            Fenbevia.StringTable target = new Fenbevia.StringTable();
            if (this.sourceContent != null && this.sourceContent.Count > 0)
            {
                target = new Fenbevia.StringTable(
                 this.sourceContent.FindAll(p =>
                (p.Keys.Contains("名称") && mats.Contains(p["名称"]))));
            }
           
            List<string> result = new List<string>();
            foreach(Fenbevia.StringPair p in target)
            {
                 List<string> lstr = p.Keys.ToList();
                 result.AddRange(lstr);
            }

            result = result.Distinct().ToList();
            return result;
        }

        /// <summary>
        /// Prompts for a box selection of a wiring table in the drawing. The result replaces
        /// wireContent, and the category list is rebuilt only when the result holds rows.
        /// </summary>
        private void buttonWireTable_Click(object sender, EventArgs e)
        {
            SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle);
            this.wireContent = Fenbevia.TableProcess.ParseDrawingTable("\n请框选接线表");
            if (this.wireContent != null && this.wireContent.Count > 0)
            {
                this.fillListAllType();
            }
        }
        private void buttonRemoveType_Click(object sender, EventArgs e)
        {
            if (this.listOutType.SelectedItems.Count > 0)
            {
                // The selected items are copied out first, because removing them from Items while
                // enumerating SelectedItems would change that collection mid-loop.
                List<string> removeStrs = new List<string>();
                foreach (var item in this.listOutType.SelectedItems)
                {
                    removeStrs.Add(item as string);
                }
                foreach (string str in removeStrs)
                {
                    this.listOutType.Items.Remove(str);
                }
            }
            // The titles are refreshed even when nothing was selected.
            this.listBomTitleUpdate();
        }

        #region Windows 窗体设计器生成的代码

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }       

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.listBomTitle = new System.Windows.Forms.CheckedListBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.buttonRemoveType = new System.Windows.Forms.Button();
            this.listOutType = new System.Windows.Forms.CheckedListBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonAddType = new System.Windows.Forms.Button();
            this.listAllType = new System.Windows.Forms.ListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.checkDwgOut = new System.Windows.Forms.CheckBox();
            this.checkExlOut = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.radioSpinSelf = new System.Windows.Forms.RadioButton();
            this.radioSpinPurchase = new System.Windows.Forms.RadioButton();
            this.buttonWireTable = new System.Windows.Forms.Button();
            this.buttonDwg = new System.Windows.Forms.Button();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.radioCascadeSpringPurchase = new System.Windows.Forms.RadioButton();
            this.radioCascadeSpringSelf = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox5);
            this.groupBox1.Controls.Add(this.groupBox4);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Location = new System.Drawing.Point(4, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(459, 251);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "导出设置";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.listBomTitle);
            this.groupBox5.Location = new System.Drawing.Point(306, 18);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(130, 233);
            this.groupBox5.TabIndex = 2;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "需要带出的属性";
            // 
            // listBomTitle
            // 
            this.listBomTitle.FormattingEnabled = true;
            this.listBomTitle.Location = new System.Drawing.Point(6, 17);
            this.listBomTitle.Name = "listBomTitle";
            this.listBomTitle.Size = new System.Drawing.Size(123, 212);
            this.listBomTitle.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.buttonRemoveType);
            this.groupBox4.Controls.Add(this.listOutType);
            this.groupBox4.Location = new System.Drawing.Point(159, 18);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(130, 233);
            this.groupBox4.TabIndex = 1;
            this.groupBox4.TabStop = false;
            this.groupBox4.Tag = "";
            this.groupBox4.Text = "导出或分明细类别";
            // 
            // buttonRemoveType
            // 
            this.buttonRemoveType.Location = new System.Drawing.Point(0, 208);
            this.buttonRemoveType.Name = "buttonRemoveType";
            this.buttonRemoveType.Size = new System.Drawing.Size(129, 25);
            this.buttonRemoveType.TabIndex = 1;
            this.buttonRemoveType.Text = "<<-删除";
            this.buttonRemoveType.UseVisualStyleBackColor = true;
            this.buttonRemoveType.Click += new System.EventHandler(this.buttonRemoveType_Click);
            // 
            // listOutType
            // 
            this.listOutType.FormattingEnabled = true;
            this.listOutType.Location = new System.Drawing.Point(4, 17);
            this.listOutType.Name = "listOutType";
            this.listOutType.Size = new System.Drawing.Size(125, 164);
            this.listOutType.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.buttonAddType);
            this.groupBox3.Controls.Add(this.listAllType);
            this.groupBox3.Location = new System.Drawing.Point(8, 18);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(130, 233);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "所有类别";
            // 
            // buttonAddType
            // 
            this.buttonAddType.Location = new System.Drawing.Point(1, 208);
            this.buttonAddType.Name = "buttonAddType";
            this.buttonAddType.Size = new System.Drawing.Size(129, 25);
            this.buttonAddType.TabIndex = 1;
            this.buttonAddType.Text = "全部添加->>";
            this.buttonAddType.UseVisualStyleBackColor = true;
            this.buttonAddType.Click += new System.EventHandler(this.buttonAddType_Click);
            // 
            // listAllType
            // 
            this.listAllType.FormattingEnabled = true;
            this.listAllType.ItemHeight = 12;
            this.listAllType.Location = new System.Drawing.Point(3, 17);
            this.listAllType.Name = "listAllType";
            this.listAllType.Size = new System.Drawing.Size(128, 160);
            this.listAllType.TabIndex = 0;
            this.listAllType.SelectedIndexChanged += new System.EventHandler(this.listAllType_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox8);
            this.groupBox2.Controls.Add(this.groupBox7);
            this.groupBox2.Controls.Add(this.groupBox6);
            this.groupBox2.Controls.Add(this.buttonWireTable);
            this.groupBox2.Controls.Add(this.buttonDwg);
            this.groupBox2.Location = new System.Drawing.Point(3, 263);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(459, 82);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.checkDwgOut);
            this.groupBox7.Controls.Add(this.checkExlOut);
            this.groupBox7.Location = new System.Drawing.Point(300, 11);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(153, 66);
            this.groupBox7.TabIndex = 3;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "输出形式";
            // 
            // checkDwgOut
            // 
            this.checkDwgOut.AutoSize = true;
            this.checkDwgOut.Location = new System.Drawing.Point(13, 44);
            this.checkDwgOut.Name = "checkDwgOut";
            this.checkDwgOut.Size = new System.Drawing.Size(126, 16);
            this.checkDwgOut.TabIndex = 1;
            this.checkDwgOut.Text = "导出到cad当前图纸";
            this.checkDwgOut.UseVisualStyleBackColor = true;
            this.checkDwgOut.Checked = true;
            // 
            // checkExlOut
            // 
            this.checkExlOut.AutoSize = true;
            this.checkExlOut.Location = new System.Drawing.Point(13, 22);
            this.checkExlOut.Name = "checkExlOut";
            this.checkExlOut.Size = new System.Drawing.Size(114, 16);
            this.checkExlOut.TabIndex = 0;
            this.checkExlOut.Text = "导出为excel文件";
            this.checkExlOut.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.radioSpinSelf);
            this.groupBox6.Controls.Add(this.radioSpinPurchase);
            this.groupBox6.Location = new System.Drawing.Point(93, 14);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(97, 66);
            this.groupBox6.TabIndex = 2;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "绞线选项";
            // 
            // radioSpinSelf
            // 
            this.radioSpinSelf.AutoSize = true;
            this.radioSpinSelf.Location = new System.Drawing.Point(13, 44);
            this.radioSpinSelf.Name = "radioSpinSelf";
            this.radioSpinSelf.Size = new System.Drawing.Size(71, 16);
            this.radioSpinSelf.TabIndex = 1;
            this.radioSpinSelf.TabStop = true;
            this.radioSpinSelf.Text = "绞线自产";
            this.radioSpinSelf.UseVisualStyleBackColor = true;
            this.radioSpinSelf.Checked = true;
            // 
            // radioSpinPurchase
            // 
            this.radioSpinPurchase.AutoSize = true;
            this.radioSpinPurchase.Location = new System.Drawing.Point(13, 22);
            this.radioSpinPurchase.Name = "radioSpinPurchase";
            this.radioSpinPurchase.Size = new System.Drawing.Size(71, 16);
            this.radioSpinPurchase.TabIndex = 0;
            this.radioSpinPurchase.TabStop = true;
            this.radioSpinPurchase.Text = "绞线外购";
            this.radioSpinPurchase.UseVisualStyleBackColor = true;
            // 
            // buttonWireTable
            // 
            this.buttonWireTable.Location = new System.Drawing.Point(8, 50);
            this.buttonWireTable.Name = "buttonWireTable";
            this.buttonWireTable.Size = new System.Drawing.Size(79, 27);
            this.buttonWireTable.TabIndex = 1;
            this.buttonWireTable.Text = "选择接线表";
            this.buttonWireTable.UseVisualStyleBackColor = true;
            this.buttonWireTable.Click += new System.EventHandler(this.buttonWireTable_Click);
            // 
            // buttonDwg
            // 
            this.buttonDwg.Location = new System.Drawing.Point(8, 17);
            this.buttonDwg.Name = "buttonDwg";
            this.buttonDwg.Size = new System.Drawing.Size(79, 27);
            this.buttonDwg.TabIndex = 0;
            this.buttonDwg.Text = "选择图纸";
            this.buttonDwg.UseVisualStyleBackColor = true;
            this.buttonDwg.Click += new System.EventHandler(this.buttonDwg_Click);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.radioCascadeSpringSelf);
            this.groupBox8.Controls.Add(this.radioCascadeSpringPurchase);
            this.groupBox8.Location = new System.Drawing.Point(196, 17);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(104, 62);
            this.groupBox8.TabIndex = 4;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "连片端子设定";
            // 
            // radioCascadeSpringPurchase
            // 
            this.radioCascadeSpringPurchase.AutoSize = true;
            this.radioCascadeSpringPurchase.Location = new System.Drawing.Point(12, 17);
            this.radioCascadeSpringPurchase.Name = "radioCascadeSpringPurchase";
            this.radioCascadeSpringPurchase.Size = new System.Drawing.Size(95, 16);
            this.radioCascadeSpringPurchase.TabIndex = 0;
            this.radioCascadeSpringPurchase.TabStop = true;
            this.radioCascadeSpringPurchase.Text = "连片端子外购";
            this.radioCascadeSpringPurchase.UseVisualStyleBackColor = true;
            // 
            // radioCascadeSpringSelf
            // 
            this.radioCascadeSpringSelf.AutoSize = true;
            this.radioCascadeSpringSelf.Location = new System.Drawing.Point(11, 42);
            this.radioCascadeSpringSelf.Name = "radioCascadeSpringSelf";
            this.radioCascadeSpringSelf.Size = new System.Drawing.Size(95, 16);
            this.radioCascadeSpringSelf.TabIndex = 1;
            this.radioCascadeSpringSelf.TabStop = true;
            this.radioCascadeSpringSelf.Text = "连片端子自产";
            this.radioCascadeSpringSelf.UseVisualStyleBackColor = true;
            this.radioCascadeSpringSelf.Checked = true;
            // 
            // BomSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "BomSetting";
            this.Size = new System.Drawing.Size(473, 343);
            this.groupBox1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
