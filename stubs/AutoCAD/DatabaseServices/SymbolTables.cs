// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>Records by name, case-insensitive, as the CAD program keeps them.</summary>
    public class SymbolTable : DBObject, IEnumerable
    {
        private readonly List<SymbolTableRecord> _records = new List<SymbolTableRecord>();

        public bool Has(string name) { return Find(name) != null; }
        public bool Has(ObjectId id) { return _records.Any(r => r.ObjectId == id && !r.IsErased); }

        public ObjectId this[string name]
        {
            get
            {
                SymbolTableRecord r = Find(name);
                if (r == null) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, name);
                return r.ObjectId;
            }
        }

        public ObjectId Add(SymbolTableRecord record)
        {
            if (Has(record.Name)) throw new Runtime.Exception(Runtime.ErrorStatus.DuplicateKey, record.Name);
            _records.Add(record);
            return Database.AddObject(record, ObjectId);
        }

        private SymbolTableRecord Find(string name)
        {
            return _records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal IEnumerable<SymbolTableRecord> Records { get { return _records.Where(r => !r.IsErased); } }

        public IEnumerator GetEnumerator() { return Records.Select(r => r.ObjectId).ToList().GetEnumerator(); }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
    }

    public class LinetypeTableRecord : SymbolTableRecord { }

    /// <summary>A block definition: its entities in order, its origin and its references.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private readonly List<Entity> _entities = new List<Entity>();

        public Point3d Origin { get; set; }
        public bool HasAttributeDefinitions { get { return Entities.Any(e => e is AttributeDefinition); } }

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "the block is not in a database");
            _entities.Add(entity);
            ObjectId id = Database.AddObject(entity, ObjectId);
            entity.OnAppended();
            return id;
        }

        internal void ClearEntities() { _entities.Clear(); }
        internal IEnumerable<Entity> Entities { get { return _entities.Where(e => !e.IsErased); } }

        public IEnumerator<ObjectId> GetEnumerator() { return Entities.Select(e => e.ObjectId).ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Named objects, as the named objects dictionary keeps them.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private readonly Dictionary<string, DBObject> _entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string key) { return _entries.ContainsKey(key) && !_entries[key].IsErased; }
        /// <summary>
        /// A missing or erased key gives ObjectId.Null in this stub, unlike AutoCAD, which throws a
        /// key-not-found exception.
        /// </summary>
        public ObjectId GetAt(string key) { return Contains(key) ? _entries[key].ObjectId : ObjectId.Null; }

        public ObjectId SetAt(string key, DBObject value)
        {
            _entries[key] = value;
            return Database.AddObject(value, ObjectId);
        }

        /// <summary>
        /// Returns nothing here, while AutoCAD's Remove(string) gives back the id of the removed
        /// object.
        /// </summary>
        public void Remove(string key) { _entries.Remove(key); }

        public IEnumerator<DBDictionaryEntry> GetEnumerator()
        {
            return _entries.Where(e => !e.Value.IsErased).Select(e => new DBDictionaryEntry(e.Key, e.Value.ObjectId)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; private set; }
        public ObjectId Value { get; private set; }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }
}
