/*
 * Declares an empty, sealed attribute that carries no data or behavior.
 */
using System;

namespace System.Runtime.CompilerServices
{
	sealed class IsReadOnlyAttribute : Attribute
	{
	}
}
