using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	/// <summary>
	/// Callers must call RefreshReportObjects before reading ObjectNames, or they get an empty
	/// list.
	/// </summary>
	internal interface IReportScriptParser
	{
		/// <summary>
		/// Get list of all report objects for specific section report.
		/// </summary>
		/// <param name="section">Target section report report.</param>
		void RefreshReportObjects(SectionReport section);

		/// <summary>
		/// Actual names for the report objects. If there were no call of
		/// <see cref="RefreshReportObjects(GrapeCity.ActiveReports.SectionReport)"/>, returns an empty collection.
		/// </summary>
		IEnumerable<string> ObjectNames { get; }
	}
}
