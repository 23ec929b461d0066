/*
 * Attribute holding a byte array of nullable flags; the single-byte constructor wraps its value in
 * a one-element array, while the array constructor keeps the given reference.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
	sealed class NullableAttribute : Attribute {
		public readonly byte[] NullableFlags;

		public NullableAttribute (byte a)
		{
			NullableFlags = new byte[] { a };
		}
		public NullableAttribute (byte[] a)
		{
			NullableFlags = a;
		}
	}
}
