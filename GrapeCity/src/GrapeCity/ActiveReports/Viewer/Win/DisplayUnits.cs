using System;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Specifies measurement units to use for ruler layout.
	/// </summary>
	[Obsolete]
	public enum DisplayUnits
	{
		/// <summary>
		/// Specifies inches.
		/// </summary>
		Inches,

		/// <summary>
		/// Specifies metric system.
		/// </summary>
		Metric
	}
}
