// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A curve along a parameter from StartParam to EndParam.</summary>
    public abstract class Curve : Entity
    {
        public abstract double StartParam { get; }
        public abstract double EndParam { get; }
        public abstract Point3d GetPointAtParameter(double value);
        public abstract double GetDistanceAtParameter(double value);
        public abstract double GetParameterAtDistance(double dist);
        public virtual bool Closed { get { return false; } set { } }

        public Point3d StartPoint { get { return GetPointAtParameter(StartParam); } }
        public Point3d EndPoint { get { return GetPointAtParameter(EndParam); } }
        public Point3d GetPointAtDist(double value) { return GetPointAtParameter(GetParameterAtDistance(value)); }

        /// <summary>Points along the curve close enough to bound it.</summary>
        protected override IEnumerable<Point3d> ExtentPoints()
        {
            // Extents come from 65 points sampled evenly over the parameter range (64 steps). For
            // a circle or arc, they can fall a little inside the exact extents that AutoCAD
            // reports.
            const int steps = 64;
            for (int i = 0; i <= steps; i++)
                yield return GetPointAtParameter(StartParam + (EndParam - StartParam) * i / steps);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(StartPoint);
            stretchPoints.Add(EndPoint);
        }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { LineStart = pointer1; LineEnd = pointer2; }

        private Point3d LineStart;
        private Point3d LineEnd;

        public new Point3d StartPoint { get { return LineStart; } set { LineStart = value; } }
        public new Point3d EndPoint { get { return LineEnd; } set { LineEnd = value; } }
        public double Length { get { return LineStart.DistanceTo(LineEnd); } }
        public double Angle { get { return Math.Atan2(LineEnd.Y - LineStart.Y, LineEnd.X - LineStart.X); } }

        public override double StartParam { get { return 0; } }
        public override double EndParam { get { return Length; } }
        public override Point3d GetPointAtParameter(double value)
        {
            return Length == 0 ? LineStart : LineStart + (LineEnd - LineStart) * (value / Length);
        }
        public override double GetDistanceAtParameter(double value) { return value; }
        public override double GetParameterAtDistance(double dist) { return dist; }

        public override void TransformBy(Matrix3d transform)
        {
            LineStart = LineStart.TransformBy(transform);
            LineEnd = LineEnd.TransformBy(transform);
        }
    }

    public class Circle : Curve
    {
        public Circle() { }
        /// <summary>
        /// The normal argument is dropped, and the circle always lies parallel to the XY plane at
        /// Center.Z. AutoCAD keeps the normal it is given.
        /// </summary>
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Radius = radius; }

        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public override bool Closed { get { return true; } set { } }

        public override double StartParam { get { return 0; } }
        public override double EndParam { get { return Math.PI * 2; } }
        public override Point3d GetPointAtParameter(double value)
        {
            return new Point3d(Center.X + Radius * Math.Cos(value), Center.Y + Radius * Math.Sin(value), Center.Z);
        }
        public override double GetDistanceAtParameter(double value) { return Radius * value; }
        public override double GetParameterAtDistance(double dist) { return dist / Radius; }

        public override void TransformBy(Matrix3d transform)
        {
            // Only the transformed X axis sets the new radius. So a non-uniform scale, which
            // AutoCAD refuses for a circle, goes through here: scaling X by 2 and Y by 3 simply
            // doubles the radius.
            Radius *= new Vector3d(1, 0, 0).TransformBy(transform).Length;
            Center = Center.TransformBy(transform);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints) { stretchPoints.Add(Center); }
    }

    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }

        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }

        /// <summary>Counter-clockwise from the start angle to the end angle.</summary>
        private double Sweep
        {
            get
            {
                double sweep = (EndAngle - StartAngle) % (Math.PI * 2);
                return sweep <= 0 ? sweep + Math.PI * 2 : sweep;
            }
        }

        public override double StartParam { get { return StartAngle; } }
        public override double EndParam { get { return StartAngle + Sweep; } }
        public override Point3d GetPointAtParameter(double value)
        {
            return new Point3d(Center.X + Radius * Math.Cos(value), Center.Y + Radius * Math.Sin(value), Center.Z);
        }
        public override double GetDistanceAtParameter(double value) { return Radius * (value - StartAngle); }
        public override double GetParameterAtDistance(double dist) { return StartAngle + dist / Radius; }

        public override void TransformBy(Matrix3d transform)
        {
            Point3d start = StartPoint.TransformBy(transform);
            Point3d end = EndPoint.TransformBy(transform);
            Point3d center = Center.TransformBy(transform);
            bool mirrored = Vector3d.XAxis.TransformBy(transform).CrossProduct(Vector3d.YAxis.TransformBy(transform)).Z < 0;
            if (mirrored) { Point3d t = start; start = end; end = t; }
            Center = center;
            Radius = center.DistanceTo(start);
            // Atan2 gives angles in -π..π, so after a transform StartAngle and EndAngle can be
            // negative. AutoCAD reports arc angles in 0..2π.
            StartAngle = Math.Atan2(start.Y - center.Y, start.X - center.X);
            EndAngle = Math.Atan2(end.Y - center.Y, end.X - center.X);
        }
    }

    /// <summary>A lightweight polyline: 2d vertices with bulges between them.</summary>
    public class Polyline : Curve
    {
        private List<Point2d> _points = new List<Point2d>();
        private List<double> _bulges = new List<double>();
        private bool _closed;

        public override bool Closed { get { return _closed; } set { _closed = value; } }
        public double Elevation { get; set; }
        public int NumberOfVertices { get { return _points.Count; } }

        /// <summary>
        /// The start and end widths are ignored, unlike AutoCAD, which keeps a start and end width
        /// for each vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            _points.Insert(index, pt);
            _bulges.Insert(index, bulge);
        }

        public Point2d GetPoint2dAt(int index) { return _points[index]; }
        public Point3d GetPoint3dAt(int index) { return new Point3d(_points[index].X, _points[index].Y, Elevation); }
        public double GetBulgeAt(int index) { return _bulges[index]; }

        private int Segments { get { return _points.Count < 2 ? 0 : _closed ? _points.Count : _points.Count - 1; } }

        public override double StartParam { get { return 0; } }
        public override double EndParam { get { return Segments; } }

        /// <summary>The point at fraction t of segment i, along its arc where the bulge is not zero.</summary>
        private Point2d SegmentPoint(int i, double t)
        {
            Point2d a = _points[i], b = _points[(i + 1) % _points.Count];
            double bulge = _bulges[i];
            if (bulge == 0) return a + (b - a) * t;
            double sweep = 4 * Math.Atan(bulge);
            double chord = a.GetDistanceTo(b);
            double radius = chord / (2 * Math.Sin(Math.Abs(sweep) / 2));
            Vector2d ab = (b - a) * (1 / chord);
            Vector2d left = new Vector2d(-ab.Y, ab.X);
            double toCenter = radius * Math.Cos(Math.Abs(sweep) / 2) * (bulge > 0 ? 1 : -1);
            Point2d center = a + (b - a) * 0.5 + left * toCenter;
            double start = Math.Atan2(a.Y - center.Y, a.X - center.X) + sweep * t;
            return new Point2d(center.X + radius * Math.Cos(start), center.Y + radius * Math.Sin(start));
        }

        private double SegmentLength(int i)
        {
            Point2d a = _points[i], b = _points[(i + 1) % _points.Count];
            double chord = a.GetDistanceTo(b);
            double bulge = _bulges[i];
            if (bulge == 0 || chord == 0) return chord;
            double sweep = Math.Abs(4 * Math.Atan(bulge));
            return chord / (2 * Math.Sin(sweep / 2)) * sweep;
        }

        public override Point3d GetPointAtParameter(double value)
        {
            if (_points.Count == 0) return new Point3d(0, 0, Elevation);
            int i = Math.Min((int)Math.Floor(value), Math.Max(Segments - 1, 0));
            Point2d p = Segments == 0 ? _points[0] : SegmentPoint(i, value - i);
            return new Point3d(p.X, p.Y, Elevation);
        }

        public override double GetDistanceAtParameter(double value)
        {
            int i = Math.Min((int)Math.Floor(value), Math.Max(Segments - 1, 0));
            double dist = 0;
            for (int k = 0; k < i; k++) dist += SegmentLength(k);
            return Segments == 0 ? 0 : dist + SegmentLength(i) * (value - i);
        }

        public override double GetParameterAtDistance(double dist)
        {
            for (int k = 0; k < Segments; k++)
            {
                double len = SegmentLength(k);
                if (dist <= len || k == Segments - 1) return k + (len == 0 ? 0 : dist / len);
                dist -= len;
            }
            return 0;
        }

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < _points.Count; i++)
            {
                // Only X and Y of each transformed point are kept, and Elevation is left as it
                // was. So a move along Z does not shift the polyline here, as it would in AutoCAD.
                Point3d p = new Point3d(_points[i].X, _points[i].Y, Elevation).TransformBy(transform);
                _points[i] = new Point2d(p.X, p.Y);
            }
            bool mirrored = Vector3d.XAxis.TransformBy(transform).CrossProduct(Vector3d.YAxis.TransformBy(transform)).Z < 0;
            if (mirrored)
                for (int i = 0; i < _bulges.Count; i++) _bulges[i] = -_bulges[i];
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            for (int i = 0; i < _points.Count; i++) stretchPoints.Add(GetPoint3dAt(i));
        }

        public override object Clone()
        {
            Polyline copy = (Polyline)base.Clone();
            copy._points = new List<Point2d>(_points);
            copy._bulges = new List<double>(_bulges);
            return copy;
        }
    }
}
