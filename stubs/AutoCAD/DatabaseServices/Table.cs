// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum CellAlignment { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    /// <summary>A table of text cells whose top left corner is at its position.</summary>
    public class Table : Entity
    {
        private Dictionary<string, string> _texts = new Dictionary<string, string>();
        private Dictionary<string, double> _heights = new Dictionary<string, double>();
        private Dictionary<string, CellAlignment> _alignments = new Dictionary<string, CellAlignment>();

        public ObjectId TableStyle { get; set; }
        public int NumRows { get; set; }
        public int NumColumns { get; set; }
        public double RowHeight { get; private set; } = 1;
        public double ColumnWidth { get; private set; } = 1;
        public Point3d Position { get; set; }

        public void SetRowHeight(double height) { RowHeight = height; }
        public void SetColumnWidth(double width) { ColumnWidth = width; }
        public void SetTextHeight(int row, int column, double height) { _heights[row + "," + column] = height; }
        public void SetTextString(int row, int column, string text) { _texts[row + "," + column] = text; }
        public void SetAlignment(int row, int column, CellAlignment alignment) { _alignments[row + "," + column] = alignment; }
        /// <summary>
        /// Does nothing in this stub, where AutoCAD lays out the cells; the extent here always
        /// spans NumColumns times ColumnWidth by NumRows times RowHeight.
        /// </summary>
        public void GenerateLayout() { }

        public string TextString(int row, int column)
        {
            string text;
            return _texts.TryGetValue(row + "," + column, out text) ? text : "";
        }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            yield return Position;
            yield return Position + new Vector3d(NumColumns * ColumnWidth, -NumRows * RowHeight, 0);
        }

        /// <summary>
        /// Only moves the position and drops any rotation or scale in the transform, which AutoCAD
        /// applies to the table.
        /// </summary>
        public override void TransformBy(Matrix3d transform) { Position = Position.TransformBy(transform); }

        public override object Clone()
        {
            Table copy = (Table)base.Clone();
            copy._texts = new Dictionary<string, string>(_texts);
            copy._heights = new Dictionary<string, double>(_heights);
            copy._alignments = new Dictionary<string, CellAlignment>(_alignments);
            return copy;
        }
    }

    public enum HatchStyle { Normal = 0, Outer = 1, Ignore = 2 }
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    [Flags]
    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }

    /// <summary>A filled area bounded by loops of curves; its extent is the extent of its loops.</summary>
    public class Hatch : Entity
    {
        private List<ObjectId> _boundary = new List<ObjectId>();

        public double Elevation { get; set; }
        public HatchStyle HatchStyle { get; set; }
        public double PatternAngle { get; set; }
        public string PatternName { get; private set; } = "";
        public HatchPatternType PatternType { get; private set; }
        public int NumberOfLoops { get; private set; }

        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            PatternType = patternType;
            PatternName = patternName;
        }

        /// <summary>
        /// The loop type is ignored in this stub.
        /// </summary>
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            _boundary.AddRange(dbObjIds);
            NumberOfLoops++;
        }

        /// <summary>
        /// Computes nothing here, unlike AutoCAD, which generates the pattern's lines.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines) { }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            foreach (ObjectId id in _boundary.Where(i => !i.IsNull && !i.IsErased))
            {
                Extents3d box = ((Entity)id.Target).GeometricExtents;
                yield return box.MinPoint;
                yield return box.MaxPoint;
            }
        }

        public override object Clone()
        {
            Hatch copy = (Hatch)base.Clone();
            copy._boundary = new List<ObjectId>(_boundary);
            return copy;
        }
    }
}
