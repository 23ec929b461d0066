/*
 * Plain data holder for one grouping's sort option, source field, header and footer inclusion and
 * repetition, paging and expand/collapse choices.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class HeaderFooterGroupSettings
	{
		internal SortingOption SortingItem;
		internal bool IncludeGroupHeader;
		internal bool IncludeGroupFooter;
		internal bool RepeatGroupHeader;
		internal bool RepeatGroupFooter;
		internal string SourceFieldName;
		internal bool StartGroupOnNewPage;
		internal bool ExpandCollapseGroup;
	}
}
