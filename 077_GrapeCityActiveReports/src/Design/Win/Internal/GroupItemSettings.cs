/*
 * Plain data holder for one grouping's sort option, source field, paging, expand/collapse and
 * total-row choices.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GroupItemSettings
	{
		internal SortingOption SortingItem;
		internal string SourceFieldName;
		internal bool StartGroupOnNewPage;
		internal bool ExpandCollapseGroup;
		internal bool IncludeTotalRow;
		internal bool DisplayTotalRowFirst;
	}
}
