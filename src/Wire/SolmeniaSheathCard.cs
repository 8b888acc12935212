/*
 * Draws one sheath-wire process card. Draw requires a non-empty SheathWire group and gathers the
 * base wire attributes. It adds the group's construct number found by _get_construct, the title
 * attributes, the fork strip lengths, the sheath colour and the cut length, then inserts the
 * 护套线工艺卡 attribute block at insertPoint. spinConstruct holds the parsed construct table; when it
 * is unset, _get_construct creates an empty one and the 构成号 attribute ends up empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Fenbevia;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Wire
{
    public class SolmeniaSheathCard:SheathCard
    {
        public List<List<KeyValuePair<string, string>>> spinConstruct { get; set; }
        public SolmeniaSheathCard()
        {
            wireInfo = new List<string> { "构成号", "线号", "颜色", "裁线长度", "端子1", "剥皮1","内刀高度1", "内刀高度2", "端子2", "剥皮2", "防水栓1", "防水栓2","预装1","预装2","辅助1","辅助2"};
        }

        private string _get_construct()
        {
            //获取绞线单支线的数量与构成号
            List<string> allConstruct = SheathWire.Select(p => p.Keys.Contains("构成号") ? p["构成号"] : "").ToList();
            // Sorting both sides makes the match ignore order: wires with 构成号 B and A match a
            // group whose 电线构成号 entries are A and B. A wire without 构成号 contributes "", which
            // sorts first.
            allConstruct.Sort();

            if (spinConstruct == null)
            {
                spinConstruct = new List<List<KeyValuePair<string, string>>>();
            }

            //找到绞线组下单支线构成号个数 与 绞线构成号个数相同 且 构成号相同的绞线构成号
            foreach (List<KeyValuePair<string, string>> s in spinConstruct)
            {
                List<string> oneGroupConstruct = s.FindAll(p => p.Key == "电线构成号").Select(p => p.Value).ToList();
                oneGroupConstruct.Sort();
                if (allConstruct.Count == oneGroupConstruct.Count)
                {
                    List<KeyValuePair<string, string>> tmplist = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < allConstruct.Count; i++)
                    {
                        tmplist.Add(new KeyValuePair<string, string>(allConstruct[i], oneGroupConstruct[i]));
                    }
                    // A group matches only when every sorted position agrees. The first matching
                    // group wins and its 绞线、护套线构成号 value is returned; if that group lacks the key,
                    // Find yields a default pair whose Value is null.
                    if (tmplist.FindAll(p => p.Key == p.Value).Count == oneGroupConstruct.Count)
                    {
                        string answer = s.Find(p => p.Key == "绞线、护套线构成号").Value;
                        return answer;
                    }
                }
            }
            // When no group matches, the card gets an empty 构成号.
            return "";
        }

        public override void Draw()
        {
            if (SheathWire == null || SheathWire.Count == 0)
            {
                throw new System.Exception("护套线组内没有一根电线");
            }
            //1. 绘制电线属性块
            StringPair pair = _get_wire_info();
            pair.Add("构成号", _get_construct());


            //2. 更新图框
            if (tilesContent != null && tilesContent.Count != 0)
            {
                pair += tilesContent;
            }

            //3. 加入叉号引出线属性
            string prefix1 = _get_fork_length_1();
            pair.Add("外被剥皮1", prefix1);

            string prefix2 = _get_fork_length_2();
            pair.Add("外被剥皮2", prefix2);


            string suffix = _get_fork_infor("外被颜色");
            pair.Add("外被颜色", suffix);

            //4.1护套线裁线长度计算
            string wireLen = _get_sheath_wire_length();
            pair.Add("裁线长度", wireLen);

            pair.Add("块名", "护套线工艺卡");
            pair.Add("插入点X", "0.0");
            pair.Add("插入点Y", "0.0");
            // The insertion-point attributes are written as 0.0, while the block itself goes in at
            // insertPoint.
            entitys.Add(AttribBlock.InsertBlock(pair, insertPoint));
        }
    }
}
