using System;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Attribute to mark up properties which are only available in the CPL.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class CplOnlyAttribute : Attribute
	{
	}
}
