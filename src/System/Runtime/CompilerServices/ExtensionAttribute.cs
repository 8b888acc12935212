namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler marks extension methods with a type of this exact namespace and name, so both
    /// must stay unchanged.
    /// </summary>
    public class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute()
            : base()
        {
        }
    }
}
