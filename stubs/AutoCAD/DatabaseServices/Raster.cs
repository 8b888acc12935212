// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) { return ((BlockTable)db.BlockTableId.Target)[BlockTableRecord.ModelSpace]; }
    }

    /// <summary>A picture file the drawing refers to, kept in the image dictionary.</summary>
    public class RasterImageDef : DBObject
    {
        private const string Dictionary = "ACAD_IMAGE_DICT";

        public string SourceFileName { get; set; }
        public Vector2d Size { get; private set; }

        public static ObjectId GetImageDictionary(Database db)
        {
            return ((DBDictionary)db.NamedObjectsDictionaryId.Target).GetAt(Dictionary);
        }

        public static ObjectId CreateImageDictionary(Database db)
        {
            return ((DBDictionary)db.NamedObjectsDictionaryId.Target).SetAt(Dictionary, new DBDictionary());
        }

        /// <summary>The file's name without folder and extension, numbered when the dictionary has it.</summary>
        public static string SuggestName(DBDictionary dictionary, string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string candidate = name;
            for (int i = 1; dictionary.Contains(candidate); i++)
                candidate = name + i;
            return candidate;
        }

        /// <summary>Reads the picture's size in pixels.</summary>
        public void Load()
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(SourceFileName))
                Size = new Vector2d(image.Width, image.Height);
        }
    }

    /// <summary>A picture placed in the drawing by its orientation: origin, width and height vectors.</summary>
    public class RasterImage : Entity
    {
        public ObjectId ImageDefId { get; set; }
        public CoordinateSystem3d Orientation { get; set; } = new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

        public static void EnableReactors(bool enable) { }
        public void AssociateRasterDef(RasterImageDef imageDef) { ImageDefId = imageDef.ObjectId; }

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            CoordinateSystem3d o = Orientation;
            yield return o.Origin;
            yield return o.Origin + o.Xaxis;
            yield return o.Origin + o.Yaxis;
            yield return o.Origin + o.Xaxis + o.Yaxis;
        }

        public override void TransformBy(Matrix3d transform)
        {
            CoordinateSystem3d o = Orientation;
            Orientation = new CoordinateSystem3d(o.Origin.TransformBy(transform), o.Xaxis.TransformBy(transform), o.Yaxis.TransformBy(transform));
        }
    }
}
