// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An object with geometry, drawn on a layer in a colour.</summary>
    public abstract class Entity : GraphicsInterface.Drawable
    {
        public string Layer { get; set; } = "0";
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);
        public string Linetype { get; set; } = "ByLayer";
        public double LinetypeScale { get; set; } = 1;
        public bool Visible { get; set; } = true;

        public int ColorIndex
        {
            get { return Color.ColorIndex; }
            set { Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)value); }
        }

        public string BlockName { get { return OwnerId.IsNull ? "" : ((BlockTableRecord)OwnerId.Target).Name; } }

        public void SetDatabaseDefaults() { SetDatabaseDefaults(Application.CurrentDatabase); }

        public void SetDatabaseDefaults(Database database)
        {
            if (database != null && !database.Clayer.IsNull)
                Layer = ((LayerTableRecord)database.Clayer.Target).Name;
            Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);
            Linetype = "ByLayer";
        }

        /// <summary>The box around the entity; throws for an entity without extent.</summary>
        public virtual Extents3d GeometricExtents
        {
            get
            {
                List<Point3d> points = ExtentPoints().ToList();
                if (points.Count == 0) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);
                Extents3d e = new Extents3d(points[0], points[0]);
                foreach (Point3d p in points) e.AddPoint(p);
                return e;
            }
        }

        /// <summary>Points whose box is the entity's extent.</summary>
        protected virtual IEnumerable<Point3d> ExtentPoints() { return Enumerable.Empty<Point3d>(); }

        public virtual void TransformBy(Matrix3d transform) { }

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            Entity copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }

        /// <summary>The simpler entities this one is made of; only a block reference has them.</summary>
        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, GetType().Name + " cannot be exploded");
        }

        public virtual void GetStretchPoints(Point3dCollection stretchPoints) { }

        /// <summary>Called once the entity is appended to a block, so parts it owns join the database.</summary>
        internal virtual void OnAppended() { }

        /// <summary>Brings what a copy from another drawing refers to by name into the target drawing.</summary>
        internal virtual void CopyReferencesInto(Database target) { }
    }

    /// <summary>Access to the active drawing from the entities, which the application namespace holds.</summary>
    internal static class Application
    {
        public static Database CurrentDatabase
        {
            get { return ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database; }
        }
    }

    public class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        protected override IEnumerable<Point3d> ExtentPoints() { yield return Position; }
        public override void TransformBy(Matrix3d transform) { Position = Position.TransformBy(transform); }
        public override void GetStretchPoints(Point3dCollection stretchPoints) { stretchPoints.Add(Position); }
    }
}
