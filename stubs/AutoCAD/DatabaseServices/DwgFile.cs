// Stand-in for the CAD program's API: the stand-in's own drawing file format, plain JSON, which
// Database.ReadDwgFile reads and Database.SaveAs writes whatever the file name ends in. Not DWG.
//   { "insbase": [x,y,z], "layers": [{"name":"0","color":7}],
//     "blocks": [ { "name":"*Model_Space", "origin":[0,0,0], "entities":[ {...}, ... ] }, ... ] }
// An entity: { "type":"Line|Circle|Arc|Polyline|Text|AttributeDefinition|Point|Insert|Table",
//   "handle":"1F", "layer":"0", "color":256, "xdata":[[1001,"APP"],[1000,"value"]], ... } with
//   Line start/end; Circle center/radius; Arc center/radius/startAngle/endAngle;
//   Polyline points [[x,y,bulge]...]/closed; Text and AttributeDefinition position/text/height/
//   widthFactor/rotation/hmode/vmode/alignment (+ tag/prompt/constant/invisible); Point position;
//   Insert block/position/rotation/scale/attributes {"TAG":"value"}; Table position/rows/
//   columns/rowHeight/columnWidth/cells [["a","b"],...].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class DwgFile
    {
        public static void Read(Database db, string fileName)
        {
            if (!File.Exists(fileName))
                throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "cannot open " + fileName);
            JObject root;
            try { root = JObject.Parse(File.ReadAllText(fileName)); }
            catch (JsonException e) { throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, fileName + ": " + e.Message); }
            db.Filename = Path.GetFullPath(fileName);
            db.BuildDefaults();
            db.Insbase = Point(root["insbase"]);
            LayerTable layers = (LayerTable)db.LayerTableId.Target;
            foreach (JObject layer in (root["layers"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string name = (string)layer["name"];
                // Layer 0 already exists from BuildDefaults, so a color given for it in the file
                // is skipped and it keeps the default one.
                if (layers.Has(name)) continue;
                layers.Add(new LayerTableRecord { Name = name, Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)((int?)layer["color"] ?? 7)) });
            }
            BlockTable bt = (BlockTable)db.BlockTableId.Target;
            List<JObject> blocks = (root["blocks"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            // the file's handles stay theirs: what is made while reading (attributes) takes handles above them
            foreach (JObject e in blocks.SelectMany(b => (b["entities"] as JArray ?? new JArray()).OfType<JObject>()).Where(e => e["handle"] != null))
                db.ReserveHandle(Convert.ToInt64((string)e["handle"], 16));
            // definitions first, so that inserts find them by name
            foreach (JObject block in blocks)
            {
                string name = (string)block["name"];
                if (!bt.Has(name))
                    bt.Add(new BlockTableRecord { Name = name, Origin = Point(block["origin"]) });
                else
                    ((BlockTableRecord)bt[name].Target).Origin = Point(block["origin"]);
            }
            foreach (JObject block in blocks.OrderBy(b => (string)b["name"] == BlockTableRecord.ModelSpace ? 1 : 0))
            {
                BlockTableRecord btr = (BlockTableRecord)bt[(string)block["name"]].Target;
                foreach (JObject e in (block["entities"] as JArray ?? new JArray()).OfType<JObject>())
                    btr.AppendEntity(ReadEntity(db, e));
            }
        }

        private static Entity ReadEntity(Database db, JObject o)
        {
            string type = (string)o["type"];
            Entity e;
            switch (type)
            {
                case "Line": e = new Line(Point(o["start"]), Point(o["end"])); break;
                case "Circle": e = new Circle(Point(o["center"]), Vector3d.ZAxis, (double)o["radius"]); break;
                case "Arc": e = new Arc(Point(o["center"]), (double)o["radius"], (double)o["startAngle"], (double)o["endAngle"]); break;
                case "Point": e = new DBPoint(Point(o["position"])); break;
                case "Polyline":
                    Polyline pl = new Polyline();
                    foreach (JArray p in (o["points"] as JArray ?? new JArray()).OfType<JArray>())
                        pl.AddVertexAt(pl.NumberOfVertices, new Point2d((double)p[0], (double)p[1]), p.Count > 2 ? (double)p[2] : 0, 0, 0);
                    pl.Closed = (bool?)o["closed"] ?? false;
                    e = pl;
                    break;
                case "Text":
                case "AttributeDefinition":
                    DBText t = type == "Text" ? new DBText() : new AttributeDefinition
                    {
                        Tag = (string)o["tag"] ?? "",
                        Prompt = (string)o["prompt"] ?? "",
                        Constant = (bool?)o["constant"] ?? false,
                        Invisible = (bool?)o["invisible"] ?? false
                    };
                    ReadText(t, o);
                    e = t;
                    break;
                case "Insert":
                    BlockTable bt = (BlockTable)db.BlockTableId.Target;
                    string name = (string)o["block"];
                    if (!bt.Has(name))
                        throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, "no block definition " + name);
                    BlockReference br = new BlockReference(Point(o["position"]), bt[name]);
                    br.Rotation = (double?)o["rotation"] ?? 0;
                    double scale = (double?)o["scale"] ?? 1;
                    br.ScaleFactors = new Scale3d(scale);
                    JObject values = o["attributes"] as JObject ?? new JObject();
                    BlockTableRecord def = (BlockTableRecord)bt[name].Target;
                    foreach (AttributeDefinition ad in def.Entities.OfType<AttributeDefinition>().Where(a => !a.Constant))
                    {
                        AttributeReference ar = new AttributeReference();
                        ar.SetAttributeFromBlock(ad, br.BlockTransform);
                        if (values[ad.Tag] != null) ar.TextString = (string)values[ad.Tag];
                        br.AttributeCollection.AppendAttribute(ar);
                    }
                    foreach (JProperty extra in values.Properties().Where(p => !def.Entities.OfType<AttributeDefinition>().Any(a => a.Tag == p.Name)))
                        br.AttributeCollection.AppendAttribute(new AttributeReference(br.Position, (string)extra.Value, extra.Name, ObjectId.Null) { Invisible = true });
                    e = br;
                    break;
                case "Table":
                    Table table = new Table { Position = Point(o["position"]), NumRows = (int?)o["rows"] ?? 0, NumColumns = (int?)o["columns"] ?? 0 };
                    table.SetRowHeight((double?)o["rowHeight"] ?? 1);
                    table.SetColumnWidth((double?)o["columnWidth"] ?? 1);
                    JArray rows = o["cells"] as JArray ?? new JArray();
                    for (int r = 0; r < rows.Count; r++)
                        for (int c = 0; c < ((JArray)rows[r]).Count; c++)
                            table.SetTextString(r, c, (string)rows[r][c]);
                    e = table;
                    break;
                default:
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "unknown entity type " + type);
            }
            string handle = (string)o["handle"];
            if (handle != null)
                e.Handle = new Handle(Convert.ToInt64(handle, 16));
            e.Layer = (string)o["layer"] ?? "0";
            if (o["color"] != null) e.ColorIndex = (int)o["color"];
            JArray xdata = o["xdata"] as JArray;
            if (xdata != null)
                e.XData = new ResultBuffer(xdata.OfType<JArray>().Select(x => new TypedValue((int)x[0], ((JValue)x[1]).Value)).ToArray());
            return e;
        }

        private static void ReadText(DBText t, JObject o)
        {
            t.Position = Point(o["position"]);
            t.TextString = (string)o["text"] ?? "";
            t.Height = (double?)o["height"] ?? 2.5;
            t.WidthFactor = (double?)o["widthFactor"] ?? 1;
            t.Rotation = (double?)o["rotation"] ?? 0;
            t.HorizontalMode = (TextHorizontalMode)((int?)o["hmode"] ?? 0);
            t.VerticalMode = (TextVerticalMode)((int?)o["vmode"] ?? 0);
            t.AlignmentPoint = o["alignment"] != null ? Point(o["alignment"]) : t.Position;
        }

        private static Point3d Point(JToken token)
        {
            JArray a = token as JArray;
            if (a == null) return new Point3d();
            return new Point3d((double)a[0], (double)a[1], a.Count > 2 ? (double)a[2] : 0);
        }

        private static JArray Array(Point3d p) { return new JArray(p.X, p.Y, p.Z); }

        public static void Write(Database db, string fileName)
        {
            JObject root = new JObject { ["insbase"] = Array(db.Insbase) };
            root["layers"] = new JArray(((LayerTable)db.LayerTableId.Target).Records.Cast<LayerTableRecord>()
                .Select(l => new JObject { ["name"] = l.Name, ["color"] = (int)l.Color.ColorIndex }));
            root["blocks"] = new JArray(((BlockTable)db.BlockTableId.Target).Records.Cast<BlockTableRecord>()
                .Where(b => b.Name != BlockTableRecord.PaperSpace)
                .Select(b => new JObject
                {
                    ["name"] = b.Name,
                    ["origin"] = Array(b.Origin),
                    ["entities"] = new JArray(b.Entities.Select(WriteEntity).Where(x => x != null))
                }));
            File.WriteAllText(fileName, root.ToString(Formatting.Indented));
        }

        private static JObject WriteEntity(Entity e)
        {
            JObject o = new JObject();
            if (e is Line) { Line l = (Line)e; o["type"] = "Line"; o["start"] = Array(l.StartPoint); o["end"] = Array(l.EndPoint); }
            else if (e is Circle) { Circle c = (Circle)e; o["type"] = "Circle"; o["center"] = Array(c.Center); o["radius"] = c.Radius; }
            else if (e is Arc) { Arc a = (Arc)e; o["type"] = "Arc"; o["center"] = Array(a.Center); o["radius"] = a.Radius; o["startAngle"] = a.StartAngle; o["endAngle"] = a.EndAngle; }
            else if (e is DBPoint) { o["type"] = "Point"; o["position"] = Array(((DBPoint)e).Position); }
            else if (e is Polyline)
            {
                Polyline p = (Polyline)e;
                o["type"] = "Polyline";
                o["points"] = new JArray(Enumerable.Range(0, p.NumberOfVertices).Select(i => new JArray(p.GetPoint2dAt(i).X, p.GetPoint2dAt(i).Y, p.GetBulgeAt(i))));
                o["closed"] = p.Closed;
            }
            else if (e is DBText)
            {
                DBText t = (DBText)e;
                o["type"] = e is AttributeDefinition ? "AttributeDefinition" : "Text";
                o["position"] = Array(t.Position); o["text"] = t.TextString; o["height"] = t.Height; o["widthFactor"] = t.WidthFactor;
                o["rotation"] = t.Rotation; o["hmode"] = (int)t.HorizontalMode; o["vmode"] = (int)t.VerticalMode; o["alignment"] = Array(t.AlignmentPoint);
                AttributeDefinition ad = e as AttributeDefinition;
                if (ad != null) { o["tag"] = ad.Tag; o["prompt"] = ad.Prompt; o["constant"] = ad.Constant; o["invisible"] = ad.Invisible; }
            }
            else if (e is BlockReference)
            {
                BlockReference br = (BlockReference)e;
                // Only the X scale factor is saved, and ReadEntity turns it back into a uniform
                // scale. A reference scaled differently along Y or Z therefore comes back uniform.
                o["type"] = "Insert"; o["block"] = br.Name; o["position"] = Array(br.Position); o["rotation"] = br.Rotation; o["scale"] = br.ScaleFactors.X;
                JObject values = new JObject();
                foreach (ObjectId id in br.AttributeCollection)
                {
                    AttributeReference ar = (AttributeReference)id.Target;
                    values[ar.Tag] = ar.TextString;
                }
                o["attributes"] = values;
            }
            else if (e is Table)
            {
                Table t = (Table)e;
                o["type"] = "Table"; o["position"] = Array(t.Position); o["rows"] = t.NumRows; o["columns"] = t.NumColumns;
                o["rowHeight"] = t.RowHeight; o["columnWidth"] = t.ColumnWidth;
                o["cells"] = new JArray(Enumerable.Range(0, t.NumRows).Select(r => new JArray(Enumerable.Range(0, t.NumColumns).Select(c => t.TextString(r, c)))));
            }
            else return null;
            o["handle"] = e.Handle.ToString();
            o["layer"] = e.Layer;
            o["color"] = e.ColorIndex;
            if (e.XData != null)
                o["xdata"] = new JArray(e.XData.AsArray().Select(v => new JArray(v.TypeCode, v.Value)));
            return o;
        }
    }
}
