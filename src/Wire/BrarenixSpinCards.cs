/*
 * Draws twisted-wire cards for the groups that SpinSheathWire builds with the "jx" prefixes, then
 * packs them into outer frames. Draw copies construct numbers into the wire rows, groups them, and
 * draws one BrarenixSpinCard per group 100 units apart, passing each card the shared lookup
 * tables. Pack must follow Draw: it collects each card's entity ids, rewrites the product code in
 * tilesContent into a series name, and fills framed pages one after another through EntityPack,
 * then numbers them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Fenbevia;
using System.Windows.Forms;
using Aspose.Cells;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;



namespace Wire
{
    public class BrarenixSpinCards : SpinCards
    {

        public StringTable wireConstruct { get; set; }
        public WireColor colorDict { get; set; }
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public StringTable stpp { get; set; }

        protected override string _precheck()
        {
            string ret = base._precheck();
            if (ret != "")
            {
                return ret;
            }
            return "";
            
        }


        private void _merge_wire_construct()
        {
            // Construct numbers are added to the wire rows in place; a row that already has "构成号"
            // keeps it, as in the sheath version.
            IEnumerator<StringPair> ieSp = wireContent.GetEnumerator();
            while (ieSp.MoveNext())
            {
                String Code = ieSp.Current["线号"];

                // The first wireConstruct row with the same "线号" supplies the value.
                StringPair sp = wireConstruct.Find(p => p.Keys.Contains("线号") && p["线号"] == Code);

                if (sp != null && !ieSp.Current.Keys.Contains("构成号"))
                {                   
                    ieSp.Current.Add("构成号", sp["构成号"]);

                }

            }
        }

        public override void Draw()
        {
            String res = _precheck();
            if (res != "")
            {
                // A precheck message is reported and drawing stops.
                ed.WriteMessage("\n" + res);
                return;
            }

            _merge_wire_construct();
            SpinSheathWire ssw = new SpinSheathWire();
            // only spin type needed, exclude sheath with prefix
            ssw.wireContent = wireContent;
            ssw.prefix = new List<string>{"jx","JX"};
            ssw.SpinSheathGroup();
            Point3d point = startPoint + new Vector3d(0, 0, 0);
            try
            {
                foreach (StringTable iespt in ssw.wireGroups)
                {

                    // Each card shares tilesContent and the lookup tables; nothing here changes
                    // them between cards, so all cards get the same title fields.
                    SpinCard fsc = new BrarenixSpinCard();
                    fsc.spinWire = iespt;

                    fsc.tilesContent = tilesContent;
                    ((BrarenixSpinCard)fsc).colorDict = colorDict;
                    ((BrarenixSpinCard)fsc).spinConstruct = spinConstruct;
                    ((BrarenixSpinCard)fsc).wireContent = wireContent;
                    ((BrarenixSpinCard)fsc).stpp = stpp;
                    ((BrarenixSpinCard)fsc).colorDict = colorDict;
                    fsc.insertPoint = point + new Vector3d(0, 0, 0);
                    point = point + new Vector3d(0, -100, 0);
                    fsc.Draw();
                    cards.Add(fsc);
                    
                }
            }
            catch (System.Exception e)
            {
                // An exception from any card ends drawing; the cards already added are still
                // packed by Pack.
                MessageBox.Show("应用程序发生异常:" + e.Message);
            }
        }


        public override void Pack()
        {
            List<List<ObjectId>> packEnts = new List<List<ObjectId>>();
            foreach (SpinCard sc in cards)
            {
                packEnts.Add(sc.entitys);
            }



            // The product code before its first "-" becomes a series name, so "AB12-300" gives
            // "AB12系列", while a code without "-" becomes empty. This changes the shared
            // tilesContent after the cards were drawn, so only the frames see the series name.
            string project = "";
            if(tilesContent.Keys.Contains("产品编码")  && tilesContent["产品编码"] != "")
            {
                String prodev = tilesContent["产品编码"];
                if (prodev.IndexOf('-') > -1)
                {
                    project = prodev.Split('-')[0] + "系列";
                }
                tilesContent.Remove("产品编码");
                tilesContent.Add("产品编码", project);
            }


            StringPair outframe1;
            if (tilesContent != null)
            {
                // The frame block gets a copy of the title fields, minus any card block name and
                // insert point, under the outer frame block name.
                outframe1 = new StringPair(tilesContent.Keys, tilesContent ^ tilesContent.Keys);
                outframe1.Remove("块名");
                outframe1.Remove("插入点X");
                outframe1.Remove("插入点Y");
                outframe1.Add("块名", "源光绞线工艺卡外");
            }
            else
            {

                outframe1 = new StringPair(new List<string> { "块名" }, new List<string> { "源光绞线工艺卡外" });
            }

            int i = 0;
            List<EntityPack> eps = new List<EntityPack>();

            Point3d insertPointl = new Point3d(startPoint.X, startPoint.Y, startPoint.Z);
            // Each EntityPack covers 210 units right and 240 down from its insert point, and
            // frames are stacked 300 apart. The loop runs until packEnts is empty or a Pack call
            // fails; a failure raises an alert and stops, keeping only the frames already filled.
            while (packEnts.Count > 0)
            {                


                EntityPack ep = new EntityPack();
               
                    ep.outFrame = outframe1;
                ep.minShift = new Point2d(0, -240);
                ep.maxShift = new Point2d(210 , 0 );
                ep.insertPoint = new Point2d(insertPointl.X, insertPointl.Y);
                if (!ep.Pack(packEnts))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("当前绞线超出绞线工艺卡外框，请核查！");
                    break;
                }
                eps.Add(ep);
                insertPointl = insertPointl + new Vector3d(0, -300, 0);
            }

            // Page numbers start at 1, and each frame gets the final frame count as its total.
            for(i = 0;i < eps.Count();i++){
                eps[i].SetPage(1 + i);
                eps[i].TotalPage(eps.Count());
            }
        }

    }
}
