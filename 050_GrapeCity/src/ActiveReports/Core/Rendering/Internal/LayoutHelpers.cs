/*
 * Builds page-splitting layouts for report content as nested segment factories: the outer factory
 * slices along the vertical axis and each vertical slice holds a factory that slices along the
 * horizontal axis. Given the space left, a factory returns a complete slice, a split slice with a
 * tail factory for the rest, a page break or a failure. Continuations are built recursively from
 * the unconsumed nodes, stripes or text, so each call to a factory starts from fresh local state.
 * The file covers a free-form canvas placed through a graph of items sorted by position, a stripe
 * and grid layouter with spanning cells and repeated header columns, merging of repeated text
 * cells, page assembly from header, body and footer, and text box fitting and splitting. The
 * remaining helpers wrap LayoutCombinators on both axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Extension and factory helpers shared by the canvas, grid, stack and text layouts below.
	/// </summary>
	internal static class LayoutHelpers
	{
		/// <summary>
		/// expand list of items into canvas of the given {width} including empty space
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Canvas(this IEnumerable<ICanvasItem<SegmentFactory<SegmentFactory<ILayoutItem>>>> canvasItems, bool autoSize, object item, int width, int height, bool canShrink, bool canGrow, bool consumeWhiteSpace)
		{
			// Passes the same white-space flag for both axes.
			return Canvas(canvasItems, autoSize, item, width, height, canShrink, canGrow, consumeWhiteSpace, consumeWhiteSpace);
		}
		/// <summary>
		/// Optionally adds a full-size helper item before laying out the canvas, and clips the
		/// result afterwards when the content may not grow.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Canvas(this IEnumerable<ICanvasItem<SegmentFactory<SegmentFactory<ILayoutItem>>>> canvasItems, bool autoSize, object item, int width, int height, bool canShrink, bool canGrow, bool consumeWhiteSpaceH, bool consumeWhiteSpaceV)
		{
			SegmentFactory<SegmentFactory<ILayoutItem>> result;
			// When the canvas may not shrink, a helper item covering the whole width×height
			// rectangle keeps the result at least that large. Helpers take part in placement but
			// are filtered out of the final container.
			if (!canShrink)
			{
				var helper = Item(new Rect<int>(0, 0, width, height), Divisible<ILayoutItem>(width, height, (w, h) => EmptyItem.Instance), true);
				canvasItems = canvasItems.Concat(Enumerable.Repeat(helper, 1));
			}
			// A non-helper item that goes past width or height makes the canvas bigger, unless the
			// clip below applies.
			result = Canvas(canvasItems, autoSize, item, width, height, consumeWhiteSpaceH, consumeWhiteSpaceV);
			// Clip wraps only slices that are actually cut on either axis; content that fits is
			// returned unchanged.
			if (!canGrow) result = Clip(result, item, width, height);
			return result;
		}
		/// <summary>
		/// Two-level canvas. The outer graph places items by Top/Height into vertical slices. Each
		/// vertical slice then runs an inner graph over the same items with axes swapped
		/// (Left/Width), and the resulting horizontal slices are combined into PositionedContainer
		/// objects.
		/// </summary>
		public static SegmentFactory<SegmentFactory<PositionedContainer>> Canvas(this IEnumerable<ICanvasItem<SegmentFactory<SegmentFactory<ILayoutItem>>>> canvasItems, bool autoSize, object item, int width, int height, bool consumeWhiteSpaceH, bool consumeWhiteSpaceV)
		{
			// Empty frame carried by the two trailing helper items; it only gives them a body and
			// produces no content.
			SegmentFactory<SegmentFactory<ILayoutItem>> defaultFrame = LayoutCombinators.Empty<SegmentFactory<ILayoutItem>>(LayoutCombinators.Empty<ILayoutItem>(EmptyItem.Instance));
			// Vertical helper at position height with size 0. Its graph distance ends up as the
			// gap to its nearest predecessor, which keeps the blank area below the last item.
			// Example: height 100, predecessors ending at 50 and 80, distance min(50,20)=20,
			// offset 80+20=100.
			var helperItem = Item(defaultFrame, height, 0, 0, 0, true);
			// Horizontal counterpart placed at position width, appended to each row's inner graph
			// when horizontal white space is kept.
			var rightHelperItem = Item(defaultFrame(0).Body, width, 0, 0, 0, true);
			// In the inner maker, Position is the horizontal offset and Position2 the vertical
			// offset kept from the outer pass, so the items are sorted top to bottom before
			// becoming PositionedContent.
			return CanvasGraph.Canvas<SegmentFactory<ILayoutItem>, SegmentFactory<PositionedContainer>>(
				CanvasGraph.BuildGraph(canvasItems.Select(ToGraphItem).Concat(helperItem, !consumeWhiteSpaceV)),
				autoSize,
				(height2, rows) => CanvasGraph.Canvas<ILayoutItem, PositionedContainer>(
					CanvasGraph.BuildGraph(rows.Select(SwapAxes).Concat(rightHelperItem, !consumeWhiteSpaceH)),
					autoSize,
					(width2, items) => new PositionedContainer(item, width2, height2, (Arrangement2)0xF0, items.Where(it => !it.IsHelper).OrderBy(it => it.Position2).Select(it => new PositionedContent(it.Position, it.Position2, it.Body)))));
		}
		/// <summary>
		/// Appends b only when the flag is set; otherwise the sequence is returned unchanged.
		/// </summary>
		static IEnumerable<T0> Concat<T0>(this IEnumerable<T0> a, T0 b, bool moreCols)
		{
			return (moreCols) ? a.Concat(Enumerable.Repeat(b, 1)) : a;
		}
		/// <summary>
		/// Exchanges the primary and secondary axes so the same graph algorithm can lay out
		/// horizontally.
		/// </summary>
		static CanvasGraph.Item<SegmentFactory<ILayoutItem>> SwapAxes(CanvasGraph.Item<SegmentFactory<ILayoutItem>> item)
		{
			return Item(item.Body, item.Position2, item.Size2, item.Position, item.Size, item.IsHelper);
		}
		/// <summary>
		/// Maps a canvas item to a graph item whose primary axis is vertical (Top/Height) and whose
		/// secondary axis is horizontal (Left/Width).
		/// </summary>
		static CanvasGraph.Item<SegmentFactory<SegmentFactory<ILayoutItem>>> ToGraphItem(ICanvasItem<SegmentFactory<SegmentFactory<ILayoutItem>>> item)
		{
			return Item(item.Body, item.Bounds.Top, item.Bounds.Height, item.Bounds.Left, item.Bounds.Width, item.IsHelper);
		}
		static CanvasGraph.Item<T0> Item<T0>(T0 body, int position, int size, int position2, int size2, bool ishelper = false)
		{
			return new CanvasGraph.Item<T0>(body, position, size, position2, size2, ishelper);
		}
		/// <summary>
		/// Public constructor for canvas items; isHelper marks an item that takes space but is
		/// dropped from output.
		/// </summary>
		public static ICanvasItem<T> Item<T>(Rect<int> bounds, T body, bool isHelper = false)
		{
			return new CanvasItem<T>(bounds, body, isHelper);
		}
		/// <summary>
		/// Immutable value pairing a layout body with its design-time bounds.
		/// </summary>
		public struct CanvasItem<T> : ICanvasItem<T>
		{
			public Rect<int> Bounds { get; private set; }
			public T Body { get; private set; }
			public bool IsHelper { get; private set; }
			public CanvasItem(Rect<int> bounds, T body, bool isHelper)
				: this()
			{
				Bounds = bounds;
				Body = body;
				IsHelper = isHelper;
			}
		}
		/// <summary>
		/// Covariant view of a canvas item, so lists of derived bodies can be passed where base
		/// bodies are expected.
		/// </summary>
		public interface ICanvasItem<out T>
		{
			Rect<int> Bounds { get; }
			T Body { get; }
			bool IsHelper { get; }
		}
		/// <summary>
		/// canvas layout algorithm internal implementation
		/// </summary>
		static class CanvasGraph
		{
			/// <summary>
			/// One item on a single axis: Position/Size on the axis being laid out, Position2/Size2
			/// on the other axis, carried along unchanged.
			/// </summary>
			public struct Item<T>
			{
				public readonly T Body;
				public readonly int Position;
				public readonly int Size;
				public readonly int Position2;
				public readonly int Size2;
				public readonly bool IsHelper;
				/// <summary>
				/// Exclusive end on the primary axis; gaps are measured from here.
				/// </summary>
				public int End { get { return Position + Size; } }
				public Item(T body, int position, int size, int position2, int size2, bool ishelper = false)
				{
					Body = body;
					Position = position;
					Size = size;
					Position2 = position2;
					Size2 = size2;
					IsHelper = ishelper;
				}
			}
			/// <summary>
			/// Graph node. Outgoings are the items directly below or after this one. Distance is
			/// the minimum gap from any predecessor's end, or the item's own position when nothing
			/// precedes it.
			/// </summary>
			public sealed class Node<T>
			{
				public readonly Item<T> CanvasItem;
				public readonly List<Node<T>> Outgoings;
				/// <summary>
				/// Mutable so BuildGraph can lower it as predecessors are linked.
				/// </summary>
				public int Distance;
				public readonly int Idx;
				/// <summary>
				/// A new node starts with Distance equal to its position, which is its gap from the
				/// canvas origin.
				/// </summary>
				public Node(int idx, Item<T> item) : this(idx, item, item.Position, new List<Node<T>>()) { }
				public Node(int idx, Item<T> item, int distance, List<Node<T>> outgoings)
				{
					if (outgoings == null)
						throw new ArgumentNullException("outgoings");
					Idx = idx;
					this.CanvasItem = item;
					Distance = distance;
					Outgoings = outgoings;
				}
			}
			/// <summary>
			/// Builds the slice content from the slice's size and the placed items; the items carry
			/// their laid-out positions.
			/// </summary>
			public delegate TResult ResultMaker<T, out TResult>(int size, IEnumerable<Item<T>> items);
			static Item<T1> WithItemBody<T0, T1>(Item<T0> a, T1 b)
			{
				return new Item<T1>(b, a.Position, a.Size, a.Position2, a.Size2, a.IsHelper);
			}
			// update position field
			static Item<T0> WithPosition<T0>(Item<T0> a, int position)
			{
				return new Item<T0>(a.Body, position, a.Size, a.Position2, a.Size2, a.IsHelper);
			}
			/// <summary>
			/// Sorts items by position, gives each node its sorted index, and links every
			/// non-helper node to the items that follow it directly. Example: A[0,10), C[12,30),
			/// B[15,20), D[35,…). A links C (gap 2) and B (gap 5) and stops at D, because D starts
			/// after C ends and is reached through C.
			/// </summary>
			public static IList<Node<SegmentFactory<T>>> BuildGraph<T>(IEnumerable<Item<SegmentFactory<T>>> canvasItems)
			{
				var graph =
					canvasItems
						.OrderBy(it => it.Position)
						.Select((it, idx) => new Node<SegmentFactory<T>>(idx, it))
						.ToArray();
				// Nodes are visited in sorted order, so every candidate at a later index starts no
				// earlier than the current one.
				for (var i = 0; i < graph.Length; i++)
				{
					var node = graph[i];
					var item = node.CanvasItem;
					// Helpers can be targets but never sources, so they do not push other items.
					if (item.IsHelper) continue;
					var linkedIndex = graph.Length;
					// The first later item that starts at or after this item's end becomes the
					// first outgoing link.
					for (int j = i + 1; j < graph.Length; j++)
					{
						var candidate = graph[j].CanvasItem;
						if (IsAfterItem(candidate, item))
						{
							linkedIndex = j;
							// Keeps the smallest gap over all predecessors; the placement pass
							// adds it to the largest predecessor end.
							graph[j].Distance = Math.Min(graph[j].Distance, GapBetweenItems(candidate, item));
							node.Outgoings.Add(graph[j]);
							break;
						}
					}

					// Later candidates are also linked until one starts after an item already
					// linked, since that one is reached through the linked item. If no first link
					// was found this loop does not run.
					for (var j = linkedIndex + 1; j < graph.Length; j++)
					{
						var outgoingCandidate = graph[j].CanvasItem;
						if (node.Outgoings.Any(it => IsAfterItem(outgoingCandidate, it.CanvasItem)))
							break;
						graph[j].Distance = Math.Min(graph[j].Distance, GapBetweenItems(outgoingCandidate, item));
						node.Outgoings.Add(graph[j]);
					}
				}
				return graph;
			}
			/// <summary>
			/// True when a starts at or after b's end, including when a touches b.
			/// </summary>
			static bool IsAfterItem<T0>(Item<SegmentFactory<T0>> a, Item<SegmentFactory<T0>> b)
			{
				return GapBetweenItems(a, b) >= 0;
			}
			/// <summary>
			/// Distance from b's end to a's start; negative means the two overlap on this axis.
			/// </summary>
			static int GapBetweenItems<T0>(Item<SegmentFactory<T0>> a, Item<SegmentFactory<T0>> b)
			{
				return a.Position - b.End;
			}
			/// <summary>
			/// Returns the node's first outgoing when it comes earlier in graph order than current;
			/// otherwise keeps current. Used to track the earliest node at which placement must
			/// stop.
			/// </summary>
			static Node<T0> NextOutgoingNode<T0>(Node<T0> node, Node<T0> current)
			{
				var nextPageBreaker = node.Outgoings.FirstOrDefault();
				// A node without outgoings leaves the stop marker unchanged.
				return nextPageBreaker == null || (current != null && nextPageBreaker.Idx >= current.Idx) ? current : nextPageBreaker;
			}
			/// <summary>
			/// Copies a node with a new body and a new distance while keeping its index and
			/// outgoing links, for carrying it into the next slice.
			/// </summary>
			static Node<T0> CreateGraphNode<T0>(Node<T0> node, T0 body, int spaceShift)
			{
				return new Node<T0>(node.Idx, WithItemBody(node.CanvasItem, body), spaceShift, node.Outgoings);
			}
			/// <summary>
			/// Returns a factory that places graph nodes in order within the given space. Completed
			/// nodes push their successors down through the distances map. Nodes that fail or split
			/// go to the next slice. Once the stop marker is reached, all later nodes are deferred
			/// unchanged.
			/// </summary>
			public static SegmentFactory<TResult> Canvas<T, TResult>(IList<Node<SegmentFactory<T>>> canvasGraph, bool autoSize, ResultMaker<T, TResult> makeResult)
			{
				return new SegmentFactory<TResult>(
					space =>
					{
						// Zero or negative space cannot hold anything.
						if (space <= 0) return SliceResults.Fail<TResult>();
						var taken = new List<Item<T>>();
						var remained = new List<Node<SegmentFactory<T>>>();
						IList<Node<SegmentFactory<T>>> untaken = null;
						var maxSize = 0;
						var combineEndSection = LayoutCombinators.MakeEndSectionCombiner();
						var endSection = EndSection.None;
						Node<SegmentFactory<T>> sb = null;
						// Per-node largest end position among predecessors completed in this
						// slice; nodes with no entry are offset from 0.
						var distances = new Dictionary<Node<SegmentFactory<T>>, int>();
						for (int i = 0; i < canvasGraph.Count; i++)
						{
							var node = canvasGraph[i];
							// The stop marker is the first outgoing of a node that failed, split
							// or forced a break after itself; this node and all after it wait for
							// the next slice.
							if (node == sb)
							{
								//all remained begining from some PB
								untaken = canvasGraph.Skip(i).ToList();
								//no more items can be processed
								break;
							}
							int val;
							// Offset = largest completed predecessor end + minimum gap. Example:
							// predecessor ended at 40, gap 5, so the node starts at 45 and is
							// given space - 45.
							var shiftedSpaceValue = (distances.TryGetValue(node, out val) ? val : 0) + node.Distance;
							// A node that starts beyond the space fails without calling its
							// layout.
							var nodePartition = shiftedSpaceValue > space ? SliceResults.Fail<T>() : node.CanvasItem.Body(space - shiftedSpaceValue);
							if (nodePartition.IsFailed)
							{
								// A failed node still counts up to the space boundary, so the
								// slice does not come out shorter than the node's intended start.
								maxSize = Math.Max(maxSize, Math.Min(space, shiftedSpaceValue));
								//failed, trying to preserve size
								var fix = Math.Max(0, shiftedSpaceValue - space);
								// When the node started inside the space and its own size fits,
								// yet it failed, its body is wrapped with
								// LayoutCombinators.EndlessLoopPreventer before retrying.
								var body = ((shiftedSpaceValue <= space || (i == 0 && shiftedSpaceValue == 0)) && node.CanvasItem.Size <= space)
									? LayoutCombinators.EndlessLoopPreventer(node.CanvasItem.Body)
									: node.CanvasItem.Body;
								// Re-queued with the carried-over offset as its new distance and
								// its original outgoings.
								remained.Add(CreateGraphNode(node, body, fix));
								sb = NextOutgoingNode(node, sb);
							}
							else
							{
								// The combiner accumulates end-section state across every
								// successful node of this slice.
								endSection = combineEndSection(nodePartition.EndSection);
								var endNodePosition = shiftedSpaceValue + nodePartition.Size;
								maxSize = Math.Max(maxSize, endNodePosition);
								// Page-break slices take space but add no content.
								if (!nodePartition.IsFailed && !nodePartition.IsPageBreak) //skip blanks
									taken.Add(WithPosition(WithItemBody(node.CanvasItem, nodePartition.Body), shiftedSpaceValue));
								if (nodePartition.IsCompleted)
								{
									// A break after this node stops its successors from being
									// placed in this slice.
									if (nodePartition.IsPageBreakAfter) sb = NextOutgoingNode(node, sb);
									// Successors start after the latest of their completed
									// predecessors, hence the Max.
									foreach (var outgoing in node.Outgoings)
									{
										int val2;
										distances[outgoing] = distances.TryGetValue(outgoing, out val2) ? Math.Max(val2, endNodePosition) : endNodePosition;
									}
								}
								else
								{
									// The unfinished tail resumes at the top of the next slice
									// with zero offset.
									remained.Add(CreateGraphNode(node, nodePartition.Tail, 0));
									sb = NextOutgoingNode(node, sb);
								}

							}//if
						}//for
						// The slice completes only when no node was re-queued and no node was
						// deferred by the stop marker.
						var completed = remained.Count == 0 && untaken == null;
						// A split slice fills the whole space unless autoSize is set; a complete
						// slice keeps its content size.
						maxSize = (completed | autoSize) ? maxSize : space;
						var completion = makeResult(maxSize, taken);
						// Tails come before deferred nodes in the next graph. Node indices from
						// the original sort stay the same, so NextOutgoingNode still compares
						// original order.
						if (completed)
						{
							return SliceResults.Complete(maxSize, completion, endSection);
						}

						var remaining
							= Canvas(remained.Concat(untaken ?? Enumerable.Empty<Node<SegmentFactory<T>>>()).ToList(), autoSize, makeResult);
						return SliceResults.Split(maxSize, completion, remaining, endSection);
					});
			}
		}//class
		/// <summary>
		/// Uses the plain or the reordering grid path depending on whether columns precede the
		/// body.
		/// </summary>
		public static SegmentFactory<TR> LayoutColumns<TI, TR>(LazyList<Stripe<TI>> columns,
			GridCellsOptions<TI> options,
			Func<int, IList<StripeLayoutResult<TI>>, TR> makeResult)
		{
			// Zero or negative ColumnsBeforeCount takes the path without reordering.
			if (options.ColumnsBeforeCount <= 0)
			{
				return GridCellCore(columns, options, makeResult);
			}

			return GridCellCoreRtl(columns, options, makeResult);
		}
		/// <summary>
		/// LayoutColumns when columns before the body are present
		/// </summary>
		static SegmentFactory<T1> GridCellCoreRtl<T0, T1>(LazyList<Stripe<T0>> columns,
			GridCellsOptions<T0> options,
			Func<int, IList<StripeLayoutResult<T0>>, T1> makeResult)
		{
			// Reorders columns so the ColumnsBeforeCount columns are placed correctly for the
			// reading direction. When headers repeat, header results are moved within each slice
			// and a running headerShift is kept across slices.
			bool rtl = options.Rtl;
			var headerColumnCount = options.HeaderColumnCount;
			// Named as it stands; it holds ColumnsBeforeCount.
			var footerColumnCount = options.ColumnsBeforeCount;
			// Columns that are neither header nor before columns. Example: 6 columns, 1 header, 2
			// before gives 3.
			var bodyColumnCount = LazyListExtensions.Count(columns) - headerColumnCount - footerColumnCount;
			// Non-RTL moves the first headerColumnCount columns behind the following before
			// columns. Example [0,1,2,3,4,5] with header 1 and before 2 becomes [1,2,0,3,4,5]. RTL
			// moves the before columns that come after the body columns to the end.
			var bothEndColumnsLayout = GridCells(
				rtl
				? ShiftRange(columns, footerColumnCount, bodyColumnCount, 0)
				: ShiftRange(columns, headerColumnCount, 0, bodyColumnCount),
				options, makeResult);
			// Without repeated headers the reordered layout is the result.
			if (!options.RepeatHeader) return bothEndColumnsLayout;
			// In RTL the last headerColumnCount columns are moved to the front so the generic
			// header logic sees them first.
			var headerColumns = rtl
				? ShiftRange(columns, LazyListExtensions.Count(columns) - headerColumnCount, 0, 0)
				: columns;
			// Number of laid-out columns that must still come before the header results. It is
			// captured by the lambda and lowered on every call, so the results must be made in
			// slice order.
			var headerShift
				= rtl
					? bodyColumnCount
					: footerColumnCount;
			// The fourth argument receives lastSplits from GridCells, so a split last column is
			// not counted as taken.
			Func<int, IList<StripeLayoutResult<T0>>, bool, bool, T1> headerMakeResult =
				(size, taken, skipHeader, breakAfter) =>
				{
					// Counts the non-header columns fully taken in this slice. Example: 5 results
					// with 2 header columns and a split last column gives 2.
					var takenColumnsCount = taken.Count - (skipHeader ? 0 : headerColumnCount) - (breakAfter ? 1 : 0);
					if (!skipHeader)
					{
						// Moves the header results so that takenColumnsCount - headerShift columns
						// follow them. In RTL, when that cannot be done, the header goes last.
						if (headerShift >= 0 && takenColumnsCount - headerShift >= 0)
							taken = ShiftRange(taken, headerColumnCount, 0, takenColumnsCount - headerShift);
						else if (rtl)
							taken = ShiftRange(taken, headerColumnCount, 0, 0);
					}
					// Columns consumed here no longer need to come before the header on later
					// slices.
					headerShift -= takenColumnsCount;
					return makeResult(size, taken);
				};
			// The reordered layout is the fallback when only the header would fit on the first
			// slice.
			return GridCells(headerColumns, options, headerMakeResult, bothEndColumnsLayout, options.PageSize, false, true);
		}
		static SegmentFactory<T1> GridCellCore<T0, T1>(LazyList<Stripe<T0>> columns,
			GridCellsOptions<T0> options,
			Func<int, IList<StripeLayoutResult<T0>>, T1> makeResult)
		{
			// Same maker for the plain and the repeated-header layouts.
			var headerMakeResult = makeResult;

			var resultLayout = GridCells(columns, options, headerMakeResult);
			if (!options.RepeatHeader) return resultLayout;
			var rtl = options.Rtl;
			var headerColumnCount = options.HeaderColumnCount;
			// In RTL the header columns are the last ones; moving them to the front lets GridCells
			// repeat them at the start of each slice.
			var headerColumns = rtl
				? ShiftRange(columns, LazyListExtensions.Count(columns) - headerColumnCount, 0, 0)
				: columns;
			// In RTL the header results are moved back behind the other columns, except on slices
			// where the header was skipped.
			return GridCells(headerColumns, options, (size, taken, skipHeader, breakAfter) => headerMakeResult(size, !rtl || skipHeader ? taken : ShiftRange(taken, headerColumnCount, 0, 0)), resultLayout, options.PageSize, false, true);
		}
		/// <summary>
		/// List version of the range move, going through LazyList.
		/// </summary>
		static IList<T0> ShiftRange<T0>(IEnumerable<T0> a, int num, int before = 0, int after = 0)
		{
			return LazyListExtensions.ToList(ShiftRange(LazyListExtensions.ToLazyList(a), num, before, after));
		}
		/// <summary>
		/// Keeps the first before items and the last after items, and swaps the num-item block with
		/// the count items that follow it. Example: 6 items, num 2, before 1, after 1 gives
		/// [0,3,4,1,2,5].
		/// </summary>
		static LazyList<T0> ShiftRange<T0>(LazyList<T0> a, int num, int before = 0, int after = 0)
		{
			// Size of the middle block between the moved block and the kept tail.
			int count = LazyListExtensions.Count(a) - before - after - num;
			var headerCells = LazyListExtensions.Take(a, before);
			var result = LazyListExtensions.Take(LazyListExtensions.Skip(a, before), num);
			var footerCells = LazyListExtensions.Take(LazyListExtensions.Skip(a, before + num), count);
			var tail = LazyListExtensions.Skip(a, before + num + count);
			// The operator | concatenates lazy lists in this order.
			return headerCells | footerCells | result | tail;
		}
		/// <summary>
		/// Lays the stripes out with no header repetition; each remainder gets a new GridCells over
		/// the remaining stripes.
		/// </summary>
		public static SegmentFactory<TR> GridCells<TI, TR>(LazyList<Stripe<TI>> columns,
			GridCellsOptions<TI> options,
			Func<int, IList<StripeLayoutResult<TI>>, TR> makeResult)
		{
			return
				StripeLayouter.Layout<TI, TR>(columns, options, (size, lastSplits, breakAfter, taken, remained) =>
				{
					var completion = makeResult(size, taken);
					// A page break after the stripe ends this slice with a PageBreak end section.
					if (breakAfter) return SliceResults.PageBreakAfter(size, completion, EndSection.PageBreak);
					// No remaining stripes means the layout is complete.
					var remaining = remained != null ? GridCells(remained, options, makeResult) : null;
					return SliceResults.SplitOrComplete(size, completion, remaining, EndSection.None);
				});
		}

		/// <param name="size">total size</param>
		/// <param name="lastSplits">flag that indicates if last column of layout result is split</param>
		/// <param name="breakAfter">flag that indicates page break after processed stripe</param>
		/// <param name="taken">list of processed cells and stripe layout result</param>
		/// <param name="remained">stripe for layout processing</param>
		public delegate ILayoutSegment<TR> LayoutResultMaker<TI, out TR>(int size, bool lastSplits, bool breakAfter, IList<StripeLayoutResult<TI>> taken, LazyList<Stripe<TI>> remained);
		/// <summary>
		/// Grid layout that repeats the first headerColumnCount columns at the start of every
		/// continuation. When only the header would fit, it either falls back, forces a page break
		/// or drops the repeated header on that slice.
		/// </summary>
		static SegmentFactory<T1> GridCells<T0, T1>(LazyList<Stripe<T0>> columns,
			GridCellsOptions<T0> options,
			Func<int, IList<StripeLayoutResult<T0>>, bool, bool, T1> makeResult,
			SegmentFactory<T1> fallback,
			int pageSize,
			bool skipHeader = false,
			bool firstPass = true)
		{
			return new SegmentFactory<T1>(space =>
			{
				// Header width is read per call from options, so every continuation uses the same
				// count.
				var headerColumnCount = options.HeaderColumnCount;
				// skipHeader only affects what is laid out now; columns still keeps the header
				// columns for later continuations.
				var lay = StripeLayouter.Layout<T0, T1>(skipHeader ? LazyListExtensions.Skip(columns, headerColumnCount) : columns, options, (size, lastSplits, breakAfter, taken, remained) =>
				{
					if (!skipHeader)
					{
						var cCount = taken.Count;
						// Fewer results than header columns, or exactly the header with its last
						// column split: not even the header fits.
						var firstPass1 = (cCount < headerColumnCount) || (cCount == headerColumnCount && lastSplits);
						var header = (cCount == headerColumnCount && !lastSplits);
						// On the first slice, a layout with no body column falls back to the
						// non-repeating layout or breaks the page.
						if (firstPass && (firstPass1 || header))
						{
							// When the configured page size is larger than this space, a page
							// break retries on a fresh page with pageSize 0, so the retry does not
							// break again for the same reason.
							if (pageSize > 0 && pageSize > space)
							{
								return SliceResults.PageBreak(GridCells(columns, options, makeResult, fallback, 0, false, true), EndSection.PageBreak);
							}
							// Otherwise the fallback lays out this same space.
							return fallback(space);
						}
						// On a continuation where only the repeated header fits, the same space is
						// laid out again without the header.
						if (!firstPass && header)
						{
							return GridCells(columns, options, makeResult, fallback, 0, true, false)(space);
						}
					}//skip
					// lastSplits is passed as the fourth argument of makeResult.
					var completion = makeResult(size, taken, skipHeader, lastSplits);
					// The header columns are put back in front of the remaining stripes, so each
					// continuation starts with them again.
					var remaining = remained != null ? GridCells(LazyListExtensions.Take(columns, headerColumnCount) | remained, options, makeResult, fallback, 0, false, false) : null;
					return SliceResults.SplitOrComplete(size, completion, remaining, EndSection.None);
				});//layout
				return lay(space);
			});
		}
		/// <summary>
		/// Wraps a result maker so that, within each stripe result, consecutive text cells listed
		/// in autoMergeItemNames with equal values are merged into one cell spanning their rows.
		/// </summary>
		public static Func<int, IList<StripeLayoutResult<TI>>, TR> CollapseRepeatingCells<TI, TR>(
			Func<int, IList<StripeLayoutResult<TI>>, TR> makeResult,
			Dictionary<string, bool> autoMergeItemNames)
		{
			return (size, taken) =>
			{
				// With no names to merge, the results go through unchanged.
				if (0 == autoMergeItemNames.Count)
				{
					return makeResult(size, taken);
				}
				// Each stripe is compared with the previous one after that one was merged, so
				// merges made earlier affect later stripes.
				var collapsedTaken = new StripeLayoutResult<TI>[taken.Count];
				for (int i = 0; i < taken.Count; i++)
				{
					collapsedTaken[i] = CollapseRepeatingCellsCore(
						taken[i],
						autoMergeItemNames,
						i > 0 ? collapsedTaken[i - 1] : null);
				}
				return makeResult(size, collapsedTaken);
			};
		}
		/// <summary>
		/// Rebuilds one stripe result: each merge target gets the summed row span and the cells it
		/// absorbs become holes.
		/// </summary>
		static StripeLayoutResult<T0> CollapseRepeatingCellsCore<T0>(StripeLayoutResult<T0> current, Dictionary<string, bool> autoMergeItemNames, StripeLayoutResult<T0> prevRowResult)
		{
			var cellPairsToCollapse = CollectCellsToCollapse(current, autoMergeItemNames, prevRowResult);

			if (cellPairsToCollapse.Count == 0)
			{
				return current;
			}

			// Works on a copy; the input result is not modified.
			var cells = current.Cells.ToArray();

			foreach(var cellPairs in cellPairsToCollapse) // index, rowSpan
			{
				var idx = cellPairs.Key;
				var rowSpan = cellPairs.Value;
				var cell = cells[idx];
				// Array slots after the target that belong to the merged cells. The array holds
				// one slot per row, each span followed by holes.
				var cellsLeft = rowSpan - 1;
				var arrangement = cell.Arrangement;
				var arrangementPrev = cell.ArrangementPrev;

				for (int rowIdx = 1; rowIdx <= cellsLeft; rowIdx++)
				{
					var currentCell = cells[idx + rowIdx];

					// When an absorbed cell is marked First in ArrangementPrev, the target's Last
					// flag is dropped: Last becomes None and Both becomes First.
					if (currentCell.ArrangementPrev == Arrangement.First)
					{
						switch (arrangementPrev)
						{
						case Arrangement.Last:
							arrangementPrev = Arrangement.None;
							break;
						case Arrangement.Both:
							arrangementPrev = Arrangement.First;
							break;
						default:
							break;
						}
					}

					cells[idx + rowIdx] = StripeLayoutResult<T0>.Hole;
				}
				// Cell.New rejects spans below 1; ShouldMerge only picks targets with a positive
				// ColSpan.
				cells[idx] = StripeLayoutResult<T0>.Cell.New(cell.Body, rowSpan, cell.ColSpan, cell.Item, arrangement, arrangementPrev);
			}

			return new StripeLayoutResult<T0>(cells, current.Size);
		}
		/// <summary>
		/// Maps the index of each merge target to its merged row span. Example: three equal cells
		/// of row span 1 at indices 0,1,2 give {0:3}.
		/// </summary>
		static IDictionary<int, int> CollectCellsToCollapse<T0>(StripeLayoutResult<T0> current, Dictionary<string, bool> autoMergeItemNames, StripeLayoutResult<T0> prevRowResult)
		{
			var cellPairs = new Dictionary<int, int>();
			int cachedCellIndex = -1;
			Nullable<StripeLayoutResult<T0>.Cell> cachedCell = null;
			for (int i = 0; i < current.Cells.Length; i++)
			{
				var current_cell = current.Cells[i];
				Nullable<StripeLayoutResult<T0>.Cell> prev_cell = null;
				if(null != prevRowResult)
				{
					prev_cell = prevRowResult.Cells[i];
				}
				// The cached cell is the last cell that was not merged; following equal cells keep
				// joining it.
				if (ShouldMerge(cachedCell, current_cell, autoMergeItemNames, prev_cell))
				{
					if (cellPairs.ContainsKey(cachedCellIndex))
					{
						cellPairs[cachedCellIndex] += current_cell.RowSpan;
					}
					else
					{
						// First merge into a target: both row spans together.
						cellPairs[cachedCellIndex] = current_cell.RowSpan + cachedCell.Value.RowSpan;
					}
				}
				else
				{
					cachedCellIndex = i;
					cachedCell = current_cell;
				}
				// Skips the hole slots that follow a multi-row cell.
				i += (current_cell.RowSpan - 1);
			}
			return cellPairs;
		}
		/// <summary>
		/// Merge test: both cells are text boxes with the same name ignoring case and the same
		/// ContentValue, both names are listed, and the new body is a TextLayoutArea.
		/// </summary>
		static bool ShouldMerge<T0>(Nullable<StripeLayoutResult<T0>.Cell> cachedCell, StripeLayoutResult<T0>.Cell newCell, Dictionary<string, bool> autoMergeItemNames, Nullable<StripeLayoutResult<T0>.Cell> prevCell)
		{
			// Holes (ColSpan -1) and zero-width cells cannot take a merge.
			if(!cachedCell.HasValue || cachedCell.Value.ColSpan <= 0)
			{
				return false;
			}

			// Any other item type is never merged.
			var cachedItem = cachedCell.Value.Item as ITextBox;
			var newItem = newCell.Item as ITextBox; //don't merge if newCell is empty or a hole.
			var textArea = (object)newCell.Body as TextLayoutArea;
			if (null == cachedItem || null == newItem || null == textArea)
			{
				return false;
			}

			// Lookups use upper-case invariant names, so the dictionary keys must be upper case
			// for a match.
			var autoMergeItemName = textArea.Name.ToUpperInvariant();
			if (autoMergeItemNames.ContainsKey(autoMergeItemName) &&
				autoMergeItemNames.ContainsKey(cachedItem.Name.ToUpperInvariant()) &&
				string.Equals(cachedItem.ContentValue, newItem.ContentValue) &&
				string.Equals(cachedItem.Name, newItem.Name, StringComparison.InvariantCultureIgnoreCase)) //it must be the same textbox with the same values
			{
				// A true flag adds a condition: the cell at this index in the previous stripe must
				// be a hole.
				if (autoMergeItemNames[autoMergeItemName] && prevCell.HasValue)
				{
					return prevCell.Value.IsHole();
				}

				return true;
			}

			return false;
		}
		/// <summary>
		/// Stacks rows vertically. Cells with no continuation are filled horizontally with
		/// zero-width empty items as tall as the cell's content.
		/// </summary>
		public static SegmentFactory<SegmentFactory<DirectionalComposite>> VerticalStack(this LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> list, object item)
		{
			return list.StackRows(
				size => new SegmentFactory<ILayoutItem>(space => SliceResults.Complete<ILayoutItem>(0, EmptyItem.New(0, size), EndSection.None)),
				(width, height, items) => new DirectionalComposite(GrapeCity.ActiveReports.Layout.Direction.Vertical, item, width, height, LazyListExtensions.AsEnumerable(items)));
		}
		/// <summary>
		/// Outer Stack on the vertical axis, then Chop on each vertical slice. The second delegate
		/// gives each cell its Tail, or a filler as tall as its body when it has none.
		/// </summary>
		static SegmentFactory<SegmentFactory<T0>> StackRows<T0>(this LazyList<SegmentFactory<SegmentFactory<ILayoutItem>>> rows, Func<int, SegmentFactory<ILayoutItem>> horzfiller, Func<int, int, LazyList<ILayoutItem>, T0> combine)
		{
			return LayoutCombinators.Stack<SegmentFactory<ILayoutItem>, SegmentFactory<T0>>(rows, (height, slices) =>
				LayoutCombinators.Chop<ILayoutItem, T0>(
					LazyListExtensions.Select(slices, slice => slice.Body),
					cells => LazyListExtensions.Select(cells, cell => cell.Tail ?? horzfiller(cell.Body.Height)),
					(width, cells) => combine(width, height, LazyListExtensions.Select(cells, cell => cell.Body))));
		}
		/// <summary>
		/// Horizontal counterpart building a horizontal DirectionalComposite.
		/// </summary>
		public static SegmentFactory<SegmentFactory<DirectionalComposite>> HorizontalStack<TI>(this LazyList<SegmentFactory<SegmentFactory<TI>>> list, object item) where TI : ILayoutItem
		{
			return HorizontalStack<TI, DirectionalComposite>(list, (width, height, items) => new DirectionalComposite(GrapeCity.ActiveReports.Layout.Direction.Horizontal, item, width, height, LazyListExtensions.AsEnumerable(items).Cast<ILayoutItem>()));
		}
		/// <summary>
		/// Nesting is the reverse of StackRows: Chop on the outer axis and Stack on the inner one.
		/// </summary>
		public static SegmentFactory<SegmentFactory<TR>> HorizontalStack<TI, TR>(LazyList<SegmentFactory<SegmentFactory<TI>>> list, Func<int, int, LazyList<TI>, TR> combine) where TI : ILayoutItem
		{
			return LayoutCombinators.Chop<SegmentFactory<TI>, SegmentFactory<TR>>(list, (height, slices) =>
				LayoutCombinators.Stack<TI, TR>(
					LazyListExtensions.Select(slices, slice => slice.Body),
					(width, items) => combine(width, height, LazyListExtensions.Select(items, it => it.Body))));
		}
		/// <summary>
		/// Fixed-size leaf holding a SizedItem with no arrangement.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Fixed(object item, int width, int height)
		{
			return Fixed<SizedItem>(width, height, (w, h) => new SizedItem(item, w, h, Arrangement2.None));
		}
		/// <summary>
		/// The result receives the declared width and height, not the values passed in by the
		/// combinators.
		/// </summary>
		public static SegmentFactory<SegmentFactory<T>> Fixed<T>(int width, int height, Func<int, int, T> result)
		{
			return LayoutCombinators.Fixed<SegmentFactory<T>>(height, h => LayoutCombinators.Fixed<T>(width, w => result(width, height)));
		}
		/// <summary>
		/// Divisible leaf: unlike Fixed, the result receives the sizes actually given on each axis.
		/// </summary>
		public static SegmentFactory<SegmentFactory<T>> Divisible<T>(int width, int height, Func<int, int, T> result)
		{
			return LayoutCombinators.Divisible<SegmentFactory<T>>(height, h => LayoutCombinators.Divisible<T>(width, w => result(w, h)));
		}
		/// <summary>
		/// Maps every inner item while keeping the slicing on both axes.
		/// </summary>
		public static SegmentFactory<SegmentFactory<TR>> Convert2<TI, TR>(this SegmentFactory<SegmentFactory<TI>> layout, Func<TI, TR> convert)
		{
			return LayoutCombinators.Convert<SegmentFactory<TR>, SegmentFactory<TI>>(layout, row => LayoutCombinators.Convert<TR, TI>(row, convert));
		}
		/// <summary>
		/// Clips content to height and then to width. Only cut content is wrapped in
		/// FullyArrangedContent with the clipped size.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Clip(this SegmentFactory<SegmentFactory<ILayoutItem>> layout, object item, int width, int height)
		{
			return LayoutCombinators.Clip<SegmentFactory<ILayoutItem>, SegmentFactory<ILayoutItem>>(height, layout, (h, hClip, row) =>
				LayoutCombinators.Clip<ILayoutItem, ILayoutItem>(width, row, (w, wClip, content) =>
				{
					// Neither axis clipped: the content is returned as is.
					if (!(hClip | wClip)) return content;
					ILayoutItem clipped = new FullyArrangedContent(item, w, h, content);
					return clipped;
				}));
		}
		/// <summary>
		/// Applies keep-together with the page height outside and the page width inside.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> KeepTogether<TI>(this SegmentFactory<SegmentFactory<TI>> layout, GrapeCity.ActiveReports.Layout.Size<int> pageSize) where TI : ILayoutItem
		{
			return LayoutCombinators.KeepTogether<SegmentFactory<TI>, SegmentFactory<ILayoutItem>>(layout, pageSize.Height, row =>
				LayoutCombinators.KeepTogether<TI, ILayoutItem>(row.Body, pageSize.Width, cell => cell.Body));
		}
		/// <summary>
		/// Start or StartAndEnd adds a break before, End or StartAndEnd adds a break after; other
		/// locations return the layout unchanged.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> PageBreak<TI>(this SegmentFactory<SegmentFactory<TI>> layout, GrapeCity.ActiveReports.PageReportModel.BreakLocation at, EndSection newSection = EndSection.PageBreak) where TI : class, ILayoutItem
		{
			SegmentFactory<SegmentFactory<ILayoutItem>> result = layout;
			if (at == GrapeCity.ActiveReports.PageReportModel.BreakLocation.Start || at == GrapeCity.ActiveReports.PageReportModel.BreakLocation.StartAndEnd)
			{
				result = LayoutCombinators.PageBreakBefore(result, newSection);
			}
			if (at == GrapeCity.ActiveReports.PageReportModel.BreakLocation.End || at == GrapeCity.ActiveReports.PageReportModel.BreakLocation.StartAndEnd)
			{
				result = LayoutCombinators.PageBreakAfter(result, newSection);
			}
			return result;
		}
		/// <summary>
		/// True only when header, body and footer are all null.
		/// </summary>
		public static bool IsEmpty<TSection>(this PageResult<TSection> pageResult)
		{
			return pageResult.Body == null && pageResult.Footer == null && pageResult.Header == null;
		}
		/// <summary>
		/// Composes header, body and footer vertically with LayoutCombinators.Group, then
		/// horizontally with PageGroup, and packs each slice into a PageResult.
		/// </summary>
		public static SegmentFactory<SegmentFactory<TP>> Page<TSection, TP>(SegmentFactory<SegmentFactory<TSection>> header, SegmentFactory<SegmentFactory<TSection>> body, SegmentFactory<SegmentFactory<TSection>> footer, Func<PageResult<TSection>, TP> makeResult)
		{
			if (body == null)
				throw new ArgumentNullException("body");
			return LayoutCombinators.Group<SegmentFactory<TSection>, SegmentFactory<TSection>, SegmentFactory<TSection>, SegmentFactory<TP>>(header, body, footer, (height, group) =>
				PageGroup<TSection, TP>(group.Header?.Body, group.Body?.Body, group.Footer?.Body, (width, headerSlice, bodySlice, footerSlice) =>
					makeResult(new PageResult<TSection> { Header = headerSlice, Body = bodySlice, Footer = footerSlice, Width = width, Height = height })));
		}
		/// <summary>
		/// Horizontal page slicing: header and footer are laid out again with each body
		/// continuation, so they repeat on every slice while the body advances.
		/// </summary>
		static SegmentFactory<T1> PageGroup<T0, T1>(SegmentFactory<T0> header, SegmentFactory<T0> body, SegmentFactory<T0> footer, Func<int, ILayoutSegment<T0>, ILayoutSegment<T0>, ILayoutSegment<T0>, T1> makeResult)
		{
			return new SegmentFactory<T1>(space =>
			{
				// A failed header, body or footer fails the whole page slice.
				if (space <= 0) return SliceResults.Fail<T1>();
				var headerSlice = header != null ? header(space) : null;
				if (headerSlice != null && headerSlice.IsFailed) return SliceResults.Fail<T1>();
				var bodySlice = body(space);
				if (bodySlice.IsFailed) return SliceResults.Fail<T1>();
				var footerSlice = footer != null ? footer(space) : null;
				if (footerSlice != null && footerSlice.IsFailed) return SliceResults.Fail<T1>();
				// The slice is as wide as the widest of the three parts.
				var size = Math.Max(Math.Max(bodySlice.Size, headerSlice != null ? headerSlice.Size : 0), footerSlice != null ? footerSlice.Size : 0);
				var result = makeResult(size, headerSlice, bodySlice, footerSlice);
				// Only the body decides whether the slice splits; header and footer tails are
				// dropped.
				if (!bodySlice.IsCompleted)
				{
					return SliceResults.Split(size, result, PageGroup(header, bodySlice.Tail, footer, makeResult), EndSection.None);
				}
				return SliceResults.Complete(size, result, EndSection.None);
			});
		}
		/// <summary>
		/// Wraps each item with its arrangement flags. isFpl marks every item Arrangement2.All;
		/// otherwise the vertical and horizontal arrangements of the slice are combined.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Arrange<TI>(this SegmentFactory<SegmentFactory<TI>> layout, bool isFpl = false) where TI : ILayoutItem
		{
			if (isFpl)
			{
				return Convert2<TI, ArrangedWrapper>(layout, it => new ArrangedWrapper(Arrangement2.All, it));
			}
			return LayoutCombinators.Arrange<SegmentFactory<TI>, SegmentFactory<ArrangedWrapper>>(layout, (vArrangement, row) =>
				LayoutCombinators.Arrange<TI, ArrangedWrapper>(row, (hArrangement, it) => new ArrangedWrapper(ArrangementHelper.CombineArrangements(vArrangement, hArrangement), it), true), true);
		}
		/// <summary>
		/// Wraps every item in WrappedLayoutItem so that it reports the given item.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> Fit(this SegmentFactory<SegmentFactory<ILayoutItem>> layout, object item)
		{
			return Convert2<ILayoutItem, WrappedLayoutItem>(layout, it => new WrappedLayoutItem(item, it));
		}
		/// <summary>
		/// Entry point for text layout.
		/// </summary>
		public static SegmentFactory<SegmentFactory<ILayoutItem>> TextBox(LayoutContext2 context, ITextItem item, int width, int height)
		{
			return TextLayout.Txt(context, item, width, height);
		}
		/// <summary>
		/// Page with a zero-size complete empty body and no header or footer.
		/// </summary>
		public static readonly PageResult<ILayoutItem> EmptyPage = new PageResult<ILayoutItem> { Body = SliceResults.Complete<ILayoutItem>(0, EmptyItem.Instance, EndSection.None) };
		/// <summary>
		/// Builds options; the short overload disables RTL, page size, header repetition and header
		/// and before columns.
		/// </summary>
		public struct GridCellsOptions
		{
			public static GridCellsOptions<T> New<T>(LayoutContext2 context, Func<object, SegmentFactory<T>> filler, bool rtl, int pageSize, bool repeatHeader, int headerColumnCount, int columnsBeforeCount)
			{
				return new GridCellsOptions<T>(context, filler, rtl, pageSize, repeatHeader, headerColumnCount, columnsBeforeCount);
			}
			public static GridCellsOptions<T> New<T>(LayoutContext2 context, Func<object, SegmentFactory<T>> filler)
			{
				return new GridCellsOptions<T>(context, filler, false, 0, false, 0, 0);
			}
		}
		/// <summary>
		/// Options shared by the stripe layouter and GridCells. Filler makes layouts for cells that
		/// continue a span, and the counts control header repetition and reordering.
		/// </summary>
		public struct GridCellsOptions<T>
		{
			public readonly Func<object, SegmentFactory<T>> Filler;
			public readonly bool Rtl;
			public readonly int PageSize;
			public readonly bool RepeatHeader;
			public readonly int HeaderColumnCount;
			public readonly int ColumnsBeforeCount;
			public readonly LayoutContext2 Context;
			public GridCellsOptions(LayoutContext2 context, Func<object, SegmentFactory<T>> filler, bool rtl, int pageSize, bool repeatHeader, int headerColumnCount, int columnsBeforeCount)
			{
				Context = context;
				Filler = filler;
				Rtl = rtl;
				PageSize = pageSize;
				RepeatHeader = repeatHeader;
				HeaderColumnCount = headerColumnCount;
				ColumnsBeforeCount = columnsBeforeCount;
			}
		}
		/// <summary>
		/// One stripe of cells along the layout direction. MinSize is the smallest extent the
		/// stripe may take.
		/// </summary>
		public class Stripe<T> : IEnumerable<Cell<T>>
		{
			public readonly int MinSize;
			public readonly IList<Cell<T>> Cells;
			/// <summary>
			/// The break flags are mutable so the layouter can copy them onto rebuilt stripes.
			/// </summary>
			public bool PageBreakBefore;
			public bool PageBreakAfter;

			/// <summary>
			/// The cells are copied into a new list.
			/// </summary>
			public Stripe(IEnumerable<Cell<T>> cells, int minSize)
			{
				MinSize = minSize;
				Cells = cells.ToList();
			}

			public IEnumerator<Cell<T>> GetEnumerator()
			{
				return Cells.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
		/// <summary>
		/// Per-column layout result with one array slot per row: each span is followed by RowSpan-1
		/// holes.
		/// </summary>
		public sealed class StripeLayoutResult<TI>
		{
			public readonly Cell[] Cells;
			public readonly int Size;
			public StripeLayoutResult(Cell[] cells, int size)
			{
				Cells = cells;
				Size = size;
			}
			/// <summary>
			/// Shared placeholder with row span 0 and column span -1.
			/// </summary>
			public static readonly Cell Hole = Cell.Hole(0, null);
			public struct Cell
			{
				public readonly TI Body;
				public readonly object Item;
				public readonly int ColSpan;
				public readonly int RowSpan;
				public readonly Arrangement Arrangement;
				public readonly Arrangement ArrangementPrev;
				/// <summary>
				/// Throws ArgumentException when either span is below 1.
				/// </summary>
				public static Cell New(TI body, int rowSpan, int colSpan, object item, Arrangement arrangement, Arrangement arrangementPrev)
				{
					if (colSpan < 1 || rowSpan < 1)
						throw new ArgumentException();
					return new Cell(body, rowSpan, colSpan, item, arrangement, arrangementPrev);
				}
				/// <summary>
				/// Column span -1 marks a hole; it also covers a span that started in an earlier
				/// column.
				/// </summary>
				public static Cell Hole(int rowSpan, object item)
				{
					return new Cell(default(TI), rowSpan, -1, item, Arrangement.None, Arrangement.None);
				}
				Cell(TI body, int rowSpan, int colSpan, object item, Arrangement arrangement, Arrangement arrangementPrev)
					: this()
				{
					Body = body;
					ColSpan = colSpan;
					RowSpan = rowSpan;
					Item = item;
					Arrangement = arrangement;
					ArrangementPrev = arrangementPrev;
				}

				/// <summary>
				/// True for holes and for any cell with a zero span.
				/// </summary>
				public bool IsEmpty()
				{
					return ColSpan < 1 || RowSpan < 1;
				}
				public bool IsHole()
				{
					return ColSpan < 0;
				}
			}
		}
		/// <summary>
		/// Input cell. A null Layout marks a slot covered by a span from the previous stripe.
		/// </summary>
		public struct Cell<T>
		{
			/// <summary>
			/// Null in cells that continue a span; ScanColumn then takes the span from the previous
			/// column.
			/// </summary>
			public readonly SegmentFactory<T> Layout;
			public readonly object Item;
			public readonly int RowSpan;
			public readonly int ColSpan;
			public readonly Arrangement Arrangement;
			public readonly Arrangement ArrangementPrev;
			public readonly bool Repeatable;
			public Cell(SegmentFactory<T> layout, object item, int rowSpan, int colSpan, Arrangement arrangement = Arrangement.Both, Arrangement arrangementPrev = Arrangement.None, bool repeatable = false)
				: this()
			{
				Layout = layout;
				Item = item;
				RowSpan = rowSpan;
				ColSpan = colSpan;
				Arrangement = arrangement;
				ArrangementPrev = arrangementPrev;
				Repeatable = repeatable;
			}
			/// <summary>
			/// Both spans must be zero.
			/// </summary>
			public bool IsEmpty
			{
				get { return RowSpan == 0 && ColSpan == 0; }
			}
			public Cell<T> UpdateLayout(SegmentFactory<T> layout)
			{
				return new Cell<T>(layout, Item, RowSpan, ColSpan, Arrangement, ArrangementPrev, Repeatable);
			}
		}
		/// <summary>
		/// Places stripes one after another in the given space. Spans that cross several stripes
		/// are tracked, and unfinished spans are turned into filler cells at the front of the
		/// remaining stripes.
		/// </summary>
		static class StripeLayouter
		{
			/// <summary>
			/// Returns a factory; the maker receives the total size, whether the last column split,
			/// the break-after flag, the results and the remaining stripes or null.
			/// </summary>
			public static SegmentFactory<TR> Layout<TI, TR>(LazyList<Stripe<TI>> stripes, GridCellsOptions<TI> options, LayoutResultMaker<TI, TR> makeLayoutResult)
			{
				// An empty list is rejected.
				if (LazyListExtensions.IsEmpty(stripes))
					throw new ArgumentNullException("stripes");
				return new SegmentFactory<TR>(size =>
				{
					if (size <= 0) return SliceResults.Fail<TR>();
					var filler = options.Filler;
					var remaining = size;
					var taken = new List<LayoutColumn<TI>>();
					var stripe = stripes;
					var breakAfter = false;
					// Continues while stripes and space remain; each column uses up its size.
					while (stripe != null && remaining > 0)
					{
						// A break-before stripe ends the slice unless nothing has been taken.
						if (taken.Any() && stripe.Head.PageBreakBefore) break;
						bool pageBreak;
						EndSection endSection;
						// The previous column is passed so spans crossing into this stripe can
						// continue.
						var column = ScanColumn(remaining, stripe.Head, taken.Count, taken.LastOrDefault(), out pageBreak, out breakAfter, out endSection);
						// For a failed column, the stripe is rebuilt so cells that asked for a
						// page break resume from their tails.
						if (column.IsFailed)
						{
							stripe = RemainderStripe(remaining, stripe, column);
							// A failure after columns were taken, or one that is not a page break,
							// ends the slice here.
							if (!pageBreak || taken.Count != 0)
							{
								break;
							}
							// Nothing taken and a page break requested: the whole remaining layout
							// moves to the next page.
							return SliceResults.PageBreak(Layout(stripe, options, makeLayoutResult), endSection);
						}
						remaining -= column.Size;
						taken.Add(column);
						// A break after this stripe stops the slice after it.
						if (stripe.Head.PageBreakAfter)
						{
							stripe = stripe.Tail;
							break;
						}
						stripe = stripe.Tail;
						// A split column takes the rest of the space.
						if (column.IsSplit)
							break;

					}//while
					// Nothing fit: if the next stripe needs a break before, a page break with that
					// flag cleared is emitted; otherwise the slice fails.
					if (taken.Count == 0)
					{
						if (stripe != null && stripe.Head.PageBreakBefore)
						{
							return SliceResults.PageBreak(Layout(new Stripe<TI>(stripe.Head.Cells, stripe.Head.MinSize)
							{
								PageBreakBefore = false,
								PageBreakAfter = stripe.Head.PageBreakAfter
							} | stripe.Tail, options, makeLayoutResult), EndSection.PageBreak);
						}
						return SliceResults.Fail<TR>();
					}
					// Spans that extend past the last taken column can no longer get more columns
					// here.
					var last = taken.Last();
					// Their largest uncovered content size enlarges the last column. 0 when there
					// are none.
					var spaceExceed = last.IncompletedSpans.Select(it => it.Over).DefaultIfEmpty().Max();
					last = AddOverSize(last, spaceExceed);

					// A split last column yields a filler stripe that continues it, placed at the
					// front of the remaining stripes.
					if (last.IsSplit)
					{
						last = SplitLastColumnCells(last, true);
						ClearSplitCells(taken, last);
						taken[taken.Count - 1] = last;
						stripe = CreateFillerStripe(last, filler) | stripe;
					}
					else if (last.IncompletedSpans.Any())
					{
						// Spans ending in later stripes are put into the next stripe's matching
						// cells instead.
						last = SplitLastColumnCells(last, false);
						ClearSplitCells(taken, last);
						taken[taken.Count - 1] = last;
						// The merged stripe keeps the original head's break-after flag.
						var mergedStripe = ZipFillerStripe(stripe.Head, last, filler);
						mergedStripe.PageBreakAfter = stripe.Head.PageBreakAfter;
						stripe = mergedStripe | stripe.Tail;
					}
					var totalSize = taken.Sum(it => it.Size);
					// Each column result is clipped to the number of columns taken.
					var layout_result = taken.Select(lastColumn => lastColumn.CreateResult(taken.Count)).ToList();
					return makeLayoutResult(totalSize, last.IsSplit, breakAfter, layout_result, stripe);
				});	//final Layout
			}

			/// <summary>
			/// Keeps cells before the failed one as they are. Each later cell is laid out again,
			/// and cells that report a page break get their tail as layout.
			/// </summary>
			static LazyList<Stripe<T0>> RemainderStripe<T0>(int space, LazyList<Stripe<T0>> stripe, LayoutColumn<T0> failedColumn)
			{
				var stripea = stripe.Head.Cells.Take(failedColumn.FirstFailedCellIndex);
				// A null layout counts as a failure, so such cells are kept unchanged.
				var stripeb = stripe.Head.Cells.Skip(failedColumn.FirstFailedCellIndex)
					.Select(cell => new { cell, slice = cell.Layout != null ? cell.Layout(space) : SliceResults.Fail<T0>() })
					.Select(it => it.slice.IsPageBreak ? it.cell.UpdateLayout(it.slice.Tail) : it.cell);
				return new Stripe<T0>(stripea.Concat(stripeb), stripe.Head.MinSize) { PageBreakAfter = stripe.Head.PageBreakAfter } | stripe.Tail;
			}

			/// <summary>
			/// Adds the extra size to the column and to all its spans, so their Over values drop by
			/// the same amount.
			/// </summary>
			static LayoutColumn<T0> AddOverSize<T0>(LayoutColumn<T0> last, int spaceExceed)
			{
				if (spaceExceed == 0)
					return last;
				var newCells = last.Cells.Select(cell => cell.AccumulateSize(spaceExceed));
				return last.UpdateSizeAndCells(last.Size + spaceExceed, newCells);
			}
			/// <summary>
			/// Spans still needing columns (the current one too when splitting) keep only their
			/// First arrangement flag, because they continue elsewhere. Repeating spans are left
			/// alone.
			/// </summary>
			static LayoutColumn<T0> SplitLastColumnCells<T0>(LayoutColumn<T0> lastColumn, bool splitLastColumn)
			{
				// Columns the span must still cover. Example: EndColumn 3 at Index 2 gives 1, or 2
				// when the column is split.
				var newCells = lastColumn.Cells
					.Select(it => new { nextColSpan = it.EndColumn - lastColumn.Index + (splitLastColumn ? 1 : 0), lastCell = it })
					.Select(it => new { it.nextColSpan, it.lastCell, isCellSplit = it.nextColSpan > 0 && !it.lastCell.Repeat })
					.Select(it => it.isCellSplit
						? it.lastCell.UpdateArrangement(it.lastCell.Arrangement & Arrangement.First)
						: it.lastCell);
				return lastColumn.UpdateCells(newCells);
			}
			/// <summary>
			/// For every non-repeating split span in the last column, the split cells of its
			/// starting column also keep only their First flag.
			/// </summary>
			static void ClearSplitCells<T0>(List<LayoutColumn<T0>> taken, LayoutColumn<T0> last)
			{
				foreach (var cell in last.Cells)
				{
					if (cell.Repeat)
						continue;
					// StartColumn indexes taken, because column indices count from 0 within each
					// slice.
					if (cell.Result.IsSplit)
					{
						var stripe = taken[cell.StartColumn];
						var updatedStripe = stripe.Cells.Select(it => it.Result.IsSplit ? it.UpdateArrangement(it.Arrangement & Arrangement.First) : it);
						taken[cell.StartColumn] = stripe.UpdateCells(updatedStripe);
					}
				}
			}
			/// <summary>
			/// Builds the stripe that continues a split column. Each span keeps its row span,
			/// covers its remaining columns, and the stripe gets the unreached part of the minimum
			/// size.
			/// </summary>
			static Stripe<T0> CreateFillerStripe<T0>(LayoutColumn<T0> lastColumn, Func<object, SegmentFactory<T0>> fill)
			{
				// Remaining columns including the continued one. Example: EndColumn 2 at Index 2
				// gives 1.
				var spans = lastColumn.Cells
					.Select(it => new { lastCell = it, nextColSpan = it.EndColumn - lastColumn.Index + 1 });
				return new Stripe<T0>(spans
					.Select(it => CreateCellFromSpan(it.lastCell, it.nextColSpan, fill)),
					lastColumn.MinSize - lastColumn.Size);
			}
			/// <summary>
			/// Replaces the next stripe's cells at rows where an unfinished span from the last
			/// column starts with continuations of that span.
			/// </summary>
			static Stripe<T0> ZipFillerStripe<T0>(Stripe<T0> stripe, LayoutColumn<T0> lastColumn, Func<object, SegmentFactory<T0>> fill)
			{
				// Prefix sums of row spans give each cell's starting row. Example: row spans
				// [2,1,3] give [0,2,3].
				var gaps = LazyListExtensions.Reverse(stripe.Cells.Aggregate(LazyListExtensions.Cons(0), (acc, item) => item.RowSpan + acc.Head | acc).Tail);
				// The lookup is by starting row, matching the prefix sums above.
				var lastCells = lastColumn.Cells.ToDictionary(it => it.StartRow);
				return
					new Stripe<T0>(
						GrapeCity.Enterprise.Data.Expressions.Tools.EnumerableExtensions.ZipEx(stripe.Cells, LazyListExtensions.ToList(gaps), (cell, gap) =>
						{
							ColumnSpan<T0> layoutResultCell;
							// A positive value means the span covers at least one more column.
							var nextRowSpan = lastCells.TryGetValue(gap, out layoutResultCell) ? layoutResultCell.EndColumn - lastColumn.Index : 0;
							if (nextRowSpan <= 0)
								return cell;
							return CreateCellFromSpan(layoutResultCell, nextRowSpan, fill);
						}),
						stripe.MinSize);
			}
			/// <summary>
			/// Continuation cell: a repeatable span with no tail repeats its layout with both end
			/// flags, otherwise its tail or a filler is used with only the Last flag.
			/// </summary>
			static Cell<T0> CreateCellFromSpan<T0>(ColumnSpan<T0> lastCell, int nextRowSpan, Func<object, SegmentFactory<T0>> fill)
			{
				var repeats = lastCell.Repeat;
				return new Cell<T0>(
					repeats ? lastCell.Layout : lastCell.Result.Tail ?? fill(lastCell.Item),
					lastCell.Item,
					lastCell.RowSpan,
					nextRowSpan, //span
					repeats
						? Arrangement.Last | Arrangement.First
						: Arrangement.Last,
					lastCell.ArrangementPrev,
					repeats
				);
			}
			/// <summary>
			/// Lays out one stripe at the given size. Continued spans add their Over, and
			/// single-column cells add their content size; the column is split when content splits
			/// or the minimum size cannot be reached.
			/// </summary>
			static LayoutColumn<T0> ScanColumn<T0>(int size, Stripe<T0> column, int index, LayoutColumn<T0> lastColumn, out bool pageBreak, out bool breakAfter, out EndSection endSection)
			{
				// Unfinished spans of the previous column, by starting row; a continuation slot
				// looks up its span here.
				var lastCells =
					NullGuard.IfNotNull<LayoutColumn<T0>, ColumnSpan<T0>>(lastColumn, last => last.IncompletedSpans)
					.ToDictionary(it => it.StartRow);
				var cells = new List<ColumnSpan<T0>>();
				var stripeIndex = 0;
				var columnSize = 0;
				var minSize = column.MinSize;
				var splitFlag = false;
				pageBreak = false;
				breakAfter = false;
				endSection = EndSection.None;
				//iterating through cells
				for (int i = 0; i < column.Cells.Count; i++)
				{
					var cell = column.Cells[i];

					// Continuation slot: uses the span started in an earlier column.
					if (cell.Layout == null)
					{
						//take incompleted cell
						var lastCell = lastCells[stripeIndex];
						// Only a span ending in this column affects its size and split state.
						if (lastCell.EndColumn == index)
						{
							// split indicator is true if ANY previous span has been split
							splitFlag |= lastCell.Result.IsSplit;
							// Over is the span's content not yet covered by earlier columns.
							columnSize = Math.Max(columnSize, lastCell.Over);
						}
						cells.Add(lastCell);
					}
					else
					{
						// Each cell gets the full available size.
						var result = cell.Layout(size);
						// The first failing or page-breaking cell fails the whole column at its
						// index.
						if (result.IsFailed || result.IsPageBreak)
						{
							pageBreak = result.IsPageBreak;
							endSection = result.EndSection;
							return LayoutColumn<T0>.Failed(i);
						}

						if (result.IsPageBreakAfter)
						{
							breakAfter |= result.IsPageBreakAfter;
						}
						// Multi-column spans do not size this column; their size is settled in the
						// column where they end.
						if (cell.ColSpan == 1)
						{
							splitFlag |= result.IsSplit;
							columnSize = Math.Max(columnSize, result.Size);
						}
						cells.Add(new ColumnSpan<T0>(index, stripeIndex, cell, result, result.Size));
					}
					stripeIndex += cell.RowSpan;
				}

				// If not already split, the column grows to its minimum size within the space. It
				// splits when that is not reachable. Example: space 30, minimum 50 gives 30 and a
				// split.
				if (!splitFlag)
				{
					var filled = Math.Min(size, minSize);
					columnSize = Math.Max(columnSize, filled);
					splitFlag = columnSize < minSize;
				}
				// Every span accumulates this column's size, which lowers its Over.
				var updated = cells.Select(span => span.AccumulateSize(columnSize));
				return new LayoutColumn<T0>(index, columnSize, minSize, splitFlag, updated);
			}
			/// <summary>
			/// One laid-out column, or a failure marker recording the first failing cell.
			/// </summary>
			internal class LayoutColumn<T0>
			{
				public readonly int Index; //column number
				public readonly int Size;
				public readonly int MinSize;
				public readonly bool IsSplit;
				public static LayoutColumn<T0> Failed(int firstFailedCellIndex)
				{
					return new LayoutColumn<T0>(firstFailedCellIndex);
				}
				/// <summary>
				/// Failure markers keep this empty list.
				/// </summary>
				public readonly IEnumerable<ColumnSpan<T0>> Cells = new List<ColumnSpan<T0>>();
				/// <summary>
				/// -1 means the column did not fail.
				/// </summary>
				public readonly int FirstFailedCellIndex = -1;
				LayoutColumn(int firstFailedCellIndex)
				{
					FirstFailedCellIndex = firstFailedCellIndex;
				}
				public LayoutColumn(int index, int size, int minSize, bool isSplit, IEnumerable<ColumnSpan<T0>> cells)
				{
					Index = index;
					Size = size;
					MinSize = minSize;
					IsSplit = isSplit;
					Cells = cells;
				}
				public LayoutColumn<T0> UpdateCells(IEnumerable<ColumnSpan<T0>> cells)
				{
					return new LayoutColumn<T0>(Index, Size, MinSize, IsSplit, cells);
				}
				public LayoutColumn<T0> UpdateSizeAndCells(int size, IEnumerable<ColumnSpan<T0>> cells)
				{
					return new LayoutColumn<T0>(Index, size, MinSize, IsSplit, cells);
				}
				/// <summary>
				/// Spans that continue into later columns.
				/// </summary>
				public IEnumerable<ColumnSpan<T0>> IncompletedSpans
				{
					get { return Cells.Where(cell => Index < cell.EndColumn); }
				}
				public bool IsFailed
				{
					get { return FirstFailedCellIndex > -1; }
				}
				/// <summary>
				/// Each span gives one slot, a cell or a hole if it started earlier, plus RowSpan-1
				/// holes. Example: Index 2, ColSpan 3, 4 columns gives colspan min(5,4)-2 = 2.
				/// </summary>
				public StripeLayoutResult<T0> CreateResult(int columnCount)
				{
					// Spans starting in this column become cells; spans from earlier columns
					// become holes with the same row span.
					var cells = Cells.Select(it => new { span = it, colspan = Math.Min(Index + it.ColSpan, columnCount) - Index })
					.Select(it => new { it, first =
						it.span.StartColumn < Index
							? StripeLayoutResult<T0>.Cell.Hole(it.span.RowSpan, it.span.Item)
							: StripeLayoutResult<T0>.Cell.New(it.span.Result.Body, it.span.RowSpan, it.colspan, it.span.Item, it.span.Arrangement, it.span.ArrangementPrev)})
							.SelectMany(
						it => new StripeLayoutResult<T0>.Cell[] { it.first }.Concat(GrapeCity.Enterprise.Data.Expressions.Tools.EnumerableExtensions.Repeat(StripeLayoutResult<T0>.Hole, it.it.span.RowSpan - 1)),
						(ignore, it) => it);
					return new StripeLayoutResult<T0>(cells.ToArray(), Size);
				}
			}//class LayoutColumn
			/// <summary>
			/// A cell placed starting at a given column and row, with its layout result and how
			/// much column size has been given to it so far.
			/// </summary>
			internal class ColumnSpan<T0>
			{
				public readonly int StartColumn;
				public readonly int StartRow;
				public readonly ILayoutSegment<T0> Result;
				readonly Cell<T0> cell;
				readonly int contentSize;
				readonly int accumulatedSize;
				public readonly Arrangement Arrangement;
				public ColumnSpan(int startColumn, int startRow, Cell<T0> cell, ILayoutSegment<T0> result, int contentSize)
					: this(startColumn, startRow, cell, result, contentSize, 0, cell.Arrangement)
				{
				}
				ColumnSpan(int startColumn, int startRow, Cell<T0> cell, ILayoutSegment<T0> result, int contentSize, int accumulatedSize, Arrangement arrangement)
				{
					StartColumn = startColumn;
					StartRow = startRow;
					this.cell = cell;
					Result = result;
					this.contentSize = contentSize;
					this.accumulatedSize = accumulatedSize;
					Arrangement = arrangement;
				}
				public int EndColumn
				{
					get { return StartColumn + ColSpan - 1; }
				}
				public int ColSpan
				{
					get { return cell.ColSpan; }
				}
				public int RowSpan
				{
					get { return cell.RowSpan; }
				}
				public object Item
				{
					get { return cell.Item; }
				}
				public SegmentFactory<T0> Layout
				{
					get { return cell.Layout; }
				}
				public Arrangement ArrangementPrev
				{
					get { return cell.ArrangementPrev; }
				}
				/// <summary>
				/// Repeats only when it finished without a tail and its cell is repeatable.
				/// </summary>
				public bool Repeat
				{
					get { return Result.Tail == null && cell.Repeatable; }
				}
				public ColumnSpan<T0> AccumulateSize(int size)
				{
					return new ColumnSpan<T0>(StartColumn, StartRow, cell, Result, contentSize, accumulatedSize + size, Arrangement);
				}
				public ColumnSpan<T0> UpdateArrangement(Arrangement arrangement)
				{
					return new ColumnSpan<T0>(StartColumn, StartRow, cell, Result, contentSize, accumulatedSize, arrangement);
				}
				/// <summary>
				/// Content not yet covered by the accumulated column sizes, never negative.
				/// </summary>
				public int Over
				{
					get
					{
						return Math.Max(contentSize - accumulatedSize, 0);
					}
				}
			}//class ColumnSpan
		}
		/// <summary>
		/// Layout item that reports a given item while taking its size and arrangement from the
		/// wrapped item, which is its only content.
		/// </summary>
		class WrappedLayoutItem : ILayoutContainer, ILayoutItem
		{
			readonly ILayoutItem original;
			readonly object item;
			public WrappedLayoutItem(object item, ILayoutItem original)
			{
				this.original = original;
				this.item = item;
			}
			public object Item
			{
				get { return item; }
			}
			public int Width
			{
				get { return original.Width; }
			}
			public int Height
			{
				get { return original.Height; }
			}
			public GrapeCity.ActiveReports.Layout.Size<int> Size
			{
				get { return original.Size; }
			}
			public Arrangement2 Arrangement
			{
				get { return original.Arrangement; }
			}
			public IEnumerable<ILayoutItem> Content
			{
				get { return new ILayoutItem[] { original }; }
			}
		}
		/// <summary>
		/// Text box layout: measures text, chooses single-line or wrapped content, and splits the
		/// text across slices.
		/// </summary>
		static class TextLayout
		{
			/// <summary>
			/// Vertically it calls PartiallyFit; horizontally it gives a static slice of the full
			/// width. Non-zero horizontal offsets are reduced by the left padding.
			/// </summary>
			public static SegmentFactory<SegmentFactory<ILayoutItem>> Txt(LayoutContext2 ctx, ITextItem textItem, int width, int height)
			{
				var textContentRange =
					new ItemContentRange(textItem, width, height, false, textItem.Style.MinCondenseRate / 100f);
				// Left padding converted to layout units.
				var paddingLeft = UnitConverter.ToLayoutUnits(textItem.Style.PaddingLeft);
				return PartiallyFit<SegmentFactory<TextLayoutArea>>(ctx, textContentRange, width, height,
					(vArrangement, vsize, cntn) => LayoutCombinators.Static<TextLayoutArea>(width, null, 0,
						(hArrangement, hsize, horzOffset) =>
							TextLayoutArea.New(hsize,
								vsize,
								ArrangementHelper.CombineArrangements(vArrangement, hArrangement),
								cntn.Offset(horzOffset == 0
									? horzOffset
									: horzOffset - paddingLeft))));
			}
			/// <summary>
			/// Returns a factory that fits text into the given space. The result is a complete
			/// slice, a split with a continuation over the remaining text and height, a page break
			/// retrying the same content, or a failure. firstPass is false for continuations and
			/// sets the arrangement flags.
			/// </summary>
			static SegmentFactory<T0> PartiallyFit<T0>(LayoutContext2 ctx, ITextContentRange content, int width, int height, Func<Arrangement, int, ITextContentRange, T0> makeResult, bool firstPass = true)
			{
				return new SegmentFactory<T0>(size =>
				{
					if (size <= 0) return SliceResults.Fail<T0>();
					var canShrink = content.CanShrink();   // can text box become narrower 
					var canGrow = content.CanGrow();   // can text box become wider
					// A box that cannot grow and has no height completes with size 0.
					if (!canGrow && height <= 0)
					{
						return SliceResults.Complete(0, makeResult(ArrangementHelper.CreateArrangement(firstPass, true), 0, content), EndSection.None);
					}
					// With no room for text, the box completes at its content height with empty
					// content.
					if (content.IsWorkspaceVoid())
					{
						return SliceResults.Complete(content.Height, makeResult(ArrangementHelper.CreateArrangement(firstPass, true), content.Height, content.ToEmpty()), EndSection.None);
					}

					var text = content.Text;
					var nullOrEmpty = string.IsNullOrEmpty(text);

					var shrinkToFit = content.ShrinkToFit();

					// Fixed-height box that fits the space: completes at its height without
					// measuring, single-line when the text is empty.
					if (!canGrow && !canShrink && size >= height && !shrinkToFit && content.ScaleX == 1f)
					{  // fixed height fits into the available space, no need to fit text into it
						return PartiallyFit(content, height, makeResult, nullOrEmpty, firstPass);
					}
					var wrap = content.CanWrap();
					var isr = default(TextMeasurement);

					// Shrink-to-fit. Wrapped text passes 0 lines; otherwise count the lines after
					// trailing line breaks are removed. Example: "a\nb\n" gives 2.
					if (!nullOrEmpty && shrinkToFit)
					{
						var lines = wrap ? 0 : text.TrimEnd('\r', '\n').Count(it => it == '\n') + 1;
						var scale = ShrinkToFitter.FitText(ctx, width, height, lines, content, text);
						content = scale.ContentRange;
						isr = scale.TextMetrics;
					}
					// Fitted shrink-to-fit text that also fits the space needs no full
					// measurement.
					var resetscale = shrinkToFit && isr.Fitted && !(isr.Height > size);
					var vertical = content.IsVertical();
					var hasTabs = !nullOrEmpty && text.Contains('\t');
					var onlyOneLined = nullOrEmpty || !text.Contains('\n');
					var itemContainer = content.Owner as ITextBox;
					// A plain single line of text is first measured with a cheaper one-line
					// measure; if it fits, the full measurement is skipped.
					if (!shrinkToFit && !canShrink && !vertical && !hasTabs && onlyOneLined && content.ScaleX == 1f && (itemContainer == null || itemContainer.Style.Angle == 0))
					{
						// Height limit: the space for growable boxes, otherwise the smaller of
						// space and height.
						isr = content.OneLineRoughMeasure(text, width, canGrow ? size : Math.Min(size, height), ctx.DeviceCaps, ctx.TextMetricsProvider);
						if (isr.Fitted)
						{
							resetscale = true;
							content = content.AsSingleLine();
						}
					}
					// Horizontal scale chosen to fit the section.
					var scaleX = SkinnifyScaleXeToSectionSize(content, text, width, height, ctx);
					var rpb = 0;
					var oneLineCannotBeFit = false;

					// Stays unlimited when measurement is skipped; the infinite-pages check below
					// compares against it.
					var maxHeight = float.MaxValue;
					if (!resetscale) // width measure is not required for one line texts, height still should be measured
					{
						// Width constrains wrapped or vertical text only.
						var mWidthConstraint = wrap || vertical ? width : float.MaxValue;
						// No section size means no height limit.
						maxHeight = !ctx.SectionSize.HasValue ? float.MaxValue : canGrow || wrap ? size : Math.Min(size, height);
						isr 
							= content
								.Scale(scaleX)
								.Measure(text, mWidthConstraint, maxHeight, height, ctx.DeviceCaps, ctx.TextMetricsProvider, false);
						// For growable vertical text, the unconstrained height is capped at the
						// section height. Reaching that height means the text will not fit in one
						// section.
						if (canGrow && !nullOrEmpty && vertical && ctx.SectionSize.HasValue)
						{
							var isroneline = content.Measure(text, width, float.MaxValue, height, ctx.DeviceCaps, ctx.TextMetricsProvider, false);
							var sectionSize = ctx.SectionSize.Value;
							var sheight = sectionSize.Height;
							rpb = Math.Min(sheight, isroneline.Height);
							oneLineCannotBeFit = isroneline.Height >= sheight;
						}
					}
					var cHeight = isr.Height;
					var specifiedHeight = height;
					var fitted = isr.Fitted;
					// Fits and is no taller than the declared height.
					var consistWidth = fitted && !(cHeight > specifiedHeight);
					var takenSize = cHeight;
					// Fitted text taller than the space goes to the next page, except inside a
					// cell.
					if (fitted && !nullOrEmpty && cHeight > size && !ctx.InsideCell())
					{
						return SliceResults.PageBreak(
							PartiallyFit(ctx, content, width, height, makeResult, firstPass),
							EndSection.PageBreak);
					}
					// Wrapped text that filled one line is turned into single-line content.
					if (isr.LinesFilled == 1 && fitted && !vertical && wrap && !hasTabs && !content.IsSingleLine)
					{
						content = content.AsSingleLine();
					}
					content = content.Scale(scaleX);

					//Handle height issues
					if (!nullOrEmpty && !vertical && wrap && !shrinkToFit && !fitted && isr.LinesFilled == 0)
					{
						// Inside a cell, when not even one character fits and the measured height
						// fits the full page, the first character alone is measured.
						if (isr.CharactersFitted == 0 && ctx.InsideCell() && cHeight <= ctx.FullPageSize?.Height)
						{
							// If that character fits and the box needs more space or can grow,
							// break the page; otherwise complete at the declared height.
							var slices = content.Split(1);
							isr = slices[0].Measure(slices[0].Text, width, float.MaxValue, height, ctx.DeviceCaps, ctx.TextMetricsProvider, false);
							return
								(height > size | canGrow) && isr.CharactersFitted > 0
								? SliceResults.PageBreak(PartiallyFit(ctx, content, width, height, makeResult, firstPass), EndSection.PageBreak)
								: SliceResults.Complete(height, makeResult(ArrangementHelper.CreateArrangement(firstPass, true), height, content), EndSection.None);
						}
					}

					// Cases where the text completes in this slice without splitting.
					if ((fitted && canShrink) || (fitted && size >= specifiedHeight) || (!canGrow && specifiedHeight <= size) || (vertical && !fitted) || (size >= specifiedHeight && isr.CharactersFitted == 0))
					{
						// Uses the declared height when fitted text cannot shrink, or when
						// unfitted text cannot grow; otherwise the measured height. Example:
						// measured 12, height 20, no shrink gives 20.
						if ((consistWidth && !canShrink) || (!consistWidth && !canGrow))
							takenSize = specifiedHeight;
						return SliceResults.Complete(takenSize, makeResult(ArrangementHelper.CreateArrangement(firstPass, true), takenSize, content), EndSection.None);
					}
					// Splits at the number of characters that fit.
					var splits = content.Split(isr.CharactersFitted);
					// Nothing was consumed. At full page height this throws InfinitePages;
					// otherwise it fails so the caller can try more space.
					if (splits.Length == 2 && splits[1].Text == text && !string.IsNullOrEmpty(text))  // whole layout is residual
					{
						if (maxHeight == ctx.FullPageSize?.Height)
							throw GrapeCity.ActiveReports.Rendering.Layout.LayoutException.InfinitePages();
						return SliceResults.Fail<T0>();                              //infinite recursion prevention!
					}
					// A split that left nothing in this slice becomes a page break that retries
					// the same content.
					if (!fitted && string.IsNullOrEmpty(splits[0].Text))    // empty string was formed as result of splitting
					{
						return SliceResults.PageBreak(PartiallyFit(ctx, content, width, height, makeResult, firstPass), EndSection.PageBreak); //trigger page break
					}
					// Takes the whole space when the box is taller than the space or inside a
					// cell; otherwise at least the declared height.
					if (height > size || ctx.InsideCell())
						takenSize = size;
					else if (height > takenSize)
						takenSize = height;

					SegmentFactory<T0> remaining = null;
					// rpb is 0 except for growable vertical text. In that case the rest gets a
					// continuation only when the one-line height reached the section. Otherwise
					// the rest goes on with height specifiedHeight - takenSize whenever text
					// remains or the space was used up.
					if (rpb == 0)
					{
						if (!string.IsNullOrEmpty(splits[1].Text) || takenSize >= size)
							remaining = PartiallyFit(ctx, splits[1], width, specifiedHeight - takenSize, makeResult, false);	// build remaining lay for the rest of text
					}
					else if (oneLineCannotBeFit)
						remaining = PartiallyFit(ctx, splits[1], width, rpb, makeResult, false);
					// The arrangement marks this piece as last when no continuation was made.
					return SliceResults.SplitOrComplete(takenSize, makeResult(ArrangementHelper.CreateArrangement(firstPass, remaining == null), takenSize, splits[0]), remaining, EndSection.None);

				});
			}
			/// <summary>
			/// Completes at the given height; single-line content when requested.
			/// </summary>
			static ILayoutSegment<T0> PartiallyFit<T0>(ITextContentRange content, int height, Func<Arrangement, int, ITextContentRange, T0> makeResult, bool singleLine, bool firstPass)
			{
				if (singleLine)
				{
					content = content.AsSingleLine();
				}
				return SliceResults.Complete(height, makeResult(ArrangementHelper.CreateArrangement(firstPass, true), height, content), EndSection.None);
			}

			/// <summary>
			/// Picks the horizontal scale. Text content ranges keep their own scale. Other ranges
			/// with a set scale are narrowed to fit the width inside margins and borders, but never
			/// below the current scale. Otherwise the scale is 1.
			/// </summary>
			private static float SkinnifyScaleXeToSectionSize(ITextContentRange content, string text, int width, int height, LayoutContext2 ctx)
			{
				var scaleX = 1.0f;
				var currentScale = content.ScaleX;
				// A TextContentRange with a scale other than 1 returns it unchanged.
				if (currentScale != 1.0f)
				{
					if (content is TextContentRange)
					{
						scaleX = content.ScaleX;
						return scaleX;
					}
				}
				// Other range types need their owner to be an ITextItem to get margins and
				// borders.
				if (currentScale != 1.0f)	// fits width in case user has anyway defined compression
				{
					var item = content.Owner as ITextItem;
					if(item == null)
					{
						throw new InvalidOperationException("Invalid ITextItem for IContentRange");
					}
					// Width left for text inside horizontal margins and borders.
					float w = item.Style.HorzMarginsAndBorders();
					var widthTextBoxConstraint = (int)(width - w);
					var measure = content.Measure(text, float.MaxValue, float.MaxValue, height, ctx.DeviceCaps, ctx.TextMetricsProvider, true);
					// Example: 100 wide with 10 of margins leaves 90; text measured at 120 gives
					// 0.75, raised to a current scale of 0.8.
					if(measure.Width > widthTextBoxConstraint)
					{
						float developScaleX = (float)(widthTextBoxConstraint) / measure.Width;
						scaleX = (developScaleX < currentScale) ? currentScale : developScaleX;
					}	
				}
				return scaleX;
			}
		}
		/// <summary>
		/// One page slice: its size and the header, body and footer segments. Header and footer may
		/// be null.
		/// </summary>
		public struct PageResult<TSection>
		{
			public int Width;
			public int Height;
			public ILayoutSegment<TSection> Header;
			public ILayoutSegment<TSection> Body;
			public ILayoutSegment<TSection> Footer;
		}
	}
}
