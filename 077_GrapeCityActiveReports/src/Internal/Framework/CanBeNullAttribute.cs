using System;

namespace GrapeCity.ActiveReports.Internal.Framework
{
	// Written for the build: declared nowhere in the tree; a code annotation its callers put on members and parameters
	// (the value may be null), read by no code.
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	internal sealed class CanBeNullAttribute : Attribute
	{
	}
}
