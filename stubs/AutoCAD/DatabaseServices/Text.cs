// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    /// <summary>
    /// Single-line text. Without fonts, a character is taken as wide as the height times the width
    /// factor, a narrow (ASCII) one as 0.6 of that.
    /// </summary>
    public class DBText : Entity
    {
        private Point3d _position;

        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double WidthFactor { get; set; } = 1;
        public double Rotation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId TextStyleId { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public bool IsMirroredInX { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public bool IsDefaultAlignment { get { return HorizontalMode == TextHorizontalMode.TextLeft && VerticalMode == TextVerticalMode.TextBase; } }

        /// <summary>The start of the baseline; for aligned text it follows from the alignment point.</summary>
        public Point3d Position
        {
            get
            {
                if (IsDefaultAlignment) return _position;
                // TextAlign, TextFit and TextMid all take half the width here, while AutoCAD's
                // aligned and fit text run from Position to AlignmentPoint.
                double shift = HorizontalMode == TextHorizontalMode.TextRight ? Width
                    : HorizontalMode == TextHorizontalMode.TextLeft ? 0 : Width / 2;
                double rise = VerticalMode == TextVerticalMode.TextTop ? Height
                    : VerticalMode == TextVerticalMode.TextVerticalMid ? Height / 2 : 0;
                return AlignmentPoint - Along(shift) - Up(rise);
            }
            set { _position = value; }
        }

        public double Width
        {
            get { return (TextString ?? "").Sum(c => c < 128 ? 0.6 : 1.0) * Height * WidthFactor; }
        }

        private Vector3d Along(double length) { return new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0) * length; }
        private Vector3d Up(double length) { return new Vector3d(-Math.Sin(Rotation), Math.Cos(Rotation), 0) * length; }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            Point3d p = Position;
            yield return p;
            yield return p + Along(Width);
            yield return p + Up(Height);
            yield return p + Along(Width) + Up(Height);
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d x = Along(1).TransformBy(transform);
            Vector3d y = Up(1).TransformBy(transform);
            if (IsDefaultAlignment) _position = _position.TransformBy(transform);
            AlignmentPoint = AlignmentPoint.TransformBy(transform);
            Rotation = Math.Atan2(x.Y, x.X);
            Height *= y.Length;
            if (x.Length > 0 && y.Length > 0) WidthFactor *= x.Length / y.Length;
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(IsDefaultAlignment ? Position : AlignmentPoint);
        }
    }

    /// <summary>The attribute of a block reference: a text with a tag.</summary>
    public class AttributeReference : DBText
    {
        public AttributeReference() { }

        public AttributeReference(Point3d position, string text, string tag, ObjectId style)
        {
            Position = position; TextString = text; Tag = tag; TextStyleId = style;
        }

        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }

        /// <summary>Takes the definition's text, tag and look, placed by the reference's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            Tag = definition.Tag;
            TextString = definition.TextString;
            Invisible = definition.Invisible;
            Layer = definition.Layer;
            Color = definition.Color;
            Height = definition.Height;
            WidthFactor = definition.WidthFactor;
            Rotation = definition.Rotation;
            HorizontalMode = definition.HorizontalMode;
            VerticalMode = definition.VerticalMode;
            Position = definition.Position;
            AlignmentPoint = definition.AlignmentPoint;
            TextStyleId = definition.TextStyleId;
            TransformBy(blockTransform);
        }
    }

    /// <summary>An attribute of a block definition, which each reference fills.</summary>
    public class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }

        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position; TextString = text; Tag = tag; Prompt = prompt; TextStyleId = style;
        }

        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
    }
}
