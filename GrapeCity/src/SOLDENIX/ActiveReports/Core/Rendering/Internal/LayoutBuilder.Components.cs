/*
 * Builds list and table-of-contents layouts as lazy layout functions: each one takes an available
 * size and returns a block layout result. ListLayout lays out each visible content through
 * ContentLayout. It then stacks the results vertically, or as a grid when the source is a grid
 * with more than one row or column. Grid layout runs in two passes. ColumnGridStack uses FillRows
 * to group items into rows of options.Count cells within the vertical size, and LayoutRows places
 * those cells across a second size. Each pass hands whatever does not fit to a follow-on layout of
 * the same kind. RowGridStack reorders row-grouped items so that it can reuse the column path.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Direction = GrapeCity.ActiveReports.Layout.Direction;
using EndSection = GrapeCity.ActiveReports.Layout.EndSection;
using GrowDirection = GrapeCity.ActiveReports.PageReportModel.GrowDirection;
using IList = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IList;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extension methods over LayoutContext2 and lazy lists; the two counters are static state
	/// shared by every memoized layout created here.
	/// </summary>
	internal static class LayoutExtensions2
	{
		/// <summary>
		/// Number of paragraph layouts MergeTextParagraphs measures together in one ParallelMap
		/// batch.
		/// </summary>
		private const int parallelismDegree = 3;

		/// <summary>
		/// Incremented on every call of a delegate returned by Memoize, across all lists.
		/// </summary>
		private static int _allCount;

		/// <summary>
		/// Incremented only when a memoized delegate returns its precomputed result instead of
		/// laying out again.
		/// </summary>
		private static int _hitcount;

		/// <summary>
		/// Height and width are taken in twips. In FPL mode the minimum size passed to TakeAtLeast
		/// is the declared height; otherwise the list is laid out once at that height and its
		/// resulting size is used. The descriptor rewrites each composite: its height becomes sz
		/// when sz is given, and an empty TOC gets width min(vspace, listWidth). For example, an
		/// empty TOC 7200 wide laid out at vspace 5000 gets width 5000.
		/// </summary>
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> TocListLayout(this LayoutContext2 builder, ITocList source)
		{
			int listLayoutSize = (int)source.Height.ToTwips();
			int listWidth = (int)source.Width.ToTwips();
			var isEmpty = !source.Contents.Any();
			var main = builder.ListLayout(source, source.Size());
			return LayoutCombinators.TakeAtLeast(main, builder.IsFpl ? listLayoutSize : main(listLayoutSize).Size, ListViewsDescriptor);

			ILayoutGroup<DirectionalComposite> ListViewsDescriptor(int? sz, ILayoutGroup<DirectionalComposite> l2)
			{
				return new ILayoutGroup<DirectionalComposite>(TheRestOfTheViews);

				IBlockLayoutResult<DirectionalComposite> TheRestOfTheViews(int vspace)
				{
					return l2(vspace).Convert(RestOfTheViewsDescriptor);

					DirectionalComposite RestOfTheViewsDescriptor(DirectionalComposite v) => new DirectionalComposite(v.Direction, v.Item, isEmpty ? Math.Min(vspace, listWidth) : v.Width, sz ?? v.Height, v.Content);
				}
			}
		}

		public static ILayoutGroup<ILayoutGroup<DirectionalComposite>> ListLayout(this LayoutContext2 builder, IList source, Size<int> rowSize)
		{
			// A list without rows still occupies its declared area as one divisible placeholder,
			// stacked vertically.
			if (source.NoRows)
			{
				var height = source.Height.ToLayoutUnits();
				return LazyListExtensions.Cons(LayoutExtensions3.Divisible<ILayoutItem>(source.Width.ToLayoutUnits(), height, (w, h) => PlaceholderItem.Instance))
					.VerticalStack(source);
			}

			// Hidden contents are dropped first; page-break and end-section settings come from the
			// first visible content only and apply to the whole list.
			var contents = source.Contents.VisibilityFilter(false).ToLazyList();
			var firstContent = contents?.FirstOrDefault();
			var pageBreak = firstContent?.PageBreak ?? PageBreakLocation.None;
			var endSection = firstContent?.EndSection ?? EndSection.None;

			int rowsHeight;
			int columnsWidth;
			// For grids with more than one row or column, the cell size comes from the first
			// content's valid non-zero size, else from rowSize divided along the grow axis.
			// Example: Column grow, count 3, rowSize width 9000, zero content width gives cells
			// 3000 wide with height rowSize.Height.
			if (source is IListGrid ig && ig.RowsOrColumnsCount > 1)
			{
				var contentWidth = firstContent != null && !firstContent.Width.IsZero && firstContent.Width.IsValid
					? firstContent.Width.ToLayoutUnits()
					: ig.GrowDirection == GrowDirection.Column || ig.GrowDirection == GrowDirection.ColumnReverse
						? rowSize.Width / ig.RowsOrColumnsCount
						: rowSize.Width;

				var contentHeight = firstContent != null && !firstContent.Height.IsZero && firstContent.Height.IsValid
					? firstContent.Height.ToLayoutUnits()
					: ig.GrowDirection == GrowDirection.Row || ig.GrowDirection == GrowDirection.RowReverse
						? rowSize.Height / ig.RowsOrColumnsCount
						: rowSize.Height;
				rowsHeight = contentHeight;
				columnsWidth = contentWidth;
			}
			else
			{
				columnsWidth = rowSize.Width;
				rowsHeight = rowSize.Height;
			}

			var elementsProdusers = contents != null
				? contents.Select(content => ContentLayout(builder, content, columnsWidth, rowsHeight)).ToLazyList().ApplyPageBreak(pageBreak, endSection)
				: null;

			// Lists whose name contains "_para_" get their item layouts pre-measured and memoized
			// before stacking.
			if (source.Name.Contains("_para_"))
			{
				elementsProdusers = MergeTextParagraphs(elementsProdusers).ToLazyList();
			}

			ILayoutGroup<ILayoutGroup<DirectionalComposite>> stacked;
			if (source is IListGrid grid && grid.RowsOrColumnsCount > 1)
			{
				// Row and RowReverse become horizontal (RowGridStack); every other grow direction
				// is vertical; both reversed kinds set Reverse.
				var options = new LayoutOptions
				{
					Count = grid.RowsOrColumnsCount,
					Direction = grid.GrowDirection == GrowDirection.Row || grid.GrowDirection == GrowDirection.RowReverse
						? Direction.Horizontal
						: Direction.Vertical,
					Width = columnsWidth,
					Height = rowsHeight,
					Reverse = grid.GrowDirection == GrowDirection.ColumnReverse || grid.GrowDirection == GrowDirection.RowReverse,
					Item = source
				};
				stacked = elementsProdusers.GridStack(options);
			}
			else
			{
				stacked = elementsProdusers.VerticalStack(source);
			}

			return LayoutCombinators.SuppressPageBreaks(stacked, source.PageBreakAtStart);
		}

		/// <summary>
		/// Same grid stacking as ListLayout, but with explicit options; a null list is rejected
		/// here.
		/// </summary>
		internal static ILayoutGroup<ILayoutGroup<DirectionalComposite>> StackContent(this LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> content, int count, int width, int height, bool reverse, Direction direction, object item)
		{
			if (content == null)
			{
				throw new ArgumentNullException(nameof(content));
			}

			return content.GridStack(new LayoutOptions
			{
				Count = count,
				Width = width,
				Height = height,
				Direction = direction,
				Reverse = reverse,
				Item = item
			});
		}

		private static ILayoutGroup<ILayoutGroup<DirectionalComposite>> GridStack(this LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> items, LayoutOptions options)
		{
			if (options.Direction != Direction.Vertical)
			{
				return items.RowGridStack(options);
			}

			return items.ColumnGridStack(options);
		}

		/// <summary>
		/// Each call fills as many rows as fit into size; the items left over, including split
		/// tails, become a recursive ColumnGridStack with the same options. A non-positive size
		/// fails. If no row fits but items remain, the result is a page break carrying the rest.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<DirectionalComposite>> ColumnGridStack(this LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> items, LayoutOptions options)
		{
			return new ILayoutGroup<ILayoutGroup<DirectionalComposite>>(Try);

			IBlockLayoutResult<ILayoutGroup<DirectionalComposite>> Try(int size)
			{
				var reply = SectionResults.Fail<ILayoutGroup<DirectionalComposite>>();
				if (size <= 0)
				{
					return reply;
				}

				var rows = new List<List<IBlockLayoutResult<ILayoutGroup<ILayoutItem>>>>();
				var rest = FillRows(rows, items, options, size);
				var restOfGrid = rest != null ? rest.ColumnGridStack(options) : null;
				if (rows.Count == 0)
				{
					if (restOfGrid == null)
					{
						return reply;
					}

					return SectionResults.PageBreak<ILayoutGroup<DirectionalComposite>>(restOfGrid, EndSection.PageBreak);
				}

				var grid = LayoutRows(rows, options);
				// The reported size is the sum of each row's tallest cell; for example, rows
				// {100,250} and {300,120} report 250+300=550.
				return SectionResults.SplitOrComplete<ILayoutGroup<DirectionalComposite>>(rows.Sum(row => row.Max(cell => cell.Size)), grid, restOfGrid, EndSection.None);
			}
		}

		/// <summary>
		/// Appends rows to the given list and returns the items not consumed. Each cell is laid out
		/// against the remaining height, and a page-break result is replaced by its tail laid out
		/// at the same height.
		/// </summary>
		private static LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> FillRows(List<List<IBlockLayoutResult<ILayoutGroup<ILayoutItem>>>> rows, LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> items, LayoutOptions options, int size)
		{
			var size2 = 0;
			var rest = items;
			var localSize = options.Height > size ? size : options.Height;
			// A new row starts only while one more cell height (options.Height capped at size)
			// still fits. With size 1000 and height 400, rows start at 0 and 400; if the first
			// row's tallest cell is 700, the second row would need 1100, so filling stops after
			// one row.
			while (rest != null && size >= size2 + localSize)
			{
				var row = new List<IBlockLayoutResult<ILayoutGroup<ILayoutItem>>>();
				var localyIterationHeight = localSize;
				var partials = new List<ILayoutGroup<ILayoutGroup<ILayoutItem>>>();
				var localSize2 = size - size2;
				for (; rest != null && row.Count < options.Count; rest = ~rest)
				{
					var result = rest.Head(localSize2);
					if (result.IsPageBreak)
					{
						result = result.Tail(localSize2);
					}

					// Row height is the tallest cell, but never less than localSize.
					localyIterationHeight = Math.Max(localyIterationHeight, result.Size);
					row.Add(result);
				}

				// The short last row is padded with empty placeholders sized like its first cell,
				// so every row holds exactly Count cells; LayoutRows indexes rows[j][i] using
				// rows[0].Count.
				if (rest == null && row.Count < options.Count)
				{
					int restItemHeight = row.FirstOrDefault()?.Size ?? localSize;
					var lastRows = SectionResults.Complete<ILayoutGroup<PlaceholderItem>>(restItemHeight, LayoutCombinators.Empty<PlaceholderItem>(PlaceholderItem.New(options.Width, restItemHeight)), EndSection.None);
					var lastRowsCount = options.Count - row.Count;
					row.AddRange(Enumerable.Repeat(lastRows, lastRowsCount));
				}

				// When any cell split, its continuation is queued ahead of the remaining items: a
				// zero-height placeholder for each completed cell and the tail of each split one,
				// keeping columns aligned in the next row.
				if (row.Any(r => r.IsSplit))
				{
					foreach (var part in row)
					{
						if (part.IsCompleted)
						{
							partials.Add(LayoutCombinators.Empty<ILayoutGroup<PlaceholderItem>>(LayoutCombinators.Empty<PlaceholderItem>(PlaceholderItem.New(options.Width, 0))));
						}

						if (part.IsSplit)
						{
							partials.Add(part.Tail);
						}
					}
				}

				size2 += localyIterationHeight;
				// Partials were collected before the reversal, so continuation cells are reversed
				// again within their own row.
				if (options.Reverse)
				{
					row.Reverse();
				}

				if (partials.Count > 0)
				{
					rest = partials.ToLazyList().Concat(rest);
				}

				rows.Add(row);
			}

			return rest;
		}

		/// <summary>
		/// Adds at most one new row, so index must not exceed rows.Count; otherwise the indexer
		/// throws.
		/// </summary>
		private static void AddToRow<T>(this List<List<T>> rows, int index, T value)
		{
			if (index > rows.Count - 1)
			{
				rows.Add(new List<T>());
			}

			rows[index].Add(value);
		}

		/// <summary>
		/// Second pass across the other axis: vspace is the width budget here. Columns are placed
		/// while their cumulative width fits; cells of columns that do not fit go into
		/// completedRows, which becomes a follow-on LayoutRows split.
		/// </summary>
		private static ILayoutGroup<DirectionalComposite> LayoutRows(List<List<IBlockLayoutResult<ILayoutGroup<ILayoutItem>>>> rows, LayoutOptions options)
		{
			return new ILayoutGroup<DirectionalComposite>(Arrange);

			IBlockLayoutResult<DirectionalComposite> Arrange(int vspace)
			{
				var bodies = new List<List<IBlockLayoutResult<ILayoutItem>>>();
				var completedRows = new List<List<IBlockLayoutResult<ILayoutGroup<ILayoutItem>>>>();
				// Example: Width 3000 and vspace 8000 place columns ending at 3000 and 6000; a
				// third would reach 9000, so its cells are deferred.
				var localWidth = options.Width > vspace
					? vspace
					: options.Width;
				var yieldedSize = 0;
				for (var i = 0; i < rows[0].Count; i++)
				{
					var localCurrentSize = yieldedSize + localWidth;
					var partial = false;
					for (var j = 0; j < rows.Count; j++)
					{
						var cell = rows[j][i];
						if (localCurrentSize <= vspace)
						{
							var result = cell.Body(vspace);
							if (result.IsPageBreak)
							{
								result = result.Tail(vspace);
							}

							// Placeholders wider than the budget are narrowed to vspace and keep
							// their height.
							if (result.Body is PlaceholderItem && result.Body.Width > vspace)
							{
								result = SectionResults.Complete<PlaceholderItem>(result.Body.Height, PlaceholderItem.New(vspace, result.Body.Height), EndSection.None);
							}

							if (result.IsSplit)
							{
								partial = true;
							}

							bodies.AddToRow(j, result);
							yieldedSize = localCurrentSize;
						}
						else
						{
							completedRows.AddToRow(j, cell);
						}
					}

					// If a cell in this column split, each row's last placed body is carried
					// forward: a split body as its tail, a completed body as a zero-width
					// placeholder of the same height, so continuation cells stay aligned.
					if (partial)
					{
						for (var k = 0; k < bodies.Count; k++)
						{
							var visible = bodies[k].LastOrDefault();
							if (visible == null)
							{
								continue;
							}

							if (visible.IsSplit)
							{
								completedRows.AddToRow(k, SectionResults.Complete<ILayoutGroup<ILayoutItem>>(visible.Body.Height, visible.Tail, EndSection.None));
							}

							if (visible.IsCompleted)
							{
								completedRows.AddToRow(k, SectionResults.Complete<ILayoutGroup<PlaceholderItem>>(visible.Body.Height, LayoutCombinators.Empty<PlaceholderItem>(PlaceholderItem.New(0, visible.Body.Height)), EndSection.None));
							}
						}
					}
				}

				var resultView = BuildGrid(bodies, options.Item);
				if (completedRows.Count == 0)
				{
					return SectionResults.Complete<DirectionalComposite>(resultView.Width, resultView, EndSection.None);
				}

				// The result size is the grid's width, because this pass measures horizontally.
				return SectionResults.Split<DirectionalComposite>(resultView.Width, resultView, LayoutRows(completedRows, options), EndSection.None);
			}
		}

		/// <summary>
		/// Each call walks the whole item list into rows of Count cells without checking size, and
		/// pads the short last row with fixed-height empty cells. The rows then go through
		/// SelectManyTransposed and are laid out by ColumnGridStack with Count equal to the row
		/// count, vertical direction and no reversal.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<DirectionalComposite>> RowGridStack(this LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> items, LayoutOptions options)
		{
			return new ILayoutGroup<ILayoutGroup<DirectionalComposite>>(Try);

			IBlockLayoutResult<ILayoutGroup<DirectionalComposite>> Try(int size)
			{
				var rows = new List<List<ILayoutGroup<ILayoutGroup<ILayoutItem>>>>();
				var rest = items;
				var localHeight = options.Height > size ? size : options.Height;
				while (rest != null)
				{
					var row = new List<ILayoutGroup<ILayoutGroup<ILayoutItem>>>();
					for (; rest != null && row.Count < options.Count; rest = ~rest)
					{
						row.Add(rest.Head);
					}

					if (row.Count > 0 && row.Count < options.Count)
					{
						var lastRows = LayoutCombinators.Fixed<ILayoutGroup<PlaceholderItem>>(localHeight, EmptyCell);
						var lastRowsCount = options.Count - row.Count;
						row.AddRange(Enumerable.Repeat(lastRows, lastRowsCount));
					}

					if (options.Reverse)
					{
						row.Reverse();
					}

					rows.Add(row);
				}

				// Cloned so that changing Count, Direction and Reverse leaves the caller's options
				// untouched.
				var transposedOptions = options.Clone();
				transposedOptions.Count = rows.Count;
				transposedOptions.Direction = Direction.Vertical;
				transposedOptions.Reverse = false;
				return EnumerableExtension.SelectManyTransposed<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(rows)
					.ToLazyList()
					.ColumnGridStack(transposedOptions)
					.Invoke(size);
			}

			ILayoutGroup<PlaceholderItem> EmptyCell(int height) => LayoutCombinators.Empty<PlaceholderItem>(PlaceholderItem.New(options.Width, height));
		}

		/// <summary>
		/// Height is the sum of each row's tallest body; width is the widest row's summed width.
		/// Example: rows [(100,40),(200,60)] and [(150,30)] give height 90 and width 300. A row
		/// with no results makes Max throw.
		/// </summary>
		private static DirectionalComposite BuildGrid(IReadOnlyCollection<List<IBlockLayoutResult<ILayoutItem>>> rows, object item)
		{
			int height = rows.Sum(row => row.Max(r => r.Body.Height));
			int width = rows.Max(row => row.Sum(r => r.Body.Width));
			IEnumerable<ILayoutItem> content = rows
				.Select(row => BuildRow(row, item, row.Max(r => r.Body.Height), row.Sum(r => r.Body.Width), Direction.Horizontal))
				.Cast<ILayoutItem>();
			return new DirectionalComposite(Direction.Vertical, item, width, height, content);
		}

		/// <summary>
		/// Null bodies are dropped; the width and height come from the caller and are not
		/// recomputed from the remaining bodies.
		/// </summary>
		private static DirectionalComposite BuildRow(ICollection<IBlockLayoutResult<ILayoutItem>> row, object item, int height, int width, Direction direction)
		{
			ILayoutItem[] bodies = row
				.Select(r => r.Body)
				.Where(body => body != null)
				.ToArray();
			return new DirectionalComposite(direction, item, width, height, bodies);
		}

		/// <summary>
		/// Lazily yields memoized layouts, measuring up to parallelismDegree items per batch at a
		/// fixed estimate size and advancing rest once per yielded item.
		/// </summary>
		private static IEnumerable<ILayoutGroup<ILayoutGroup<ILayoutItem>>> MergeTextParagraphs(LazyList<ILayoutGroup<ILayoutGroup<ILayoutItem>>> source)
		{
			var estimateSize = 28800;
			var rest = source;
			while (rest != null)
			{
				var sampledRows = LayoutCombinators.ParallelMap(rest.Take(parallelismDegree).ToArray(), layout => Memoize(layout, estimateSize));
				foreach (var sampledRow in sampledRows)
				{
					rest = ~rest;
					yield return sampledRow;
				}
			}
		}

		/// <summary>
		/// Lays the item out eagerly at estimateSize. The returned delegate reuses that result only
		/// if it completed and its size is strictly below vspace. Example: a completed result of
		/// size 1200 is reused at vspace 2000 but recomputed at 1200 or 1000.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> Memoize(ILayoutGroup<ILayoutGroup<ILayoutItem>> layout, int estimateSize)
		{
			var result = layout(estimateSize);
			return new ILayoutGroup<ILayoutGroup<ILayoutItem>>(vspace =>
			{
				_allCount++;
				if (result.Size < vspace && result.IsCompleted)
				{
					_hitcount++;
					return result;
				}

				return layout(vspace);
			});
		}

		/// <summary>
		/// The bookmark is registered before layout; the cast throws if the item is not an
		/// IDocumentMapItem. NewSection wraps the layout in a single-item vertical stack, and
		/// KeepTogether applies outside galley mode, using the section size or an empty size.
		/// </summary>
		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> ContentLayout(LayoutContext2 builder, IListContent item, int? width = null, int? height = null)
		{
			builder.RegisterBookmark((IDocumentMapItem)item);
			var layout = builder.SelectLayout(item, ReportItemExtensions2.MeasureItem(item, width, height, false));
			if (item.NewSection)
			{
				layout = new[] { layout }.ToLazyList().VerticalStack(item);
			}

			if (item.KeepTogether && !builder.GalleyMode)
			{
				var sectionSize = builder.SectionSize;
				layout = LayoutExtensions3.KeepTogether<ILayoutItem>(layout, sectionSize ?? Size<int>.Empty);
			}

			return layout;
		}

		/// <summary>
		/// Count is the number of cells per row, Width and Height are the cell size, and Item is
		/// attached to every composite built from these options.
		/// </summary>
		private class LayoutOptions
		{
			public LayoutOptions()
			{
			}

			public LayoutOptions(int count, Direction direction, bool reverse, int width, int height, object item)
			{
				Count = count;
				Direction = direction;
				Reverse = reverse;
				Width = width;
				Height = height;
				Item = item;
			}

			public int Count { get; set; }

			public Direction Direction { get; set; }

			public bool Reverse { get; set; }

			public int Width { get; set; }

			public int Height { get; set; }

			public object Item { get; set; }

			public LayoutOptions Clone()
			{
				return new LayoutOptions(Count, Direction, Reverse, Width, Height, Item);
			}
		}
	}
}
