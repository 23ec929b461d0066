/*
 * Attribute storing one byte flag, fixed at construction; it is allowed once per class, delegate,
 * interface, method or struct.
 */
using System;

namespace System.Runtime.CompilerServices {
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	sealed class NullableContextAttribute : Attribute {
		public readonly byte Flag;

		public NullableContextAttribute (byte a) {
			Flag = a;
		}
	}
}
