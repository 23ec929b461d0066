using System;

namespace System.Runtime.CompilerServices
{
	/// <summary>Specifies the default nullability context for all the members in a type or a module.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableContextAttribute : Attribute
	{
		/// <summary>Initializes the attribute with the specified flag.</summary>
		/// <param name="flag">A flag that specifies the default nullability context for all members.</param>
		public NullableContextAttribute(byte flag) => Flag = flag;
	}
}
