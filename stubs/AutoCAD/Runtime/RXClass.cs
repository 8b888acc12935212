// Stand-in for the CAD program's API (Autodesk.AutoCAD.Runtime): only what Wire calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The run-time class of a database object.</summary>
    public class RXClass
    {
        private readonly Type _type;
        private RXClass(Type type) { _type = type; }
        public static RXClass GetClass(Type type) { return new RXClass(type); }
        public string Name { get { return "AcDb" + _type.Name; } }
        public string DxfName { get { return _type.Name.ToUpperInvariant(); } }
        public bool IsDerivedFrom(RXClass other) { return other._type.IsAssignableFrom(_type); }
        public override bool Equals(object obj) { return obj is RXClass && ((RXClass)obj)._type == _type; }
        public override int GetHashCode() { return _type.GetHashCode(); }
        public static bool operator ==(RXClass a, RXClass b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(RXClass a, RXClass b) { return !(a == b); }
    }
}
