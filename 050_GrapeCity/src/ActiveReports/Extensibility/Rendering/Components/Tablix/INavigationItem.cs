/*
 * Navigation target given as a report item reference string and the item itself, both settable;
 * marked obsolete.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface INavigationItem
	{
		string ReportItemReference { get; set; }
		IReportItem ReportItem { get; set; }
	}
}
