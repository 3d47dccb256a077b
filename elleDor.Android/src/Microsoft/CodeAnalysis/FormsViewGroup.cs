namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marks types that are defined inside this assembly instead of coming from a referenced
    /// library.
    /// </summary>
    internal sealed class EmbeddedAttribute : global::System.Attribute
    { }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates that the compiler can emit a nullable attribute for the attributed element.
    /// </summary>
    [global::System.AttributeUsage(
        global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Event |
        global::System.AttributeTargets.Field |
        global::System.AttributeTargets.GenericParameter |
        global::System.AttributeTargets.Parameter |
        global::System.AttributeTargets.Property |
        global::System.AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : global::System.Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute" /> class
        /// with the specified nullable flag.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            // A single flag is wrapped in a one-element array so readers always handle
            // NullableFlags the same way.
            this.NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute" /> class
        /// with the specified array of nullable flags.
        /// </summary>
        /// <param name="flag">The array of nullable flags. This array consists of the
        /// flag used to decorate the type of the attributed element, plus flags for any
        /// of the attributed element's type arguments. This array may be shorter than
        /// the number of type parameters and may be empty. Authors and compilers must
        /// not rely on the presence of values.</param>
        public NullableAttribute(byte[] flag)
        {
            // The array is stored as given, without copying or checking its length.
            this.NullableFlags = flag;
        }
    }
}
