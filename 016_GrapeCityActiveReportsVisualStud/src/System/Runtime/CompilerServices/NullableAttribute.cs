using System;

namespace System.Runtime.CompilerServices
{
    // This matches the same attribute emitted by the Roslyn compiler and is currently
    // internal in older versions of the .NET BCL (it became public in .NET 5). We redeclare
    // it here for downlevel compat.

    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field |
        AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// A single flag byte applies to the whole type.
        /// </summary>
        public NullableAttribute(byte a)
        {
            NullableFlags = new byte[] { a };
        }

        /// <summary>
        /// An array holds one flag for each part of a nested or generic type, and it is stored as
        /// given.
        /// </summary>
        public NullableAttribute(byte[] a)
        {
            NullableFlags = a;
        }
    }
}
