/*
 * Page break settings for a box: breaks before, after and inside, orphan and widow minimums,
 * sorted children, and whether content may overflow.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

	internal interface IPageBreakRules
	{
		int OrphanMinimum { get; }
		int WidowMinimum { get; }
		PageBreak PageBreakBefore { get; }
		PageBreak PageBreakAfter { get; }
		PageBreak PageBreakInside { get; }
		List<LayoutBox2> SortedChildren { get; }
		bool ContentCanOverflow { get; }
	}
}
