/*
 * Builds and measures the grid cell trees used in report layout: CellList2 containers that stack
 * children by column or place them side by side by row, ContentCell leaves, and GridCellBase
 * subclasses such as the transposed HeaderGrid. InCell, MakeCol and GridRow2 assemble lazy layouts
 * of cells, with GridRow2 deciding how each cell of a row continues after a page split and
 * EnsureMinSize padding a cell to a minimum height across pages. The Collect methods then walk a
 * finished tree to get per-row heights and the sections starting at each row, and FillColumnData
 * flattens the tree into column stripes, optionally mirrored.
 */
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Layout.GridStructs;
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using ISectionRegion = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISectionRegion;
	static class GridLayoutHelpers
	{
		/// <summary>
		/// Maps a row index to the section region that starts there. The reverse pass runs second,
		/// so wherever both passes write the same key its entry is the one kept.
		/// </summary>
		public static IDictionary<int, ISectionRegion> CollectionRowSections(IGridCell2<ILayoutGroup<ILayoutItem>> cell)
		{
			var sections = new Dictionary<int, ISectionRegion>();
			CollectSections(cell, sections, 0, true);
			CollectSections(cell, sections, 0, false);
			return sections;
		}
		/// <summary>
		/// Only CellList2 containers are checked and recursed into; content cells and other cells
		/// add nothing. A container and its first child share a row key, and the child is visited
		/// after the container, so the child's section replaces the container's.
		/// </summary>
		private static void CollectSections(IGridCell2<ILayoutGroup<ILayoutItem>> cell, IDictionary<int, ISectionRegion> sections, int row, bool reverse = false)
		{
			if (cell is CellList2<ILayoutGroup<ILayoutItem>>)
			{
				var container = (CellList2<ILayoutGroup<ILayoutItem>>)cell;
				var section = container.Item as ISectionRegion;
				if (section is { NewSection: true })
				{
					sections[row] = section;
				}
				// The reverse pass starts past the last child and steps back, so both passes key each
				// child by the same cumulative row position.
				if (reverse) row += container.Cells.Sum(c => c.RowSpan);
				foreach (var element in reverse ? container.Cells.Reverse() : container.Cells)
				{
					if (reverse) row -= element.RowSpan;
					CollectSections(element, sections, row, reverse);
					if (!reverse) row += element.RowSpan;
				}
			}
		}
		/// <summary>
		/// Returns one height per row covered by the cell, starting from all zeros.
		/// </summary>
		public static int[] CollectRowHeights(IGridCell2<ILayoutGroup<ILayoutItem>> cell)
		{
			var heights = new int[cell.RowSpan];
			CollectHeights(cell, heights, 0);
			return heights;
		}
		/// <summary>
		/// Heights depend on visiting order: a spanning cell compares its size with the rows
		/// already filled in, so rows set later are not part of that comparison.
		/// </summary>
		private static void CollectHeights(IGridCell2<ILayoutGroup<ILayoutItem>> cell, int[] heights, int offset)
		{
			if (cell is ContentCell<ILayoutGroup<ILayoutItem>>)
			{
				if (cell.RowSpan == 1)
				{
					heights[offset] = Math.Max(heights[offset], cell.Size);
				}
				else if (cell.RowSpan > 1)
				{
					// Example: rows already at 10 and 20, cell of size 45 spanning both: sum 30,
					// remaining 15, so the last row becomes 35 and the first stays 10.
					var sum = SumRange(heights, offset, cell.RowSpan);
					var remaining = cell.Size - sum;
					if (remaining > 0)
					{
						var last = offset + cell.RowSpan - 1;
						heights[last] += remaining;
					}
				}
			}
			else if (cell is CellList2<ILayoutGroup<ILayoutItem>>)
			{
				var container = (CellList2<ILayoutGroup<ILayoutItem>>)cell;
				var row = offset;
				switch (container.Direction)
				{
					// Row children all start at the same row, so the offset is not advanced; they
					// are visited last to first.
					case GridDirection.Row:
						foreach (var g in container.Cells.Reverse())
						{
							CollectHeights(g, heights, row);
						}
						break;
					// Column children are stacked, so each starts below the previous one's rows.
					case GridDirection.Column:
						foreach (var g in container.Cells)
						{
							CollectHeights(g, heights, row);
							row += g.RowSpan;
						}
						break;
				}
			}
			else if (cell is GridCellBase<ILayoutGroup<ILayoutItem>>)
			{
				((GridCellBase<ILayoutGroup<ILayoutItem>>)cell).GetHeights().CopyTo(heights, offset);
			}
		}
		/// <summary>
		/// Plain sum of count values from start; indexes past the array end throw.
		/// </summary>
		public static int SumRange(int[] values, int start, int count)
		{
			int sum = 0;
			for (int i = 0; i < count; i++)
			{
				sum += values[start + i];
			}
			return sum;
		}
		/// <summary>
		/// Produces one stripe per column, pairing each column's cells with a size from sizes,
		/// reversed when reverse is set so the sizes follow the mirrored columns.
		/// </summary>
		public static LazyList<LayoutExtensions3.Stripe<T>> FillColumnData<T>(IGridCell2<ILayoutGroup<T>> cell, int[] sizes, bool reverse = false)
		{
			var columns = Enumerable.Range(0, cell.ColSpan).Select(_ => new List<LayoutExtensions3.Cell<T>>()).ToArray();
			FillCellColumns(columns, 0, 0, cell, reverse);
			var headers = reverse ? Enumerable.Reverse(sizes) : sizes;
			return LazyListExtensions.ToLazyList(columns.ZipEx(headers, (cells, hdr) => new LayoutExtensions3.Stripe<T>(cells, hdr)));
		}
		/// <summary>
		/// row is advanced for column containers but only col decides where a content cell lands.
		/// </summary>
		private static void FillCellColumns<T0>(List<LayoutExtensions3.Cell<T0>>[] columns, int row, int col, IGridCell2<ILayoutGroup<T0>> cell, bool reverse)
		{
			if (cell is ContentCell<ILayoutGroup<T0>>)
			{
				// The span must fit inside the column array, otherwise the call throws before
				// anything is added.
				if (cell.ColSpan <= 0 || col + cell.ColSpan > columns.Length || cell.RowSpan <= 0)
				{
					throw new ArgumentOutOfRangeException("cell");
				}
				var content = (ContentCell<ILayoutGroup<T0>>)cell;
				// Mirrors the span when reverse is set. Example: 5 columns, col 1, ColSpan 2 gives
				// index 2, so the cell covers columns 2 and 3 instead of 1 and 2.
				var index = reverse ? columns.Length - (cell.ColSpan - 1) - col - 1 : col;
				columns[index].Add(new LayoutExtensions3.Cell<T0>(content.Content, content.Item, cell.RowSpan, cell.ColSpan, Arrangement.Both, content.Arrangement, false));
				// The first column gets the real cell with its full ColSpan; each further column
				// it covers gets this placeholder with default content and a span of 1, so every
				// column list still accounts for that row.
				var hole = new LayoutExtensions3.Cell<T0>(default, content.Item, cell.RowSpan, 1, Arrangement.Both, content.Arrangement, false);
				for (int i = 1; i < cell.ColSpan; i++)
				{
					columns[index + i].Add(hole);
				}
			}
			else if (cell is CellList2<ILayoutGroup<T0>>)
			{
				var container = (CellList2<ILayoutGroup<T0>>)cell;
				foreach (var e2 in container.Cells)
				{
					FillCellColumns(columns, row, col, e2, reverse);
					if (container.Direction == GridDirection.Column)
					{
						row += e2.RowSpan;
					}
					else
					{
						col += e2.ColSpan;
					}
				}
			}
			else if (cell is GridCellBase<ILayoutGroup<T0>>)
			{
				((GridCellBase<ILayoutGroup<T0>>)cell).FillColumns(columns, x => x, reverse);
			}
		}
		public static IGridCell2<T> MakeCol<T>(int size, LazyList<IBlockLayoutResult<IGridCell2<T>>> results) => MakeCol<T>(size, results, null);
		public static IGridCell2<T> MakeCol<T>(int size, LazyList<IBlockLayoutResult<IGridCell2<T>>> results, object item) => MakeCol<T>(size, LazyListExtensions.Select<IBlockLayoutResult<IGridCell2<T>>, IGridCell2<T>>(results, x => x.Body), item);
		/// <summary>
		/// A null list gives null. The column's row span is the total of its children's and its
		/// width is the widest child's.
		/// </summary>
		public static IGridCell2<T> MakeCol<T>(int size, LazyList<IGridCell2<T>> cells, object item = null)
		{
			if (cells == null)
			{
				return null;
			}
			var rowspan = cells.Sum(x => x.RowSpan);
			var colspan = cells.Max(x => x.ColSpan);
			return new CellList2<T>(cells, GridDirection.Column, size, rowspan, colspan, item);
		}
		/// <summary>
		/// Chop lays out the items and, after a split, uses the first function to build each item's
		/// continuation for the next page and the second to join one page's results into a single
		/// row container.
		/// </summary>
		public static ILayoutGroup<IGridCell2<T>> GridRow2<T>(LazyList<ILayoutGroup<IGridCell2<T>>> items, Func<object, ILayoutGroup<T>> filler, object item = null)
		{
			if (items == null)
			{
				return null;
			}
			return LayoutCombinators.Chop<IGridCell2<T>, CellList2<T>>(items, x =>
			{
				return LazyListExtensions.Zip<IBlockLayoutResult<IGridCell2<T>>, ILayoutGroup<IGridCell2<T>>, ILayoutGroup<IGridCell2<T>>>(x, items, (cell, tail) =>
				{
					// Content cells: a split one continues from its tail, marked Last and not
					// repeatable; a finished repeatable one is laid out again from the original
					// item; any other finished one gets filler content for its item, keeping its
					// spans, marked Last and not repeatable.
					if (cell.Body is ContentCell<T> el)
					{
						if (cell.IsSplit)
						{
							return LayoutCombinators.Select<ContentCell<T>, IGridCell2<T>>(cell.Tail, z => ((ContentCell<T>)z.Body).UpdateArrangementAndRepeatable(Arrangement.Last, false));
						}
						else if (el.Repeatable)
						{
							return LayoutCombinators.Select<IGridCell2<T>, IGridCell2<T>>(tail, z => z.Body);
						}
						else
						{
							return LayoutCombinators.Select<ContentCell<T>, T>(filler(el.Item), z => new ContentCell<T>(z.Body, z.Size, el.RowSpan, el.ColSpan, el.Item, Arrangement.Last, false));
						}
					}
					else
					{
						// A finished nested grid is rebuilt as a new row from filler content for
						// its cells, while a split one continues from its tail.
						if (cell.IsSplit == false)
						{
							return GridRow2<T>(LazyListExtensions.ToLazyList(GetCells(cell.Body, filler)), filler);
						}
						else
						{
							return cell.Tail;
						}
					}
				});
			}, (size, y) =>
			{
				// The row's width is the sum of its cells' column spans and its height in rows is
				// the tallest cell's, to which every cell is stretched below.
				var width = y.Sum(z => z.Body.ColSpan);
				var rowspan = y.Max(z => z.Body.RowSpan);
				var allCompleted = LazyListExtensions.All(y, z => z.IsCompleted);
				return new CellList2<T>(LazyListExtensions.Select<IBlockLayoutResult<IGridCell2<T>>, IGridCell2<T>>(y, x =>
				{
					var cell = x.Body.UpdateRowSpan(rowspan);
					if (cell is ContentCell<T> cell2)
					{
						// Unless the whole row finished on this page, a content cell keeps only
						// the First flag of its arrangement, except an unsplit repeatable one,
						// which is left as is.
						var updateArrangement = !x.IsSplit && cell2.Repeatable;
						if (allCompleted || updateArrangement)
						{
							return cell2;
						}
						return cell2.UpdateArrangement(cell2.Arrangement & Arrangement.First);
					}
					if (!allCompleted && !x.IsSplit)
					{
						return UnrepeatCell(cell);
					}
					return cell;
				}), GridDirection.Row, size, rowspan, width, item);
			});
		}

		/// <summary>
		/// Yields filler layouts for the content cells that continue a finished nested grid: every
		/// child of a row container, but only the last child of a column container.
		/// </summary>
		static IEnumerable<ILayoutGroup<IGridCell2<T0>>> GetCells<T0>(IGridCell2<T0> cell, Func<object, ILayoutGroup<T0>> filler)
		{
			if (cell is CellList2<T0> container)
			{
				if (container.Direction == GridDirection.Row)
				{
					foreach (var x in Enumerable.SelectMany(container.Cells, e => GetCells(e, filler)))
					{
						yield return x;
					}
				}
				else if (container.Direction == GridDirection.Column)
				{
					foreach (var x in GetCells(LazyListExtensions.Last(container.Cells).Head, filler))
					{
						yield return x;
					}
				}
			}
			else if (cell is ContentCell<T0> content)
			{
				yield return LayoutCombinators.Select<ContentCell<T0>, T0>(filler(content.Item), x => new ContentCell<T0>(x.Body, x.Size, content.RowSpan, content.ColSpan, content.Item, Arrangement.Last, false));
			}
		}

		/// <summary>
		/// Applied to unsplit non-content cells when the row does not finish: content cells keep
		/// only the First flag, row containers apply this to all children, column containers only
		/// to their last child.
		/// </summary>
		static IGridCell2<T0> UnrepeatCell<T0>(IGridCell2<T0> cell)
		{
			if (cell is CellList2<T0>)
			{
				var container = (CellList2<T0>)cell;
				if (container.Direction == GridDirection.Row)
				{
					var cells = LazyListExtensions.Select<IGridCell2<T0>, IGridCell2<T0>>(container.Cells, e => UnrepeatCell(e));
					return container.UpdateElements(cells);
				}
				else if (container.Direction == GridDirection.Column)
				{
					var last_cell = LazyListExtensions.Last(container.Cells).Head;
					// Keeps all children but the last and appends the changed last child.
					var cells = LazyListExtensions.Take(container.Cells, LazyListExtensions.Count(container.Cells) - 1) | LazyListExtensions.Cons(UnrepeatCell(last_cell));
					return container.UpdateElements(cells);
				}
			}
			if (cell is ContentCell<T0>)
			{
				var content = (ContentCell<T0>)cell;
				return content.UpdateArrangement(content.Arrangement & Arrangement.First);
			}
			return cell;
		}

		/// <summary>
		/// Wraps each layout result in a one-row cell spanning hspan columns. A minSize of 0 or
		/// ignoreMinSize leaves the height as laid out; otherwise the cell is padded to minSize.
		/// </summary>
		public static ILayoutGroup<IGridCell2<T>> InCell<T>(object item, ILayoutGroup<T> layout, int hspan, int minSize = 0, Func<object, ILayoutGroup<T>> filler = null, bool repeatable = true, bool ignoreMinSize = false)
		{
			var cell = LayoutCombinators.Select<ContentCell<T>, T>(layout, x => new ContentCell<T>(x.Body, x.Size, 1, hspan, item, Arrangement.Both, repeatable));
			if (minSize == 0 || ignoreMinSize == true)
			{
				return cell;
			}
			else
			{
				return EnsureMinSize(cell, filler, minSize);
			}
		}

		/// <summary>
		/// Failed results, page breaks and results already at least minSize pass through unchanged.
		/// </summary>
		private static ILayoutGroup<IGridCell2<T0>> EnsureMinSize<T0>(ILayoutGroup<ContentCell<T0>> layout, Func<object, ILayoutGroup<T0>> filler, int minSize)
		{
			return new ILayoutGroup<IGridCell2<T0>>(xx =>
			{
				var pv = layout(xx);
				if (pv.IsFailed || pv.IsPageBreak)
				{
					return pv;
				}
				var value = pv.Body;
				if (value.Size >= minSize)
				{
					return pv;
				}
				// When less room than minSize is left, the cell takes all of it and the rest of
				// the minimum moves to the next page. Example: minSize 100, 60 available, content
				// of 40 finished: the cell is 60 high here, and the next page starts with filler
				// content for the item, padded to at least 40.
				if (xx < minSize)
				{
					if (pv.IsCompleted)
					{
						return SectionResults.Split<IGridCell2<T0>>(xx, value.UpdateSize(xx), pv.IsPageBreakAfter ?
							LayoutCombinators.PageBreakAfter<IGridCell2<T0>>(EnsureMinSize(LayoutCombinators.Select<ContentCell<T0>, T0>(filler(value.Item), z => value.UpdateContentAndSize(z.Body, z.Size)), filler, minSize - xx), EndSection.PageBreak) :
							EnsureMinSize(LayoutCombinators.Select<ContentCell<T0>, T0>(filler(value.Item), z => value.UpdateContentAndSize(z.Body, z.Size)), filler, minSize - xx), EndSection.None);
					}
					return SectionResults.Split<IGridCell2<T0>>(xx, value.UpdateSize(xx), EnsureMinSize(pv.Tail, filler, minSize - xx), EndSection.None);
				}
				// Enough room: the cell grows to exactly minSize, keeping its completion,
				// page-break-after or split state.
				if (pv.IsCompleted)
				{
					if (pv.IsPageBreakAfter)
					{
						return SectionResults.PageBreakAfter<ContentCell<T0>>(minSize, value.UpdateSize(minSize), pv.EndSection);
					}
					return SectionResults.Complete<ContentCell<T0>>(minSize, value.UpdateSize(minSize), pv.EndSection);
				}
				return SectionResults.Split<ContentCell<T0>>(minSize, value.UpdateSize(minSize), pv.Tail, EndSection.None);
			});
		}

		/// <summary>
		/// Each header stripe becomes one grid row, and the first stripe's total RowSpan becomes
		/// the grid's column span, so headers must hold at least one stripe.
		/// </summary>
		public static IGridCell2<ILayoutGroup<T>> InHeader<T>(IList<LayoutExtensions3.StripeLayoutResult<ILayoutGroup<T>>> headers, int pageBreakIndex)
		{
			var width = headers[0].Cells.Sum(x => x.RowSpan);
			return new HeaderGrid<T>(headers, pageBreakIndex, 0, headers.Count, width);
		}
		/// <summary>
		/// Transposed header: rows are the header stripes and columns are positions along each
		/// stripe.
		/// </summary>
		class HeaderGrid<T0> : GridCellBase<ILayoutGroup<T0>>
		{
			readonly IList<LayoutExtensions3.StripeLayoutResult<ILayoutGroup<T0>>> _headers;
			readonly int _pageBreakIndex;
			public HeaderGrid(IList<LayoutExtensions3.StripeLayoutResult<ILayoutGroup<T0>>> headers, int pageBreakIndex, int size, int rowSpan, int colSpan) : base(size, rowSpan, colSpan)
			{
				_headers = headers;
				_pageBreakIndex = pageBreakIndex;
			}
			public override IGridCell2<ILayoutGroup<T0>> UpdateRowSpan(int rowSpan)
			{
				return new HeaderGrid<T0>(_headers, _pageBreakIndex, Size, rowSpan, ColSpan);
			}
			/// <summary>
			/// One height per stripe, copied as is into the row heights by CollectHeights.
			/// </summary>
			public override int[] GetHeights()
			{
				return _headers.Select(x => x.Size).ToArray();
			}
			/// <summary>
			/// Places each stripe's cells into a column-by-stripe table, swapping row and column
			/// spans for the transposition, then appends the filled entries of each column in
			/// stripe order.
			/// </summary>
			public override void FillColumns<TR>(List<LayoutExtensions3.Cell<TR>>[] target, Func<ILayoutGroup<T0>, ILayoutGroup<TR>> selector, bool reverse)
			{
				var HeaderItemCount = _headers[0].Cells.Sum(x => x.RowSpan);
				var stripeCount = _headers.Count;
				LayoutExtensions3.Cell<TR>[][] columns = new LayoutExtensions3.Cell<TR>[HeaderItemCount][];
				for (int i = 0; i < HeaderItemCount; i++)
				{
					columns[i] = new LayoutExtensions3.Cell<TR>[stripeCount];
				}
				for (int j = 0; j < _headers.Count; j++)  // for each header stripe
				{
					var header = _headers[j];
					int y = 0;
					foreach (var x in header.Cells)
					{
						if (!x.IsHole())
						{
							// Same mirroring as FillCellColumns. Example: 4 positions, y 0,
							// RowSpan 2 gives iy 2, covering positions 2 and 3.
							var iy = reverse ? HeaderItemCount - (x.RowSpan - 1) - y - 1 : y;
							// The last argument is true for cells starting at or after the page
							// break index.
							columns[iy][j] = new LayoutExtensions3.Cell<TR>(selector(x.Body), x.Item, x.ColSpan, x.RowSpan, Arrangement.Both, x.Arrangement, y >= _pageBreakIndex);
							for (int index2 = 1; index2 < x.RowSpan; index2++)
							{
								columns[iy + index2][j] = new LayoutExtensions3.Cell<TR>(default, x.Item, x.ColSpan, 1, Arrangement.Both, x.Arrangement, y >= _pageBreakIndex);
							}
						}
						y += x.RowSpan;
					}
				}
				for (int k = 0; k < HeaderItemCount; k++)
				{
					for (int i = 0; i < stripeCount; i++)
					{
						var cell = columns[k][i];
						// Entries left empty, such as those skipped for holes, are not added to
						// the target.
						if (!cell.IsEmpty)
						{
							target[k].Add(cell);
						}
					}
				}
			}
			public override string ToString()
			{
				return string.Format("Header len={1} ({0})", string.Join(",", _headers.Select(x => x.ToString()).ToArray()), Size);
			}
		}
	}
}
