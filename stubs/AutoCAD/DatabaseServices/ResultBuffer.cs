// Stand-in for the CAD program's API (Autodesk.AutoCAD.DatabaseServices): only what Wire calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A type code with its value.</summary>
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; private set; }
        public object Value { get; private set; }
        public override string ToString() { return "(" + TypeCode + "," + Value + ")"; }
    }

    /// <summary>An ordered list of typed values, as Lisp and the drawing exchange them.</summary>
    public class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();

        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }

        public void Add(TypedValue value) { _values.Add(value); }
        public void Add(object value) { _values.Add((TypedValue)value); }
        public TypedValue[] AsArray() { return _values.ToArray(); }
        public ResultBufferEnumerator GetEnumerator() { return new ResultBufferEnumerator(_values); }
        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator() { return _values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _values.GetEnumerator(); }
        /// <summary>
        /// Releases nothing in this stub, while AutoCAD's ResultBuffer frees the native buffer it
        /// wraps when disposed.
        /// </summary>
        public void Dispose() { }
        public override string ToString() { return string.Join(" ", _values.Select(v => v.ToString())); }
    }

    public class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        private readonly List<TypedValue> _values;
        private int _index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { _values = values; }
        public TypedValue Current { get { return _values[_index]; } }
        object IEnumerator.Current { get { return Current; } }
        public bool MoveNext() { return ++_index < _values.Count; }
        public void Reset() { _index = -1; }
        public void Dispose() { }
    }
}
