/*
 * Provides the OK, Cancel and Help buttons as a separate strip for a Bom form. OK runs the form's
 * onButtonOkClick and then closes it, Cancel only closes it, and Help has no handler. Both OK and
 * Cancel do nothing while parentBom is unset.
 */
using System;
using System.Windows.Forms;

namespace Wire
{
   public class BomTail : UserControl
    {
        private System.ComponentModel.IContainer components;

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
        
        private Button buttonOk;
        private Button buttonCancel;
        private Button buttonHelp;
        /// <summary>
        /// The host assigns this after construction; until then OK and Cancel have no effect.
        /// </summary>
        public Bom parentBom { get; set; }
        public BomTail()
        {
            InitializeComponent();
        }


        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (parentBom != null)
            {
                // The OK handler runs before Close, so it still sees the form's controls and
                // state.
                this.parentBom.onButtonOkClick();
                this.parentBom.Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (parentBom != null)
            {
                this.parentBom.Close();
            }
        }


        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(12, 2);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(110, 24);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "确定";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(181, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(110, 24);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(339, 3);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(110, 24);
            this.buttonHelp.TabIndex = 2;
            this.buttonHelp.Text = "帮助";
            this.buttonHelp.UseVisualStyleBackColor = true;
            // 
            // BomTail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Name = "BomTail";
            this.Size = new System.Drawing.Size(473, 35);
            this.ResumeLayout(false);

        }

    }
}
