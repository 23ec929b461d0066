using System;

namespace System.Runtime.CompilerServices
{
	/// <summary>Defines the language rules for ref safety in a given assembly or module.</summary>
	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
	sealed partial class RefSafetyRulesAttribute : Attribute
	{
		/// <summary>Initializes an instance of the <see cref="RefSafetyRulesAttribute"/> class.</summary>
		/// <param name="version">The version of the <see cref="RefSafetyRulesAttribute"/>.</param>
		public RefSafetyRulesAttribute(int version) => Version = version;
	}
}
