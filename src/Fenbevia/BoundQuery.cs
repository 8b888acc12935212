/*
 * Collects the handles of the given objects, passes their string forms to CallLisp.GetBoundingBox,
 * and parses the returned strings into a minimum corner, a maximum corner and a center point.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace Fenbevia
{
    public class BoundQuery
    {
        public List<Handle> Handles { get; set; }
        public Point3d minCorner { get; set; }
        public Point3d maxCorner { get; set; }
        public Point3d center { get; set; }

        public BoundQuery( List<ObjectId> objects )
        {
            List<string> se = new List<string>();
            Handles = new List<Handle>();

            foreach ( ObjectId temp in objects )
            {
                Handles.Add( temp.Handle );

                se.Add( temp.Handle.ToString() );
            }


            // Four values are read as minX, minY, maxX, maxY with Z set to 0, and six values add a
            // Z to each corner. Any other count leaves all three points at their default origin.
            List<string> re = CallLisp.GetBoundingBox( se );
            if ( re.Count == 4 )
            {
                minCorner = new Point3d( double.Parse( re[0] ), double.Parse( re[1] ),  0 );
                maxCorner = new Point3d( double.Parse( re[2] ), double.Parse( re[3]),  0 );
                center = new Point3d( ( minCorner.X + maxCorner.X ) / 2, ( minCorner.Y + maxCorner.Y ) /2, 0 );
            }

            if( re.Count == 6 )
            {
                minCorner = new Point3d( double.Parse( re[0] ), double.Parse( re[1] ), double.Parse( re[2] ) );
                maxCorner = new Point3d( double.Parse( re[3] ), double.Parse( re[4] ), double.Parse( re[5] ) );
                // center is always the XY midpoint at Z 0, even when the corners carry Z; for
                // example, (0,0,5) and (10,4,9) give (5,2,0).
                center = new Point3d( ( minCorner.X + maxCorner.X ) / 2, ( minCorner.Y + maxCorner.Y ) / 2 , 0 );
            }
            
        }
    }
}
