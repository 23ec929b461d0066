/*
 * Refreshes the report object names from a section report and exposes them as strings.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	internal interface IReportScriptParser
	{
		void RefreshReportObjects(global::GrapeCity.ActiveReports.SectionReport report);

		IEnumerable<string> ObjectNames { get; }
	}
}
