/*
 * Declares an empty, sealed attribute that carries no data or behavior.
 */
using System;

namespace Microsoft.CodeAnalysis
{
	sealed class EmbeddedAttribute : Attribute
	{
	}
}
