/*
 * Defines an internal attribute, allowed once per module and not inherited, that stores one
 * integer version.
 */
using System;
using static System.AttributeTargets;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;
        public RefSafetyRulesAttribute(int version) => Version = version;
    }
}
