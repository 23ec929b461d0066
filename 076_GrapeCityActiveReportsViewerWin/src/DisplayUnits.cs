namespace GrapeCity.ActiveReports.Viewer.Win
{
	using System;

	/// <summary>
	/// These measurement units are supported by <see cref="ActiveReportsPrintControl"/>
	/// rulers and might be used by custom designers.
	/// </summary>
    [Obsolete]
	public enum DisplayUnits
	{
		/// <summary>
		/// Measurement in inches.
		/// </summary>
		Inches,
		/// <summary>
		/// Measurement in centimeters.
		/// </summary>
		Metric
	}
}
