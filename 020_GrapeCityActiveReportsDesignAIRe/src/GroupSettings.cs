/*
 * Names the data field that a table group header captions and displays.
 */
namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal sealed class GroupSettings
	{
		internal string SourceFieldName { get; set; }
	}
}
