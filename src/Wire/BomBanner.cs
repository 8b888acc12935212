/*
 * Shows six drawing title-block fields in text boxes and moves them in and out as a StringPair
 * keyed by Chinese labels. The constructor and the update button both read the selected frame
 * block through AttribBlock.SelectDwgFrame and pass it to the content setter. The getter rebuilds
 * the pairs from the current box text. onButtonOkClick prints each field to the active AutoCAD
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Fenbevia;

namespace Wire
{
    public partial class BomBanner : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// 获取设置banner的内容
        /// </summary>
        public StringPair content
        {
            get
            {
                // Built fresh from the boxes on every read, so later edits to the returned pairs
                // do not reach the controls; the WireType box is stored under the key 线束编号.
                StringPair result = new StringPair
                 {
                     { "适用车型", CarType.Text },
                     { "线束名称", WireName.Text },
                     { "线束编号", WireType.Text },
                     { "图纸日期", DwgDate.Text },
                     { "通知书号", NoteCode.Text },
                     { "编制", Creater.Text }
                 };

                return result;
            }
            set
            {
                StringPair inputPair = value;
                string[] keys = { "适用车型", "线束名称", "线束编号", "图纸日期", "通知书号", "编制" };
                foreach (String key in keys)
                { 
                    // A missing key or an empty value leaves that box unchanged, so a partial set
                    // only overwrites what it carries; for example, {"编制": ""} keeps the current
                    // Creater text.
                    if (inputPair.Keys.Contains(key) && !string.IsNullOrEmpty(inputPair[key]))
                    {
                        if (key == "适用车型") { CarType.Text = inputPair[key]; }
                        if (key == "线束名称") { WireName.Text = inputPair[key]; }
                        if (key == "线束编号") { WireType.Text = inputPair[key]; }
                        if (key == "图纸日期") { DwgDate.Text = inputPair[key]; }
                        if (key == "通知书号") { NoteCode.Text = inputPair[key]; }
                        if (key == "编制") { Creater.Text = inputPair[key]; }
                    }
                }
            }
        }

        public BomBanner()
        {
            // Controls must exist before content is assigned; if selecting the frame throws, the
            // exception is swallowed and the boxes stay blank.
            InitializeComponent();
            try
            {
                StringPair result = AttribBlock.SelectDwgFrame(); //选中的图框属性块
                this.content = result;
            }
            catch (System.Exception)
            {

            }
        }



        public void onButtonOkClick()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            Dictionary<string,string> name_value_pair = new Dictionary<string,string>();

            name_value_pair.Add("适用车型", CarType.Text);
            name_value_pair.Add("线束名称", WireName.Text);
            name_value_pair.Add("线束编号", WireType.Text);
            name_value_pair.Add("图纸日期", DwgDate.Text);
            name_value_pair.Add("通知书号", NoteCode.Text);
            name_value_pair.Add("编制", Creater.Text);

            foreach(string nm in name_value_pair.Keys)
            {
                // Each line reads as the label, then 的值是:, then the box text.
                ed.WriteMessage(nm + "的值是:" + name_value_pair[nm] + System.Environment.NewLine);
            }
        }

        private void WireType_TextChanged(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                // On failure the boxes keep their previous values.
                StringPair result = AttribBlock.SelectDwgFrame(); //选中的图框属性块
                this.content = result;
            }
            catch (System.Exception)
            {
                
            }
        }


    }
}
