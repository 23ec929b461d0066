/*
 * Turns a rectangle into a LayoutGrid. The width loses the side border width when it is defined
 * and valid. If any child is visible, the children are laid out by FlowLayout.vw in that width and
 * the rectangle's height. If not, the result is one empty cell of that size. Style, page breaks,
 * position and the item are then copied onto the grid.
 */
using System;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal static class RectangleConverter
	{
		public static LayoutGrid Convert(IRectangle rectangle)
		{
			return Convert(rectangle, CancellationToken.None);
		}

		public static LayoutGrid Convert(IRectangle rectangle, CancellationToken cancel)
		{
			Length width = ((IReportItem)rectangle).Width;
			if (!width.IsUndefined && width.IsValid)
				width -= BorderStyles.GetActualSideBorderWidth(((IReportItem)rectangle).Style);

			// A rectangle whose children are all hidden, or that has none, becomes a single cell.
			LayoutGrid result = rectangle.ReportItems.Any(i => !i.Hidden)
				? FlowLayout.vw(rectangle.ReportItems, width, ((IReportItem)rectangle).Height, cancel)
				: new LayoutGrid(new[] { width }, new[] { ((IReportItem)rectangle).Height });

			result.Style = ((IReportItem)rectangle).Style;
			result.PageBreakAfter = rectangle.PageBreakAtEnd;
			result.PageBreakBefore = rectangle.PageBreakAtStart;
			result.Left = ((IReportItem)rectangle).Left;
			result.Top = ((IReportItem)rectangle).Top;
			result.ReportItem = rectangle;
			result.InheritReportItemSize = true; // to keep the original size
			return result;
		}
	}
}
