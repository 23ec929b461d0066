#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;

    /// <summary>
    /// Indicates whether a reference type, type parameter, or array is designed in a way that the value can be <see langword="null"/>.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter
            | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal
    sealed partial class NullableAttribute : Attribute
    {
#pragma warning disable CS3003 // Type is not CLS-compliant
        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        /// <param name="flag">Specifies whether a reference type, type parameter, or array is designed in a way that the value can be <see langword="null"/>.</param>
        public NullableAttribute(byte flag)
        {
            // A single flag is stored as a one-element array, so readers can always index
            // NullableFlags the same way whichever constructor was used.
            NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableAttribute"/> class.
        /// </summary>
        /// <param name="flags">Specifies whether a reference type, type parameter, or array is designed in a way that the value can be <see langword="null"/>.</param>
        public NullableAttribute(byte[] flags)
        {
            // The array is kept as passed, not copied, so the caller's later changes to it are
            // visible through NullableFlags.
            NullableFlags = flags;
        }
#pragma warning restore CS3003 // Type is not CLS-compliant

    }
}
#pragma warning restore
