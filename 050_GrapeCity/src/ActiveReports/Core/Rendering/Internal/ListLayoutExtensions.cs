/*
 * Lays out list report items as nested segment factories: the outer factory slices content by
 * available height, and each resulting segment is sliced again by available width. ListLayout
 * filters out hidden contents and lays each one out. It applies the first cell's page break,
 * optionally pre-measures the items, then stacks them in one vertical column or, for grids with
 * more than one row or column, in a multi-cell grid. Horizontal growth regroups items and reuses
 * MultiVerticalStack. MultiVerticalStack fits rows into the page height and defers leftover items
 * and split tails. MultiHorizontalStackContent slices those rows by width and defers columns that
 * do not fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Direction = GrapeCity.ActiveReports.Layout.Direction;
	/// <summary>
	/// Layout for <see cref="IList"/>.
	/// </summary>
	internal static class ListLayoutExtensions
	{
		/// <summary>
		/// Number of items FixRowHeight pre-measures together in one ParallelMap batch.
		/// </summary>
		private const int parallelismDegree = 3;
		/// <summary>
		/// Counts calls to OnDemand factories that reused the pre-computed slice; shared by all
		/// lists.
		/// </summary>
		private static int _hitcount = 0;
		/// <summary>
		/// Counts every call to an OnDemand factory, reused or not.
		/// </summary>
		private static int _allCount = 0;

		/// <summary>
		/// Layout functions for the specified <see cref="ITocList"/>.
		/// </summary>
		/// <param name="context">Layout context.</param>
		/// <param name="list">List.</param>
		/// <returns>Layout result.</returns>
		public static SegmentFactory<SegmentFactory<DirectionalComposite>> TocListLayout(this LayoutContext2 context, ITocList list)
		{
			var height = (int)list.Height.ToTwips();
			var listWidth = (int)list.Width.ToTwips();
			var isEmpty = !list.Contents.Any();
			var items = ListLayout(context, list, UnitConverter.Size(list));
			// In FPL mode the minimum size is the list's own height; otherwise it is the size the
			// items report when offered that height. Each produced segment factory is wrapped so
			// its composite uses the size TakeAtLeast passes, or the cell's height when that is
			// null.
			return LayoutCombinators.TakeAtLeast<SegmentFactory<DirectionalComposite>, SegmentFactory<DirectionalComposite>>(items, context.IsFpl ? height : items(height).Size, (sz, item) => new SegmentFactory<DirectionalComposite>(vspace =>
			{
				// An empty TOC list is as wide as the list but no wider than the offered space,
				// e.g. vspace 5000 and list width 7200 give 5000.
				return LayoutCombinators.Convert(item(vspace), cell => new DirectionalComposite(cell.Direction, cell.Item, isEmpty ? Math.Min(vspace, listWidth) : cell.Width, sz ?? cell.Height, cell.Content));
			}));
		}

		/// <summary>
		/// Layout functions for the specified <see cref="IList"/>.
		/// </summary>
		/// <param name="context">Layout context.</param>
		/// <param name="list">List.</param>
		/// <param name="itemSize">Item size.</param>
		/// <returns>Layout functions.</returns>
		public static SegmentFactory<SegmentFactory<DirectionalComposite>> ListLayout(this LayoutContext2 context, IList list, Size<int> itemSize)
		{
			// A list with no rows still occupies its area through one divisible empty item sized
			// to the list.
			if (list.NoRows)
			{
				var height = UnitConverter.ToLayoutUnits(list.Height);
				return LayoutHelpers.VerticalStack(LazyListExtensions.Cons(LayoutHelpers.Divisible<ILayoutItem>(UnitConverter.ToLayoutUnits(list.Width), height, (w, h) => EmptyItem.Instance)), list);
			}

			var root = LazyListExtensions.ToLazyList(VisibilityFilterExtensions.VisibilityFilter(list.Contents, false));
			// The code treats a null root as no visible content, which leaves items null below.
			var firstCell = root != null ? LazyListExtensions.FirstOrDefault(root) : null;
			// The first visible cell's page break and end section are applied to the whole
			// sequence of items.
			var mainPageBreak = firstCell == null ? PageBreakLocation.None : firstCell.PageBreak;
			var endSection = firstCell == null ? EndSection.Term : firstCell.EndSection;

			int contentWidth, contentHeight;
			// Grid cells take the first cell's size when it is valid and nonzero; otherwise the
			// item size is shared across the grid's span, e.g. width 3000 with 3 columns growing
			// Down gives 1000 per cell.
			if (list is IListGrid listGrid && listGrid.RowsOrColumnsCount > 1)
			{
				var contentWidthLength = firstCell?.Width;
				contentWidth = contentWidthLength?.IsZero == false && contentWidthLength?.IsValid == true
					? UnitConverter.ToLayoutUnits(firstCell.Width)
					: (listGrid.GrowDirection == GrowDirection.Down || listGrid.GrowDirection == GrowDirection.Up ? itemSize.Width / listGrid.RowsOrColumnsCount : itemSize.Width);
				var contentHeightLength = firstCell?.Height;
				contentHeight = contentHeightLength?.IsZero == false && contentHeightLength?.IsValid == true
					? UnitConverter.ToLayoutUnits(firstCell.Height)
					: (listGrid.GrowDirection == GrowDirection.Right || listGrid.GrowDirection == GrowDirection.Left ? itemSize.Height / listGrid.RowsOrColumnsCount : itemSize.Height);
			}
			else
			{
				contentWidth = itemSize.Width;
				contentHeight = itemSize.Height;
			}

			// Cells are laid out lazily, each measured with the cell size computed above.
			var items = root != null
				? LayoutCombinators.ApplyPageBreak(
					LazyListExtensions.ToLazyList(LazyListExtensions.Select(root, cell => ListContentLayout(context, cell, contentWidth, contentHeight))),
					mainPageBreak,
					endSection)
				: null;

			// Lists whose name contains this marker get their items pre-measured through
			// FixRowHeight.
			if (list.Name.Contains("_para_"))
			{
				items = LazyListExtensions.ToLazyList(FixRowHeight(items));
			}

			SegmentFactory<SegmentFactory<DirectionalComposite>> stack;
			if (list is IListGrid listGridContentSizeDifferent && listGridContentSizeDifferent.RowsOrColumnsCount > 1)
			{
				// Right and Left growth stack rows horizontally; Up and Left reverse the order of
				// cells within each row.
				stack = MultiStack(items, new StackOptions
				{
					Count = listGridContentSizeDifferent.RowsOrColumnsCount,
					Direction = listGridContentSizeDifferent.GrowDirection == GrowDirection.Right || listGridContentSizeDifferent.GrowDirection == GrowDirection.Left ? Direction.Horizontal : Direction.Vertical,
					Width = contentWidth,
					Height = contentHeight,
					Reverse = listGridContentSizeDifferent.GrowDirection == GrowDirection.Up || listGridContentSizeDifferent.GrowDirection == GrowDirection.Left,
					Item = list
				});
			}
			else
			{
				stack = LayoutHelpers.VerticalStack(items, list);
			}

			return LayoutCombinators.SuppressPageBreaks(stack, list.PageBreakAtStart);
		}

		internal static SegmentFactory<SegmentFactory<DirectionalComposite>> StackContent(this LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> content, int count, int width, int height, bool reverse, Direction direction, object item)
		{
			// The null check covers only this entry point; ListLayout may pass a null list to
			// MultiStack directly.
			if (content == null) throw new ArgumentNullException(nameof(content));
			return MultiStack(content, new StackOptions { Count = count, Width = width, Height = height, Direction = direction, Reverse = reverse, Item = item });
		}

		/// <summary>
		/// Shared settings for grid stacking: Count cells per row, each Width by Height, with Item
		/// as the owner of the built composites.
		/// </summary>
		private class StackOptions
		{
			public int Count { get; set; }
			public Direction Direction { get; set; }
			public bool Reverse { get; set; }
			public int Width { get; set; }
			public int Height { get; set; }
			public object Item { get; set; }

			public StackOptions()
			{
			}

			public StackOptions(int count, Direction direction, bool reverse, int width, int height, object item)
			{
				Count = count;
				Direction = direction;
				Reverse = reverse;
				Width = width;
				Height = height;
				Item = item;
			}

			/// <summary>
			/// MultiHorizontalStack changes a copy, so the options captured by other factories stay
			/// unchanged when a factory runs again.
			/// </summary>
			public StackOptions Clone()
			{
				return new StackOptions(Count, Direction, Reverse, Width, Height, Item);
			}
		}

		private static SegmentFactory<SegmentFactory<DirectionalComposite>> MultiStack(this LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> items, StackOptions options)
		{
			return options.Direction != Direction.Vertical
				? items.MultiHorizontalStack(options)
				: items.MultiVerticalStack(options);
		}

		private static SegmentFactory<SegmentFactory<DirectionalComposite>> MultiVerticalStack(this LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> items, StackOptions options)
		{
			return new SegmentFactory<SegmentFactory<DirectionalComposite>>(estimateSize =>
			{
				// A non-positive height, or no items at all, gives a failed slice.
				var result = SliceResults.Fail<SegmentFactory<DirectionalComposite>>();
				if (estimateSize <= 0)
					return result;
				var rows = new List<List<ILayoutSegment<SegmentFactory<ILayoutItem>>>>();
				var newItems = MeasureMultiVerticalContent(rows, items, options, estimateSize);
				// Items that did not fit become a new stack with the same options, built for the
				// next page.
				var head = newItems != null ? MultiVerticalStack(newItems, options) : null;
				// With no measured row, any remaining items move to the next page through a page
				// break.
				if (rows.Count == 0)
					return head == null
						? result
						: SliceResults.PageBreak(head, EndSection.PageBreak);
				var line = MultiHorizontalStackContent(rows, options);
				// Height used is the sum of each row's tallest cell; the line is then sliced by
				// width.
				return SliceResults.SplitOrComplete(rows.Sum(list => list.Max(cell => cell.Size)), line, head, EndSection.None);
			});
		}

		private static LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> MeasureMultiVerticalContent(List<List<ILayoutSegment<SegmentFactory<ILayoutItem>>>> rows, LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> items, StackOptions options, int estimateSize)
		{
			var usedHeight = 0;
			var rest = items;
			// Row height is capped at the offered height, so the first row is always attempted.
			var itemHeight = options.Height > estimateSize ? estimateSize : options.Height;
			while (rest != null && estimateSize >= usedHeight + itemHeight)
			{
				var row = new List<ILayoutSegment<SegmentFactory<ILayoutItem>>>();
				var rowHeight = itemHeight;
				var tails = new List<SegmentFactory<SegmentFactory<ILayoutItem>>>();
				var availableHeight = estimateSize - usedHeight;
				for (; rest != null && row.Count < options.Count; rest = ~rest)
				{
					// Every cell in a row is sliced with the height left on the page; a page break
					// inside a grid row is ignored by taking its tail at the same height.
					var res = rest.Head(availableHeight);
					if (res.IsPageBreak)
						res = res.Tail(availableHeight);
					rowHeight = Math.Max(rowHeight, res.Size);
					row.Add(res);
				}

				// fill empty because of count options
				if (rest == null && row.Count < options.Count)
				{
					// When items run out mid-row, the row is padded to Count with empty cells as
					// tall as its first cell, keeping columns aligned.
					var emptyHeight = row.FirstOrDefault()?.Size ?? itemHeight;
					var empty = SliceResults.Complete(emptyHeight, LayoutCombinators.Empty(EmptyItem.New(options.Width, emptyHeight)), EndSection.None);
					row.AddRange(Enumerable.Repeat(empty, options.Count - row.Count));
				}

				// If any cell split, the next row gets one entry per column: the tail of a split
				// cell or a zero-height empty for a completed one. For example, A complete, B
				// split, C complete gives [empty, B tail, empty], so B continues in column 2.
				if (row.Any(cell => cell.IsSplit))
				{
					foreach (var cell in row)
					{
						if (cell.IsCompleted)
							tails.Add(LayoutCombinators.Empty(LayoutCombinators.Empty(EmptyItem.New(options.Width, 0))));
						if (cell.IsSplit)
							tails.Add(cell.Tail);
					}
				}

				usedHeight += rowHeight;
				// The row is reversed for display only after its tails are collected, so tail
				// order matches the next row before that row is reversed too.
				if (options.Reverse)
					row.Reverse();
				if (tails.Count > 0)
					rest = LazyListExtensions.Concat(LazyListExtensions.ToLazyList(tails), rest);
				rows.Add(row);
			}

			return rest;
		}

		private static void AddMultiStackRow<T>(this List<List<T>> noResultForRows, int rowIndex, T cell)
		{
			// Only one row can be added per call, so callers must reach row indexes in order from
			// 0.
			if (rowIndex > noResultForRows.Count - 1)
			{
				noResultForRows.Add(new List<T>());
			}

			noResultForRows[rowIndex].Add(cell);
		}

		private static SegmentFactory<DirectionalComposite> MultiHorizontalStackContent(List<List<ILayoutSegment<SegmentFactory<ILayoutItem>>>> rows, StackOptions options)
		{
			return new SegmentFactory<DirectionalComposite>(estimateSize =>
			{
				var currentRows = new List<List<ILayoutSegment<ILayoutItem>>>();
				var noResultForRows = new List<List<ILayoutSegment<SegmentFactory<ILayoutItem>>>>();
				// Columns are indexed by rowId, and each one adds one cell width. For example,
				// with Width 1000 and 2500 offered, columns 0 and 1 fit (1000, 2000) while column
				// 2 (3000) is deferred to the next call.
				var itemWidth = options.Width > estimateSize ? estimateSize : options.Width;
				var remainingWidth = 0;
				for (var rowId = 0; rowId < rows[0].Count; rowId++)
				{
					var newRemainingWidth = remainingWidth + itemWidth;
					var isSplit = false;
					for (var rowIndex = 0; rowIndex < rows.Count; rowIndex++)
					{
						var cell = rows[rowIndex][rowId];
						if (newRemainingWidth <= estimateSize)
						{
							var res = cell.Body(estimateSize);
							if (res.IsPageBreak)
								res = res.Tail(estimateSize);
							// Empty padding wider than the offered width is narrowed to it, so it
							// cannot push the content past the slice.
							if (res.Body is EmptyItem && res.Body.Width > estimateSize)
								res = SliceResults.Complete(res.Body.Height, EmptyItem.New(estimateSize, res.Body.Height), EndSection.None);
							if (res.IsSplit)
								isSplit = true;
							// adds items to rows that is being layouted in current call
							currentRows.AddMultiStackRow(rowIndex, res);

							remainingWidth = newRemainingWidth;
							continue;
						}
						// adds items to rows that is being layouted in next call
						noResultForRows.AddMultiStackRow(rowIndex, cell);
					}

					// When a column split across the width, each current row passes on either its
					// last cell's tail or a zero-width empty cell of the same height. This keeps
					// the deferred rows aligned.
					if (isSplit)
					{
						// fill rows, that is not completed
						for (int rowIndex = 0; rowIndex < currentRows.Count; rowIndex++)
						{
							var row = currentRows[rowIndex];
							var lastResult = row.LastOrDefault();
							if (lastResult == null)
							{
								continue;
							}
							// copy last cell
							if (lastResult.IsSplit)
								noResultForRows.AddMultiStackRow(rowIndex, SliceResults.Complete(lastResult.Body.Height, lastResult.Tail, EndSection.None));
							// fill empty because of count options
							if (lastResult.IsCompleted)
								noResultForRows.AddMultiStackRow(rowIndex, SliceResults.Complete(lastResult.Body.Height, LayoutCombinators.Empty(EmptyItem.New(0, lastResult.Body.Height)), EndSection.None));
						}
					}
				}

				var content = MultiHorizontalStackContent(currentRows, options.Item);
				if (noResultForRows.Count == 0)
					return SliceResults.Complete(content.Width, content, EndSection.None);
				// Deferred cells are laid out by a new factory over the same options when more
				// width is offered.
				return SliceResults.Split(content.Width, content, MultiHorizontalStackContent(noResultForRows, options), EndSection.None);
			});
		}

		private static SegmentFactory<SegmentFactory<DirectionalComposite>> MultiHorizontalStack(this LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> items, StackOptions options)
		{
			return new SegmentFactory<SegmentFactory<DirectionalComposite>>(estimateSize =>
			{
				var groups = new List<List<SegmentFactory<SegmentFactory<ILayoutItem>>>>();
				var rest = items;
				// Filler height is capped at the offered size.
				var itemHeight = options.Height > estimateSize ? estimateSize : options.Height;
				while (rest != null)
				{
					var line = new List<SegmentFactory<SegmentFactory<ILayoutItem>>>();
					for (; rest != null && line.Count < options.Count; rest = ~rest)
					{
						// Only the factories are collected here; slicing happens in
						// MultiVerticalStack.
						line.Add(rest.Head);
					}
					// A short last group is padded to Count with fixed-height empty cells.
					if (line.Count > 0 && line.Count < options.Count)
					{
						var fill = LayoutCombinators.Fixed(itemHeight, size => LayoutCombinators.Empty(EmptyItem.New(options.Width, size)));
						line.AddRange(Enumerable.Repeat(fill, options.Count - line.Count));
					}
					if (options.Reverse)
						line.Reverse();
					groups.Add(line);
				}

				var transposedOptions = options.Clone();
				transposedOptions.Count = groups.Count;
				transposedOptions.Direction = Direction.Vertical;
				transposedOptions.Reverse = false;
				// Groups are reordered by SelectManyTransposed and stacked vertically, with one
				// cell per group in each row and no further reversal.
				return MultiVerticalStack(LazyListExtensions.ToLazyList(EnumerableExtension.SelectManyTransposed(groups)), transposedOptions)(estimateSize);
			});
		}

		private static DirectionalComposite MultiHorizontalStackContent(IReadOnlyCollection<List<ILayoutSegment<ILayoutItem>>> rows, object item)
		{
			// Total height is the sum of each row's tallest body, and width is the widest row's
			// total. For example, rows [500x100, 500x300] and [500x200] give height 500 and width
			// 1000.
			var height = rows.Sum(list => list.Max(cell => cell.Body.Height));
			var width = rows.Max(list => list.Sum(cell => cell.Body.Width));

			var cells = rows.Select(list =>
				MultiHorizontalStackCells(
					list,
					item,
					list.Max(cell => cell.Body.Height),
					list.Sum(cell => cell.Body.Width),
					Direction.Horizontal)).Cast<ILayoutItem>();
			return new DirectionalComposite(Direction.Vertical, item, width, height, cells);
		}

		private static DirectionalComposite MultiHorizontalStackCells(ICollection<ILayoutSegment<ILayoutItem>> row, object item, int height, int width, Direction direction)
		{
			// Cells without a body are left out of the row composite.
			var body = row.Select(res => res.Body).Where(res => res != null).ToArray();
			return new DirectionalComposite(direction, item,
				width,
				height,
				body);
		}

		private static IEnumerable<SegmentFactory<SegmentFactory<ILayoutItem>>> FixRowHeight(LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> items)
		{
			// All items in a batch are first sliced at this fixed height.
			var estimateSize = 28800;
			var it = items;

			while (it != null)
			{
				// Each batch of up to parallelismDegree items is measured in parallel only when
				// enumeration reaches it; it advances once per yielded row.
				var array = LayoutCombinators.ParallelMap(LazyListExtensions.ToArray(LazyListExtensions.Take(it, parallelismDegree)), item => OnDemand(item, estimateSize));
				foreach (var row in array)
				{
					it = ~it;
					yield return row;
				}
			}
		}

		private static SegmentFactory<SegmentFactory<ILayoutItem>> OnDemand(SegmentFactory<SegmentFactory<ILayoutItem>> source, int estimateSize)
		{
			// The source is sliced once, at creation time, with the estimate given.
			var result = source(estimateSize);
			return new SegmentFactory<SegmentFactory<ILayoutItem>>(size =>
			{
				_allCount++;
				// The stored slice is reused only when it completed and is strictly smaller than
				// the requested size. For example, a complete 400 slice serves a request of 1000,
				// but a request of 300 lays the item out again.
				if (result.Size < size && result.IsCompleted)
				{
					_hitcount++;
					return result;
				}
				return source(size);
			});
		}

		private static SegmentFactory<SegmentFactory<ILayoutItem>> ListContentLayout(LayoutContext2 context, IListContent content, int? width = null, int? height = null)
		{
			// Content must implement IDocumentMapItem, or the cast throws.
			context.RegisterBookmark((IDocumentMapItem)content);
			var layout = ReportItemLayout.SelectLayout(context, content, ReportItemExtensions2.MeasureItem(content, width, height, false));
			if (content.NewSection)
			{
				// A new-section cell is wrapped in its own vertical stack owned by the cell.
				layout = LayoutHelpers.VerticalStack(LazyListExtensions.ToLazyList(new[] { layout }), content);
			}
			if (content.KeepTogether && !context.GalleyMode)
			{
				// KeepTogether is skipped in galley mode; with no section size an empty size is
				// passed.
				layout = LayoutHelpers.KeepTogether(layout, context.SectionSize ?? Size<int>.Empty);
			}
			return layout;
		}
	}
}
