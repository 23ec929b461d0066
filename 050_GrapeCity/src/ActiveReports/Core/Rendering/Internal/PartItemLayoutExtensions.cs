/*
 * Lays out a report part item. With FitContent, its inner item's layout is chosen by SelectLayout
 * and fitted to the part. Otherwise its child items go on a canvas that uses the part's grow and
 * shrink flags and consumes white space in both directions.
 */
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	internal static class PartItemLayoutExtensions
	{
		public static SegmentFactory<SegmentFactory<ILayoutItem>> PartItemLayout(this ReportPartItem partItem, LayoutContext2 scope, Size<int> size)
		{
			if (partItem.FitContent)
			{
				return scope.SelectLayout(partItem.ReportItem, size).Fit(partItem);
			}
			else
			{
				return partItem.ReportItems.Canvas(scope, new CanvasLayout.CanvasConfig(partItem){Width = size.Width, Height = size.Height, CanGrow = partItem.CanGrow, CanShrink = partItem.CanShrink, ConsumeWhiteSpace = true, AutoSize = scope.AutoHeight || scope.GalleyMode});
			}
		}
	}
}
