/*
 * Finds the closed regions formed by a set of drawing entities and matches each text label to the
 * smallest region around it. Lines and other curves are flattened into two-point segments,
 * lengthened, merged where collinear pieces overlap, shifted slightly and rotated by a tiny angle,
 * then passed to a pathLib.Arrange component that computes the regions. Each label's anchor point,
 * rotated the same way, is located among those regions, and the smallest-area region containing it
 * is rotated back and stored as a Grid. The public getters build this state once, on first use,
 * guarded by the generated flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;



using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Exception = System.Exception;


namespace Fenbevia
{
    public class SubRegion
    {
        /// <summary>
        /// Taken from whichever document is active at construction; every transaction below runs
        /// against this database, so the object stays tied to that drawing.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document doc;
        Autodesk.AutoCAD.DatabaseServices.Database db;
        /// <summary>
        /// Supplies both the boundary geometry in _prepare_segments and the DBText labels in
        /// _hole_coord.
        /// </summary>
        List<ObjectId> subObjs { get; set; }
        List<Grid> grids;
        public string location { get; set; }
        /// <summary>
        /// Set by the getters after their first generateGrids call, so later calls reuse grids and
        /// arrange instead of appending a second set of grids.
        /// </summary>
        bool generated;
        /// <summary>
        /// Stays null until _prepare_arrange creates and fills it.
        /// </summary>
        pathLib.Arrange arrange;

        public SubRegion(List<ObjectId> objIds, string location)
        {
            this.doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            this.db = doc.Database;
            this.subObjs = objIds;
            this.location = location;
            this.grids = new List<Grid>();
            this.generated = false;
        }

        /// <summary>
        /// Turns one entity into a polyline of 2D points with Z dropped; any entity that is neither
        /// a Line nor a Curve yields an empty list. The transaction only reads and is never
        /// committed.
        /// </summary>
        List<Autodesk.AutoCAD.Geometry.Point2d> _curve_segment(ObjectId id)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> curve = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.Entity entity = trans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                if (entity is Autodesk.AutoCAD.DatabaseServices.Line)
                {
                    Autodesk.AutoCAD.DatabaseServices.Line line = entity as Autodesk.AutoCAD.DatabaseServices.Line;
                    Autodesk.AutoCAD.Geometry.Point3d start = line.StartPoint;
                    Autodesk.AutoCAD.Geometry.Point3d end = line.EndPoint;
                    curve.Add(new Autodesk.AutoCAD.Geometry.Point2d(start.X, start.Y));
                    curve.Add(new Autodesk.AutoCAD.Geometry.Point2d(end.X, end.Y));
                }
                else if (entity is Autodesk.AutoCAD.DatabaseServices.Curve)
                {
                    Autodesk.AutoCAD.DatabaseServices.Curve curve2 = entity as Autodesk.AutoCAD.DatabaseServices.Curve;
                    double startParam = curve2.StartParam;
                    double endParam = curve2.EndParam;

                    double start_dist = curve2.GetDistanceAtParameter(startParam);
                    double end_dist = curve2.GetDistanceAtParameter(endParam);

                    // Samples the curve every 1 drawing unit of arc length. A curve 3.5 long gives
                    // points at 0, 1, 2 and 3, and the endpoint added below makes five points.
                    for (double dist = start_dist; dist < end_dist; dist++)
                    {
                        Autodesk.AutoCAD.Geometry.Point3d point = curve2.GetPointAtDist(dist);
                        curve.Add(new Autodesk.AutoCAD.Geometry.Point2d(point.X, point.Y));
                    }
                    // The exact endpoint is added because the loop stops before end_dist.
                    Autodesk.AutoCAD.Geometry.Point3d point2 = curve2.GetPointAtParameter(endParam);
                    curve.Add(new Autodesk.AutoCAD.Geometry.Point2d(point2.X, point2.Y));
                    if (curve2.Closed)
                    {
                        // For a closed curve this repeats the start point; the zero-length segment
                        // it creates is dropped by the length filter in _prepare_segments.
                        curve.Add(curve[0]);
                    }
                }
            }
            return curve;
        }

        /// <summary>
        /// A point counts as on the segment when the distances to both ends add up to the segment
        /// length within 0.0001. For s1 (0,0), e1 (4,0): pt (2,0) gives 2+2=4 and passes; pt (2,1)
        /// gives about 4.47 and fails, as does any point beyond either end.
        /// </summary>
        bool _on_line(Autodesk.AutoCAD.Geometry.Point2d s1, Autodesk.AutoCAD.Geometry.Point2d e1, Autodesk.AutoCAD.Geometry.Point2d pt)
        {
            double sum_dist = s1.GetDistanceTo(pt) + pt.GetDistanceTo(e1);
            double dist = s1.GetDistanceTo(e1);
            if (dist - sum_dist > 0.0001 || sum_dist - dist > 0.0001)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether two segments overlap along one line and, if so, returns the two
        /// endpoints of their combined span; otherwise it returns an empty list. It never returns
        /// any other count.
        /// </summary>
        List<Autodesk.AutoCAD.Geometry.Point2d> _same_line(Autodesk.AutoCAD.Geometry.Point2d s1, Autodesk.AutoCAD.Geometry.Point2d e1
            , Autodesk.AutoCAD.Geometry.Point2d s2, Autodesk.AutoCAD.Geometry.Point2d e2)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> same_line = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            // Flag order is fixed: s2 on segment 1, e2 on segment 1, s1 on segment 2, e1 on
            // segment 2. The checks below index into it by that order.
            List<bool> pt_flags = new List<bool>();
            List<Autodesk.AutoCAD.Geometry.Point2d> on_line = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            List<Autodesk.AutoCAD.Geometry.Point2d> off_line = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            if (_on_line(s1, e1, s2))
            {
                on_line.Add(s2);
                pt_flags.Add(true);
            }
            else
            {
                pt_flags.Add(false);
                off_line.Add(s2);
            }

            if (_on_line(s1, e1, e2))
            {
                on_line.Add(e2);
                pt_flags.Add(true);
            }
            else
            {
                pt_flags.Add(false);
                off_line.Add(e2);
            }

            if (_on_line(s2, e2, s1))
            {
                on_line.Add(s1);
                pt_flags.Add(true);
            }
            else
            {
                pt_flags.Add(false);
                off_line.Add(s1);
            }

            if (_on_line(s2, e2, e1))
            {
                on_line.Add(e1);
                pt_flags.Add(true);
            }
            else
            {
                pt_flags.Add(false);
                off_line.Add(e1);
            }

            // With fewer than two endpoints lying on the other segment, the segments at most cross
            // or touch, and nothing is merged.
            if (on_line.Count < 2)
            {
                return same_line;
            }
            else
            {
                // Segment 2 lies inside segment 1, so segment 1 is the combined span.
                if (pt_flags[0] && pt_flags[1])
                {
                    same_line.Add(s1);
                    same_line.Add(e1);
                    return same_line;
                }

                if (pt_flags[2] && pt_flags[3])
                {
                    same_line.Add(s2);
                    same_line.Add(e2);
                    return same_line;
                }

                // The two on-line points are the same point, so the segments only share an
                // endpoint. Collinear segments such as (0,0)-(4,0) and (4,0)-(6,0) therefore stay
                // separate.
                if (on_line[0].GetDistanceTo(on_line[1]) < 0.0001)
                {
                    return same_line;
                }

                // Partial overlap: the two off-line endpoints are the outer ends. For (0,0)-(4,0)
                // and (2,0)-(6,0) this returns (6,0) and (0,0).
                if (off_line.Count == 2)
                {
                    return off_line;
                }

                return same_line;
            }
        }

        /// <summary>
        /// Adds a segment to a list of mutually non-overlapping segments, changing the list in
        /// place. If the new segment overlaps an existing one, both are replaced by their combined
        /// span.
        /// </summary>
        List<List<Autodesk.AutoCAD.Geometry.Point2d>> _insert_line(List<List<Autodesk.AutoCAD.Geometry.Point2d>> lines
            , Autodesk.AutoCAD.Geometry.Point2d start, Autodesk.AutoCAD.Geometry.Point2d end)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> s_line = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            // The predicate writes s_line on each test, so once Find stops, s_line holds the
            // result for the matching element.
            List<Autodesk.AutoCAD.Geometry.Point2d> same_line = lines.Find(p =>
            {
                s_line = this._same_line(p[0], p[1], start, end);
                return s_line.Count == 2;
            });
            if (same_line != null)
            {
                lines.Remove(same_line);
                // The merged span may now overlap other entries, so it is inserted again
                // recursively until no overlap remains.
                lines = _insert_line(lines, s_line[0], s_line[1]);
            }
            else
            {
                // No match means the last _same_line result was empty, or s_line is still the
                // initial empty list, so s_line ends up holding exactly start and end.
                s_line.Add(start);
                s_line.Add(end);
                lines.Add(s_line);
            }
            return lines;
        }

        /// <summary>
        /// Rotates a point or vector counterclockwise about the origin by angle radians.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point2d _rto_angle(Autodesk.AutoCAD.Geometry.Point2d point, double angle)
        {
            double sin_a = Math.Sin(angle);
            double cos_a = Math.Cos(angle);
            return new Autodesk.AutoCAD.Geometry.Point2d(point.X * cos_a - point.Y * sin_a, point.X* sin_a + point.Y * cos_a);
        }

        /// <summary>
        /// Shifts both endpoints by the same small vector. The direction vector is rotated by the
        /// fixed angle, divided by its length to give length 1, then divided by 10000, so the shift
        /// is 0.0001 long. The line must have nonzero length, which the filter in _prepare_segments
        /// ensures.
        /// </summary>
        List<Autodesk.AutoCAD.Geometry.Point2d> _small_move(List<Autodesk.AutoCAD.Geometry.Point2d> line)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> new_line = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            Autodesk.AutoCAD.Geometry.Vector2d vec = line[1] - line[0];
            double length = vec.Length;
            Autodesk.AutoCAD.Geometry.Point2d small = new Autodesk.AutoCAD.Geometry.Point2d(vec.X, vec.Y);
            small = _rto_angle(small, 1.470796326);
            small = small / length / 10000;
            new_line.Add(line[0] + small.GetAsVector());
            new_line.Add(line[1] + small.GetAsVector());
            return new_line;
        }

        /// <summary>
        /// Rotates about the origin by a tiny fixed angle. Segments, label points and query points
        /// all pass through this, so axis-parallel input is no longer exactly axis-parallel when it
        /// reaches the arrange component.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point2d _rto_eps(Autodesk.AutoCAD.Geometry.Point2d point)
        {
            double angle = 0.0001232;
            double sin_a = Math.Sin(angle);
            double cos_a = Math.Cos(angle);
            return new Autodesk.AutoCAD.Geometry.Point2d(point.X * cos_a - point.Y * sin_a, point.X* sin_a + point.Y * cos_a);
        }

        /// <summary>
        /// Inverse of _rto_eps, used to bring region perimeters back into drawing coordinates.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point2d _rto_eps_reverse(Autodesk.AutoCAD.Geometry.Point2d point)
        {
            double angle = -0.0001232;
            double sin_a = Math.Sin(angle);
            double cos_a = Math.Cos(angle);
            return new Autodesk.AutoCAD.Geometry.Point2d(point.X * cos_a - point.Y * sin_a, point.X* sin_a + point.Y * cos_a);
        }

        List<Autodesk.AutoCAD.Geometry.Point2d> _line_rto_eps(List<Autodesk.AutoCAD.Geometry.Point2d> line)
        {
            return new List<Autodesk.AutoCAD.Geometry.Point2d>() {_rto_eps(line[0]), _rto_eps(line[1]) };
        }

        List<Autodesk.AutoCAD.Geometry.Point2d> _line_rto_eps_reverse(List<Autodesk.AutoCAD.Geometry.Point2d> line)
        {
            return new List<Autodesk.AutoCAD.Geometry.Point2d>() { _rto_eps_reverse(line[0]), _rto_eps_reverse(line[1]) };
        }

        /// <summary>
        /// Orders the endpoints by ascending X. When both X values are equal, the second point
        /// comes first.
        /// </summary>
        List<Autodesk.AutoCAD.Geometry.Point2d> _start_small(List<Autodesk.AutoCAD.Geometry.Point2d> line)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> new_line = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            Autodesk.AutoCAD.Geometry.Point2d point = line[0];
            if (point.X < line[1].X)
            {
                new_line.Add(line[0]);
                new_line.Add(line[1]);
            }
            else
            {
                new_line.Add(line[1]);
                new_line.Add(line[0]);
            }
            return new_line;
        }

        /// <summary>
        /// Builds the segment list fed to the arrange component. All entities are split into
        /// two-point segments, very short ones are dropped, and the rest are lengthened, merged,
        /// shifted, rotated and ordered.
        /// </summary>
        List<List<Autodesk.AutoCAD.Geometry.Point2d>> _prepare_segments(List<ObjectId> ids)
        {
            List<List<Autodesk.AutoCAD.Geometry.Point2d>> segments = new List<List<Autodesk.AutoCAD.Geometry.Point2d>>();
            foreach (ObjectId id in ids)
            {
                List<Autodesk.AutoCAD.Geometry.Point2d> curve = _curve_segment(id);
                if (curve.Count <= 1)
                {
                    continue;
                }
                for (int index = 0; index < curve.Count - 1; index++)
                {
                    List<Autodesk.AutoCAD.Geometry.Point2d> segment = new List<Autodesk.AutoCAD.Geometry.Point2d>();
                    segment.Add(new Autodesk.AutoCAD.Geometry.Point2d(curve[index].X, curve[index].Y));
                    segment.Add(new Autodesk.AutoCAD.Geometry.Point2d(curve[index + 1].X, curve[index + 1].Y));
                    segments.Add(segment);
                }
            }
            // Removing segments shorter than 0.0001 keeps the later division by length and the
            // _same_line tests away from degenerate input.
            segments.RemoveAll(p => p[0].GetDistanceTo(p[1]) < 0.0001);

            // Changing p's elements inside the loop is allowed because only the inner two-point
            // list changes, not the outer collection.
            foreach (List<Autodesk.AutoCAD.Geometry.Point2d> p in segments)
            {
                Autodesk.AutoCAD.Geometry.Vector2d dir_vec = p[1] - p[0];
                double length = Math.Sqrt(dir_vec.X * dir_vec.X + dir_vec.Y * dir_vec.Y);
                // Each end is pushed out by 1.1 units along the segment. (0,0)-(10,0) becomes
                // (-1.1,0)-(11.1,0), so an end that stops short of another segment by less than
                // that along its own direction now reaches it.
                dir_vec = dir_vec / length * 1.1;
                p[0] = p[0] - dir_vec;
                p[1] = p[1] + dir_vec;
            }

            // Merging runs after the extension, so collinear pieces that now overlap collapse into
            // one segment.
            List<List<Autodesk.AutoCAD.Geometry.Point2d>> non_segments = new List<List<Autodesk.AutoCAD.Geometry.Point2d>>();
            foreach (List<Autodesk.AutoCAD.Geometry.Point2d> p in segments)
            {
                non_segments = _insert_line(non_segments, p[0], p[1]);
            }

            segments = non_segments.Select(p => _small_move(new List<Autodesk.AutoCAD.Geometry.Point2d>(){ p[0], p[1] })).ToList();
            segments = segments.Select(p => _line_rto_eps(p)).ToList();
            // The order matters: the shift uses the merged coordinates, and the rotation must
            // match the one applied to label and query points.
            segments = segments.Select(p => _start_small(p)).ToList();

            return segments;
        }

        /// <summary>
        /// Maps each DBText string in the selection to its anchor point in the rotated frame. Other
        /// entities are ignored, and when two texts have the same string only the first one is
        /// kept.
        /// </summary>
        Dictionary<string, Autodesk.AutoCAD.Geometry.Point2d> _hole_coord()
        {
            string content;
            Autodesk.AutoCAD.Geometry.Point2d point;
            Dictionary<string, Autodesk.AutoCAD.Geometry.Point2d> points = new Dictionary<string, Autodesk.AutoCAD.Geometry.Point2d>();
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in subObjs)
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity entity = trans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    if (entity is Autodesk.AutoCAD.DatabaseServices.DBText)
                    {
                        Autodesk.AutoCAD.DatabaseServices.DBText text = entity as Autodesk.AutoCAD.DatabaseServices.DBText;
                        content = text.TextString;
                        // Text with default alignment is anchored at Position; any other alignment
                        // uses AlignmentPoint.
                        if (text.IsDefaultAlignment)
                        {
                            Autodesk.AutoCAD.Geometry.Point3d position = text.Position;
                            point = new Autodesk.AutoCAD.Geometry.Point2d(position.X, position.Y);
                            point = _rto_eps(point);
                            if (!points.Keys.Contains(content))
                            {
                                points.Add(content, point);
                            }
                        }
                        else
                        {
                            Autodesk.AutoCAD.Geometry.Point3d position = text.AlignmentPoint;
                            point = new Autodesk.AutoCAD.Geometry.Point2d(position.X, position.Y);
                            point = _rto_eps(point);
                            if (!points.Keys.Contains(content))
                            {
                                points.Add(content, point);
                            }
                        }
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Converts a flat [x0, y0, x1, y1, ...] array into points. It empties the list passed in,
        /// and an odd trailing value is left unused.
        /// </summary>
        List<Autodesk.AutoCAD.Geometry.Point2d> _get_perimeter(List<double> pgon)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> perimeter = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            while (pgon.Count > 1)
            {
                Autodesk.AutoCAD.Geometry.Point2d point = new Autodesk.AutoCAD.Geometry.Point2d(pgon[0], pgon[1]);
                perimeter.Add(point);
                pgon.RemoveAt(0);
                pgon.RemoveAt(0);
            }
            return perimeter;
        }

        /// <summary>
        /// Shoelace sum without halving, so it returns twice the enclosed area. Callers only
        /// compare values, so the factor does not matter. Square (0,0),(1,0),(1,1),(0,1) gives
        /// 0+0+1+1 = 2. An empty perimeter makes perimeter[n - 1] throw.
        /// </summary>
        double _get_area(List<Autodesk.AutoCAD.Geometry.Point2d> perimeter)
        {
            int index, n;
            double area;

            n = perimeter.Count;
            area = perimeter[n - 1].X * perimeter[0].Y - perimeter[0].X * perimeter[n - 1].Y;
            for (index = 1; index < perimeter.Count; index++)
            {
                area += perimeter[index - 1].X * perimeter[index].Y - perimeter[index].X * perimeter[index - 1].Y;
            }

            if (area < 0)
            {
                area = 0 - area;
            }

            return area;
        }

        /// <summary>
        /// Builds the arrange component once; later calls do nothing while arrange is non-null.
        /// </summary>
        void _prepare_arrange()
        {
            if (this.arrange == null)
            {
                // Segments are prepared before the component is created, so geometry errors come
                // out before any component error.
                List<List<Autodesk.AutoCAD.Geometry.Point2d>> segments = _prepare_segments(this.subObjs);
                try
                {
                    arrange = new pathLib.Arrange();
                    if (arrange == null)
                    {
                        throw new Exception("初始化区域组件失败");
                    }
                }
                catch(Exception ec)
                {
                    doc.Editor.WriteMessage(ec.Message);
                    doc.Editor.WriteMessage("\nregsvr32 C:\\Sample_cad_tools\\path.dll\n");
                    doc.Editor.WriteMessage("\nregsvr32 C:\\Sample_cad_tools\\path64.dll\n");
                    // Creation failure writes the registration commands to the command line and
                    // ends the operation with a message explaining how to register the component.
                    throw new Exception("中线CAD控件缺失，请联系作者" + Environment.NewLine + "出现此问题的原因主要是cad启动时没有权限导致控件无法注册" + Environment.NewLine + "您可以通过如下方法解决：" 
                        + Environment.NewLine + "1 在电脑左下角的 开始 按钮里面找到“附件”然后在附件下面的"
                        + Environment.NewLine + "“命令提示符”功能上使用鼠标右键的“以管理员身份运行”"
                        + Environment.NewLine + "2 在弹出的命令提示窗口输入："
                        + Environment.NewLine + "regsvr32 C:\\Sample_cad_tools\\path.dll "
                        + Environment.NewLine + "或者"
                        + Environment.NewLine + "regsvr32 C:\\Sample_cad_tools\\path64.dll "
                        + Environment.NewLine + "3 回车后电脑会提示注册是否成功"
                        + Environment.NewLine + "4 regsvr32 C:\\Sample_cad_tools\\path.dll"
                        + Environment.NewLine + "5 regsvr32 C:\\Sample_cad_tools\\path64.dll"
                        + Environment.NewLine + "已经输出到了cad的命令行了，您可以复制到命令提示符窗口");
                }
                foreach (List<Autodesk.AutoCAD.Geometry.Point2d> segment in segments)
                {
                    arrange.add_segment(segment[0].X, segment[0].Y, segment[1].X, segment[1].Y);
                }
                // Must run after all segments are added, because region counts and lookups below
                // depend on it.
                arrange.caculate_region();
            }
        }

        /// <summary>
        /// Each call appends one Grid per label whose point falls inside at least one region. It
        /// does not set generated, so the getters still call it once more.
        /// </summary>
        public void generateGrids()
        {
            _prepare_arrange();
            int count = arrange.get_region_count();

            Dictionary<string, Autodesk.AutoCAD.Geometry.Point2d> holes = _hole_coord();
            foreach (string hole in holes.Keys)
            {
                Autodesk.AutoCAD.Geometry.Point2d point = holes[hole];
                // The result is cast to int[] below; it lists every region containing the label
                // point, including enclosing outer regions.
                object indexs = arrange.locate_region_indexs(point.X, point.Y);

                List<int> indexList = ((int[])indexs).ToList<int>();
                // 过滤区域
                double mini = double.MaxValue;
                object obj = null;
                // A label outside every region gets no Grid.
                if (indexList.Count == 0)
                {
                    continue;
                }
                // The smallest-area region wins, which for nested regions is the innermost one
                // around the label.
                foreach (int index in indexList )
                {
                    object perimeter = arrange.get_region(index);
                    List<Autodesk.AutoCAD.Geometry.Point2d> list_perimeter = _get_perimeter(((double[])perimeter).ToList<double>());
                    double area = _get_area(list_perimeter);
                    if (area < mini)
                    {
                        obj = perimeter;
                        mini = area;
                    }
                }
                List<Autodesk.AutoCAD.Geometry.Point2d> perimeter2 = _get_perimeter(((double[])obj).ToList<double>());
                // Region coordinates come back in the rotated frame, so they are rotated back
                // before storing.
                perimeter2 = perimeter2.Select(p => _rto_eps_reverse(p)).ToList<Autodesk.AutoCAD.Geometry.Point2d>();
                Grid grid = new Grid(hole, perimeter2);
                grids.Add(grid);
            }
        }

        /// <summary>
        /// Returns [x, y] of the centroid of the first Grid with this label, or an empty list when
        /// no Grid has it.
        /// </summary>
        public List<double> getHoleCoord(string hole)
        {
            List<double> coord = new List<double>();
            if (!generated)
            {
                generateGrids();
                generated = true;
            }
            foreach (Grid grid in grids)
            {
                if (grid.hole == hole)
                {
                    Autodesk.AutoCAD.Geometry.Point2d centriod = grid.getCentroid();
                    coord.Add(centriod.X);
                    coord.Add(centriod.Y);
                    return coord;
                }
            }
            return coord;
        }

        /// <summary>
        /// Returns the stored perimeter of the first Grid with this label, or an empty list when no
        /// Grid has it.
        /// </summary>
        public List<Autodesk.AutoCAD.Geometry.Point2d> getHolePerimeter(string hole)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> perimeter = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            if (!generated)
            {
                generateGrids();
                generated = true;
            }
            foreach (Grid grid in grids)
            {
                if (grid.hole == hole)
                {
                    List<Autodesk.AutoCAD.Geometry.Point2d> grid_perimeter = grid.getPerimeter();
                    return grid_perimeter;
                }
            }
            return perimeter;
        }

        /// <summary>
        /// Finds the region around any drawing point, using the same smallest-area rule as
        /// generateGrids but without storing a Grid. Generating first ensures arrange exists.
        /// </summary>
        public List<Autodesk.AutoCAD.Geometry.Point2d> getCoordPerimeter(Autodesk.AutoCAD.Geometry.Point2d coord)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> perimeter = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            if (!generated)
            {
                generateGrids();
                generated = true;
            }
            // The query must be rotated like the segments, or it would be tested in a different
            // frame from the regions.
            coord = _rto_eps(coord);
            object indexs = arrange.locate_region_indexs(coord.X, coord.Y);
            List<int> indexList = ((int[])indexs).ToList<int>();
            // 过滤区域
            double mini = double.MaxValue;
            object obj = null;
            // A point outside every region falls through and gets an empty list.
            if (indexList.Count != 0)
            {
                foreach (int index in indexList)
                {
                    object tperimeter = arrange.get_region(index);
                    List<Autodesk.AutoCAD.Geometry.Point2d> list_perimeter = _get_perimeter(((double[])tperimeter).ToList<double>());
                    double area = _get_area(list_perimeter);
                    if (area < mini)
                    {
                        obj = tperimeter;
                        mini = area;
                    }
                }
                List<Autodesk.AutoCAD.Geometry.Point2d> perimeter2 = _get_perimeter(((double[])obj).ToList<double>());
                perimeter2 = perimeter2.Select(p => _rto_eps_reverse(p)).ToList<Autodesk.AutoCAD.Geometry.Point2d>();
                return perimeter2;
            }
            return perimeter;
        }

    }
}
