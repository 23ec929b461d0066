using System;

namespace System.Runtime.CompilerServices
{
	/// <summary>Indicates the nullability of reference types in a certain scope.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableAttribute : Attribute
	{
		/// <summary>Initializes the attribute with the specified non-array flags.</summary>
		public NullableAttribute(byte flag) => NullableFlags = new byte[] { flag };

		/// <summary>Initializes the attribute with the specified array of flags.</summary>
		/// <param name="flags">An array of nullability flags produced by the compiler.</param>
		public NullableAttribute(byte[] flags) => NullableFlags = flags;
	}
}
