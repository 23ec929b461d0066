/*
 * Describes one page produced by pagination: its page result, page index, slice index and theme
 * index. When the page content holds a fixed page range, it also keeps that fixed page's
 * orientation, size and margins. The constructor searches the page body for the first fixed page
 * layout range to get the group index and these fixed page values. When no range is found, the
 * group index is 0 and the fixed page values stay null or default. WithTheme copies the page under
 * a new index and theme.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class PageInfo2
	{
		public readonly LayoutExtensions3.PageResult<ILayoutItem> PageResult;
		public readonly int PageIndex;
		public int OriginalPageIndex { get; private set; }
		public readonly int PageSliceIndex;
		public int ThemeIndex { get; private set; }

		private readonly PaperOrientation? _fplOrientation;

		public PaperOrientation? FplOrientation => _fplOrientation;

		private readonly SizeF? _fplSize;

		public SizeF? FplSize => _fplSize;

		private readonly PageMargins _fplMargins;

		public PageMargins FplMargins => _fplMargins;

		public LayoutContext2 Context;

		public PageInfo2(LayoutExtensions3.PageResult<ILayoutItem> pageResult, int pageIndex, int pageSliceIndex)
		{
			PageResult = pageResult;
			PageIndex = pageIndex;
			OriginalPageIndex = pageIndex;
			PageSliceIndex = pageSliceIndex;

			// GetFixedPageSettings reads the Item of the body it is given, so PageResult.Body.Body
			// must not be null.
			var fixedPageSettings = GetFixedPageSettings(PageResult.Body.Body);
			GroupIndex = fixedPageSettings?.GroupIndex ?? 0;
			// Fixed page values are taken only when the range is also an IFixedPageRange whose
			// Page is an IRenderedPage. The size is converted to twips, while the margins are
			// copied as they are.
			if (((fixedPageSettings as IFixedPageRange)?.Page ?? null) is IRenderedPage pi)
			{
				_fplMargins = new PageMargins
				{
					Left = pi.LeftMargin,
					Top = pi.TopMargin,
					Right = pi.RightMargin,
					Bottom = pi.BottomMargin,
				};
				_fplSize = new SizeF
				{
					Width = pi.Width.ToTwips(),
					Height = pi.Height.ToTwips(),
				};
				_fplOrientation = pi.PaperOrientation;
			}
		}

		/// <summary>
		/// The copy runs the fixed page lookup again on the same page result. OriginalPageIndex
		/// becomes this page's PageIndex rather than its OriginalPageIndex, so calling WithTheme
		/// twice keeps only the most recent index.
		/// </summary>
		public PageInfo2 WithTheme(int pageIndex, int themeIndex)
		{
			return new PageInfo2(PageResult, pageIndex, PageSliceIndex)
			{
				ThemeIndex = themeIndex,
				OriginalPageIndex = PageIndex,
				Context = Context,
			};
		}

		/// <summary>
		/// Searches depth-first: a container returns the first non-null result among its children
		/// in order, and a wrapper is searched through its single content.
		/// </summary>
		private static IFixedPageLayoutRange GetFixedPageSettings(ILayoutItem page)
		{
			if (page.Item is IFixedPageLayoutRange fixedRange)
			{
				return fixedRange;
			}
			else if (page is ILayoutContainer2 pageGroup)
			{
				return pageGroup
					.Content
					.Select(GetFixedPageSettings)
					.FirstOrDefault(range => range != null);
			}
			else if (page is ILayoutWrapper pageIndexGroup)
			{
				return GetFixedPageSettings(pageIndexGroup.Content);
			}
			return null;
		}

		public int GroupIndex { get; private set; }

		/// <summary>
		/// Gets 1-base page index.
		/// </summary>
		public int PageNumber => PageIndex + 1;
	}
}
