/*
 * Turns a layout area's visible grandchildren into grid cells and merges the grid lines of its
 * visible children, on top of the email renderer base. CollectRegions walks each visible child and
 * turns that child's visible children into cells through GetSpan. GetGridLines asks the base for
 * each visible child's column and row positions, gathers them into sorted lists and returns their
 * keys in ascending order. Items for which HtmlFormatter.IsHiddenOrInlined is true are skipped at
 * every level, and null Children yields empty results rather than null.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
	internal struct LayoutCell
	{
		private readonly ILayoutArea layoutArea;
		private CellRange region;

		public LayoutCell(CellRange region, ILayoutArea reportItem)
		{
			layoutArea = reportItem;
			this.region = region;
		}

		public LayoutCell(CellRange region) : this(region, null)
		{
		}

		public ILayoutArea LayoutArea => layoutArea;

		/// <summary>
		/// Because LayoutCell is a struct, setting Region on a copy read from a list changes only
		/// that copy.
		/// </summary>
		public CellRange Region
		{
			get { return region; }
			set { region = value; }
		}
	}

	internal sealed class CellRegionCollector : EmailRenderer
	{
		protected override ICollection<LayoutCell> CollectRegions(ILayoutArea area, IList<float> columns, IList<float> rows)
		{
			var cells = new List<LayoutCell>();

			if (area.Children != null)
				foreach (var child in area.Children)
				{
					if (!HtmlFormatter.IsHiddenOrInlined(child))
					{
						// Grandchild spans are measured against the outer area's Top, not the
						// child's own Top.
						var childCells = CollectChildRegions(area.Top, child, columns, rows);

						if (childCells != null)
						{
							cells.AddRange(childCells);
						}
					}
				}

			return cells;
		}

		private ICollection<LayoutCell> CollectChildRegions(float top, ILayoutArea area, IList<float> columns, IList<float> rows)
		{
			var cells = new List<LayoutCell>();

			if (area.Children != null)
			{
				foreach (var child in area.Children)
				{
					if (!HtmlFormatter.IsHiddenOrInlined(child))
					{
						var cell = GetSpan(top, child, columns, rows);
						cells.Add(cell);
					}
				}
			}

			return cells;
		}

		protected override void GetGridLines(float top, ILayoutArea area, out ICollection<float> columns, out ICollection<float> rows)
		{
			var columnLocations = new SortedList<float, object>();
			var rowLocations = new SortedList<float, object>();

			if (area.Children != null)
			{
				foreach (var child in area.Children)
				{
					if (!HtmlFormatter.IsHiddenOrInlined(child))
					{
						ICollection<float> childColumns;
						ICollection<float> childRows;

						// Every child gets the same outer Top, so all grid lines share one origin.
						base.GetGridLines(area.Top, child, out childColumns, out childRows);

						EmailRenderer.FillLocations(childColumns, columnLocations);
						EmailRenderer.FillLocations(childRows, rowLocations);
					}
				}
			}

			columns = columnLocations.Keys;
			rows = rowLocations.Keys;
		}
	}
}
