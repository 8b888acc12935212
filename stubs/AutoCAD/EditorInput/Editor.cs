// Stand-in for the CAD program's API (Autodesk.AutoCAD.EditorInput): only what Wire calls.
// Prompts print their message and take their answer from the host's script, a line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class Editor
    {
        private readonly ApplicationServices.Document _document;
        internal Editor(ApplicationServices.Document document) { _document = document; }

        /// <summary>Gives the next answer of the script; null when the script has none left (a cancel).</summary>
        public static Func<string> NextAnswer = () => null;

        public void WriteMessage(string message) { Console.Write(message); }
        public void WriteMessage(string format, params object[] args) { Console.Write(args.Length == 0 ? format : string.Format(format, args)); }

        private string Ask(string message)
        {
            Console.Write(message);
            string answer = NextAnswer();
            Console.WriteLine(answer == null ? " *Cancel*" : " " + answer);
            return answer == null ? null : answer.Trim();
        }

        public PromptPointResult GetPoint(string message) { return GetPoint(new PromptPointOptions(message)); }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null) return new PromptPointResult(PromptStatus.Cancel, new Point3d());
            // Enter returns None even when AllowNone is false, while AutoCAD refuses Enter in that
            // case and asks again.
            if (answer.Length == 0) return new PromptPointResult(PromptStatus.None, new Point3d());
            double[] xyz;
            // Input that is not two or three numbers returns Error here, while AutoCAD reports an
            // invalid point and prompts again.
            return TryParsePoint(answer, out xyz)
                ? new PromptPointResult(PromptStatus.OK, new Point3d(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0))
                : new PromptPointResult(PromptStatus.Error, new Point3d());
        }

        private static bool TryParsePoint(string text, out double[] xyz)
        {
            string[] parts = text.Split(',');
            xyz = new double[parts.Length];
            if (parts.Length < 2 || parts.Length > 3) return false;
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i])) return false;
            return true;
        }

        public PromptResult GetString(string message) { return GetString(new PromptStringOptions(message)); }

        public PromptResult GetString(PromptStringOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null) return new PromptResult(PromptStatus.Cancel, null);
            if (answer.Length == 0 && !string.IsNullOrEmpty(options.DefaultValue)) answer = options.DefaultValue;
            return new PromptResult(PromptStatus.OK, answer);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            string answer = Ask(options.Message + " [" + string.Join("/", options.Keywords.Select(k => k.DisplayName)) + "]");
            if (answer == null) return new PromptResult(PromptStatus.Cancel, null);
            if (answer.Length == 0)
                return options.Keywords.Default == null
                    ? new PromptResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, "")
                    : new PromptResult(PromptStatus.OK, options.Keywords.Default);
            Keyword match = options.Keywords.FirstOrDefault(k =>
                string.Equals(k.GlobalName, answer, StringComparison.OrdinalIgnoreCase) || string.Equals(k.LocalName, answer, StringComparison.OrdinalIgnoreCase));
            // An answer that matches no keyword returns Error, while AutoCAD reports an invalid
            // keyword and asks again.
            return match == null ? new PromptResult(PromptStatus.Error, answer) : new PromptResult(PromptStatus.OK, match.GlobalName);
        }

        public PromptDoubleResult GetDouble(string message) { return GetDouble(new PromptDoubleOptions(message)); }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            string answer = Ask(options.Message);
            double value;
            if (answer == null) return new PromptDoubleResult(PromptStatus.Cancel, 0);
            // Enter with no default returns None whatever AllowNone says, and bad numbers return
            // Error; AutoCAD would prompt again in both cases.
            if (answer.Length == 0) return new PromptDoubleResult(options.UseDefaultValue ? PromptStatus.OK : PromptStatus.None, options.DefaultValue);
            return double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? new PromptDoubleResult(PromptStatus.OK, value) : new PromptDoubleResult(PromptStatus.Error, 0);
        }

        /// <summary>An entity is picked by its handle; it must be of an allowed class.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, new Point3d());
            // The answer is read as a hexadecimal handle instead of a pick on screen, so
            // PickedPoint is the entity's lower extents corner, not a picked point.
            ObjectId id = FindByHandle(answer);
            if (id.IsNull) return new PromptEntityResult(answer.Length == 0 ? PromptStatus.None : PromptStatus.Error, id, new Point3d());
            if (options.AllowedClasses.Count > 0 && !options.AllowedClasses.Any(t => t.Key.IsInstanceOfType(id.Target) && (!t.Value || t.Key == id.Target.GetType())))
            {
                // AutoCAD shows the reject message and asks again, while the stub shows it and
                // returns Error.
                WriteMessage(options.RejectMessage);
                return new PromptEntityResult(PromptStatus.Error, ObjectId.Null, new Point3d());
            }
            return new PromptEntityResult(PromptStatus.OK, id, ((Entity)id.Target).GeometricExtentsOrOrigin());
        }

        private ObjectId FindByHandle(string text)
        {
            long value;
            if (!long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return ObjectId.Null;
            try
            {
                ObjectId id = _document.Database.GetObjectId(false, new Handle(value), 0);
                return id.Target is Entity && ModelSpace.Contains(id.Target) ? id : ObjectId.Null;
            }
            catch (Runtime.Exception) { return ObjectId.Null; }
        }

        private IEnumerable<Entity> ModelSpace
        {
            get
            {
                Database db = _document.Database;
                BlockTableRecord ms = (BlockTableRecord)((BlockTable)db.BlockTableId.Target)[BlockTableRecord.ModelSpace].Target;
                return ms.Entities;
            }
        }

        public PromptSelectionResult GetSelection() { return GetSelection(new PromptSelectionOptions(), null); }
        public PromptSelectionResult GetSelection(SelectionFilter filter) { return GetSelection(new PromptSelectionOptions(), filter); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) { return GetSelection(options, null); }

        /// <summary>The answer is "all" or handles separated by spaces or commas; the filter applies.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            string answer = Ask(string.IsNullOrEmpty(options.MessageForAdding) ? "\nSelect objects:" : options.MessageForAdding);
            if (answer == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            IEnumerable<Entity> picked = answer.Equals("all", StringComparison.OrdinalIgnoreCase)
                ? ModelSpace
                : answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(FindByHandle).Where(id => !id.IsNull).Select(id => (Entity)id.Target);
            if (!options.AllowDuplicates) picked = picked.Distinct();
            return Result(picked, filter);
        }

        public PromptSelectionResult SelectAll() { return SelectAll(null); }
        /// <summary>
        /// Only model space is searched here, while AutoCAD's SelectAll also takes entities from
        /// paper space layouts.
        /// </summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter) { return Result(ModelSpace, filter); }

        /// <summary>An empty selection is an error, as in the CAD program.</summary>
        private static PromptSelectionResult Result(IEnumerable<Entity> entities, SelectionFilter filter)
        {
            List<ObjectId> ids = entities.Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToList();
            return ids.Count == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
    }

    internal static class EntityPick
    {
        /// <summary>Where a pick by handle lands: the lower corner of the entity, or the origin.</summary>
        public static Point3d GeometricExtentsOrOrigin(this Entity e)
        {
            try { return e.GeometricExtents.MinPoint; }
            catch (Runtime.Exception) { return new Point3d(); }
        }
    }
}
