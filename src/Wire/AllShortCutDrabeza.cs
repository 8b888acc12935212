/*
 * Builds a process card for lap-joint and short-circuit points. Draw collects wire ends and the
 * short and merge descriptions. It orders them so shorts that share wires stay together and each
 * group runs in terminal-number order. It then draws one ShortCutDrabeza per entry, 150 units
 * apart in X. Pack takes the entity lists those shortcuts produced and fits them into outer-frame
 * blocks, each new frame 300 units lower, then numbers the frames. Draw must run before Pack,
 * because Pack reads the _shortCuts list that Draw fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.OleDb;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Exception = System.Exception;
using Autodesk.AutoCAD.Geometry;
using Fenbevia;

#region 工艺表格类
namespace Wire
{
    public class AllShortCutDrabeza : AllShortCut
    {
        /// <summary>
        /// Handed unchanged to each ShortCutDrabeza that Draw creates.
        /// </summary>
        public WireColor colorDict { get; set; }
        protected List<ShortCut> _mshortCuts { get; set; }

        

         
        /// <summary>
        /// Only fills in data and places nothing. Draw sets colorDict and tilesContent on the
        /// result and then calls its Draw.
        /// </summary>
        protected override ShortCut _init_one_short(StringTable wireContent, StringTable sourceContent, StringTable wireEnds, StringPair shortDescrib, Point2d insertPoint)
        {
            ShortCut shortCut = new ShortCutDrabeza();
            shortCut.wireContent = wireContent;
            shortCut.sourceContent = sourceContent;
            shortCut.wireEnds = this._wireEnds;
            shortCut.shortDescrib = shortDescrib;
            shortCut.center = insertPoint;
            return shortCut;
        }

        // 工艺卡上的短路点按终端号排序
        public void shortsSort2(ref StringTable allshorts)
        {

			// Sort keys keep only digits and the decimal point from the E1 terminal label.
			var digitsArr = "0123456789.".ToCharArray();
			var digits = digitsArr.ToList();

			if (allshorts.Count() > 0)
            {
                // Each key is E1 with every other character dropped, so "X12.5A" gives 12.5. A key
                // that does not parse, such as an empty result or "1.2.3", stays -100. Because
                // only digits and dots remain, parsed keys are never negative, so unparsed rows
                // sort ahead of every numbered one.
                allshorts.Sort((p, q) => {
                    string startE1 = p["E1"];
                    string startE2 = q["E1"];

                    var _list1 = startE1.ToCharArray().ToList();
                    _list1.RemoveAll(w => !digits.Contains(w));
                    string _divs1 = "";
                    _list1.ForEach(w => _divs1 += w);

                    var _list2 = startE2.ToCharArray().ToList();
                    _list2.RemoveAll(w => !digits.Contains(w));
                    string _divs2 = "";
                    _list2.ForEach(w => _divs2 += w);
                    double i = -100;
                    double j = -100;
                    try
                    {
                        i = double.Parse(_divs1);
                    }
                    catch
                    { }
                    try
                    {
                        j = double.Parse(_divs2);
                    }
                    catch
                    { }
                    // Two unparsed rows compare equal because both keys are -100.
                    if (i < j)
                    {
                        return -1;
                    }
                    else if (i == j)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }

                });
            }
        }


        /// <summary>
        /// Groups shorts that share wires and then orders them. Each short's wire codes are
        /// collected, StringList.RollMerge combines those lists, and each combined list gathers the
        /// shorts whose first wire code it contains.
        /// </summary>
        public void shortSortGroup(ref StringTable allShort) 
		{
            List<StringTable> _orderAllShorts = new List<StringTable>();

            var digitsArr = "0123456789.".ToCharArray();
            var digits = digitsArr.ToList();

            // 得到每个短路点所涉及的线的编码
            List<List<string>> wiresList = new List<List<string>>();
            foreach (var _i in allShort)
            {
                wiresList.Add(this.shortGetWireCode(_i));
            }
            wiresList = StringList.RollMerge(wiresList);
            

            foreach (var _i in wiresList)
            {
                StringTable _tshorts = new StringTable();
                foreach (var _j in allShort)
                {
                    List<string> _jwc = this.shortGetWireCode(_j);
                    // Indexing [0] needs shortGetWireCode to return at least one code for every
                    // short. A short joins each group that contains its first code.
                    if (_i.Contains(_jwc[0]))
                    {
                        _tshorts.Add(_j);
                    }
                }
                // 把这一组的进行排序
                shortsSort2(ref _tshorts);

                _orderAllShorts.Add(_tshorts);
            }

           
            // 以组为单位，按各组首个终端号排序
            if (_orderAllShorts.Count() > 0)
            {
                // Groups are compared by the first row's E1 key, computed as in shortsSort2.
                // Reading p[0] assumes every group holds at least one short.
                _orderAllShorts.Sort((p, q) => {
                    string startE1 = p[0]["E1"];
                    string startE2 = q[0]["E1"];

                    var _list1 = startE1.ToCharArray().ToList();
                    _list1.RemoveAll(w => !digits.Contains(w));
                    string _divs1 = "";
                    _list1.ForEach(w => _divs1 += w);

                    var _list2 = startE2.ToCharArray().ToList();
                    _list2.RemoveAll(w => !digits.Contains(w));
                    string _divs2 = "";
                    _list2.ForEach(w => _divs2 += w);
                    double i = -100;
                    double j = -100;
                    try
                    {
                        i = double.Parse(_divs1);
                    }
                    catch
                    { }
                    try
                    {
                        j = double.Parse(_divs2);
                    }
                    catch
                    { }
                    if (i < j)
                    {
                        return -1;
                    }
                    else if (i == j)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }

                });
            }

            // Through ref, the caller's table is replaced by the sorted groups joined in order
            // with the StringTable + operator.
            allShort = new StringTable();
            foreach (var _i in _orderAllShorts)
            {
                allShort = allShort + _i;
            }
        }


		public override void Draw()
        {
            this._extract_wire_ends();

            StringTable _allShorts = this._extract_short_describ();
            // Merge descriptions are appended to the short descriptions, so both kinds are sorted
            // and drawn together.
            _allShorts.AddRange(this._extract_merge_describ());

            Point3d _startPoint = this._get_point();
            Point2d _insertPoint = new Point2d(_startPoint.X, _startPoint.Y);

            if (_allShorts.Count() > 0)
            {
                // 排序
                shortSortGroup(ref _allShorts);

                foreach (var _i in _allShorts)
                {
                    // The cast holds because _init_one_short in this class always creates a
                    // ShortCutDrabeza.
                    ShortCutDrabeza _shortCut = (ShortCutDrabeza)this._init_one_short(this.wireContent, this.sourceContent, this._wireEnds, _i, _insertPoint);
                    _shortCut.colorDict = this.colorDict;
                    _shortCut.tilesContent = this.tilesContent;
                    _shortCut.Draw();
                    this._shortCuts.Add(_shortCut);
                    // Each drawn short moves the next insert point 150 units right.
                    _insertPoint += new Vector2d(150, 0);
                }
            }
        }

        public override void Pack()
        {
            // Each shortcut's entity list is one item to place inside a frame.
            List<List<ObjectId>> _entitys = new List<List<ObjectId>>();
            foreach (var _i in this._shortCuts)
            {
                _entitys.Add(_i.entitys);
            }
            Point3d _startPoint = this._get_point();
            StringPair _outFrame = new StringPair();
            if (this.tilesContent != null)
            {
                // Frame attributes start from the title-block data, with 块名 forced to the
                // outer-frame block name.
                _outFrame = new StringPair(this.tilesContent.Keys, this.tilesContent ^ this.tilesContent.Keys);
                //部分图纸会出现模版关键词和工艺关键词重复，导致“块名”赋值两次而报错
                _outFrame.Remove("块名");
                // The title data's insertion-point keys are removed so they are not passed on to
                // the frame.
                _outFrame.Remove("插入点X");
                _outFrame.Remove("插入点Y");
                _outFrame.Add("块名", "搭接点工艺卡外框");
            }
            else
            {
                _outFrame = new StringPair(new[] { "块名" }, new[] { "搭接点工艺卡外框" });
            }
            List<EntityPack> _packs = new List<EntityPack>();
            while (_entitys.Count() > 0)
            {
                EntityPack _pack = new EntityPack();
                _pack.outFrame = _outFrame;
                // Together with the insert point, minShift and maxShift give the usable area
                // inside the frame.
                _pack.minShift = new Point2d(25 , -244.5);
                _pack.maxShift = new Point2d(210.3, -18);
                _pack.insertPoint = new Point2d(_startPoint.X, _startPoint.Y);
                bool bol = _pack.Pack(_entitys);
                // When Pack fails, an alert is shown and the first remaining list is dropped so
                // the loop can go on. The failed frame is not kept and the start point does not
                // move.
                if (bol == false)
                {
                    Application.ShowAlertDialog("当前短路点超出短路工艺卡外框，请核查！");
                    if (_entitys.Count() > 0)
                    {
                        _entitys.RemoveAt(0);
                    }
                    continue;
                }
                _packs.Add(_pack);
                // Each successful frame places the next one 300 units lower.
                _startPoint -= new Vector3d(0, 300, 0);
            }

            // Pages are numbered from 1 in creation order, and each page gets the final frame
            // count as its total.
            for (int i = 0; i < _packs.Count(); i++)
            {
                _packs[i].SetPage(1 + i);
                _packs[i].TotalPage(_packs.Count());
            }
        }
    }
}
#endregion
