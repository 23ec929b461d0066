using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Declared under Microsoft.CodeAnalysis so the compiler finds it by its full name.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
