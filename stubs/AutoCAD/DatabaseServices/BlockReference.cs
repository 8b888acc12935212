// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>An insert of a block definition at a position, with a rotation, a scale and attributes.</summary>
    public class BlockReference : Entity
    {
        private AttributeCollection _attributes;

        public BlockReference() { _attributes = new AttributeCollection(this); }

        public BlockReference(Point3d position, ObjectId blockTableRecord) : this()
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
        }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AttributeCollection AttributeCollection { get { return _attributes; } }

        public string Name { get { return BlockTableRecord.IsNull ? "" : ((BlockTableRecord)BlockTableRecord.Target).Name; } }

        private BlockTableRecord Definition { get { return BlockTableRecord.Target as BlockTableRecord; } }

        /// <summary>Definition coordinates to drawing coordinates: scale, rotate, then move the origin to the position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = Definition == null ? Point3d.Origin : Definition.Origin;
                Scale3d s = ScaleFactors;
                Matrix3d scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector())
                    * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * scale
                    * Matrix3d.Displacement(Point3d.Origin - origin);
            }
            // Only the position and rotation are taken from the matrix; scale and normal stay as
            // they were, whereas AutoCAD sets them from the matrix too.
            set
            {
                Point3d origin = Definition == null ? Point3d.Origin : Definition.Origin;
                Vector3d x = Vector3d.XAxis.TransformBy(value);
                Position = origin.TransformBy(value);
                Rotation = Math.Atan2(x.Y, x.X);
            }
        }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            if (Definition == null) yield break;
            Matrix3d transform = BlockTransform;
            foreach (Entity e in Definition.Entities.Where(e => !(e is AttributeDefinition)))
            {
                Extents3d box;
                try { box = e.GeometricExtents; }
                catch (Runtime.Exception) { continue; }
                foreach (Point3d corner in Corners(box))
                    yield return corner.TransformBy(transform);
            }
            foreach (AttributeReference a in _attributes.References.Where(a => !a.Invisible && !string.IsNullOrEmpty(a.TextString)))
            {
                Extents3d box = a.GeometricExtents;
                yield return box.MinPoint;
                yield return box.MaxPoint;
            }
        }

        private static IEnumerable<Point3d> Corners(Extents3d box)
        {
            Point3d a = box.MinPoint, b = box.MaxPoint;
            yield return a;
            yield return new Point3d(b.X, a.Y, a.Z);
            yield return new Point3d(a.X, b.Y, a.Z);
            yield return b;
        }

        public override void TransformBy(Matrix3d transform)
        {
            Matrix3d next = transform * BlockTransform;
            Vector3d x = Vector3d.XAxis.TransformBy(next), y = Vector3d.YAxis.TransformBy(next);
            // The factors are axis lengths, so a mirroring transform leaves them positive here,
            // where AutoCAD records a mirror as a negative scale.
            ScaleFactors = new Scale3d(x.Length, y.Length, ScaleFactors.Z);
            BlockTransform = next;
            foreach (AttributeReference a in _attributes.References)
                a.TransformBy(transform);
        }

        /// <summary>Copies of the definition's entities placed where this reference draws them.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            if (Definition == null) return;
            Matrix3d transform = BlockTransform;
            foreach (Entity e in Definition.Entities)
            {
                Entity copy = e.GetTransformedCopy(transform);
                // Parts on layer 0 move to this reference's layer, whereas AutoCAD's Explode
                // leaves them on layer 0.
                if (copy.Layer == "0") copy.Layer = Layer;
                entitySet.Add(copy);
            }
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints) { stretchPoints.Add(Position); }

        public override object Clone()
        {
            BlockReference copy = (BlockReference)base.Clone();
            copy._attributes = new AttributeCollection(copy);
            foreach (AttributeReference a in _attributes.References)
                copy._attributes.AppendAttribute((AttributeReference)a.Clone());
            return copy;
        }

        internal override void OnAppended()
        {
            foreach (AttributeReference a in _attributes.References)
                Database.AddObject(a, ObjectId);
        }

        /// <summary>A block copied from another drawing brings its definition along, by name.</summary>
        internal override void CopyReferencesInto(Database target)
        {
            BlockTableRecord source = Definition;
            if (source == null || source.Database == target) return;
            BlockTable bt = (BlockTable)target.BlockTableId.Target;
            if (!bt.Has(source.Name))
            {
                BlockTableRecord def = new BlockTableRecord { Name = source.Name, Origin = source.Origin };
                bt.Add(def);
                foreach (Entity e in source.Entities)
                {
                    Entity copy = (Entity)e.Clone();
                    copy.CopyReferencesInto(target);
                    def.AppendEntity(copy);
                }
            }
            BlockTableRecord = bt[source.Name];
        }
    }

    /// <summary>The attributes of one block reference.</summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference _owner;
        private readonly List<AttributeReference> _references = new List<AttributeReference>();

        internal AttributeCollection(BlockReference owner) { _owner = owner; }

        internal IEnumerable<AttributeReference> References { get { return _references.Where(a => !a.IsErased); } }

        public int Count { get { return References.Count(); } }

        public ObjectId this[int index] { get { return References.ElementAt(index).ObjectId; } }

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            _references.Add(attribute);
            if (_owner.Database != null)
                _owner.Database.AddObject(attribute, _owner.ObjectId);
            return attribute.ObjectId;
        }

        public IEnumerator GetEnumerator() { return References.Select(a => a.ObjectId).ToList().GetEnumerator(); }
    }
}
