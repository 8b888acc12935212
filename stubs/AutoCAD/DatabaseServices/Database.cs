// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
// The drawing database lives in memory; drawing files are the stand-in's own JSON format (DwgFile).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum DwgVersion { Current, AC1024, AC1027, AC1032, Newest }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; private set; }
        public override string ToString() { return Value.ToString("X"); }
    }

    /// <summary>Refers to one object of a database; default is the null id.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }

        public static readonly ObjectId Null = new ObjectId();
        public bool IsNull { get { return Target == null; } }
        public bool IsErased { get { return Target != null && Target.IsErased; } }
        public Handle Handle { get { return Target == null ? new Handle(0) : Target.Handle; } }
        public Database Database { get { return Target == null ? null : Target.Database; } }

        /// <summary>
        /// The mode is ignored, and the live object comes back even with no transaction active.
        /// AutoCAD's ObjectId.GetObject throws when no transaction is active.
        /// </summary>
        public DBObject GetObject(OpenMode mode) { return Transaction.Open(this, false); }

        public bool Equals(ObjectId other) { return ReferenceEquals(Target, other.Target); }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return Target == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Target); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public override string ToString() { return "(" + Handle + ")"; }
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    public class DBObjectCollection : List<DBObject>, IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>An object of the drawing database.</summary>
    public class DBObject : IDisposable
    {
        private readonly List<TypedValue[]> _xdata = new List<TypedValue[]>();

        public Database Database { get; internal set; }
        public Handle Handle { get; internal set; }
        public ObjectId ObjectId { get { return Database == null ? ObjectId.Null : new ObjectId(this); } }
        public ObjectId Id { get { return ObjectId; } }
        public ObjectId OwnerId { get; internal set; }
        public bool IsErased { get; private set; }

        public void Erase() { Erase(true); }
        public virtual void Erase(bool erasing) { IsErased = erasing; }
        /// <summary>
        /// UpgradeOpen and Close do nothing, because objects are never really opened. Writing to an
        /// object opened for read therefore goes through here, where AutoCAD throws
        /// eNotOpenForWrite.
        /// </summary>
        public void UpgradeOpen() { }
        public void Close() { }
        public void Dispose() { }

        /// <summary>The extended data of every application: (1001 name) then its values.</summary>
        public ResultBuffer XData
        {
            get { return _xdata.Count == 0 ? null : new ResultBuffer(_xdata.SelectMany(x => x).ToArray()); }
            set
            {
                if (value == null) return;
                TypedValue[] all = value.AsArray();
                for (int i = 0; i < all.Length; i++)
                {
                    // The application name after 1001 is not checked against any registered
                    // application table. AutoCAD rejects extended data for an application name
                    // that was not registered first.
                    if (all[i].TypeCode != 1001) continue;
                    int end = i + 1;
                    while (end < all.Length && all[end].TypeCode != 1001) end++;
                    string app = all[i].Value + "";
                    _xdata.RemoveAll(x => (x[0].Value + "") == app);
                    if (end > i + 1)
                        _xdata.Add(all.Skip(i).Take(end - i).ToArray());
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            TypedValue[] found = _xdata.FirstOrDefault(x => string.Equals(x[0].Value + "", applicationName, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : new ResultBuffer(found);
        }

        /// <summary>A copy that is not in any database.</summary>
        public virtual object Clone()
        {
            DBObject copy = (DBObject)MemberwiseClone();
            copy.Database = null;
            copy.Handle = new Handle(0);
            copy.OwnerId = ObjectId.Null;
            copy.IsErased = false;
            return copy;
        }

        internal IEnumerable<TypedValue[]> XDataGroups { get { return _xdata; } }
    }

    /// <summary>The drawing: its objects by handle, the symbol tables and model space.</summary>
    public class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> _objects = new Dictionary<long, DBObject>();
        private long _nextHandle = 1;
        private readonly TransactionManager _transactionManager;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            _transactionManager = new TransactionManager(this);
            BlockTable bt = new BlockTable();
            BlockTableId = AddObject(bt, ObjectId.Null);
            LayerTableId = AddObject(new LayerTable(), ObjectId.Null);
            TextStyleTableId = AddObject(new TextStyleTable(), ObjectId.Null);
            LinetypeTableId = AddObject(new LinetypeTable(), ObjectId.Null);
            NamedObjectsDictionaryId = AddObject(new DBDictionary(), ObjectId.Null);
            Tablestyle = AddObject(new DBObject(), NamedObjectsDictionaryId);
            GroupDictionaryId = ((DBDictionary)NamedObjectsDictionaryId.Target).SetAt("ACAD_GROUP", new DBDictionary());
            if (buildDefaultDrawing)
                BuildDefaults();
        }

        /// <summary>Model space, paper space, layer 0, the Standard text style and the basic linetypes.</summary>
        internal void BuildDefaults()
        {
            ((BlockTable)BlockTableId.Target).Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            ((BlockTable)BlockTableId.Target).Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            Clayer = ((LayerTable)LayerTableId.Target).Add(new LayerTableRecord { Name = "0" });
            ((TextStyleTable)TextStyleTableId.Target).Add(new TextStyleTableRecord { Name = "Standard" });
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
                ((LinetypeTable)LinetypeTableId.Target).Add(new LinetypeTableRecord { Name = name });
        }

        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId GroupDictionaryId { get; private set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Tablestyle { get; set; }
        public string Filename { get; internal set; }
        public TransactionManager TransactionManager { get { return _transactionManager; } }

        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (obj.Database == this) return obj.ObjectId;
            obj.Database = this;
            if (obj.Handle.Value == 0 || _objects.ContainsKey(obj.Handle.Value))
                obj.Handle = new Handle(_nextHandle);
            ReserveHandle(obj.Handle.Value);
            obj.OwnerId = owner;
            _objects[obj.Handle.Value] = obj;
            return obj.ObjectId;
        }

        internal void ReserveHandle(long value) { if (value >= _nextHandle) _nextHandle = value + 1; }

        internal IEnumerable<DBObject> Objects { get { return _objects.Values; } }

        /// <summary>
        /// createIfNotFound and identifier are ignored, so a handle that is missing or erased
        /// always throws KeyNotFound. AutoCAD, with createIfNotFound set, hands back a new id
        /// instead.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            DBObject obj;
            if (_objects.TryGetValue(objHandle.Value, out obj) && !obj.IsErased)
                return obj.ObjectId;
            throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, "no object with handle " + objHandle);
        }

        /// <summary>Reads a drawing file of the stand-in's format into this (empty) database.</summary>
        public void ReadDwgFile(string fileName, System.IO.FileShare fileSharing, bool allowCPConversion, string password)
        {
            DwgFile.Read(this, fileName);
        }

        /// <summary>
        /// The version argument is ignored, and every version is written in the same format.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version) { DwgFile.Write(this, fileName); Filename = fileName; }

        /// <summary>
        /// Copies the model space of source into the block definition named blockName, made anew
        /// or redefined, and gives its id.
        /// </summary>
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            BlockTable bt = (BlockTable)BlockTableId.Target;
            BlockTableRecord def;
            if (bt.Has(blockName))
            {
                def = (BlockTableRecord)bt[blockName].Target;
                foreach (ObjectId id in def.Cast<ObjectId>().ToList())
                    id.Target.Erase();
                def.ClearEntities();
            }
            else
            {
                def = new BlockTableRecord { Name = blockName };
                bt.Add(def);
            }
            BlockTableRecord sourceSpace = (BlockTableRecord)((BlockTable)source.BlockTableId.Target)[BlockTableRecord.ModelSpace].Target;
            // preserveSourceDatabase is ignored. The source entities are cloned into the
            // definition, so source is left as it was whatever the flag says.
            def.Origin = source.Insbase;
            foreach (ObjectId id in sourceSpace)
            {
                Entity copy = (Entity)id.Target.Clone();
                copy.CopyReferencesInto(this);
                def.AppendEntity(copy);
            }
            return def.ObjectId;
        }

        /// <summary>Defines a linetype by name; the stand-in draws no pattern, so the file is not read.</summary>
        public void LoadLineTypeFile(string ltName, string fileName)
        {
            LinetypeTable lt = (LinetypeTable)LinetypeTableId.Target;
            if (!lt.Has(ltName))
                lt.Add(new LinetypeTableRecord { Name = ltName });
        }

        /// <summary>The base point of the drawing when it is inserted as a block.</summary>
        public Point3d Insbase { get; set; }

        public void Dispose() { }
    }

    public class TransactionManager
    {
        private readonly Database _database;
        private readonly Stack<Transaction> _open = new Stack<Transaction>();
        internal TransactionManager(Database database) { _database = database; }

        public Transaction StartTransaction()
        {
            Transaction t = new Transaction(_database, this);
            _open.Push(t);
            return t;
        }

        public Transaction TopTransaction { get { return _open.Count == 0 ? null : _open.Peek(); } }

        internal void Ended(Transaction t)
        {
            if (_open.Contains(t))
            {
                // A transaction that ends while later ones are still open is just lifted out of
                // the stack. AutoCAD requires nested transactions to end innermost first.
                List<Transaction> rest = _open.Where(x => x != t).Reverse().ToList();
                _open.Clear();
                foreach (Transaction x in rest) _open.Push(x);
            }
        }

        /// <summary>
        /// Both overloads open the object with no transaction required and the mode ignored, where
        /// AutoCAD needs a top transaction.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) { return Transaction.Open(id, false); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return Transaction.Open(id, openErased); }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (TopTransaction != null) TopTransaction.AddNewlyCreatedDBObject(obj, add);
        }
    }

    /// <summary>
    /// Objects open in place; what a transaction adds is taken out again when it ends without
    /// Commit.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly TransactionManager _manager;
        private readonly List<DBObject> _added = new List<DBObject>();
        private bool _ended;

        internal Transaction(Database database, TransactionManager manager) { _manager = manager; }

        internal static DBObject Open(ObjectId id, bool openErased)
        {
            if (id.IsNull)
                throw new Runtime.Exception(Runtime.ErrorStatus.NullObjectId);
            if (id.IsErased && !openErased)
                throw new Runtime.Exception(Runtime.ErrorStatus.WasErased);
            return id.Target;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return Open(id, false); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return Open(id, openErased); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) { return Open(id, openErased); }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) _added.Add(obj);
            else _added.Remove(obj);
        }

        public void Commit()
        {
            _added.Clear();
            End();
        }

        public void Abort()
        {
            // Only objects passed to AddNewlyCreatedDBObject are undone, by erasing them. Changes
            // made to objects opened during the transaction stay, unlike AutoCAD, where Abort
            // rolls them back.
            foreach (DBObject obj in _added)
                obj.Erase();
            _added.Clear();
            End();
        }

        private void End()
        {
            _ended = true;
            _manager.Ended(this);
        }

        public void Dispose()
        {
            if (!_ended) Abort();
        }
    }
}
