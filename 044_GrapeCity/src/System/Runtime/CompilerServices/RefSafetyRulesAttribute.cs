#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;

    /// <summary>
    /// Indicates the C# language version that was used to compile a module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal
    sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Takes the ref safety rules version the module was compiled under; the value is stored as
        /// given, without any check.
        /// </summary>
        public RefSafetyRulesAttribute(int version) => this.Version = version;
    }
}
#pragma warning restore
