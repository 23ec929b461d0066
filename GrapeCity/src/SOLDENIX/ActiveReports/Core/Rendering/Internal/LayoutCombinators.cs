/*
 * Lays out report content vertically as composable delegates. Each delegate takes the height still
 * available and returns a result that has failed, completed, split with a tail layout for the next
 * page, broken to a new page, or completed with a break after it. Each combinator calls its inner
 * layouts, rebuilds their results under its own kind, and wraps any tail in itself again, so the
 * same rule applies on every later page. Stack and ParallelStack place items one after another,
 * and Chop places them side by side. Repeat, RepeatFooter, PreventOrphans, BodyWithFooter and
 * GroupWithFiller combine header, body and footer, and Group(options) picks among them. Some
 * closures keep state across calls, such as Memoize's cached result, Replicate's index and the
 * end-section combiner.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	#region syntax
	/// <summary>
	/// Every combinator returns a lambda, so nothing is laid out until the returned layout is
	/// called with a size, and it is laid out again on each call.
	/// </summary>
	internal static class LayoutCombinators
	{
		/// <summary>
		/// Filled by the four-type Group overload; Body and Footer are null when the repeated body
		/// and footer produced no result on that page.
		/// </summary>
		public struct GroupResult<TH, TB, TF>  // tuple groupHeader, groupBody & groupFooter
		{
			public IBlockLayoutResult<TH> Header;
			public IBlockLayoutResult<TB> Body;
			public IBlockLayoutResult<TF> Footer;
		}

		/// <summary>
		/// One shared instance per type argument, so IsZero can test by reference; null also counts
		/// as zero.
		/// </summary>
		public static ILayoutGroup<T> Zero<T>() => EmptyCache<T>.Instance;
		public static bool IsZero<T>(this ILayoutGroup<T> layout) => layout == null || layout == EmptyCache<T>.Instance;

		#endregion syntax
		#region Multivariate
		public static ILayoutGroup<TR> Stack<TI, TR>(
			LazyList<ILayoutGroup<TI>> items,
			Func<int, LazyList<IBlockLayoutResult<TI>>, TR> makeResult) => ParallelStack(items, 1, makeResult);

		/// <summary>
		/// Items go one after another, each offered only the space the earlier ones left. With a
		/// degree above 1, up to that many items are laid out at once, each given the whole
		/// remaining space, and their results are kept in order while they complete and the running
		/// total fits.
		/// </summary>
		public static ILayoutGroup<TR> ParallelStack<TI, TR>(
			LazyList<ILayoutGroup<TI>> items,
			int parallelismDegree,
			Func<int, LazyList<IBlockLayoutResult<TI>>, TR> makeResult)
		{
			// With no items the stack still completes at size 0 with makeResult over an empty
			// list, and it fails only when given no space.
			if (LazyListExtensions.IsEmpty(items))
				return MakeOne(makeResult);

			return allotedSize =>
			{
				// A non-positive size fails at once, which tells the caller to try again on a
				// fresh page.
				if (allotedSize <= 0)
					return SectionResults.Fail<TR>();

				var usedSize = 0;
				// Placed results are pushed onto the front, so the list is reversed before
				// makeResult sees it.
				var results = LazyListExtensions.Nil<IBlockLayoutResult<TI>>();
				// Items still to be laid out when the loop stops; a non-empty rest turns the
				// result into a split.
				var rest = LazyListExtensions.Nil<ILayoutGroup<TI>>();
				var pageBreakAfter = false;
				// Merges the end section of every item that passes through the serial path below
				// into one value for the whole stack.
				var acc = MakeEndSectionCombiner();
				var accEndSection = EndSection.None;

				for (var current = items; current != null; current = ~current)
				{
					// Zero layouts take no space and are skipped without being called.
					if (current.Head.IsZero())
						continue;

					if (parallelismDegree > 1)
					{
						var batch = LazyListExtensions.Take(current, parallelismDegree);
						var spaceForAll = allotedSize - usedSize;
						var computed = LazyListExtensions.ToLazyList(
							ParallelMap(LazyListExtensions.ToArray(batch), layout => layout(spaceForAll)));
						// Example: allotedSize 100, degree 3, batch results complete at 40, 50 and
						// 30. The first two are accepted, for a total of 90; 30 would make 120, so
						// the loop stops. Current then points at the third item, which is laid out
						// again below with the 10 that remain and may split there.
						for (; computed != null && computed.Head.IsCompleted && usedSize + computed.Head.Size <= allotedSize; computed = ~computed)
						{
							results = computed.Head | results;
							usedSize += computed.Head.Size;
							// Moving current with each accepted result keeps the serial step below
							// from laying the same item out twice.
							current = ~current;
						}
						// Every result in the batch was accepted. When items remain, the next one
						// is laid out below before the loop header moves on.
						if (computed == null && current == null)
							break;
					}

					var status = current.Head(allotedSize - usedSize);
					// A null result means the item had nothing to place, so it is passed over.
					if (status == null)
						continue;
					// A failed item and every item after it move to the continuation, to be tried
					// on the next page.
					if (status.IsFailed)
					{
						rest = current;
						break;
					}
					// Only results that place content add to the size.
					if (SectionResultExtensions.IsNotEmpty(status))
					{
						results = status | results;
						usedSize += status.Size;
					}
					else if (status.IsPageBreak && LazyListExtensions.IsEmpty(results))
						return SectionResults.PageBreak(ParallelStack(status.Tail | current.Tail, parallelismDegree, makeResult), status.EndSection);

					accEndSection = acc(status.EndSection);
					// The split item's tail goes in front of the remaining items, so the next page
					// resumes inside that item.
					if (status.IsSplit)
					{
						rest = status.Tail | ~current;
						break;
					}
					// The items after this one go to the continuation. A PageBreakAfter result is
					// only produced when nothing is left over; otherwise the split already moves
					// to a new page.
					if (status.IsPageBreakAfter)
					{
						pageBreakAfter = true;
						rest = ~current;
						break;
					}
				}

				// With nothing placed, the stack fails if items remain so the caller moves on.
				// Otherwise it returns null, the same no-content signal this loop skips for its
				// own items.
				if (LazyListExtensions.IsEmpty(results))
				{
					if (!LazyListExtensions.IsEmpty(rest))
						return SectionResults.Fail<TR>();
					return null;
				}

				var result = makeResult(usedSize, LazyListExtensions.Reverse(results));
				if (LazyListExtensions.IsEmpty(rest))
				{
					return pageBreakAfter
						? SectionResults.PageBreakAfter(usedSize, result, accEndSection)
						: SectionResults.Complete(usedSize, result, accEndSection);
				}

				// The continuation is a new stack over the leftover items, with the same degree
				// and result builder.
				return SectionResults.Split(usedSize, result, ParallelStack(rest, parallelismDegree, makeResult), accEndSection);
			};
		}

		/// <summary>
		/// Used for an empty item list: it completes with no height and an empty list, so a group
		/// with no items still yields a result.
		/// </summary>
		static ILayoutGroup<T1> MakeOne<T0, T1>(Func<int, LazyList<IBlockLayoutResult<T0>>, T1> makeResult)
		{
			return allotedSize =>
			{
				if (allotedSize <= 0)
					return SectionResults.Fail<T1>();
				return SectionResults.Complete<T1>(0, makeResult(0, LazyListExtensions.Nil<IBlockLayoutResult<T0>>()), EndSection.None);
			};
		}


		/// <summary>
		/// It is a struct, but the lambda in MakeEndSectionCombiner captures the variable, so the
		/// flags persist across every call of that one combiner.
		/// </summary>
		struct Accumulator
		{
			public bool pageBreak;
			public bool pageBreakOdd;
			public bool pageBreakEven;
			public EndSection Add(EndSection endSection)
			{
				switch (endSection)
				{
					case EndSection.PageBreak:
						pageBreak = true;
						break;
					case EndSection.PageBreakOdd:
						pageBreakOdd = true;
						break;
					case EndSection.PageBreakEven:
						pageBreakEven = true;
						break;
				}
				// Merges every end section seen so far. Odd alone gives PageBreakOdd and even
				// alone gives PageBreakEven. Both odd and even, or a plain break with neither,
				// gives PageBreak. For example, PageBreakOdd then PageBreak still returns
				// PageBreakOdd, while PageBreakOdd then PageBreakEven returns PageBreak.
				if (!pageBreakOdd && !pageBreakEven && !pageBreak)
					return EndSection.None;
				if (pageBreakOdd && !pageBreakEven)
					return EndSection.PageBreakOdd;
				if (pageBreakEven && !pageBreakOdd)
					return EndSection.PageBreakEven;
				return EndSection.PageBreak;
			}
		}

		/// <summary>
		/// Each call starts a fresh accumulator; the returned function gives the merged end section
		/// after taking in its argument.
		/// </summary>
		public static Func<EndSection, EndSection> MakeEndSectionCombiner()
		{
			var acc = new Accumulator();
			return endSection => acc.Add(endSection);
		}

		/// <summary>
		/// Runs map over each element on the thread pool and blocks until all are done. Each result
		/// goes into the slot matching its input, so the output keeps the input order.
		/// </summary>
		internal static T1[] ParallelMap<T0, T1>(T0[] data, Func<T0, T1> map)
		{
			var results = new T1[data.Length];
			var handles = new System.Threading.ManualResetEvent[data.Length];
			Exception error = null;

			for (var i = 0; i < data.Length; i++)
			{
				// The copy gives each closure its own index; a C# for-loop variable is one
				// variable shared by all iterations.
				var index = i;
				handles[index] = new System.Threading.ManualResetEvent(false);
				var currentHandle = handles[index];
				Action wrappedAction = () =>
				{
					// The handle is set in finally, so a throwing map still releases WaitAll. The
					// exception is kept and thrown again to the caller after WaitAll.
					try { results[index] = map(data[index]); }
					catch (Exception ex) { System.Threading.Interlocked.CompareExchange(ref error, ex, null); }
					finally { currentHandle.Set(); }
				};
				System.Threading.ThreadPool.QueueUserWorkItem(state => wrappedAction());
			}
			System.Threading.WaitHandle.WaitAll(handles);
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return results;
		}
		#endregion Multivariate  utilities
		#region Hierarchical layout primitives
		#region vertical stacking
		/// <summary>
		/// By default the remainder of each column is its tail when it split and null otherwise;
		/// the nulls are filtered out when the continuation is built.
		/// </summary>
		public static ILayoutGroup<TR> Chop<TI, TR>(
			LazyList<ILayoutGroup<TI>> items,
			Func<int, LazyList<IBlockLayoutResult<TI>>, TR> makeResult) =>
			Chop(items,
				reminders => LazyListExtensions.Select<IBlockLayoutResult<TI>, ILayoutGroup<TI>>(reminders, status => status.IsSplit ? status.Tail : null),
				makeResult);

		/// <summary>
		/// Lays items out side by side: each is given the full allotedSize, and the height is the
		/// tallest result. Example: columns of 30 complete, 80 split and 50 complete in 80 give a
		/// split of height 80, whose continuation holds only the second column's tail.
		/// </summary>
		public static ILayoutGroup<TR> Chop<TI, TR>(LazyList<ILayoutGroup<TI>> items, Func<LazyList<IBlockLayoutResult<TI>>, LazyList<ILayoutGroup<TI>>> getReminders, Func<int, LazyList<IBlockLayoutResult<TI>>, TR> makeResult)
		{
			return allotedSize =>
			{
				if (allotedSize <= 0)
					return SectionResults.Fail<TR>();

				var results = LazyListExtensions.Nil<IBlockLayoutResult<TI>>();
				if (LazyListExtensions.IsEmpty(items))
					return SectionResults.Complete(0, makeResult(0, results), EndSection.None);

				var allCompleted = true;
				var anyPageBreak = false;
				var anyPageBreakAfter = false;
				var acc = MakeEndSectionCombiner();
				var accEndSection = EndSection.None;

				for (var current = items; current != null; current = ~current)
				{
					// A null from any column makes the whole row null, and a failure in any column
					// fails the row.
					var itemStatus = current.Head(allotedSize);
					if (itemStatus == null)
						return null;
					if (itemStatus.IsFailed)
						return SectionResults.Fail<TR>();
					anyPageBreak |= itemStatus.IsPageBreak;
					anyPageBreakAfter |= itemStatus.IsPageBreakAfter;
					allCompleted &= itemStatus.IsCompleted;
					accEndSection = acc(itemStatus.EndSection);
					results = itemStatus | results;
				}

				if (results == null)
					return SectionResults.Fail<TR>();

				results = LazyListExtensions.Reverse(results);
				// If any column hit a page break, nothing from this pass is kept. Columns that
				// broke resume from their tail, and the others start again from their original
				// layout on the next page.
				if (anyPageBreak)
				{
					var resumed = LazyListExtensions.Zip<ILayoutGroup<TI>, IBlockLayoutResult<TI>, ILayoutGroup<TI>>(
						items, results, (layout, itemResult) => itemResult.IsPageBreak ? itemResult.Tail : layout);
					return SectionResults.PageBreak(Chop(resumed, getReminders, makeResult), accEndSection);
				}

				var size = Enumerable.Max<IBlockLayoutResult<TI>>(results, result => result.Size);
				var body = makeResult(size, results);
				if (allCompleted)
				{
					return anyPageBreakAfter
						? SectionResults.PageBreakAfter(size, body, accEndSection)
						: SectionResults.Complete(size, body, accEndSection);
				}

				// Columns that finished drop out of the continuation, so the next page lays out
				// only the unfinished ones.
				var rest = LazyListExtensions.Where<ILayoutGroup<TI>>(getReminders(results), layout => layout != null);
				return SectionResults.Split(size, body, Chop(rest, getReminders, makeResult), accEndSection);
			};
		}
		#endregion vertical stacking
		#region Static, Stretch & Univ
		public static ILayoutGroup<TR> Static<TR>(int size, int? limitSplitSize, int offset, Func<Arrangement, int, int, TR> makeResult) =>
			Static(size, limitSplitSize, null, offset, makeResult);

		/// <summary>
		/// A block of fixed height that may be cut across pages. Example: size 250, allotedSize
		/// 100, padStart 20, offset 0 gives a piece of 100 at offset 0, with spaceLeft 80 and a
		/// leftover of 170 at offset 80. The next page, with no padding, gives 100 at offset 80 and
		/// a leftover of 70 at offset 180, which then completes.
		/// </summary>
		public static ILayoutGroup<TR> Static<TR>(
			int size,
			int? limitSplitSize,
			int? padStart,
			int offset,
			Func<Arrangement, int, int, TR> makeResult,
			bool firstPass = true)
		{
			return allotedSize =>
			{
				// Padding is subtracted only on the first pass; leftovers are built with firstPass
				// false.
				var padding = firstPass && padStart.HasValue ? padStart.Value : 0;
				var spaceLeft = allotedSize - padding;
				if (size <= allotedSize)
					return SectionResults.Complete<TR>(size, makeResult(ArrangementUtils.CreateArrangement(firstPass, true), size, offset), EndSection.None);

				// A block no larger than limitSplitSize is never cut; it fails so it can move
				// whole to the next page.
				if (limitSplitSize.HasValue && size <= limitSplitSize.Value)
					return SectionResults.Fail<TR>();

				var leftover = Static(size - spaceLeft, limitSplitSize, padStart, offset + spaceLeft, makeResult, false);
				return SectionResults.Split<TR>(allotedSize,
					makeResult(ArrangementUtils.CreateArrangement(firstPass, false), allotedSize, offset),
					leftover,
					EndSection.None);
			};
		}

		/// <summary>
		/// Completes at its exact size or fails; it never splits.
		/// </summary>
		public static ILayoutGroup<TR> Fixed<TR>(int size, Func<int, TR> result)
		{
			return allotedSize =>
			{
				if (allotedSize >= size)
					return SectionResults.Complete<TR>(size, result(size), EndSection.None);
				else
					return SectionResults.Fail<TR>();
			};
		}

		/// <summary>
		/// Can be cut anywhere. Example: size 250 in 100 gives a piece of 100 and then
		/// Divisible(150). A zero size gives a split of 0 that carries the whole size on.
		/// </summary>
		public static ILayoutGroup<TResult> Divisible<TResult>(int size, Func<int, TResult> makeResult)
		{
			return allotedSize =>
			{
				if (allotedSize < 0)
					return SectionResults.Fail<TResult>();

				return
					allotedSize >= size
					? SectionResults.Complete(size, makeResult(size), EndSection.None)
					: SectionResults.Split
						(allotedSize,
						 makeResult(allotedSize),
						 Divisible(size - allotedSize, makeResult),
						 EndSection.None
						);
			};
		}

		/// <summary>
		/// Completes at size 0 whatever size it is given, including a negative one.
		/// </summary>
		public static ILayoutGroup<TR> Empty<TR>(TR result) =>
				allotedSize => SectionResults.Complete(0, result, EndSection.None);

		/// <summary>
		/// Limits content to size and reports through makeResult whether it was cut. When the
		/// offered space is smaller than size, the content is passed through and the continuation's
		/// budget shrinks by what was used. Example: size 100, outSize 60, content splits at 60
		/// gives an uncut split of 60 and then Clip(40, tail).
		/// </summary>
		public static ILayoutGroup<TR> Clip<TI, TR>(int size, ILayoutGroup<TI> layout, Func<int, bool, TI, TR> makeResult)
		{
			return outSize =>
			{
				if (outSize < size)
				{
					var checkPoint = layout(outSize);
					if (checkPoint.IsFailed)
						return SectionResults.Fail<TR>();
					if (checkPoint.IsPageBreak)
						return SectionResults.PageBreak(Clip(size, checkPoint.Tail, makeResult), checkPoint.EndSection);
					if (!checkPoint.IsCompleted)
						return SectionResults.Split(
							checkPoint.Size,
							makeResult(checkPoint.Size, false, checkPoint.Body),
							Clip(size - checkPoint.Size, checkPoint.Tail, makeResult), checkPoint.EndSection
						);
					else if (checkPoint.IsPageBreakAfter)
						return SectionResults.PageBreakAfter(
							checkPoint.Size,
							makeResult(checkPoint.Size, false, checkPoint.Body),
							checkPoint.EndSection
						);
					else
						return SectionResults.Complete(
							checkPoint.Size,
							makeResult(checkPoint.Size, false, checkPoint.Body),
							checkPoint.EndSection
						);
				}

				// With room for the whole clip, content that finishes within size is kept as it
				// is. Longer content is cut to size with the clipped flag set, and its remainder
				// is dropped.
				var size0 = layout(outSize);
				if (size0.IsPageBreakAfter)
				{
					return size0.Size <= size
						? SectionResults.PageBreakAfter(size0.Size, makeResult(size0.Size, false, size0.Body), size0.EndSection)
						: SectionResults.PageBreakAfter(size, makeResult(size, true, size0.Body), size0.EndSection);
				}
				if (size0.IsCompleted)
				{
					return size0.Size <= size
						? SectionResults.Complete(size0.Size, makeResult(size0.Size, false, size0.Body), size0.EndSection)
						: SectionResults.Complete(size, makeResult(size, true, size0.Body), size0.EndSection);
				}

				if (size0.IsPageBreak)
					return SectionResults.PageBreak(Clip(size, size0.Tail, makeResult), size0.EndSection);

				// A split piece already taller than the clip is cut and treated as finished.
				if (size0.IsSplit && size0.Size > size)
					return SectionResults.Complete(size, makeResult(size, true, size0.Body), size0.EndSection);

				// Otherwise the content is measured with unlimited space to decide between
				// failing, cutting it to size and passing its split through.
				var size_inf = layout(int.MaxValue);
				if (size_inf.IsFailed)
					return SectionResults.Fail<TR>();
				if (size_inf.IsPageBreakAfter)
				{
					if (size_inf.Size <= size)
						return SectionResults.Fail<TR>();
					return SectionResults.PageBreakAfter(size, makeResult(size, true, size_inf.Body), size_inf.EndSection);
				}
				if (size_inf.IsCompleted)
				{
					if (size_inf.Size <= size)
						return SectionResults.Fail<TR>();
					return SectionResults.Complete(size, makeResult(size, true, size_inf.Body), size_inf.EndSection);
				}
				if (size_inf.IsPageBreak)
					return SectionResults.PageBreak(Clip(size, size_inf.Tail, makeResult), size_inf.EndSection);
				if (size_inf.Size > size)
					return SectionResults.Complete(size, makeResult(size, true, size_inf.Body), size_inf.EndSection);
				else
					return SectionResults.Split(
						size_inf.Size,
						makeResult(size_inf.Size, false, size_inf.Body),
						Clip(size - size_inf.Size, size_inf.Tail, makeResult), size_inf.EndSection
				   );
			};
		}

		/// <summary>
		/// Turns a failure at this level into an exception from LayoutException.InfinitePages, and
		/// returns every other result unchanged.
		/// </summary>
		public static ILayoutGroup<TI> EndlessLoopPreventer<TI>(ILayoutGroup<TI> layout)
		{
			return allotedSize =>
			{
				var checkPoint = layout(allotedSize);
				if (checkPoint.IsFailed)
					throw GrapeCity.ActiveReports.Rendering.Layout.LayoutException.InfinitePages();
				return checkPoint;
			};
		}
		#endregion Static Stretch & Univ
		#region Vertical KeepTogether
		public static ILayoutGroup<TR> KeepTogether<TI, TR>(ILayoutGroup<TI> content, Func<IBlockLayoutResult<TI>, TR> makeResult) => KeepTogether(content, 0, makeResult);

		/// <summary>
		/// Content that completes is passed through; otherwise the whole content moves to the next
		/// page with a page break. Example: allotedSize 40, pageSize 100, content of 70 breaks and
		/// starts again on the next page; content of 150 would not complete on a full page either,
		/// so it splits at 40 as usual.
		/// </summary>
		public static ILayoutGroup<TR> KeepTogether<TI, TR>(ILayoutGroup<TI> content, int pageSize, Func<IBlockLayoutResult<TI>, TR> makeResult)
		{
			return allotedSize =>
			{
				var intact = content(allotedSize);
				if (intact.IsFailed)
					return SectionResults.Fail<TR>();
				if (intact.IsCompleted)
				{
					return intact.IsPageBreakAfter
						? SectionResults.PageBreakAfter(intact.Size, makeResult(intact), intact.EndSection)
						: SectionResults.Complete(intact.Size, makeResult(intact), intact.EndSection);
				}

				// Content that starts with a page break goes on after it with its tail, still kept
				// together.
				if (intact.IsPageBreak)
					return SectionResults.PageBreak(KeepTogether(intact.Tail, pageSize, makeResult), intact.EndSection);

				if (pageSize > 0 && !intact.IsPageBreak)
				{
					// The full-page test is only run when pageSize is at least the space offered
					// here; with pageSize 0 the content always moves to the next page.
					var completesOnNextPage = pageSize >= allotedSize && content(pageSize).IsCompleted;
					if (!completesOnNextPage)
						return SectionResults.Split
								(intact.Size,
								makeResult(intact),
								Convert(intact.Tail, makeResult),
								intact.EndSection);
				}

				return SectionResults.PageBreak<TR>(Convert(content, makeResult), EndSection.PageBreak);
			};
		}
		#endregion Vertical KeepTogether
		#region Fmap & Select
		///<summary>Apply the function <em>cnv</em> to every result of th <em>layout</em>, preserving the structure of the latter and modifying its items</summary>
		public static ILayoutGroup<TR> Convert<TR, TI>(this ILayoutGroup<TI> layout, Func<TI, TR> cnv)
		{
			return allotedSize => layout(allotedSize).Convert(cnv);
		}

		/// <summary>
		/// cnv receives the whole result, including its size and kind, not just the body. Tails are
		/// wrapped again so later pages are mapped too.
		/// </summary>
		public static ILayoutGroup<TR> Convert<TR, TI>(this ILayoutGroup<TI> layout, Func<IBlockLayoutResult<TI>, TR> cnv)
		{
			return allotedSize =>
			{
				var checkPoint = layout(allotedSize);
				if (checkPoint.IsFailed)
					return SectionResults.Fail<TR>();
				if (checkPoint.IsPageBreak)
					return SectionResults.PageBreak(Convert(checkPoint.Tail, cnv), checkPoint.EndSection);
				if (checkPoint.IsPageBreakAfter)
					return SectionResults.PageBreakAfter(checkPoint.Size, cnv(checkPoint), checkPoint.EndSection);
				if (!checkPoint.IsCompleted)
					return SectionResults.Split(checkPoint.Size, cnv(checkPoint), Convert(checkPoint.Tail, cnv), checkPoint.EndSection);
				return SectionResults.Complete(checkPoint.Size, cnv(checkPoint), checkPoint.EndSection);
			};
		}

		/// <summary>
		/// Select only forwards to Convert; the name is the one C# query expressions call.
		/// </summary>
		public static ILayoutGroup<TR> Select<TR, TI>(this ILayoutGroup<TI> layout, Func<IBlockLayoutResult<TI>, TR> cnv) => Convert(layout, cnv);

		public static ILayoutGroup<TR> Select<TR, TI>(this ILayoutGroup<TI> layout, Func<TI, TR> cnv) => Convert(layout, cnv);

		///<summary>Apply the function <em>cnv</em> to every item of <em>result</em>, preserving the structure of the latter and modifying its items</summary>
		public static IBlockLayoutResult<TR> Convert<TR, TI>(this IBlockLayoutResult<TI> result, Func<TI, TR> cnv)
		{
			// The kinds are tested in a fixed order, page-break-after before completed, so the
			// mapped result keeps the kind it had and is not rebuilt as a plain Complete.
			if (result.IsFailed)
				return SectionResults.Fail<TR>();
			else if (result.IsPageBreak)
				return SectionResults.PageBreak(Convert(result.Tail, cnv), result.EndSection);
			else if (result.IsPageBreakAfter)
				return SectionResults.PageBreakAfter(result.Size, cnv(result.Body), result.EndSection);
			else if (result.IsCompleted)
				return SectionResults.Complete(result.Size, cnv(result.Body), result.EndSection);
			else
				return SectionResults.Split(result.Size, cnv(result.Body), Convert(result.Tail, cnv), result.EndSection);
		}
		#endregion Fmap & Select
		#region Page breaks
		/// <summary>
		/// Only a non-null list with a location other than None is changed; otherwise the list is
		/// returned as given.
		/// </summary>
		public static LazyList<ILayoutGroup<TI>> ApplyPageBreak<TI>(
			this LazyList<ILayoutGroup<TI>> layouts,
			PageBreakLocation pageBreakAfter,
			EndSection endSection)
		{
			if (pageBreakAfter != PageBreakLocation.None)
			{
				var addBreaks = PageBreakList<TI>(pageBreakAfter, endSection);
				if (layouts != null)
					layouts = addBreaks(layouts);
			}
			return layouts;
		}

		/// <summary>
		/// Example with layouts A, B, C: Start breaks before each of them; End breaks after each;
		/// StartAndEnd breaks before A and after each; Between breaks before B and C only.
		/// StartAndEnd and Between read Head, so they need a non-empty list.
		/// </summary>
		public static Func<LazyList<ILayoutGroup<TI>>, LazyList<ILayoutGroup<TI>>> PageBreakList<TI>(PageBreakLocation pageBreak, EndSection endSection)
		{
			switch (pageBreak)
			{
				case PageBreakLocation.Start:
					return layouts => LazyListExtensions.Select<ILayoutGroup<TI>, ILayoutGroup<TI>>(layouts, layout => PageBreakBefore(layout, endSection));
				case PageBreakLocation.End:
					return layouts => LazyListExtensions.Select<ILayoutGroup<TI>, ILayoutGroup<TI>>(layouts, layout => PageBreakAfter(layout, endSection));
				case PageBreakLocation.StartAndEnd:
					return layouts =>
						LazyListExtensions.Select<ILayoutGroup<TI>, ILayoutGroup<TI>>(
							LazyListExtensions.Cons(PageBreakBefore(layouts.Head, endSection), layouts.Tail),
							layout => PageBreakAfter(layout, endSection));
				case PageBreakLocation.Between:
					return layouts =>
						LazyListExtensions.Cons(layouts.Head,
							LazyListExtensions.Select<ILayoutGroup<TI>, ILayoutGroup<TI>>(layouts.Tail, layout => PageBreakBefore(layout, endSection)));
				case PageBreakLocation.None:
				default:
					return layouts => layouts;
			}
		}

		/// <summary>
		/// Ignores the size and returns a page break whose tail is the unwrapped layout, so the
		/// break happens only once and the content starts on the next page.
		/// </summary>
		public static ILayoutGroup<TI> PageBreakBefore<TI>(ILayoutGroup<TI> layout, EndSection endSection = EndSection.PageBreak)
		{
			return allotedSize => SectionResults.PageBreak(layout, endSection);
		}

		/// <summary>
		/// A failure is returned unchanged, and the end section is set only where the content ends.
		/// Other results become splits whose tails are wrapped again, so the break follows the last
		/// piece.
		/// </summary>
		public static ILayoutGroup<TI> PageBreakAfter<TI>(ILayoutGroup<TI> layout, EndSection endSection = EndSection.PageBreak)
		{
			return allotedSize =>
			{
				var itemStatus = layout(allotedSize);
				if (itemStatus.IsFailed)
					return itemStatus;
				if (itemStatus.IsCompleted || itemStatus.IsPageBreakAfter)
					return SectionResults.PageBreakAfter(itemStatus.Size, itemStatus.Body, endSection);
				else
					return SectionResults.Split(itemStatus.Size, itemStatus.Body, PageBreakAfter(itemStatus.Tail, endSection), itemStatus.EndSection);
			};
		}
		#endregion Page breaks
		#region Fill Space
		/// <summary>
		/// Always completes and takes exactly the space it is given.
		/// </summary>
		public static ILayoutGroup<TI> Fill<TI>(Func<int, TI> fillSpace)
		{
			return allotedSize => SectionResults.Complete(allotedSize, fillSpace(allotedSize), EndSection.None);
		}
		#endregion Fill Space
		#endregion Hierarchical layout primitives
		#region Vertical grouping
		public static ILayoutGroup<TR> Group<TH, TB, TF, TR>(
			ILayoutGroup<TH> head,
			ILayoutGroup<TB> body,
			ILayoutGroup<TF> footer,
			Func<int, GroupResult<TH, TB, TF>, TR> makeResult)
		{
			// The header is repeated on each page. The body and footer are kept together as a pair
			// through RepeatFooter, then unpacked into GroupResult; rest is null when Repeat
			// placed no body.
			return Repeat<TH, LayoutPair<IBlockLayoutResult<TB>, IBlockLayoutResult<TF>>, TR>(head,
				RepeatFooter<TB, TF, LayoutPair<IBlockLayoutResult<TB>, IBlockLayoutResult<TF>>>(body, footer,
					(allowedSize, bodyStatus, footerStatus) => new LayoutPair<IBlockLayoutResult<TB>, IBlockLayoutResult<TF>>(bodyStatus, footerStatus), false),
				(size, headerStatus, rest) =>
					makeResult(size,
						new GroupResult<TH, TB, TF>  // tuple groupHeader, groupBody & groupFooter if any
						{
							Header = headerStatus,
							Body = rest != null ? rest.Body.bs : null,
							Footer = rest != null ? rest.Body.fs : null
						})
					);
		}
		#endregion Vertical grouping
		#region Vertical sequence grouping
		///<summary>Groups the <em>head</em>, <em>body</em> and <em>footer</em> together, as though considering them as a part of the same list</summary>
		public static ILayoutGroup<T> Group<T>(
			ILayoutGroup<T> head         // = null meaning no header
			, ILayoutGroup<T> body       // if body == null, returns head + footer.
			, ILayoutGroup<T> footer     // = null meaning no footer (but still have body & maybe head)
			, ILayoutGroup<T> filler
			, GroupOptions options
			, Func<int, IBlockLayoutResult<T>, IBlockLayoutResult<T>, IBlockLayoutResult<T>, T> combine)
		{
			// Each branch below builds on body in turn: first the header is attached, then the
			// footer is attached to that result.
			if (combine == null)
				throw new ArgumentNullException(nameof(combine));
			// These adapters pass null for the missing part, so a single combine function serves
			// every pairing.
			Func<int, IBlockLayoutResult<T>, IBlockLayoutResult<T>, T> makeResultHB = (size, header, content) => combine(size, header, content, null);
			Func<int, IBlockLayoutResult<T>, IBlockLayoutResult<T>, T> makeResultHF = (size, header, foot) => combine(size, header, null, foot);
			Func<int, IBlockLayoutResult<T>, IBlockLayoutResult<T>, T> makeResultBF = (size, content, foot) => combine(size, null, content, foot);

			// With no body, the header and footer are simply stacked; having none of the three is
			// an error.
			if (body == null)
			{
				if (head == null && footer == null)
					throw new ArgumentNullException(nameof(body));
				return layout_max(head, footer, 1, makeResultHF);
			}
			else if (head == null && footer == null)
				return body;

			// When both header and footer repeat and the footer is not printed at the bottom, the
			// header is repeated around a pair of body and repeated footer.
			if (options.RepeatHeader && options.RepeatFooter && !options.PrintFooterAtBottom)
				return Repeat(head, RepeatFooter(body, footer, makeResultBF, false), makeResultHB, false);

			// The amount by which PreventOrphans shortens the first part when the second does not
			// fit; 0 means the default of 5.
			var stepback = options.PreventOrphanStepback;
			if (stepback == 0)
				stepback = 5;
			if (head != null)
			{
				// The header is either repeated on each page, kept from standing alone at a page
				// end, or just stacked above the body.
				if (options.RepeatHeader)
					body = Repeat(head, body, makeResultHB, false, 0, options.OptimismEnabled);
				else if (options.PreventOrphanedHeader)
					body = PreventOrphans(head, body, stepback, makeResultHB);
				else
					body = layout_max(head, body, options.ParallelismDegree,
						makeResultHB
					);
			}

			if (footer != null)
			{
				// With the footer at the bottom, a filler takes up the space between body and
				// footer. Orphan control is applied against the filler only when nothing repeats.
				if (options.PrintFooterAtBottom)
				{
					if (options.PreventOrphanedFooter && !options.RepeatFooter && !options.RepeatHeader)
						body = PreventOrphans(body, filler, stepback, makeResultBF);
					body = GroupWithFiller(body, filler, footer, options, combine);
				}
				else if (options.PreventOrphanedFooter || options.RepeatFooter)
					body = options.RepeatFooter
						? RepeatFooter(body, footer, makeResultBF, false)
						: PreventOrphans(body, footer, stepback, makeResultBF);
				else
					body = BodyWithFooter(body, footer, makeResultBF);
			}

			return body;
		}

		/// <summary>
		/// Places the body and then the footer in the leftover space. Example: allotedSize 100,
		/// body completes at 70, footer of 40 fails in 30. This gives a split of 70 holding the
		/// body only, and the footer alone on the next page.
		/// </summary>
		private static ILayoutGroup<T0> BodyWithFooter<T0>(ILayoutGroup<T0> body, ILayoutGroup<T0> footer,
			Func<int, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, T0> combine)
		{
			if (body == null)
				return layout_max(null, footer, 0, (size, footerStatus, unused) => combine(size, null, footerStatus));

			return allotedSize =>
			{
				var bodyStatus = body(allotedSize);
				if (bodyStatus.IsFailed)
					return SectionResults.Fail<T0>();

				// A body split emits the body piece without the footer; a body page break emits
				// nothing. Either way the footer waits for the body's tail.
				if (bodyStatus.IsSplit)
				{
					var rest = BodyWithFooter(bodyStatus.Tail, footer, combine);
					if (!bodyStatus.IsPageBreak)
						return SectionResults.Split(bodyStatus.Size, combine(bodyStatus.Size, bodyStatus, null), rest, bodyStatus.EndSection);
					return SectionResults.PageBreak(rest, bodyStatus.EndSection);
				}

				// A break after the body pushes the footer to the next page on its own.
				if (bodyStatus.IsPageBreakAfter)
					return SectionResults.Split(bodyStatus.Size, bodyStatus.Body, BodyWithFooter(null, footer, combine), bodyStatus.EndSection);

				var footerStatus = footer(allotedSize - bodyStatus.Size);
				if (footerStatus.IsFailed)
					return SectionResults.Split(bodyStatus.Size, combine(bodyStatus.Size, bodyStatus, null), BodyWithFooter(null, footer, combine), EndSection.None);

				var totalSize = bodyStatus.Size + footerStatus.Size;
				// A split footer is shown with the body, but dropped from this page if it only
				// broke; its tail continues alone.
				if (footerStatus.IsSplit)
					return SectionResults.Split(totalSize, combine(totalSize, bodyStatus, footerStatus.IsPageBreak ? null : footerStatus), BodyWithFooter(null, footerStatus.Tail, combine), EndSection.None);

				return SectionResults.Complete(totalSize, combine(totalSize, bodyStatus, footerStatus), EndSection.None);
			};
		}

		/// <summary>
		/// Stacks whichever of the two layouts are non-null. When only one is present, its result
		/// comes to combine as the first argument. BodyWithFooter's lambda swaps the arguments back
		/// for that reason.
		/// </summary>
		private static ILayoutGroup<T0> layout_max<T0>(ILayoutGroup<T0> head, ILayoutGroup<T0> body, int parallelismDegree,
			Func<int, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, T0> combine)
		{
			return ParallelStack<T0, T0>(
						LazyListExtensions.ToLazyList(new[] { head, body }.Where(layout => layout != null)), parallelismDegree,
						(size, span) =>
						{
							// span.Tail is null when only the first item was placed, so the second
							// argument is then null.
							if (!LazyListExtensions.IsEmpty(span))
								return combine(size, span.Head, span.Tail?.Head);
							else
								return combine(size, null, null);
						});
		}

		/// <summary>
		/// Caches a result only once it has completed; later calls return it if the space is
		/// enough, or fail otherwise, without laying the content out again. Results that are not
		/// complete are not cached, so the layout runs again next time. The cache is shared by all
		/// callers of the returned delegate.
		/// </summary>
		public static ILayoutGroup<T0> Memoize<T0>(ILayoutGroup<T0> layout)
		{
			IBlockLayoutResult<T0> memo = null;

			if (layout == null)
				throw new ArgumentNullException(nameof(layout));

			return allotedSize =>
			{
				if (memo != null)
					return allotedSize < memo.Size ? SectionResults.Fail<T0>() : memo;

				var status = layout(allotedSize);
				return status.IsCompleted ? (memo = status) : status;
			};
		}
		#endregion Vertical sequence grouping
		#region RepeatHeader
		public static ILayoutGroup<TR> Repeat<TH, TB, TR>(
			ILayoutGroup<TH> header,
			ILayoutGroup<TB> body,
			Func<int, IBlockLayoutResult<TH>, IBlockLayoutResult<TB>, TR> makeResult,
			bool takeAllSpace = false,
			int attempts = 0,
			bool optimismEnabled = true)
		{
			if (body == null)
				throw new ArgumentNullException(nameof(body));

			// With no header, only the body is laid out, and makeResult gets null for the header.
			return header == null
				? Convert(body, (IBlockLayoutResult<TB> rest) => makeResult(rest.Size, null, rest))
				: RepeatTwoParamEdition(header, body, makeResult, takeAllSpace, attempts, optimismEnabled);
		}

		/// <summary>
		/// Lays out the header, then the body in what is left. If the body cannot start here, the
		/// first attempt moves both to a new page. A later failure gives up the header instead.
		/// Example: attempts 0, body fails, so the page breaks and both retry with attempts 1. If
		/// the body fails again, the header is placed alone. The next page then holds the body
		/// without the header, because nextAttempts is 2.
		/// </summary>
		static ILayoutGroup<TR> RepeatTwoParamEdition<TH, TB, TR>(ILayoutGroup<TH> header, ILayoutGroup<TB> body, Func<int, IBlockLayoutResult<TH>, IBlockLayoutResult<TB>, TR> makeResult, bool takeAllSpace = false, int attempts = 0,
			bool optimismEnabled = true)
		{
			if (body == null)
				throw new ArgumentNullException(nameof(body));
			if (header == null)
				throw new ArgumentNullException(nameof(header));

			// The header is measured once and reused from the cache on later pages.
			header = Memoize(header);
			return allotedSize =>
			{
				var accumulatedSize = 0;
				var acc = MakeEndSectionCombiner();
				var accEndSection = EndSection.None;

				var hStatus = header(allotedSize);
				acc(hStatus.EndSection);
				if (hStatus.IsFailed)
					return SectionResults.Fail<TR>();
				else if (hStatus.IsPageBreak)
					return SectionResults.PageBreak
					(Repeat(hStatus.Tail, body, makeResult, takeAllSpace, attempts, true),
						hStatus.EndSection
					);

				accumulatedSize += hStatus.Size;
				// A split header, or one that uses all the space, leaves no room, so the body is
				// treated as failed.
				var b_allowedSize = hStatus.IsSplit || allotedSize <= accumulatedSize ? SectionResults.Fail<TB>() : body(allotedSize - accumulatedSize);
				var pageBreakAfter = b_allowedSize.IsFailed || b_allowedSize.IsPageBreak;
				accEndSection = acc(b_allowedSize.EndSection);

				if (pageBreakAfter && attempts == 0)
				{
					accEndSection = acc(EndSection.PageBreak);
					// The body's tail is used when it broke. A page break does not count as a
					// failed attempt, so attempts only grows on real failure.
					var retry = Repeat(header, b_allowedSize.Tail ?? body, makeResult, takeAllSpace, b_allowedSize.IsPageBreak ? attempts : attempts + 1, true);
					// Without optimism the retry runs at once in the same space, not after a page
					// break.
					return optimismEnabled
						? SectionResults.PageBreak(retry, accEndSection)
						: retry(allotedSize);
				}

				accumulatedSize += pageBreakAfter ? 0 : b_allowedSize.Size;
				// With takeAllSpace the result claims the whole page, whatever was used.
				if (takeAllSpace) accumulatedSize = allotedSize;
				var resultSlot = makeResult(accumulatedSize, hStatus, pageBreakAfter ? null : b_allowedSize);
				var bodyComplete = hStatus.IsCompleted && !pageBreakAfter;
				// '|' binds more tightly than '?:', so both tests decide together. The count
				// returns to 0, and the header is repeated, only when the header and body both fit
				// and no more than one retry has happened.
				var nextAttempts = attempts > 1 | !bodyComplete ? attempts + 1 : 0;
				if (!(hStatus.IsCompleted && b_allowedSize.IsCompleted))
					return SectionResults.Split
						(accumulatedSize, resultSlot,
							 Repeat(
								 hStatus.Tail ?? (nextAttempts == 0 ? header : null),
								 b_allowedSize.Tail ?? body,
								 makeResult, takeAllSpace, nextAttempts, true),  // Achtung, null header is possible to return!
							 accEndSection);
				if (!b_allowedSize.IsPageBreakAfter)
					return SectionResults.Complete(accumulatedSize, resultSlot, accEndSection);
				else
					return SectionResults.PageBreakAfter(accumulatedSize, resultSlot, accEndSection);
			};
		}
		#endregion RepeatHeader
		#region RepeatFooter
		/// <summary>
		/// The footer is passed to Repeat as its header, so it is laid out first and reserves its
		/// space; the body gets the rest. The lambda puts makeResult's arguments back in body,
		/// footer order.
		/// </summary>
		public static ILayoutGroup<TR> RepeatFooter<TB, TF, TR>(
			ILayoutGroup<TB> body,
			ILayoutGroup<TF> footer,
			Func<int, IBlockLayoutResult<TB>, IBlockLayoutResult<TF>, TR> makeResult,
			bool takeAllSpace = false)
		{
			return Repeat(footer, body, (size, footerStatus, bodyStatus) => makeResult(size, bodyStatus, footerStatus), takeAllSpace);
		}
		#endregion RepeatFooter
		#region PreventOrphans
		/// <summary>
		/// Lays out l1 and then l2, so that l1 never ends a page without l2. Example: allotedSize
		/// 100, l1 completes at 98, and l2 places nothing in 2. With stepback 5, l1 is laid out
		/// again in 93; if it splits there, that piece ends the page and its tail goes on with l2.
		/// </summary>
		public static ILayoutGroup<TR> PreventOrphans<T, TR>(ILayoutGroup<T> l1, ILayoutGroup<T> l2, int stepback, Func<int, IBlockLayoutResult<T>, IBlockLayoutResult<T>, TR> makeResult)
		{
			if (l1 == null)
				throw new ArgumentNullException(nameof(l1));
			if (l2 == null)
				throw new ArgumentNullException(nameof(l2));

			return allotedSize =>
			{
				if (allotedSize <= 0)
					return SectionResults.Fail<TR>();

				// Layout the body first!
				var first = l1(allotedSize);
				if (first.IsFailed)
					return SectionResults.Fail<TR>();
				if (first.IsPageBreak)
					return SectionResults.PageBreak(PreventOrphans(first.Tail, l2, stepback, makeResult), first.EndSection);

				// While l1 is split or broken, pieces pass through, and the orphan check is
				// repeated for its tail.
				if (first.IsSplit)
					return SectionResults.Split
							(first.Size,
							makeResult(first.Size, first, null),
							PreventOrphans(first.Tail, l2, stepback, makeResult),
							first.EndSection
						);

				var second = l2(allotedSize - first.Size);
				if (SectionResultExtensions.IsNotEmpty(second))
				{
					// PageBreakAfter gets an empty continuation, so the break still starts a new
					// page. A completed l2 needs no continuation. A split l2's tail continues
					// alone.
					var rest = second.IsPageBreakAfter ? Zero<TR>()
							: second.IsCompleted ? null
							: Select(second.Tail, MakeRuleOutSingle(makeResult));
					return SectionResults.SplitOrComplete
							(first.Size + second.Size,
							makeResult(first.Size + second.Size, first, second),
							rest,
							second.EndSection
						);
				}
				else if (first.Size > stepback)
				{
					var steppedBack = l1(first.Size - stepback);
					// If stepping back fails, or l1 is not taller than stepback, the code falls
					// through to moving both parts to the next page.
					if (!steppedBack.IsFailed)
					{
						if (steppedBack.IsPageBreak)
							return SectionResults.PageBreak(PreventOrphans(steppedBack.Tail, l2, stepback, makeResult), steppedBack.EndSection);

						var result = makeResult(steppedBack.Size, steppedBack, null);
						return steppedBack.IsSplit
							? SectionResults.Split(steppedBack.Size, result, PreventOrphans(steppedBack.Tail, l2, stepback, makeResult), steppedBack.EndSection)
							: SectionResults.SplitOrComplete(steppedBack.Size, result, Select(l2, MakeRuleOutSingle(makeResult)), steppedBack.EndSection);
					}
				}
				// Both parts start again together on the next page, stacked, with their two
				// results passed to makeResult.
				return SectionResults.PageBreak(Stack(l1 | LazyListExtensions.Cons(l2), MakeRuleOut(makeResult)), EndSection.PageBreak);
			};
		}
		#endregion PreventOrphans
		#region Vertical Garbage
		/// <summary>
		/// Adapts a two-result builder to a list: the first two entries, with null when there is
		/// only one.
		/// </summary>
		static Func<int, LazyList<IBlockLayoutResult<T0>>, TR> MakeRuleOut<T0, TR>(Func<int, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, TR> makeResult) => (sectionHeight, section) => makeResult(sectionHeight, section.Head, section.Tail?.Head);
		static Func<IBlockLayoutResult<T0>, TR> MakeRuleOutSingle<T0, TR>(Func<int, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, TR> makeResult) => (section) => makeResult(section.Size, section, null);

		#region FillSpace
		/// <summary>
		/// When the content completes, its body is shifted by the unused space so it sits at the
		/// end. The reported size is the whole space, or 0 when isSliced. Example: 30 of content in
		/// 100 is shifted by 70.
		/// </summary>
		public static ILayoutGroup<TR> PlaceAtEnd<TI, TR>(ILayoutGroup<TI> layout, bool isSliced, Func<int, TI, TR> shiftResult, Func<TI, TR> makeResult)
		{
			return allotedSize =>
			{
				var layoutStatus = layout(allotedSize);
				if (!layoutStatus.IsCompleted)
					return layoutStatus.Convert(makeResult);
				else
					return SectionResults.Complete
						(isSliced ? 0 : allotedSize,
						shiftResult(allotedSize - layoutStatus.Size, layoutStatus.Body),
						layoutStatus.EndSection
					);
			};
		}

		public static ILayoutGroup<TR> FillSpace<TI, TF, TR>(
			ILayoutGroup<TI> layout,
			Func<int, bool> isLast,
			ILayoutGroup<TF> fill,
			ILayoutGroup<TF> fillEmpty,
			Func<int, TI, TF, TR> makeResult)
		{
			return FillSpace(layout, 0, isLast, fill, fillEmpty, fillEmpty, makeResult);
		}

		/// <summary>
		/// Pads each page with a filler after the content. pageNumber grows by one per
		/// continuation, and isLast decides when the sequence ends. The result is always a split
		/// until the content is done on the page isLast calls last. Pages after the content ends
		/// get Zero content and the empty filler.
		/// </summary>
		public static ILayoutGroup<TR> FillSpace<TI, TF, TR>(
			ILayoutGroup<TI> layout,
			int pageNumber,
			Func<int, bool> isLast,
			ILayoutGroup<TF> fill,
			ILayoutGroup<TF> fillEmpty,
			ILayoutGroup<TF> fillEmptyLast,
			Func<int, TI, TF, TR> makeResult)
		{
			return allotedSize =>
			{
				var isLastPage = isLast(pageNumber);
				var layoutIsEmpty = layout.IsZero();

				var layoutStatus = layout(allotedSize);
				// Failure of empty content is ignored, so its filler can still be placed.
				if (layoutStatus.IsFailed && !layoutIsEmpty)
					return SectionResults.Fail<TR>();

				var size = layoutStatus.Size;

				// Empty content uses the last-page or other-page empty filler, falling back to
				// fill when that is null.
				var usedFill = layoutIsEmpty
					? (isLastPage ? fillEmptyLast : fillEmpty) ?? fill
					: fill;

				var fillStatus = usedFill(allotedSize - layoutStatus.Size);
				var fillBody = fillStatus.Body;
				size += fillStatus.Size;

				TR slot;
				// After a break-after, the filler body is kept only for completed content.
				if (layoutIsEmpty || !layoutStatus.IsPageBreakAfter)
					slot = makeResult(size, layoutStatus.Body, fillStatus.Body);
				else
					slot = makeResult(size, layoutStatus.Body, layoutStatus.IsCompleted ? fillBody : default(TF));
				if ((layoutIsEmpty || layoutStatus.IsCompleted) && isLastPage)
					return SectionResults.Complete(size, slot, layoutStatus.EndSection);

				var continuation = FillSpace(layoutStatus.Tail ?? Zero<TI>(), pageNumber + 1, isLast, fill, fillEmpty, fillEmptyLast, makeResult);
				return SectionResults.Split(size, slot, continuation, layoutStatus.EndSection);
			};
		}

		/// <summary>
		/// Places layouts made for index, index+1, and so on, until space runs out or one does not
		/// complete. The index is kept between calls, so a later call resumes at the item that did
		/// not fit, unless reset is set. Example: items of 30 in 100 place three (90); the fourth
		/// fails in 10; the next call starts at index 3.
		/// </summary>
		public static ILayoutGroup<TR> Replicate<T, TR>(Func<int, ILayoutGroup<T>> makeLayout, Func<int, LazyList<T>, TR> makeResult, bool reset = false)
		{
			var index = 0;
			return allotedSize =>
			{
				if (reset)
					index = 0;
				var items = LazyListExtensions.Nil<T>();
				var size = 0;
				var acc = MakeEndSectionCombiner();
				var accEndSection = EndSection.None;
				while (allotedSize > 0)
				{
					var layout = makeLayout(index);
					var status = layout(allotedSize);
					if (!status.IsCompleted)
						break;
					items = status.Body | items;
					allotedSize -= status.Size;
					size += status.Size;
					accEndSection = acc(status.EndSection);
					index++;
				}
				items = LazyListExtensions.Reverse(items);

				// The result always completes; with nothing placed the body is default(TR).
				TR result = LazyListExtensions.IsEmpty(items) ? default(TR) : makeResult(size, items);
				return SectionResults.Complete(size, result, accEndSection);
			};
		}

		private static class EmptyCache<T0>
		{
			public static readonly ILayoutGroup<T0> Instance = allotedSize => SectionResults.Complete(0, default(T0), EndSection.None);
		}
		#endregion FillSpace
		#region aux
		/// <summary>
		/// The footer must complete in the full space or the layout fails. The head goes in what is
		/// left. Example: allotedSize 100, footer 20, head needs 90. The head splits in 80, so it
		/// is laid out again in 100 and completes at 90. The head fills this page, and the footer
		/// alone follows.
		/// </summary>
		public static ILayoutGroup<TR> WithFooter<TH, TB, TR>(
			ILayoutGroup<TH> head,
			ILayoutGroup<TB> footer,
			Func<int, IBlockLayoutResult<TH>, IBlockLayoutResult<TB>, TR> makeResult)
		{
			if (head == null)
				throw new ArgumentNullException(nameof(head));
			if (footer == null)
				throw new ArgumentNullException(nameof(footer));

			return allotedSize =>
			{
				var itemStatus = footer(allotedSize);
				if (!itemStatus.IsCompleted)
					return SectionResults.Fail<TR>();

				var head1 = head(allotedSize - itemStatus.Size);
				// Leading page breaks are skipped by laying out their tails in the same space.
				while (head1.IsPageBreak)
					head1 = head1.Tail(allotedSize - itemStatus.Size);

				if (head1.IsCompleted)
				{
					var size = head1.Size + itemStatus.Size;
					return SectionResults.Complete(size, makeResult(size, head1, itemStatus), EndSection.None);
				}
				head1 = head(allotedSize);
				while (head1.IsPageBreak)
					head1 = head1.Tail(allotedSize);

				var s = head1.Size;
				// An unfinished head carries the footer along into its continuation; a finished
				// one leaves only the footer for the next page.
				var cont = head1.IsSplit
					? WithFooter(head1.Tail, footer, makeResult)
					: footer.Select((IBlockLayoutResult<TB> footerStatus) => makeResult(footerStatus.Size, null, footerStatus));
				return SectionResults.Split(s, makeResult(s, head1, null), cont, EndSection.None);
			};
		}

		/// <summary>
		/// makeResult gets an arrangement built from firstPass and whether this piece is the last.
		/// Every continuation piece is built with firstPass false.
		/// </summary>
		public static ILayoutGroup<TR> Arrange<TI, TR>(
			ILayoutGroup<TI> layout,
			Func<Arrangement, TI, TR> makeResult,
			bool firstPass = false)
		{
			if (layout == null)
				throw new ArgumentNullException(nameof(layout));

			return allotedSize =>
			{
				var status = layout(allotedSize);
				if (status.IsFailed)
					return SectionResults.Fail<TR>();

				if (status.IsPageBreak)
					return SectionResults.PageBreak(Arrange(status.Tail, makeResult, firstPass), status.EndSection);

				var isComplete = status.IsCompleted;
				var result = makeResult(ArrangementUtils.CreateArrangement(firstPass, isComplete), status.Body);
				if (isComplete)
					return status.IsPageBreakAfter
						? SectionResults.PageBreakAfter(status.Size, result, status.EndSection)
						: SectionResults.Complete(status.Size, result, status.EndSection);
				else
					return SectionResults.Split(status.Size, result, Arrange(status.Tail, makeResult, false), status.EndSection);
			};
		}

		/// <summary>
		/// Keeps at most the break at the very start of the first call. The continuations after
		/// that break, and after any split, skip further leading breaks. They do so by laying out
		/// tails in the same space, while the end sections skipped this way are still merged.
		/// </summary>
		public static ILayoutGroup<T> SuppressPageBreaks<T>(ILayoutGroup<T> layout, bool suppressLeading = false)
		{
			if (layout == null)
				throw new ArgumentNullException(nameof(layout));

			return allotedSize =>
			{
				var layoutStatus = layout(allotedSize);
				var acc = MakeEndSectionCombiner();
				var accEndSection = acc(layoutStatus.EndSection);
				if (suppressLeading)
					while (layoutStatus.IsPageBreak)
					{
						layoutStatus = layoutStatus.Tail(allotedSize);
						accEndSection = acc(layoutStatus.EndSection);
					}
				else if (layoutStatus.IsPageBreak) return SectionResults.PageBreak(SuppressPageBreaks(layoutStatus.Tail, true), accEndSection);

				if (layoutStatus.IsSplit)
					return SectionResults.Split(layoutStatus.Size, layoutStatus.Body, SuppressPageBreaks(layoutStatus.Tail, true), accEndSection);
				else
					return layoutStatus;
			};
		}

		/// <summary>
		/// Makes the content take at least size in total. Results already that tall pass through
		/// with null. Example: size 50, allotedSize 100, content completes at 20, giving a slice of
		/// 50 that completes. With allotedSize 30 and a split at 20, the slice is 30 and the tail
		/// continues with 20 still owed.
		/// </summary>
		public static ILayoutGroup<TR> TakeAtLeast<TI, TR>(
			ILayoutGroup<TI> layout, int size,
			Func<int?, TI, TR> updateResult)
		{
			if (layout == null)
				throw new ArgumentNullException(nameof(layout));

			return allotedSize =>
			{
				var status = layout(allotedSize);
				if (status.IsFailed)
					return SectionResults.Fail<TR>();

				if (status.Size >= size)
					return status.Convert(body => updateResult(null, body));

				if (status.IsPageBreak)
					return SectionResults.PageBreak(TakeAtLeast(status.Tail, size, updateResult), status.EndSection);

				var sliceSize = Math.Min(allotedSize, size);
				var head = updateResult(sliceSize, status.Body);
				// The tail is built only when the content has one.
				var tail = NullSafeExtensions.IfNotNull<ILayoutGroup<TI>, ILayoutGroup<TR>>(status.Tail, rest => TakeAtLeast(rest, size - sliceSize, updateResult));
				return SectionResults.SplitOrComplete(sliceSize, head, tail, EndSection.None);
			};
		}

		/// <summary>
		/// Reserves the footer's space first and lays the body out in the rest. A filler then fills
		/// the gap, and combine gets the body, filler and footer. A failed filler is passed as
		/// null.
		/// </summary>
		internal static ILayoutGroup<T0> GroupWithFiller<T0>(
			ILayoutGroup<T0> body,
			ILayoutGroup<T0> filler,
			ILayoutGroup<T0> footer,
			GroupOptions options,
			Func<int, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, IBlockLayoutResult<T0>, T0> combine)
		{
			if (filler == null)
				throw new ArgumentNullException(nameof(filler));
			if (footer == null)
				throw new ArgumentNullException(nameof(footer));

			return allotedSize =>
			{
				var workingSize = allotedSize;
				var footerStatus = footer(workingSize);
				if (footerStatus.IsFailed)
					return SectionResults.Fail<T0>();
				workingSize -= footerStatus.Size;
				var bodyStatus = body(workingSize);
				workingSize -= bodyStatus.Size;
				if (bodyStatus.IsPageBreak)
					return SectionResults.PageBreak(GroupWithFiller(bodyStatus.Tail ?? Zero<T0>(), filler, footer, options, combine), bodyStatus.EndSection);
				// A body that does not fit with the footer is laid out again in the full space,
				// without the footer. The footer is carried to the continuation; this is skipped
				// when the footer repeats.
				if (!bodyStatus.IsCompleted && !body.IsZero() && !options.RepeatFooter)
				{
					bodyStatus = body(allotedSize);
					return SectionResults.Split(bodyStatus.Size,
						combine(bodyStatus.Size, bodyStatus.Body == null ? null : bodyStatus, null, null),
						GroupWithFiller(bodyStatus.Tail ?? Zero<T0>(), filler, footer, options, combine),
						bodyStatus.EndSection);
				}
				if (bodyStatus.IsFailed && !body.IsZero())
					return SectionResults.Fail<T0>();
				var fillerStatus = filler(workingSize);
				if (fillerStatus.IsFailed)
					fillerStatus = null;
				// The reported size is body, filler and footer together; the continuation exists
				// only for a split body.
				var todoSize = bodyStatus.Size + (fillerStatus?.Size ?? 0) + footerStatus.Size;
				return
					SectionResults.SplitOrComplete
					(todoSize,
						combine(todoSize, bodyStatus.Body == null ? null : bodyStatus, fillerStatus, footerStatus),
						bodyStatus.IsSplit ? GroupWithFiller(bodyStatus.Tail ?? Zero<T0>(), filler, footer, options, combine) : null,
						bodyStatus.EndSection
					);
			};
		}
		#endregion
		#endregion
	}
}
