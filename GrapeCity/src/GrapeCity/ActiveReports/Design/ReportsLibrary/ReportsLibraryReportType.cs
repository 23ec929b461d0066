/*
 * Library report kinds; Section is marked obsolete, which leaves Page.
 */
#nullable disable
using System;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary;

internal enum ReportsLibraryReportType
{
	[Obsolete]
	Section,
	Page
}
