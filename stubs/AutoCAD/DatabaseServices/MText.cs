// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    /// <summary>
    /// Multi-line text whose top left corner is at its location; lines break at "\P" and new
    /// lines, sized as DBText sizes a line.
    /// </summary>
    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Rotation { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;

        public string Text { get { return Contents.Replace("\\P", "\n"); } }

        private string[] Lines { get { return Text.Split('\n'); } }

        /// <summary>The corners of the text's box: top left, top right, bottom left, bottom right.</summary>
        public Point3dCollection GetBoundingPoints()
        {
            double width = Math.Max(Width, Lines.Max(l => l.Sum(c => c < 128 ? 0.6 : 1.0)) * TextHeight);
            double height = Lines.Length * TextHeight * 1.667 - TextHeight * 0.667;
            Vector3d along = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0), down = new Vector3d(Math.Sin(Rotation), -Math.Cos(Rotation), 0);
            int col = ((int)Attachment - 1) % 3, row = ((int)Attachment - 1) / 3;
            Point3d topLeft = Location - along * (width * col / 2) - down * (height * row / 2);
            return new Point3dCollection(new[] { topLeft, topLeft + along * width, topLeft + down * height, topLeft + along * width + down * height });
        }

        protected override IEnumerable<Point3d> ExtentPoints() { return GetBoundingPoints().Cast<Point3d>(); }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            Location = Location.TransformBy(transform);
            Rotation = Math.Atan2(x.Y, x.X);
            TextHeight *= new Vector3d(-Math.Sin(Rotation), Math.Cos(Rotation), 0).TransformBy(transform).Length;
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints) { stretchPoints.Add(Location); }
    }

    /// <summary>A named set of entities kept in the group dictionary.</summary>
    public class Group : DBObject
    {
        private readonly List<ObjectId> _ids = new List<ObjectId>();
        public bool Selectable { get; set; } = true;
        public void Append(ObjectId id) { _ids.Add(id); }
    }
}
