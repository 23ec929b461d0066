using System;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Used by the DisplayUnits property of the DocumentArgs class.
	/// </summary>
	[Obsolete]
	public enum DisplayUnits
	{
		/// <summary>
		/// Inch
		/// </summary>
		Inches,

		/// <summary>
		/// Metric
		/// </summary>
		Metric
	}
}
