namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Lays report items out as a Word flow: from top to bottom, where items that stand side by side (their vertical
	/// ranges overlap) share one row of a grid, a column each, with empty columns for the gaps between them.
	/// </summary>
	internal static class FlowLayout
	{
		public static LayoutContainer LayoutAsFlow(IEnumerable<IReportItem> items, CancellationToken cancel)
		{
			var elements = items.Where(i => !i.Hidden).Select(i => Convert(i, cancel)).Where(e => e != null)
				.OrderBy(e => e.Top.ToTwips()).ThenBy(e => e.Left.ToTwips()).ToList();
			var result = new List<ILayoutElement>();
			var band = new List<ILayoutElement>();
			float bandBottom = 0;
			foreach (var element in elements)
			{
				cancel.ThrowIfCancellationRequested();
				if (band.Count > 0 && element.Top.ToTwips() >= bandBottom)
				{
					result.Add(Band(band));
					band.Clear();
				}
				band.Add(element);
				bandBottom = System.Math.Max(bandBottom, LayoutGeometry.Bottom(element).ToTwips());
			}
			if (band.Count > 0)
				result.Add(Band(band));
			return new LayoutContainer(result, true);
		}

		/// <summary>
		/// The items in a grid of one cell of the given size.
		/// </summary>
		public static LayoutGrid vw(IEnumerable<IReportItem> items, Length width, Length height, CancellationToken cancel)
		{
			var grid = new LayoutGrid(null, new[] { width }, new[] { height }, true);
			grid[0, 0].Item = LayoutAsFlow(items, cancel);
			return grid;
		}

		/// <summary>
		/// The layout element of a report item (null for an item that writes nothing).
		/// </summary>
		internal static ILayoutElement Convert(IReportItem item, CancellationToken cancel)
		{
			switch (item)
			{
				case ICheckBox checkBox:
					return new CheckBoxLayout(checkBox);
				case ITextItem text:
					return new TextLayout(text);
				case IImage _:
					return ImageItemConverter.CreateLayout(item);
				case ITable table:
					return TableConverter.Convert(table, cancel);
				case IListGrid listGrid:
					return ListLayout.LayoutGrid(listGrid, cancel);
				case IList list:
					return ListLayout.LayoutList(list, cancel);
				case IRectangle rectangle:
					return RectangleConverter.Convert(rectangle, cancel);
				case ISubreport subreport:
					return SubreportConverter.Convert(subreport, cancel);
				case ILine _:
				case IShape _:
					return new ItemContainer(new[] { item });
				case IDataRegion _:
					// Charts, tablixes, maps ... are drawn by their own renderers as pictures.
					return ImageItemConverter.CreateLayout(item);
				case IReportItemContainer container:
					return ItemLayoutConverter.Convert(item, container.ReportItems, cancel);
				default:
					return ImageItemConverter.CreateLayout(item);
			}
		}

		/// <summary>
		/// One element alone stays as it is; several go into a one-row grid, each in its own column at its left edge.
		/// </summary>
		private static ILayoutElement Band(List<ILayoutElement> band)
		{
			if (band.Count == 1)
				return band[0];
			var top = band.Min(e => e.Top.ToTwips());
			var bottom = band.Max(e => LayoutGeometry.Bottom(e).ToTwips());
			var left = band.Min(e => e.Left.ToTwips());
			var widths = new List<Length>();
			var contents = new List<ILayoutElement>();
			float x = left;
			foreach (var element in band.OrderBy(e => e.Left.ToTwips()))
			{
				var start = System.Math.Max(x, element.Left.ToTwips());
				if (start > x)
				{
					widths.Add(Length.FromTwips(start - x));
					contents.Add(null);
				}
				var end = System.Math.Max(start + 1, LayoutGeometry.Right(element).ToTwips());
				widths.Add(Length.FromTwips(end - start));
				element.Left = Length.Zero;
				element.Top = Length.FromTwips(element.Top.ToTwips() - top);
				contents.Add(new LayoutContainer(new[] { element }, false));
				x = end;
			}
			var grid = new LayoutGrid(null, widths.ToArray(), new[] { Length.FromTwips(bottom - top) }, true)
			{
				Left = Length.FromTwips(left),
				Top = Length.FromTwips(top),
				IgnoreHeight = true,
			};
			for (int i = 0; i < contents.Count; i++)
				grid[0, i].Item = contents[i];
			return grid;
		}
	}
}
