using System;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Transparent is value 0, the default of an unset field.
	/// </summary>
	public enum LineStyle
	{
		Transparent,

		Solid,

		Dash,

		Dot,

		DashDot,

		DashDotDot,

		Double
	}
}
