/*
 * Holds a polygon given by its vertex list together with a hole label. Its center is the midpoint
 * of the vertices' bounding box, not an area-weighted centroid.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace Fenbevia
{
    public class Grid
    {
        public string hole { get; set; }
        Point2d center { get; set; }
        List<Point2d> perimeter { get; set; }
        double area { get; set; }

        public Grid( string _hole, List< Point2d > _perimeter )
        {
            this.perimeter = _perimeter;
            this.hole = _hole;
        }

        private void _get_centroid()
        {
            double maxx = perimeter.Select( p => p.X ).Max();
            double maxy = perimeter.Select( p => p.Y ).Max();

            double minx = perimeter.Select( p => p.X ).Min();
            double miny = perimeter.Select( p => p.Y ).Min();

            this.center = new Point2d( ( minx + maxx ) / 2, ( miny + maxy ) / 2 );
                
        }

        /// <summary>
        /// Shoelace sum that starts with the closing edge from the last vertex to the first, with
        /// its absolute value stored in area. For the unit square (0,0),(1,0),(1,1),(0,1) the sum
        /// is 2, twice the enclosed area. An empty perimeter throws on index -1.
        /// </summary>
        private double _get_area()
        {
            var off1 = this.perimeter.Count - 1;
            double s = 0.0;

            s = perimeter[off1].X * perimeter[0].Y - perimeter[0].X * perimeter[off1].Y;
            for ( int i = 1; i < this.perimeter.Count; i++ )
            {
                s += perimeter[i - 1].X * perimeter[i].Y - perimeter[i].X * perimeter[i - 1].Y;
            }
            if( s < 0 ) { 
                area = 0 - s;
            } else
            {
                area = s;
            }

            return area;
        }

        public Point2d getCentroid()
        {
            this._get_centroid();
            return this.center;
        }

        /// <summary>
        /// Returns the stored list itself, so changes the caller makes to it alter this grid.
        /// </summary>
        public List<Point2d> getPerimeter()
        {
            return this.perimeter;
        }

        public bool isHole( string _hole )
        {
            return this.hole == _hole;
        }
    }
}
