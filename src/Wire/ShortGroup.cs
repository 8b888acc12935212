/*
 * Keeps a list of ShortNode objects and drives them as one group. TryParent offers every node
 * every other node as a parent candidate, then hands each node the group's spliter. Draw renders
 * the nodes in list order, and Shift passes the entity ids the nodes hold to EntityPack together.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Fenbevia;

namespace Wire
{
    public class ShortGroup
    //记录线组信息,页面上标出线组
    {
        protected List<ShortNode> _group ;

        public SpliceSpliter spliter;

        public ShortGroup()
        {
            this._group = new List<ShortNode>();
        }

        public virtual void Add(ShortNode node)
        {
            _group.Add(node);
        }

        //父子连接函数
        public virtual void TryParent()
        {
            //选择父连接目标
            foreach (var n1 in this._group)
            {
                foreach (var n2 in this._group)
                {

                    // Runs for every ordered pair, including a node paired with itself, so three
                    // nodes make nine calls.
                    n1.TryParent(n2);
                }
            }

            foreach (var n in this._group)
            {
                // Assigns even a null spliter, unlike Draw, which only overwrites a node's spliter
                // when the group has one.
                n.spliter = spliter;
            }
        }

        //新写的绘图函数
        public virtual void Draw()
        {
            foreach (var n1 in this._group)
            {

                if (spliter!=null)
                {
                    n1.spliter = spliter;
                }
                
                n1.Draw();
            }
        }


        public void Shift(Point3d upLeft)
        {
            var allEnity = new List<ObjectId>();

            foreach (var node in _group)
            {
                allEnity.AddRange(node.allEntity);
            }

            var pack = new EntityPack()
            {
                insertPoint = new Point2d(upLeft.X,upLeft.Y),
                minShift = new Point2d(0, -1000),
                maxShift = new Point2d(2000, 0),
            };

            pack.Pack(new List<List<ObjectId>>(){allEnity});

        }

    }
}
