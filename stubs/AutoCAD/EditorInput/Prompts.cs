// Stand-in for the CAD program's API (Autodesk.AutoCAD.EditorInput): only what Wire calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message ?? ""; }
        public string Message { get; set; }
        /// <summary>
        /// GetKeywords is the only prompt of the stub Editor that reads AllowNone.
        /// </summary>
        public bool AllowNone { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptPointOptions : PromptOptions { public PromptPointOptions(string message) : base(message) { } }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public string DefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions { public PromptKeywordOptions(string message) : base(message) { } }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        public PromptEntityOptions(string message) : base(message) { }
        internal readonly List<KeyValuePair<Type, bool>> AllowedClasses = new List<KeyValuePair<Type, bool>>();
        internal string RejectMessage = "";
        public void SetRejectMessage(string message) { RejectMessage = message; }
        /// <summary>
        /// The stub accepts this without an earlier SetRejectMessage call, while AutoCAD throws if
        /// no reject message was set first.
        /// </summary>
        public void AddAllowedClass(Type type, bool match) { AllowedClasses.Add(new KeyValuePair<Type, bool>(type, match)); }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public bool AllowDuplicates { get; set; }
        /// <summary>
        /// The stub Editor reads only MessageForAdding and AllowDuplicates, so these other flags
        /// are stored but have no effect.
        /// </summary>
        public bool AllowSubSelections { get; set; }
        public bool RejectObjectsFromNonCurrentSpace { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
    }

    public class Keyword
    {
        public string GlobalName { get; set; }
        public string LocalName { get; set; }
        public string DisplayName { get; set; }
    }

    public class KeywordCollection : Collection<Keyword>
    {
        /// <summary>The global name of the keyword that Enter chooses.</summary>
        public string Default { get; set; }
        public void Add(string globalName) { Add(globalName, globalName, globalName); }
        public void Add(string globalName, string localName) { Add(globalName, localName, localName); }
        public void Add(string globalName, string localName, string displayName)
        {
            Add(new Keyword { GlobalName = globalName, LocalName = localName, DisplayName = displayName });
        }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }
        public Point3d Value { get; private set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value) : base(status, null) { Value = value; }
        public double Value { get; private set; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked) : base(status, null) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; private set; }
        public Point3d PickedPoint { get; private set; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status, null) { Value = value; }
        public SelectionSet Value { get; private set; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; private set; }
    }

    /// <summary>A set of picked entities.</summary>
    public class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly List<ObjectId> _ids;
        internal SelectionSet(List<ObjectId> ids) { _ids = ids; }
        public int Count { get { return _ids.Count; } }
        public SelectedObject this[int index] { get { return new SelectedObject(_ids[index]); } }
        public ObjectId[] GetObjectIds() { return _ids.ToArray(); }
        public IEnumerator<SelectedObject> GetEnumerator() { return _ids.Select(id => new SelectedObject(id)).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
