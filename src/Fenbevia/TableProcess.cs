/*
 * Rebuilds a grid table from loose drawing entities the user window-selects. The X of each
 * vertical line and the Y of each horizontal line become column and row boundaries. Each
 * single-line text is placed in a cell by counting how many boundaries lie to its right and above
 * it. Texts in cell row 1 act as column headers, and every later row comes back as a list of
 * header/value pairs, with rows 0 and 1 dropped. The public selection methods differ only in
 * prompt and in whether PairListToStringTable turns the pair lists into StringTable rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk_AutoCAD=Autodesk.AutoCAD;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.IO.Ports;

namespace Fenbevia
{
    public class TableProcess
    {
        /// <summary>
        /// Tolerance for calling a line vertical or horizontal: its two endpoint coordinates must
        /// differ by less than 1e-6.
        /// </summary>
        static double _toler = 1e-6;


        //获取所有垂直线
        static List<double> _filt_vertical(List<Entity>ents){
            List<double> vert_list=new List<double>();
            foreach (Entity ent in ents){
                if (ent is Line){
                    Line le=(Line)ent as Line;
                    Point3d spt = le.StartPoint;
                    if (Math.Abs(spt.X - le.EndPoint.X) < _toler){
                        vert_list.Add(le.StartPoint.X);
                    }
                }
            }
            vert_list.Sort();
            return vert_list;
        }
        //获取所有水平线
        static List<double> _filt_hori(List<Entity>ents){
             List<double> hori_list=new List<double>();
            foreach (Entity ent in ents){
                if (ent is Line){
                    Line le=(Line)ent as Line;
                    Point3d spt = le.StartPoint;
                    if (Math.Abs(spt.Y - le.EndPoint.Y) < _toler){
                        hori_list.Add(le.StartPoint.Y);
                    }
                }
            }
            hori_list.Sort();
            return hori_list;
        }

        //获取所有字符串
        static List<DBText>_filt_text(List<Entity>ents){
            List<DBText> texts=new List<DBText>();
            foreach (Entity e in ents){
                if (e is DBText){
                    DBText d=(DBText)e as DBText;
                    texts.Add(d);
                }
            }
            return texts;
        }

        /// <summary>
        /// 解析表格
        /// </summary>
        /// <param name="ents">表格内容</param>
        public static List<List<KeyValuePair<string, string>>> DrawingTable(List<Entity> ents)
        {
            List<double> vert_list = _filt_vertical(ents);
            List<double> hori_list = _filt_hori(ents);
            List<DBText> text_list = _filt_text(ents);

            //生成键值对值,表格坐标-序数，表格内容
            List<KeyValuePair<string, Point>> Str_position = new List<KeyValuePair<string, Point>>();
            List<int>high_list=new List<int>();
            Dictionary<int, string> hori_dist=new Dictionary<int, string>();
            foreach (DBText t in text_list){
                double foc = t.Height;
                int sl = t.TextString.Length;
                double WidthFactor = t.WidthFactor;

                //根据各种测量来判断字符串的坐标位置
                double vert_dist = t.Position.X+foc/2;
                double hori_pos = t.Position.Y+foc*WidthFactor;
                // Columns are numbered from the right edge. With verticals at 0, 10 and 20, a
                // probe at X 5 gives 2 and a probe at X 15 gives 1.
                int vert = vert_list.FindAll(a => a > vert_dist).Count;
                // Rows are numbered from the top. With horizontals at 0, 5, 10 and 15, a probe at
                // Y 12 has only 15 above it, so hori is 1. That is the row just under the top
                // border, which is treated as the header row.
                int hori = hori_list.FindAll(a=>a>hori_pos).Count;
                Str_position.Add(new KeyValuePair<string,Point>(t.TextString, new Point(vert,hori)));
                if (!high_list.Contains(hori))
                {
                    high_list.Add(hori);
                }
                // In the header row, the first text met in each column becomes that column's key.
                // Later texts in the same cell are ignored.
                if (hori==1){
                    if (!hori_dist.Keys.Contains(vert))
                    {
                        hori_dist.Add(vert,(t.TextString));
                    }
                }
            }
            Dictionary<int, List<KeyValuePair<string, string>>> table_str = new Dictionary<int, List<KeyValuePair<string, string>>>();//输出的表的大小到矩阵值对照
            
            //初始化表格内容
            high_list.Sort();high_list.Reverse();
            int maxh = high_list[0];
            // Every row index from 0 to maxh gets a list, so a row without text still yields an
            // empty list in the output.
            for (int i = 0; i <= maxh;i++){
                table_str.Add(i,new List<KeyValuePair<string, string>>());
            }
            foreach (KeyValuePair<string,Point>a in Str_position){
                int x = a.Value.X;int y = a.Value.Y;
                string h="";
                // A text in a column that has no header text gets an empty key.
                if (hori_dist.ContainsKey(x)){
                    h = hori_dist[x];
                }
                else{
                    h = "";
                }
                // Within a row, pairs follow the order the texts were selected, not column order.
                table_str[y].Add(new KeyValuePair<string, string>(h,a.Key));
            }
            List<List<KeyValuePair<string, string>>> string_table_list=new List<List<KeyValuePair<string, string>>>();
            foreach (int i in table_str.Keys){
                // Row 0 holds anything above the top border, such as a title. Row 1 is the header
                // row. Both are left out of the result.
                if (i != 0 && i != 1){
                    string_table_list.Add(table_str[i]);
                }
            }
            return string_table_list;
        }

        //对象转换
        private static StringTable PairListToStringTable(List<List<KeyValuePair<string, string>>> StringTableList)
        {
            StringTable st = new StringTable();
            foreach (List<KeyValuePair<string, string>> s in StringTableList)
            {
                StringPair sp = new StringPair();
                foreach (KeyValuePair<string, string> kv in s){
                    if (!(sp.Keys.Contains(kv.Key)))
                    {
                        sp.Add(kv.Key, kv.Value);
                    }
                }
                st.Add(sp);
            }
            return st;
        }

        /// <summary>
        /// [AXLD]静态解析表格内容
        /// </summary>
        /// <returns></returns>
        public static StringTable ParseDrawingTable()//线号与长短
        {
            Document mdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = mdoc.Database;
            Editor ed = mdoc.Editor;

            // Duplicates are rejected, subentity picks are allowed, objects outside the current
            // space are refused, and objects on locked layers are accepted.
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\n请框选表格:";
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = true;
            pso.RejectObjectsFromNonCurrentSpace = true;
            pso.RejectObjectsOnLockedLayers = false;
            PromptSelectionResult psr = ed.GetSelection(pso);
            StringTable result_pairlist= new StringTable();
            // A cancelled or empty selection throws before anything is read from the database.
            if (psr.Status != PromptStatus.OK)
            {
                throw new System.Exception("没有框选列表");
            }
            List<Entity> eList = new List<Entity>();
            try{
                // Entities are opened read-only, and the parse runs while the transaction is still
                // open. The transaction is disposed without Commit, so nothing is written.
                Transaction trans = db.TransactionManager.StartTransaction();
                using (trans) {
                    for (int i = 0; i < psr.Value.Count; i++)
                    {
                        Entity ent = (Entity)trans.GetObject(psr.Value[i].ObjectId, OpenMode.ForRead);
                        eList.Add(ent);
                    }
                    result_pairlist = PairListToStringTable(DrawingTable(eList));  
                }

            }
            catch (System.Exception ex){
                throw ex;
            }
            return result_pairlist;
        }
        /// <summary>
        /// [AXLD]带有前级提示的表格选取
        /// </summary>
        /// <param name="Prompt"></param>
        /// <returns></returns>
        public static StringTable ParseDrawingTable(string Prompt)
        {
            Document mdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = mdoc.Database;
            Editor ed = mdoc.Editor;

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = Prompt;
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = true;
            pso.RejectObjectsFromNonCurrentSpace = true;
            pso.RejectObjectsOnLockedLayers = false;
            PromptSelectionResult psr = ed.GetSelection(pso);
            StringTable result_pairlist = new StringTable();
            if (psr.Status != PromptStatus.OK)
            {
                throw new System.Exception("没有框选列表");
            }
            List<Entity> eList = new List<Entity>();
            try
            {
                Transaction trans = db.TransactionManager.StartTransaction();
                using (trans)
                {
                    for (int i = 0; i < psr.Value.Count; i++)
                    {
                        Entity ent = (Entity)trans.GetObject(psr.Value[i].ObjectId, OpenMode.ForRead);
                        eList.Add(ent);
                    }
                    result_pairlist = PairListToStringTable(DrawingTable(eList));
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return result_pairlist;
        }


        /// <summary>
        /// 返回一个不同抬头的表格
        /// </summary>
        /// <param name="Prompt"></param>
        /// <returns></returns>
        public static List<List<KeyValuePair<string, string>>> ParseMultiKeyTable(string Prompt)
        {
            Document mdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = mdoc.Database;
            Editor ed = mdoc.Editor;

            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = Prompt;
            pso.AllowDuplicates = false;
            pso.AllowSubSelections = true;
            pso.RejectObjectsFromNonCurrentSpace = true;
            pso.RejectObjectsOnLockedLayers = false;
            PromptSelectionResult psr = ed.GetSelection(pso);
            List<List<KeyValuePair<string, string>>> result_pairlist = new List<List<KeyValuePair<string, string>>>();
            if (psr.Status != PromptStatus.OK)
            {
                throw new System.Exception("没有框选列表");
            }
            List<Entity> eList = new List<Entity>();
            try
            {
                Transaction trans = db.TransactionManager.StartTransaction();
                using (trans)
                {
                    for (int i = 0; i < psr.Value.Count; i++)
                    {
                        Entity ent = (Entity)trans.GetObject(psr.Value[i].ObjectId, OpenMode.ForRead);
                        eList.Add(ent);
                    }
                    result_pairlist = DrawingTable(eList);
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return result_pairlist;
        }
    }

}
