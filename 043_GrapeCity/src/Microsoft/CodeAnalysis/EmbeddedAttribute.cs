using System;

namespace Microsoft.CodeAnalysis
{
	/// <summary>
	/// Indicates that a type (often a simple struct) should be copied into
	/// consuming compilations. Consumers should not assume "assembly"
	/// visibility, and if using the copy in multiple places: should use
	/// type forwarding (TypeForwardedToAttribute) to avoid duplicating
	/// the type definition.
	/// </summary>
	sealed class EmbeddedAttribute : Attribute
	{ }
}
