/*
 * Inserts one page-card attribute block for a short-circuit group. Draw builds a new StringPair
 * from tilescontent, replaces the block-name and base-point keys, stamps 页码 and 总页 from the
 * constructor's page values, and inserts the result at insertPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;

namespace Wire
{  /// <summary>
/// 图卡1
/// </summary>
    public class ShortCutTableEldevo
    {
       public Fenbevia.StringPair tilescontent { get; set; }

       public ShortCutTableEldevo(Fenbevia.StringPair tilesContent, Point3d InsertPoint,int CurPage,int AllPage)
        {
            this.tilescontent = tilesContent;
            this.insertPoint = InsertPoint;
            this.curpage = CurPage;
            this.allpage = AllPage;
        }
        public Point3d insertPoint;
        private int curpage;
        private int allpage;
        public void Draw()
        {
            StringPair newtilescontent = new Fenbevia.StringPair(tilescontent);
            newtilescontent.Remove("块名");
            newtilescontent.Remove("插入点X");
            newtilescontent.Remove("插入点Y");
            // The block's own 插入点X/Y are set to 0.0; the drawing position comes only from
            // insertPoint in the InsertBlock call.
            newtilescontent.Add("块名", "压接图卡片");
            newtilescontent.Add("插入点X", "0.0");
            newtilescontent.Add("插入点Y", "0.0");

            if (newtilescontent.Keys.Contains("总页"))
                newtilescontent.Remove("总页");
            // For the second of five cards, 总页 becomes "5" and 页码 becomes "2".
            newtilescontent.Add("总页", allpage.ToString());
            if (newtilescontent.Keys.Contains("页码"))
                newtilescontent.Remove("页码");
            newtilescontent.Add("页码", curpage.ToString());
            AttribBlock.InsertBlock(newtilescontent, insertPoint);
        }
    }

}
