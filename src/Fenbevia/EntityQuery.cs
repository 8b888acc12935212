/*
 * Computes axis-aligned bounding corners for sets of AutoCAD entities, given either as entities or
 * as object ids. Each entity contributes one corner taken from its stretch points. A block
 * reference instead uses the non-block entities of its block definition, offset by the reference's
 * Position. The result is the per-coordinate minimum or maximum over all contributing entities,
 * and any entity that throws while being measured is silently skipped. The file also holds a
 * circle selection demo and the BoundDraw command, which draws between the min and max corners of
 * a user selection.
 */
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Fenbevia
{
    public static class EntityQuery
    {
        /// <summary>
        /// Collects the entities of the block definition, takes their MinCorner and translates it
        /// by the reference's Position; for example, content min (1,1,0) at position (100,50,0)
        /// gives (101,51,0).
        /// </summary>
        private static Point3d BlockRefMinPoint( Entity ent )
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            TransactionManager trasactionManager = database.TransactionManager;

            BlockReference blockReference = ent as BlockReference;
            Point3d pt = blockReference.Position;
            ObjectId ID = blockReference.BlockTableRecord;

            Point3d minPoint = new Point3d( 0, 0, 0 );

            // When called from the ObjectId overloads, this transaction is nested inside theirs;
            // it only reads and is disposed without Commit.
            using ( Transaction transaction = trasactionManager.StartTransaction() )
            {
                BlockTableRecord acBlkTbl = transaction.GetObject( ID, OpenMode.ForRead ) as BlockTableRecord;
                //获得块中插入点
                Point3d blockPosition = acBlkTbl.Origin;

                List<Entity> ents = new List<Entity>();

                foreach ( ObjectId id in acBlkTbl )
                {
                    Entity local = transaction.GetObject( id, OpenMode.ForRead ) as Entity;

                    // Nested block references are left out, so their geometry does not enlarge the
                    // result.
                    if ( ! ( local is BlockReference ) )
                    {
                        ents.Add( local );
                    }
                }

                // If the definition has no measurable entities, MinCorner throws, and the try in
                // the public corner methods skips this reference.
                minPoint = Fenbevia.EntityQuery.MinCorner( ents );
            }

            return minPoint + pt.GetAsVector() ;
        }

        /// <summary>
        /// Mirror of BlockRefMinPoint, using MaxCorner on the same definition entities.
        /// </summary>
        private static Point3d BlockRefMaxPoint( Entity ent )
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            TransactionManager trasactionManager = database.TransactionManager;

            BlockReference blockReference = ent as BlockReference;
            Point3d pt = blockReference.Position;
            ObjectId ID = blockReference.BlockTableRecord;

            Point3d maxPoint = new Point3d( 0, 0, 0 );

            using ( Transaction transaction = trasactionManager.StartTransaction() )
            {
                BlockTableRecord acBlkTbl = transaction.GetObject( ID, OpenMode.ForRead ) as BlockTableRecord;
                //获得块中插入点
                Point3d blockPosition = acBlkTbl.Origin;
                List<Entity> ents = new List<Entity>();

                foreach ( ObjectId id in acBlkTbl )
                {
                    Entity local = transaction.GetObject( id, OpenMode.ForRead ) as Entity;

                    if ( ! ( local is BlockReference ) )
                    {
                        ents.Add( local );
                    }
                }

                maxPoint = Fenbevia.EntityQuery.MaxCorner( ents );
            }

            return maxPoint +  pt.GetAsVector();
        }

        /// <summary>
        /// Returns the per-axis minimum of the entity's stretch points, or defers to
        /// BlockRefMinPoint for block references.
        /// </summary>
        private static Point3d MinPoint( Entity ent )
        {
            if ( ent is BlockReference )
            {
                return BlockRefMinPoint( ent );
            }

            Point3dCollection pts = new Point3dCollection();

            ent.GetStretchPoints( pts );

            // An entity with no stretch points throws here, and the public corner methods catch
            // that and leave the entity out.
            Point3d p = pts[0];

            double minX = p.X;
            double minY = p.Y;
            double minZ = p.Z;

            foreach ( Point3d pt in pts )
            {
                if ( minX > pt.X )
                {
                    minX = pt.X;
                }
                if ( minY > pt.Y )
                {
                    minY = pt.Y;
                }
                if ( minZ > pt.Z )
                {
                    minZ = pt.Z;
                }
            }

            return new Point3d( minX, minY, minZ );
        }

        /// <summary>
        /// Same as MinPoint, but keeps the largest X, Y and Z of the stretch points.
        /// </summary>
        private static Point3d MaxPoint( Entity ent )
        {
            if ( ent is BlockReference )
            {
                return BlockRefMaxPoint( ent );
            }
           
            Point3dCollection pts = new Point3dCollection();

            ent.GetStretchPoints( pts );

            Point3d p = pts[0];

            double maxX = p.X;
            double maxY = p.Y;
            double maxZ = p.Z;

            foreach ( Point3d pt in pts )
            {
                if ( maxX < pt.X )
                {
                    maxX = pt.X;
                }
                if ( maxY < pt.Y )
                {
                    maxY = pt.Y;
                }
                if ( maxZ < pt.Z )
                {
                    maxZ = pt.Z;
                }
            }

            return new Point3d( maxX, maxY, maxZ );
        }

        //ents 中可能会出现块参照
        public static Point3d MinCorner( List<Entity> ents )
        {
            // Values are gathered per axis, so the result may combine coordinates from different
            // entities; for example, corners (0,3,0) and (5,-2,0) give (0,-2,0).
            List<double> XList = new List<double>();
            List<double> YList = new List<double>();
            List<double> ZList = new List<double>();

            foreach ( Entity ent in ents )
            {
                try
                {
                    Point3d pt = MinPoint( ent );
                    XList.Add( pt.X );
                    YList.Add( pt.Y );
                    ZList.Add( pt.Z );
                }
                catch
                {

                }
            }
            // If ents is empty or every entity failed, Min on an empty list throws
            // InvalidOperationException to the caller.
            return new Point3d( XList.Min(), YList.Min(), ZList.Min() );
        }

        public static Point3d MaxCorner( List<Entity> ents )
        {
            List<double> XList = new List<double>();
            List<double> YList = new List<double>();
            List<double> ZList = new List<double>();
            foreach ( Entity ent in ents )
            {
                try
                {
                    Point3d pt = MaxPoint( ent );
                    XList.Add( pt.X );
                    YList.Add( pt.Y );
                    ZList.Add( pt.Z );
                }
                catch
                {

                }
            }

            // Same empty-list rule as MinCorner: with no measured entity, Max throws
            // InvalidOperationException.
            return new Point3d( XList.Max(), YList.Max(), ZList.Max() );
        }

        /// <summary>
        /// Extension overload that opens every id as an Entity inside one read transaction, then
        /// measures them like the entity overload.
        /// </summary>
        public static Point3d MinCorner( this List<ObjectId> objects )
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            TransactionManager trasactionManager = database.TransactionManager;

            List<double> XList = new List<double>();
            List<double> YList = new List<double>();
            List<double> ZList = new List<double>();

            using ( Transaction transaction = trasactionManager.StartTransaction() )
            {
                List<Entity> ents = new List<Entity>();

                foreach ( ObjectId id in objects )
                {
                    // The Entity cast sits outside the try, so an id that is not an entity throws
                    // out of this method instead of being skipped.
                    ents.Add( ( Entity ) transaction.GetObject( id, OpenMode.ForRead ) );
                }

                foreach ( Entity ent in ents )
                {
                    try
                    {
                        Point3d pt = MinPoint( ent );

                        XList.Add( pt.X );
                        YList.Add( pt.Y );
                        ZList.Add( pt.Z );
                    }
                    catch
                    {

                    }
                }
            }

            // The entities are read inside the transaction, but the result is built after it
            // closes, from plain doubles only.
            return new Point3d( XList.Min(), YList.Min(), ZList.Min() );
        }


        /// <summary>
        /// Max counterpart of the ObjectId MinCorner, with the same cast and empty-list behaviour.
        /// </summary>
        public static Point3d MaxCorner( this List<ObjectId> objects )
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            TransactionManager trasactionManager = database.TransactionManager;

            List<double> XList = new List<double>();
            List<double> YList = new List<double>();
            List<double> ZList = new List<double>();

            using ( Transaction transaction = trasactionManager.StartTransaction() )
            {
                List<Entity> ents = new List<Entity>();

                foreach ( ObjectId id in objects )
                {
                    ents.Add( ( Entity ) transaction.GetObject( id, OpenMode.ForRead ) );
                }

                foreach ( Entity ent in ents )
                {
                    try
                    {
                        Point3d pt = MaxPoint( ent );

                        XList.Add( pt.X );
                        YList.Add( pt.Y );
                        ZList.Add( pt.Z );
                    }
                    catch
                    {

                    }
                }
            }

            return new Point3d( XList.Max(), YList.Max(), ZList.Max() );
        }



        /// <summary>
        /// Prompts for a selection limited by DXF group codes 0 (entity type Circle) and 1001
        /// (extended data application name MY_APP), then shows the count in an alert. A cancelled
        /// or failed prompt reports 0.
        /// </summary>
        public static void FiltEnts()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor Ed = doc.Editor;


            //为过滤器设置需求，
            TypedValue[] tv = new TypedValue[2];
            tv.SetValue( new TypedValue( 0, "Circle" ), 0 );
            tv.SetValue( new TypedValue( 1001, "MY_APP" ), 1 );

            SelectionFilter filter = new SelectionFilter( tv );

            PromptSelectionResult selRes = Ed.GetSelection( filter );

            if ( selRes.Status == PromptStatus.OK )
            {
                SelectionSet set = selRes.Value;
                Application.ShowAlertDialog( "Number of objects selected: " + set.Count.ToString() );
            }
            else
            {
                Application.ShowAlertDialog( "Number of objects selected: 0" );
            }
            return;
        }

        /// <summary>
        /// Asks the user to pick entities, computes the overall min and max corners of the
        /// selection, passes them to CadSimpleSkitch.DrawLine and commits the sketch.
        /// </summary>
        [CommandMethod( "BoundDraw" )]
        public static void BoundDraw()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor editor = doc.Editor;
            PromptSelectionOptions optEnts = new PromptSelectionOptions();
            optEnts.MessageForAdding = "\n请选择带属性块的图元:";
            PromptSelectionResult selEnts = editor.GetSelection( optEnts );
            if ( selEnts.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK )
            {
                SelectionSet set = selEnts.Value;
                ObjectId[] ids = set.GetObjectIds();

                // Each corner call opens the selection in its own transaction, so every entity is
                // read twice.
                Point3d MinP = Fenbevia.EntityQuery.MinCorner( ids.ToList() );
                Point3d MaxP = Fenbevia.EntityQuery.MaxCorner( ids.ToList() );

                Fenbevia.CadSimpleSkitch ss = new Fenbevia.CadSimpleSkitch();

                ss.DrawLine( MinP, MaxP );
                ss.Commit();
            }
        }
    }
}
