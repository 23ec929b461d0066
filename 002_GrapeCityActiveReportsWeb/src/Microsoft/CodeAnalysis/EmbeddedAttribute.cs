/*
 * Declares an empty internal attribute with no members, so it conveys meaning only by being
 * present.
 */
namespace Microsoft.CodeAnalysis
{
    using System;

    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
