/*
 * Kinds of source a query names after From, matched ignoring case.
 */
namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	internal enum SourceType
	{
		Sheet,
		NamedRange,
		Table
	}
}
