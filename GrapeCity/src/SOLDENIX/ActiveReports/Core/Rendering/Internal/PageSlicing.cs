/*
 * Splits a two-level layout into pages. The outer group is sliced by page height into rows, and
 * each row is sliced by page width into the pieces that become pages. A layout group is called
 * with the available size and returns a body, the remaining tail and an end-section mark.
 * SliceEnumerator calls it again and again until the tail is null, inserting default blank items
 * to meet odd or even page breaks. Paginate emits pieces row by row, or in the order given by
 * SelectManyTransposed when transposed, and hands each piece to a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class PageSlicing
	{
		/// <summary>
		/// Creates page result collection via applying layout engine and wraps all pages prducted by it into callback.
		/// </summary>
		/// <typeparam name="TI">Page internal layout representation type.</typeparam>
		/// <typeparam name="TR">Return collection item type.</typeparam>
		/// <param name="body">Page body.</param>
		/// <param name="pageWidth">Page width.</param>
		/// <param name="pageHeight">Page height.</param>
		/// <param name="makeResult">Callback also providing current page number within the slice and overall assembly.</param>
		/// <returns>Enumerable collection of callback invocation results.</returns>
		public static IEnumerable<TR> Paginate<TI, TR>(
				this ILayoutGroup<ILayoutGroup<TI>> body,
				int? pageWidth,
				int? pageHeight,
				Func<int, int, TI, TR> makeResult,
				bool transposed = false,
				int startPageIndex = 0)
		{
			if (!transposed)
			{
				return Paginate(body, pageWidth, pageHeight, startPageIndex, makeResult);
			}
			return PaginateTransposed(body, pageWidth, pageHeight, startPageIndex, makeResult);
		}

		private static IEnumerable<T1> Paginate<T0, T1>(
			this ILayoutGroup<ILayoutGroup<T0>> body,
			int? pageWidth,
			int? pageHeight,
			int startPageIndex,
			Func<int, int, T0, T1> makeResult)
		{
			// The lambda captures pageIndex and increments it for every result, so numbering runs
			// on across rows while the slice number restarts in each row. For example, two rows of
			// three pieces give indexes start through start+5 with slice numbers 0, 1, 2 in each
			// row.
			int pageIndex = startPageIndex;

			// A missing width or height becomes int.MaxValue, so that direction is never split.
			// Both levels start their odd and even checks from startPageIndex.
			return
				body.SliceAll(pageHeight ?? int.MaxValue, startPageIndex)
					.SelectMany(sio => sio.SliceAll(pageWidth ?? int.MaxValue, startPageIndex).Select((s, sioSlice) => makeResult(pageIndex++, sioSlice, s)));
		}

		private static IEnumerable<T1> PaginateTransposed<T0, T1>(
			this ILayoutGroup<ILayoutGroup<T0>> body,
			int? pageWidth,
			int? pageHeight,
			int startPageIndex,
			Func<int, int, T0, T1> makeResult)
		{
			var x = GrapeCity.ActiveReports.Rendering.Tools.EnumerableExtension
				.SelectManyTransposed(body.SliceAll(pageHeight ?? int.MaxValue, startPageIndex).Select(sio => sio.SliceAll(pageWidth ?? int.MaxValue, startPageIndex)));
			// In transposed order the index starts at 0 whatever startPageIndex is, and the slice
			// number is always 0.
			return x.Select((s, i) => makeResult(i, 0, s));
		}

		/// <summary>
		/// A null layout yields one default item instead of an empty sequence, so it still counts
		/// as one piece.
		/// </summary>
		public static IEnumerable<TI> SliceAll<TI>(this ILayoutGroup<TI> layout, int pageSize, int startPageIndex = 0)
		{
			if (layout == null)
			{
				return new List<TI> { default(TI) };
			}
			return new SliceEnumerator<TI>(layout, pageSize, startPageIndex);
		}

		/// <summary>
		/// The enumerator is its own enumerable, so it can only be walked once, and Reset throws.
		/// </summary>
		private class SliceEnumerator<T0> : IEnumerator<T0>, IEnumerable<T0>
		{
			ILayoutGroup<T0> _layout;
			readonly int _size;
			private int _pageIndex;
			/// <summary>
			/// The end mark left by the previous slice decides whether the next MoveNext emits a
			/// blank item.
			/// </summary>
			private GrapeCity.ActiveReports.Layout.EndSection _layoutEndSection;

			public SliceEnumerator(ILayoutGroup<T0> layout, int pageSize, int startPageIndex)
			{
				_layout = layout;
				_size = pageSize;
				_pageIndex = startPageIndex;
			}

			/// <summary>
			/// Clearing the layout makes any later MoveNext return false.
			/// </summary>
			public void Dispose()
			{
				_layout = null;
			}

			public bool MoveNext()
			{
				if (_layout == null)
				{
					return false;
				}

				// _pageIndex counts emitted items from zero, so _pageIndex + 1 is the 1-based
				// number of the next page. After PageBreakEven, if that page would be odd
				// (_pageIndex 2 gives page 3), a default item is emitted without calling the
				// layout, and the content lands on page 4. PageBreakOdd does the same for even
				// numbers. The end mark is kept, so the next call checks again and passes once the
				// parity matches.
				if ((_layoutEndSection == GrapeCity.ActiveReports.Layout.EndSection.PageBreakEven && (_pageIndex + 1) % 2 == 1)
				 || (_layoutEndSection == GrapeCity.ActiveReports.Layout.EndSection.PageBreakOdd && (_pageIndex + 1) % 2 == 0))
				{
					Current = default(T0);
					_pageIndex++;
					return true;
				}

				// The layout gets the same size on every call. A failed result stops enumeration
				// with an exception that names the 1-based page.
				var result = _layout(_size);

				if (result.IsFailed)
				{
					throw new System.Exception($"Failed to complete layout on page {_pageIndex + 1}");
				}

				Current = result.Body;

				// The tail replaces the layout, so a null tail ends the sequence on the next call.
				_layout = result.Tail;
				_layoutEndSection = result.EndSection;
				_pageIndex++;

				return true;
			}

			public void Reset()
			{
				throw new NotSupportedException();
			}

			public T0 Current { get; private set;
			}

			object System.Collections.IEnumerator.Current => Current;

			public IEnumerator<T0> GetEnumerator()
			{
				return this;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
