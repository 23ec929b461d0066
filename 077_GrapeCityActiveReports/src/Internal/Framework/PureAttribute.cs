using System;

namespace GrapeCity.ActiveReports.Internal.Framework
{
	// Written for the build: declared nowhere in the tree; a code annotation its callers put on members and parameters
	// (the method changes no state), read by no code.
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	internal sealed class PureAttribute : Attribute
	{
	}
}
