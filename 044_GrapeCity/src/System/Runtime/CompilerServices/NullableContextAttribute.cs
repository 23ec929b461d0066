#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;

    /// <summary>
    /// Specifies whether a reference type is designed in a way that the value can be <see langword="null"/>.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method
            | AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = false)]
    internal
    sealed partial class NullableContextAttribute : Attribute
    {
#pragma warning disable CS3003 // Type is not CLS-compliant
        /// <summary>
        /// Initializes a new instance of the <see cref="NullableContextAttribute"/> class.
        /// </summary>
        /// <param name="flag">Specifies whether a reference type is designed in a way that the value can be <see langword="null"/>.</param>
        public NullableContextAttribute(byte flag)
        {
            // One flag sets the default nullability for every member in the annotated scope that
            // carries no NullableAttribute of its own.
            Flag = flag;
        }

#pragma warning restore CS3003 // Type is not CLS-compliant
    }
}
#pragma warning restore
