using System;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Attribute to mark up properties which are only available in the FPL.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class FplOnlyAttribute : Attribute
	{
	}
}
