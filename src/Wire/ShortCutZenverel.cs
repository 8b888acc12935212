/*
 * Draws one short-circuit card into the active drawing: a small centre square, one horizontal wire
 * for each left and right wire (one more per side when bypassed), and six text labels per wire.
 * Draw fixes the order: wires are split by side first, then the square is drawn, which also sets
 * the dashed-line endpoints, then each wire gets its line and labels. Every drawing step adds its
 * entity ids to _short_ents. Label text comes from each wire's row; missing end values are filled
 * in from hlbContent, and the square's title is looked up in sourceContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

namespace Wire
{
    public class ShortCutZenverel : ShortCut
    {
        // ShortCut's text height and width factor, under the names this class reads them.
        double wireText2 { get { return textheight; } }
        double wireText1 { get { return textwidth; } }
        /// <summary>
        /// Each end label looks this table up by wire number in its "A" column.
        /// </summary>
        public StringTable hlbContent;

        /// <summary>
        /// Left and right edges of the centre square, set by _draw_center_squre and used for the
        /// dashed line drawn when bypassed.
        /// </summary>
        protected Point3d _recstartpoint;
        protected Point3d _recendpoint;

        /// <summary>
        /// When null, the colour value is printed untranslated.
        /// </summary>
        public WireColor colorDict { get; set; }

        /// <summary>
        /// Point for the upper end label, 15 units beyond the wire end away from the square and 3.5
        /// units up; e.g. a left end at (-60,12) gives (-75,15.5). Any side other than "left" is
        /// treated as the right.
        /// </summary>
        protected Point2d _hori_end_above_point(string side, int num)
        {
            Point2d mPoint = _hori_end_point(side, num);
            if (side == "left")
            {
                mPoint -= new Vector2d(15, -3.5);
            }
            else
            {
                mPoint += new Vector2d(15, 3.5);
            }
            return mPoint;
        }
        /// <summary>
        /// Mirror of the upper point: 15 units outward and 3.5 units down, so the two labels sit 7
        /// units apart.
        /// </summary>
        protected Point2d _hori_end_below_point(string side, int num)
        {
            Point2d mPoint = _hori_end_point(side, num);
            if (side == "left")
            {
                mPoint -= new Vector2d(15, 3.5);
            }
            else
            {
                mPoint += new Vector2d(15, -3.5);
            }
            return mPoint;
        }
        /// <summary>
        /// Point 25 units outward at the wire's own height, beyond the upper and lower labels.
        /// </summary>
        protected Point2d _hori_end_ahead_point(string side, int num)
        {
            Point2d mPoint = _hori_end_point(side, num);
            if (side == "left")
            {
                mPoint -= new Vector2d(25, 0);
            }
            else
            {
                mPoint += new Vector2d(25, 0);
            }
            return mPoint;
        }

        /// <summary>
        /// Labels a wire end with the value stored under infor plus "A" or "B"; the letter depends
        /// on which of the two recorded positions this end matches.
        /// </summary>
        protected void _draw_text_at_end_infor(Point2d insert, string side, int num, string infor)
        {
            StringPair sidewire = _get_side_wire(side, num);
            //hlb表处理
            string strIn = sidewire["线号"];
            StringPair strIsPair = new StringPair(new[] { "A" }, new[] { strIn });
            // Only the first matching row is used, and it fills only keys the wire row lacks and
            // only with non-empty values, so the wire's own values take priority.
            StringTable neededHlb = hlbContent ^ strIsPair;
            if (neededHlb.Count() > 0)
            {
                StringPair HlbWire = neededHlb[0];
                if (!sidewire.Keys.Contains("嘉晨料号A") && HlbWire.Keys.Contains("嘉晨料号A") && HlbWire["嘉晨料号A"] != "")
                {
                    sidewire.Add("嘉晨料号A", HlbWire["嘉晨料号A"]);
                }
                if (!sidewire.Keys.Contains("嘉晨料号B") && HlbWire.Keys.Contains("嘉晨料号B") && HlbWire["嘉晨料号B"] != "")
                {
                    sidewire.Add("嘉晨料号B", HlbWire["嘉晨料号B"]);
                }
                if (!sidewire.Keys.Contains("前注A") && HlbWire.Keys.Contains("前注A") && HlbWire["前注A"] != "")
                {
                    sidewire.Add("前注A", HlbWire["前注A"]);
                }
                if (!sidewire.Keys.Contains("前注B") && HlbWire.Keys.Contains("前注B") && HlbWire["前注B"] != "")
                {
                    sidewire.Add("前注B", HlbWire["前注B"]);
                }
            }

            //嘉晨料号A/B
            string wireMark = "";
            string endMark = "";
            //存在孔位
            if (sidewire.Keys.Contains("孔位"))
            {
                //e0.12
                if (sidewire["位置"] == sidewire["位置1"] && sidewire["孔位"] == sidewire["孔位1"])
                {
                    wireMark = infor + "A";
                }
                //e3.24
                else if (sidewire["位置"] == sidewire["位置2"] && sidewire["孔位"] == sidewire["孔位2"])
                {
                    wireMark = infor + "B";
                }
                //e12.22
                else
                {
                    Application.ShowAlertDialog(@"没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            //两个位置号相同（多的时候只走这个分支）
            else if (sidewire["位置1"] == sidewire["位置2"])
            {
                if (sidewire["位置"] == sidewire["位置1"] && !sidewire.Keys.Contains("孔位1"))
                {
                    wireMark = infor + "A";
                }
                else if (sidewire["位置"] == sidewire["位置2"] && !sidewire.Keys.Contains("孔位2"))
                {
                    wireMark = infor + "B";
                }
                //e27.x
                else
                {
                    Application.ShowAlertDialog(@"没有找到符合条件的并压端子，请检查图纸！");
                }
            }
            //e0.31 e0.25
            else if (sidewire["位置"] == sidewire["位置1"])
            {
                wireMark = infor + "A";
            }
            //e0.7 e0.25
            else if (sidewire["位置"] == sidewire["位置2"])
            {
                wireMark = infor + "B";
            }
            else if (_leftByPass != null && sidewire["线号"] != _leftByPass["线号"])
            {
                //e23 左并压位置选了但却没有
                Application.ShowAlertDialog(@"没有找到符合条件的端子，请检查图纸！");
            }
            else if (_rightByPass != null && sidewire["线号"] != _rightByPass["线号"])
            {
                //e25 右并压位置选了但却没有
                Application.ShowAlertDialog(@"没有找到符合条件的端子，请检查图纸！");
            }
            //嘉晨料号
            List<string> markValues = sidewire ^ new[] { wireMark };
            endMark = markValues[0];
            if (endMark == "") endMark = "?";
            char mOri = 'C';
            //导线文字
            CadSimpleSkitch mSket = new CadSimpleSkitch();
            _short_ents.Add(mSket.DrawText(endMark, insert, insert, wireText2, wireText1, mOri));
            mSket.Commit();

        }


        /// <summary>
        /// Draws the wire's position value, or "?" when that value is missing or empty.
        /// </summary>
        protected void _draw_text_at_end_ahead(Point2d insert, string side, int num)
        {
            StringPair sidewire = _get_side_wire(side, num);
            string wireMark = "";
            //e0.12
            if (sidewire.Keys.Contains("位置") && sidewire["位置"] != "")
            {
                wireMark = sidewire["位置"];
            }
            if (wireMark == "") wireMark = "?";
            char mOri = 'C';
            //导线文字
            CadSimpleSkitch mSket = new CadSimpleSkitch();
            _short_ents.Add(mSket.DrawText(wireMark, insert, insert, wireText2, wireText1, mOri));
            mSket.Commit();
        }

        /// <summary>
        /// Adds a dashed line straight to model space in its own transaction, loading the linetype
        /// from acad.lin first if the drawing lacks it, and records the line's id with the card's
        /// other entities.
        /// </summary>
        protected void _draw_virtualwire_line(Point3d startpoint, Point3d endpoint)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction mTransactionCad = db.TransactionManager.StartTransaction())
            {
                LinetypeTable mTable = mTransactionCad.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                string mName = "ACAD_ISO03W100";  //测试的时候换成acad_iso23w100就出现了问题，把那个变成100为好，然后100的选用
                if (!mTable.Has(mName))
                {
                    db.LoadLineTypeFile(mName, "acad.lin");
                }

                BlockTable mBlockTable = mTransactionCad.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord mBlockModelSpace = mTransactionCad.GetObject(mBlockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Line mLine = new Line(startpoint, endpoint);
                mLine.SetDatabaseDefaults();
                mLine.Linetype = mName;
                mLine.LinetypeScale = 0.02;///这个就是控制细度的 0.05以下。不管线
                mBlockModelSpace.AppendEntity(mLine);
                mTransactionCad.AddNewlyCreatedDBObject(mLine, true);
                _short_ents.Add(mLine.Id);
                mTransactionCad.Commit();
            }
        }
        /// <summary>
        /// Geometry read by _by_pass_line_cacu: the square reaches 15 units to each side of the
        /// centre, and each wire slopes 10 units outward, rises 12 per wire index, then runs 35
        /// units horizontally.
        /// </summary>
        protected override void _prepare_geo_param()
        {
            _center = new Point2d();
            _recSize = new Point2d(15, 2.5);

            _slopWide = 10;
            _slopInter = 12;
            _horExt = 35;
        }

        protected override void _draw_center_squre()
        {
            CadSimpleSkitch mSketch = new CadSimpleSkitch();
            _short_ents.Add(mSketch.DrawSqure(_center, _recSize));
            // Two 0.01-unit lines at the opposite corners (-85,-28) and (85,28) from the centre;
            // they are hidden right after drawing but stay in _short_ents, so the card's entities
            // reach those corners with nothing visible there.
            Point2d pt1 = _center + new Vector2d(-85, -28);
            Point2d pt2 = _center + new Vector2d(85, 28);
            Point2d pt3 = _center + new Vector2d(-85.01, -28);
            Point2d pt4 = _center + new Vector2d(85.01, 28);
            _short_ents.Add(mSketch.DrawLine(new Point3d(pt1.X, pt1.Y, 0), new Point3d(pt3.X, pt3.Y, 0)));
            _short_ents.Add(mSketch.DrawLine(new Point3d(pt2.X, pt2.Y, 0), new Point3d(pt4.X, pt4.Y, 0)));
            mSketch.Commit();

            //外框隐藏
            mSketch = new CadSimpleSkitch();
            // These are the last two ids added, so the hiding must come directly after the two
            // DrawLine calls.
            mSketch.Hide(_short_ents[_short_ents.Count - 1]);
            mSketch.Hide(_short_ents[_short_ents.Count - 2]);
            mSketch.Commit();

            _recstartpoint = new Point3d(_center.X - _recSize.X, center.Y, 0);
            _recendpoint = new Point3d(_center.X + _recSize.X, center.Y, 0);
        }

        /// <summary>
        /// Path of wire num on one side: from the square's edge, diagonally out and up, then
        /// horizontally; e.g. num 1 on the left gives (-15,0), (-25,12), (-60,12) relative to the
        /// centre. Right-side points are passed through _mirror with _center.
        /// </summary>
        protected override List<Point2d> _by_pass_line_cacu(string side, int num)
        {
            List<Point2d> mPoints = new List<Point2d>();
            mPoints.Add(new Point2d(_center.X - _recSize.X, _center.Y));
            mPoints.Add(new Point2d(_center.X - _recSize.X - _slopWide, _center.Y + num * _slopInter));
            mPoints.Add(new Point2d(_center.X - _recSize.X - _slopWide - _horExt, _center.Y + num * _slopInter));
            if (side == "right")
                mPoints = mPoints.Select(p => { return _mirror(p, _center); }).ToList();
            return mPoints;
        }

        protected override void _draw_text_above_squre(Point2d insert)
        {
            CadSimpleSkitch mSketch = new CadSimpleSkitch();

            //查找名称
            string tName = "";
            StringTable sourceTable = sourceContent;
            string[] stConnectorName = new[] { "块名" };
            // Two filters: first the rows whose block name is "附件", then among those the rows
            // whose "编码" equals the card's "对应簧片" value; the first hit's non-empty name field
            // becomes the title prefix.
            StringTable ConnectorContent = sourceTable ^new StringPair(stConnectorName, new[] { "附件" });
            string conNumber = shortDescrib["对应簧片"];
            StringTable connectorTable = ConnectorContent;
            string[] seCode = new[] { "编码" };
            StringTable rows = connectorTable ^ new StringPair(seCode, new[] { conNumber });
            if (rows.Count() > 0)
            {
                StringPair row = rows[0];
                if (row.Keys.Contains("嘉晨名称") && row["嘉晨名称"] != "") tName = row["嘉晨名称"];
            }

            // The title reads prefix*E1, with an empty prefix when no row matched, and is placed 1
            // unit above the square's top edge (2.5 + 1 = 3.5 above the centre).
            string DefaultMatIn = tName + "*" + shortDescrib["E1"];
            Point2d loca = _center + new Vector2d(0, _recSize.Y + 1.0);
            _short_ents.Add(mSketch.DrawText(DefaultMatIn, loca, loca, wireText2, wireText1, 'c'));
            mSketch.Commit();
        }

        protected override void _draw_text_below_squre(Point2d insert)
        {
            string tName = "";
            // The text is empty when the description has no "辅助" key.
            if (shortDescrib.Keys.Contains("辅助")) tName = shortDescrib["辅助"];
            char mOri = 'C';
            CadSimpleSkitch mSket = new CadSimpleSkitch();
            _short_ents.Add(mSket.DrawText(tName, insert, insert, wireText2, wireText1, mOri));
            mSket.Commit();
        }

        protected override void _draw_text_above_hori(Point2d insert, string side, int num)
        {
            StringPair mPair = _get_side_wire(side, num);
            // The code treats index 2 as the colour and index 3 as the cut length, following the
            // order of the requested keys.
            List<string> val = mPair ^ new[] { "线种", "线径", "颜色", "裁线长度" };
            if (colorDict != null) val[2] = colorDict.ecColorTrans(val[2]);

            #region 对导线长度进行处理
            // Decimals are dropped and the cut length is rounded up to a multiple of 5: a last
            // digit of 1 to 4 goes up to the next 5, 6 to 9 goes up to the next ten, and 0 or 5
            // stays. E.g. "123.6" becomes 125, "127" becomes 130 and "3" becomes 5. The integer
            // part must be digits, or int.Parse throws.
            string inX = val[3].Trim().ToString();
            string text1 = "";
            int nweinm = 0;
            if (inX.IndexOf(".") > -1)
            {
                inX = inX.Split('.')[0];
            }
            text1 = inX.Substring(0, inX.Length - 1);
            nweinm = int.Parse(inX.Substring(inX.Length - 1, 1));
            if (nweinm > 0 && nweinm < 5)
            {
                val[3] = (int.Parse(text1 + "0") + 5).ToString();
            }
            else if (nweinm > 5)
            {
                val[3] = (int.Parse(text1 + "0") + 10).ToString();
            }
            else
            {
                val[3] = inX;
            }

            #endregion

            // Reversing and then folding with n + " " + p restores the original order: type, size,
            // colour and length print in that order, separated by spaces.
            val.Reverse();
            string DefaultMatIn = val.Aggregate((p, n) => { n += " " + p; return n; });
            char mOri = 'C';
            CadSimpleSkitch mSket = new CadSimpleSkitch();
            _short_ents.Add(mSket.DrawText(DefaultMatIn, insert, insert, wireText2, wireText1, mOri));
            mSket.Commit();
        }

        protected override void _draw_text_at_end(Point2d insert, string side, int num)
        {
            StringPair sidewire = _get_side_wire(side, num);
            string val = "";
            List<string> t = sidewire ^ new[] { "线号" };
            // The alignment flips with the side, so left and right end labels mirror each other.
            char mOri = side == "left" ? 'R' : 'L';
            val = t[0];
            if (val == "") val = "?";
            CadSimpleSkitch mSket = new CadSimpleSkitch();
            _short_ents.Add(mSket.DrawText(val, insert, insert, wireText2, wireText1, mOri));
            mSket.Commit();
        }

        public override void Draw()
        {
            // These calls come first because the loops below read _leftWire, _rightWire and
            // _byPassed.
            _left_right_wire();
            _by_pass_wire();
            // The square is drawn before the wires so that _recstartpoint and _recendpoint are set
            // for the dashed line at the end.
            _draw_center_squre();
            _draw_text_above_squre(_squre_blow_point());
            _draw_text_below_squre(_squre_blow_point());
            int leftLineNum = _leftWire.Count;
            // A bypass adds one wire index on each side beyond the counted wires.
            if (_byPassed) leftLineNum++;
            for (int i = 0; i < leftLineNum; i++)
            {
                _draw_wire_line("left", i);
                _draw_text_above_hori(_hori_above_point("left", i), "left", i);
                _draw_text_below_hori(_hori_below_point("left", i), "left", i);
                _draw_text_at_end(_hori_end_point("left", i), "left", i);
                _draw_text_at_end_infor(_hori_end_above_point("left", i), "left", i, "嘉晨料号");
                _draw_text_at_end_infor(_hori_end_below_point("left", i), "left", i, "前注");
                _draw_text_at_end_ahead(_hori_end_ahead_point("left", i), "left", i);
            }

            int rightLineNum = _rightWire.Count;
            if (_byPassed) rightLineNum++;
            for (int i = 0; i < rightLineNum; i++)
            {
                _draw_wire_line("right", i);
                _draw_text_above_hori(_hori_above_point("right", i), "right", i);
                _draw_text_below_hori(_hori_below_point("right", i), "right", i);
                _draw_text_at_end(_hori_end_point("right", i), "right", i);
                _draw_text_at_end_infor(_hori_end_above_point("right", i), "right", i, "嘉晨料号");
                _draw_text_at_end_infor(_hori_end_below_point("right", i), "right", i, "前注");
                _draw_text_at_end_ahead(_hori_end_ahead_point("right", i), "right", i);
            }

            // When bypassed, a dashed line joins the square's left and right edges.
            if (_byPassed) _draw_virtualwire_line(_recstartpoint, _recendpoint);
            Pack();
        }

        /// <summary>
        /// Cards are packed together by AllShortCutZenverel.Pack, so a single card packs nothing
        /// itself.
        /// </summary>
        public override void Pack()
        {

        }
    }
}
