/*
 * Lays out a report part wrapper in one of two ways: it fits the wrapped item's own layout into
 * the wrapper, or else it builds a canvas of the child items that consumes white space in both
 * directions and grows or shrinks as the wrapper allows.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.Layout;

	internal static class PartItemLayoutExtensions
	{
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> PartItemLayout(this ReportPartItemWrapper reportItem, LayoutContext2 context, Size<int> size)
		{
			if (reportItem.FitContent)
			{
				return LayoutExtensions3.Fit(context.SelectLayout(reportItem.ReportItem, size), reportItem);
			}

			return CanvasLayouts.Canvas(
				reportItem.ReportItems,
				context,
				new(reportItem)
				{
					Width = size.Width,
					Height = size.Height,
					CanGrow = reportItem.CanGrow,
					CanShrink = reportItem.CanShrink,
					ConsumeWhiteSpace = true,
					AutoSize = context.AutoHeight || context.GalleyMode
				});
		}
	}
}
