namespace Wire
{
    partial class BomBanner
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.MiscInfo = new System.Windows.Forms.Panel();
            this.Creater = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.NoteCode = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.DwgDate = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.WireType = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.WireName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.CarType = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.MiscInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // MiscInfo
            // 
            this.MiscInfo.Controls.Add(this.Creater);
            this.MiscInfo.Controls.Add(this.label4);
            this.MiscInfo.Controls.Add(this.NoteCode);
            this.MiscInfo.Controls.Add(this.label5);
            this.MiscInfo.Controls.Add(this.DwgDate);
            this.MiscInfo.Controls.Add(this.label6);
            this.MiscInfo.Controls.Add(this.WireType);
            this.MiscInfo.Controls.Add(this.label3);
            this.MiscInfo.Controls.Add(this.WireName);
            this.MiscInfo.Controls.Add(this.label2);
            this.MiscInfo.Controls.Add(this.CarType);
            this.MiscInfo.Controls.Add(this.label1);
            this.MiscInfo.Location = new System.Drawing.Point(22, 3);
            this.MiscInfo.Name = "MiscInfo";
            this.MiscInfo.Size = new System.Drawing.Size(436, 66);
            this.MiscInfo.TabIndex = 0;
            // 
            // Creater
            // 
            this.Creater.Location = new System.Drawing.Point(355, 44);
            this.Creater.Name = "Creater";
            this.Creater.Size = new System.Drawing.Size(67, 21);
            this.Creater.TabIndex = 11;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(296, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 10;
            this.label4.Text = "编    制";
            // 
            // NoteCode
            // 
            this.NoteCode.Location = new System.Drawing.Point(213, 44);
            this.NoteCode.Name = "NoteCode";
            this.NoteCode.Size = new System.Drawing.Size(62, 21);
            this.NoteCode.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(154, 43);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "通知书号";
            // 
            // DwgDate
            // 
            this.DwgDate.Location = new System.Drawing.Point(67, 43);
            this.DwgDate.Name = "DwgDate";
            this.DwgDate.Size = new System.Drawing.Size(62, 21);
            this.DwgDate.TabIndex = 7;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 44);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 12);
            this.label6.TabIndex = 6;
            this.label6.Text = "图纸日期";
            // 
            // WireType
            // 
            this.WireType.Location = new System.Drawing.Point(355, 17);
            this.WireType.Name = "WireType";
            this.WireType.Size = new System.Drawing.Size(67, 21);
            this.WireType.TabIndex = 5;
            this.WireType.TextChanged += new System.EventHandler(this.WireType_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(296, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "线束型号";
            // 
            // WireName
            // 
            this.WireName.Location = new System.Drawing.Point(213, 17);
            this.WireName.Name = "WireName";
            this.WireName.Size = new System.Drawing.Size(62, 21);
            this.WireName.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(154, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "线束名称";
            // 
            // CarType
            // 
            this.CarType.Location = new System.Drawing.Point(67, 16);
            this.CarType.Name = "CarType";
            this.CarType.Size = new System.Drawing.Size(62, 21);
            this.CarType.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "适用车型";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(1, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(21, 60);
            this.button1.TabIndex = 1;
            this.button1.Text = "更新";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // BomBanner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.MiscInfo);
            this.Name = "BomBanner";
            this.Size = new System.Drawing.Size(473, 71);
            this.MiscInfo.ResumeLayout(false);
            this.MiscInfo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel MiscInfo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox CarType;
        private System.Windows.Forms.TextBox WireType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox WireName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox Creater;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox NoteCode;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox DwgDate;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button1;
    }
}
