/*
 * Declares two internal attribute types: an empty EmbeddedAttribute and RefSafetyRulesAttribute,
 * which stores a version number.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {

    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// It may be applied only to a module, and only once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            Version = version;
        }
    }
}
