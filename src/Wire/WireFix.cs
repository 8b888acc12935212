/*
 * Holds one wiring part's parameter pairs, insertion point and optional color table, and turns
 * them into block inserts in the drawing. Each draw method fills a local StringPair from describ,
 * adjusts the 颜色, 颜色1, 颜色2 and 斜杠 entries, optionally maps color values through WireColor
 * according to curys, sets 块名, and hands the pairs to an AttribBlock call at insertPoint with Z
 * forced to 0. Draw and the DrawSeHuan methods replace entitys with the returned ids, while
 * DrawText and DrawText2 append one id each, so repeated calls accumulate ids.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenbevia;

namespace Wire
{
    /// <summary>
    /// 元器件类
    /// </summary>
    public class WireFix
    {
        /// <summary>
        /// 块名
        /// </summary>
        public string blockName { get; set; }
        /// <summary>
        /// 实体
        /// </summary>
        public List<ObjectId> entitys { get; set; }
        /// <summary>
        /// 参数文本
        /// </summary>
        public StringPair describ { get; set; }
        /// <summary>
        /// 定位点
        /// </summary>
        public Point3d insertPoint { get; set; }
        /// <summary>
        /// 颜色表
        /// </summary>
        public Fenbevia.StringTable colorDict { get; set; }
        /// <summary>
        /// Selects the color mapping in the draw methods: "1" uses ecColorTrans2, "2" uses
        /// ecColorTrans, and any other value, including the constructors' default "0", leaves
        /// colors as given even when colorDict is set.
        /// </summary>
        public string curys { get; set; }
        public bool mirror { get; set; }
        /// <summary>
        /// Neither constructor sets blockName or colorDict, so Draw, DrawText and DrawText2 add 块名
        /// with a null value unless blockName is assigned first, and no color mapping happens until
        /// colorDict is assigned.
        /// </summary>
        public WireFix()
        {
            entitys = new List<ObjectId>();
            describ = new StringPair();
            insertPoint = new Point3d(0, 0, 0);
            curys = "0";
        }
        /// <summary>
        /// Stores the passed StringPair reference as describ and the given point as insertPoint.
        /// </summary>
        public WireFix(StringPair Describ, Point3d InsertPoint)
        {
            entitys = new List<ObjectId>();
            describ = Describ;
            insertPoint = InsertPoint;
            curys = "0";
        }
        /// <summary>
        /// Inserts the block named by blockName in exploded form, so entitys ends up holding the
        /// resulting pieces.
        /// </summary>
        public void Draw()
        {
            // All later edits go to this local pairs object, which is what reaches AttribBlock.
            StringPair describ = new StringPair();
            describ += this.describ;/*用于修改describ的，实际不会修改。。。*/
            // Any 块名 already present is dropped so the entry always carries blockName.
            describ.Remove("块名");
            describ.Add("块名", blockName);

            // 双色线仅显示一个颜色的情况
            if (describ.Keys.Contains("颜色1") && describ.Keys.Contains("颜色2") && describ["颜色1"] == describ["颜色2"])
            {
                // When both colors match, e.g. 颜色1 = 颜色2 = "R", 颜色2 is dropped so the block shows
                // a single color.
                describ.Remove("颜色2");
            }

            // Without a color table the values pass through unchanged; empty color strings are
            // skipped in every case.
            if (colorDict != null)//进行颜色修改
            {
                WireColor wireColor = new WireColor(colorDict);

                switch (curys) {
                    case "1":
                        if (describ.Keys.Contains("颜色") && describ["颜色"] != "")
                        {
                            describ["颜色"] = wireColor.ecColorTrans2(describ["颜色"]);
                        }
                        if (describ.Keys.Contains("颜色1") && describ["颜色1"] != "")
                        {
                            describ["颜色1"] = wireColor.ecColorTrans2(describ["颜色1"]);
                        }
                        if (describ.Keys.Contains("颜色2") && describ["颜色2"] != "")
                        {
                            describ["颜色2"] = wireColor.ecColorTrans2(describ["颜色2"]);
                        }
                        break;
                    case "2":
                        if (describ.Keys.Contains("颜色") && describ["颜色"] != "")
                        {
                            describ["颜色"] = wireColor.ecColorTrans(describ["颜色"]);
                        }
                        if (describ.Keys.Contains("颜色1") && describ["颜色1"] != "")
                        {
                            describ["颜色1"] = wireColor.ecColorTrans(describ["颜色1"]);
                        }
                        if (describ.Keys.Contains("颜色2") && describ["颜色2"] != "")
                        {
                            describ["颜色2"] = wireColor.ecColorTrans(describ["颜色2"]);
                        }
                        break;
                }
            }

            // Replaces entitys rather than appending, so ids from earlier draws on this object are
            // no longer held.
            this.entitys = AttribBlock.InsertBlockExplode(describ, new Point3d(insertPoint.X, insertPoint.Y, 0.0));

        }
        /// <summary>
        /// Inserts the block as one reference instead of exploding it; unlike Draw it also sets 斜杠,
        /// and 块名 is written after the color mapping.
        /// </summary>
        public void DrawText()
        {
            StringPair describ = new StringPair();
            describ += this.describ;/*用于修改describ的，实际不会修改。。。*/

            // 双色线仅显示一个颜色的情况
            if (describ.Keys.Contains("颜色1") && describ.Keys.Contains("颜色2") && describ["颜色1"] == describ["颜色2"])
            {
                describ.Remove("颜色2");
            }
            else if (!describ.Keys.Contains("斜杠"))
            {
                // Whenever the two colors were not collapsed into one, including parts with no 颜色1
                // or 颜色2, 斜杠 ends up as "/"; the else branch replaces an existing value.
                describ.Add("斜杠", "/");
            }
            else
            {
                describ.Remove("斜杠");
                describ.Add("斜杠", "/");
            }

            if (colorDict != null)//进行颜色修改
            {
                WireColor wireColor = new WireColor(colorDict);
                switch (curys) {
                    case "1":
                        if (describ.Keys.Contains("颜色") && describ["颜色"] != "")
                        {
                            describ["颜色"] = wireColor.ecColorTrans2(describ["颜色"]);
                        }
                        if (describ.Keys.Contains("颜色1") && describ["颜色1"] != "")
                        {
                            describ["颜色1"] = wireColor.ecColorTrans2(describ["颜色1"]);
                        }
                        if (describ.Keys.Contains("颜色2") && describ["颜色2"] != "")
                        {
                            describ["颜色2"] = wireColor.ecColorTrans2(describ["颜色2"]);
                        }
                        break;
                    case "2":
                        if (describ.Keys.Contains("颜色") && describ["颜色"] != "")
                        {
                            describ["颜色"] = wireColor.ecColorTrans(describ["颜色"]);
                        }
                        if (describ.Keys.Contains("颜色1") && describ["颜色1"] != "")
                        {
                            describ["颜色1"] = wireColor.ecColorTrans(describ["颜色1"]);
                        }
                        if (describ.Keys.Contains("颜色2") && describ["颜色2"] != "")
                        {
                            describ["颜色2"] = wireColor.ecColorTrans(describ["颜色2"]);
                        }
                        break;
                }
            }

            describ.Remove("块名");
            describ.Add("块名", blockName);
            ObjectId id = AttribBlock.InsertBlock(describ, new Point3d(insertPoint.X, insertPoint.Y, 0.0));
            // Appends, so each call adds one more id to entitys.
            entitys.Add(id);
        }
        /// <summary>
        /// Variant of DrawText that handles only 颜色, never sets 斜杠, and ignores 颜色1 and 颜色2.
        /// </summary>
        public void DrawText2()
        {
            Fenbevia.StringPair describ = new  StringPair();
            describ += this.describ;
            if (describ.Keys.Contains("颜色") && describ["颜色"] != "W" && describ["颜色"] != "白")
            {
                // Only "W" or "白" survive; e.g. "R" is removed, so the mapping below can only see
                // one of those two values.
                describ.Remove("颜色");
            }
            if (colorDict != null)//进行颜色修改
            {
                WireColor wireColor = new WireColor(colorDict);
                switch (curys) {
                    case "1":
                        if (describ.Keys.Contains("颜色") && describ["颜色"] != "")
                        {
                            describ["颜色"] = wireColor.ecColorTrans2(describ["颜色"]);
                        }
                        break;
                    case "2":
                        if (describ.Keys.Contains("颜色") && describ["颜色"] != "")
                        {
                            describ["颜色"] = wireColor.ecColorTrans(describ["颜色"]);
                        }
                        break;
                }
            }
            describ.Remove("块名");
            describ.Add("块名", blockName);
            ObjectId id = AttribBlock.InsertBlock(describ, new Point3d(insertPoint.X, insertPoint.Y, 0.0));
            entitys.Add(id);
        }
        #region 向量编辑
        /// <summary>
        /// Always inserts the block SEHUAN through ApplyBlock, ignoring blockName, colorDict and
        /// curys; being virtual, subclasses may replace it.
        /// </summary>
        public virtual void DrawSeHuan()
        {
            StringPair describ = new StringPair();
            describ += this.describ;/*用于修改describ的，实际不会修改。。。*/
            describ.Remove("块名");
            describ.Add("块名", "SEHUAN");
            entitys = AttribBlock.ApplyBlock(describ, new Point3d(insertPoint.X, insertPoint.Y, 0.0));
        }
        /// <summary>
        /// Same steps as DrawSeHuan but through ApplyBlock2, and not overridable.
        /// </summary>
        public void DrawSeHuan2()
        {
            StringPair describ = new StringPair();
            describ += this.describ;/*用于修改describ的，实际不会修改。。。*/
            describ.Remove("块名");
            describ.Add("块名", "SEHUAN");
            entitys = AttribBlock.ApplyBlock2(describ, new Point3d(insertPoint.X, insertPoint.Y, 0.0));
        }
        #endregion
    }
    /// <summary>
    /// Part whose block name is fixed to 福马预装 at construction, so its draw methods never write a
    /// null 块名.
    /// </summary>
    public class SeldanorWireFix : WireFix
    {
        public SeldanorWireFix(StringPair Describ, Point3d InsertPoint)
            : base(Describ, InsertPoint)
        {
            blockName = "福马预装";
        }
    }

}
