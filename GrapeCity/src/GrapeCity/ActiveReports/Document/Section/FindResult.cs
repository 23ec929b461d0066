/*
 * Search outcome: Found, or stopped at the beginning or the end of the pages.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum FindResult
{
	Found,
	BeginningOfPages,
	EndOfPages
}
