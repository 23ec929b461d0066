/*
 * Context attribute usage kinds; UsageHelpTopic is -1, and the rest count up from UsageFilter at
 * 0.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

public enum ContextAttributeUsage
{
	UsageHelpTopic = -1,
	UsageFilter,
	UsageLookup,
	UsageLookupF1,
	UsageLookupCaseSensitive,
	UsageLookupF1CaseSensitive
}
