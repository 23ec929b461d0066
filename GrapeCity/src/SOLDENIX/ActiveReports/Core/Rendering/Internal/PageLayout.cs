/*
 * Arranges a report's logical pages onto physical output sheets, picking one of three layouts in
 * Create from the print layout mode. Each layout walks the source pages, drops those outside
 * StartPage and EndPage, and yields Page values on a sheet of RenderParams.PageWidth by
 * PageHeight. Each Page holds PageItems that pair a source page with a matrix that scales, may
 * rotate, and moves it into its slot. The booklet layout reorders pages with BuildBookletSheets,
 * the grid layout fills 2, 4 or 8 slots in order, and the fit layout puts one page per sheet
 * inside the margins. GetActualPageNumber applies the same rules to map a source page number to
 * its sheet number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Export;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class PageLayout
	{
		protected readonly PrintLayoutSettings RenderParams;
		private const int DummyPageIndex = -1;

		/// <summary>
		/// Being private, this constructor can only be called by the nested layout classes, so
		/// Create is the only way to get a layout.
		/// </summary>
		private PageLayout(PrintLayoutSettings renderParams)
		{
			RenderParams = renderParams;
		}

		/// <summary>
		/// getSize supplies each source page's size, which drives the scale in the transform.
		/// </summary>
		public abstract IEnumerable<Page<TPage>> CombinePages<TPage>(
			IEnumerable<TPage> sourcePages,
			Func<TPage, SizeF> getSize);

		public readonly struct PageItem<TContent>
		{
			public readonly TContent Content;
			public readonly Matrix3x2 Transform;

			internal PageItem(TContent content, Matrix3x2 transform)
			{
				Content = content;
				Transform = transform;
			}
		}

		public readonly struct Page<TContent>
		{
			private readonly float _width;

			private readonly float _height;

			public readonly PageItem<TContent>[] Content;

			public float Width => _width;

			public float Height => _height;

			/// <summary>
			/// A width or height left at 0 means the sheet size was not given.
			/// </summary>
			internal Page(PageItem<TContent>[] content, float width = 0, float height = 0)
			{
				Content = content;
				_width = width;
				_height = height;
			}
		}

		private class BookletLayout : PageLayout
		{
			public BookletLayout(PrintLayoutSettings renderParams) : base(renderParams)
			{
			}

			public override IEnumerable<Page<TPage>> CombinePages<TPage>(
				IEnumerable<TPage> sourcePages,
				Func<TPage, SizeF> getSize)
			{
				// in booklets first half of pages are in the end of book
				// this list is used to avoid multiple access to sourcePages, especially when it's IEnumerator<TPage>

				IList<TPage> sourceList = sourcePages is IList<TPage> list && !list.IsReadOnly ? list : sourcePages.ToList();
				(int page1, int page2)[] pageOrder = BuildBookletSheets(sourceList.Count);
				// Each pair is one sheet side: page1 goes to slot 0 and page2 to slot 1. An index
				// of -1 marks a blank, which IsPageInRange rejects.
				for (int index = 0; index < pageOrder.Length; index++)
				{
					(int page1, int page2) = pageOrder[index];
					List<PageItem<TPage>> page = new List<PageItem<TPage>>(2);
					if (IsPageInRange(RenderParams, page1))
					{
						var sourcePage = sourceList[page1];
						SizeF pageSize = getSize(sourcePage);
						page.Add(new PageItem<TPage>(sourcePage, GetTransform(pageSize, 0)));
						sourceList[page1] = default;
					}

					if (IsPageInRange(RenderParams, page2))
					{
						var sourcePage = sourceList[page2];
						SizeF pageSize = getSize(sourcePage);
						page.Add(new PageItem<TPage>(sourcePage, GetTransform(pageSize, 1)));
						sourceList[page2] = default;
					}

					// A side whose two slots are both blank or out of range yields no sheet.
					if (page.Count > 0)
						yield return new Page<TPage>(page.ToArray(), RenderParams.PageWidth, RenderParams.PageHeight);
				}
			}

			/// <summary>
			/// page is zero-based, while StartPage and EndPage are one-based, and StartPage &lt;= 1
			/// or EndPage &lt;= 0 means that bound is off. For example, StartPage 3 and EndPage 5
			/// accept indices 2 to 4.
			/// </summary>
			private static bool IsPageInRange(PrintLayoutSettings renderParams, int page) =>
				page >= 0 &&
				(renderParams.StartPage <= 1 || page >= renderParams.StartPage - 1) &&
				(renderParams.EndPage <= 0 || page < renderParams.EndPage);
		}

		private class GridLayout2 : PageLayout
		{
			/// <summary>
			/// Stays 1 for modes not matched below, which makes every source page a sheet of its
			/// own.
			/// </summary>
			private readonly int _logicalPagesCount = 1;

			public GridLayout2(PrintLayoutSettings renderParams) : base(renderParams)
			{
				switch (RenderParams.PrintLayoutMode)
				{
					case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage: _logicalPagesCount = 2; break;
					case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage: _logicalPagesCount = 4; break;
					case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage: _logicalPagesCount = 8; break;
				}
			}

			public override IEnumerable<Page<TPage>> CombinePages<TPage>(
				IEnumerable<TPage> sourcePages,
				Func<TPage, SizeF> getSize)
			{
				// sourcePageIndex is the one-based number of the current source page.
				// outputPageIndex counts the slots filled on the current sheet and is reset to 0
				// when the sheet is full, so outputPageIndex - 1 is the slot index passed to
				// GetTransform.
				int sourcePageIndex = 0;
				int outputPageIndex = 0;
				List<PageItem<TPage>> page = new List<PageItem<TPage>>(_logicalPagesCount);
				var pageEnumerator = sourcePages.GetEnumerator();
				// The finally block also runs when the consumer stops enumerating early, so the
				// source enumerator is disposed either way.
				try
				{
					while (pageEnumerator.MoveNext())
					{
						var pageItem = pageEnumerator.Current;
						sourcePageIndex++;
						if (RenderParams.EndPage > 0 && sourcePageIndex > RenderParams.EndPage ||
						    RenderParams.StartPage > 1 && sourcePageIndex < RenderParams.StartPage)
						{
							continue;
						}

						outputPageIndex++;
						SizeF pageSize = getSize(pageItem);
						PageItem<TPage> newPage = new PageItem<TPage>(pageItem, GetTransform(pageSize, outputPageIndex - 1));
						page.Add(newPage);
						if (outputPageIndex % _logicalPagesCount == 0)
						{
							yield return new Page<TPage>(page.ToArray(), RenderParams.PageWidth, RenderParams.PageHeight);
							outputPageIndex = 0;
							page.Clear();
						}
					}
				}
				finally
				{
					pageEnumerator.Dispose();
				}

				// A last sheet with fewer pages than _logicalPagesCount is still emitted.
				if (page.Any())
					yield return new Page<TPage>(page.ToArray(), RenderParams.PageWidth,
						RenderParams.PageHeight);
			}
		}

		/// <summary>
		/// Slot origins as fractions of sheet width and height. They are added after rotation, and
		/// the two-up slots are stacked at heights 0 and 0.5.
		/// </summary>
		private static readonly Vector2[] Translates2 =
		{
			new Vector2(1, 0), new Vector2(1, 0.5f)
		};

		private static readonly Vector2[] Translates4 =
		{
			new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f)
		};

		private static readonly Vector2[] Translates8 =
		{
			new Vector2(1, 0), new Vector2(0.5f, 0), new Vector2(1, 0.25f), new Vector2(0.5f, 0.25f), new Vector2(1, 0.5f),
			new Vector2(0.5f, 0.5f), new Vector2(1, 0.75f), new Vector2(0.5f, 0.75f)
		};

		/// <summary>
		/// pageNumber is the zero-based slot. A zero source or sheet dimension returns identity,
		/// which avoids a division by zero.
		/// </summary>
		private Matrix3x2 GetTransform(SizeF pageSize, int pageNumber)
		{
			if (pageSize.Width == 0 || pageSize.Height == 0 || RenderParams.PageWidth == 0 ||
			    RenderParams.PageHeight == 0)
				return Matrix3x2.Identity;

			SizeF scale = GetItemSize(RenderParams.PrintLayoutMode);
			// Rotated modes swap the sheet dimensions because the page is laid sideways. For
			// example, two-up on an 800 by 600 sheet gives a slot of (600*0.5, 800*1) = (300, 800)
			// before rotation.
			SizeF pageSizeScaled = RenderParams.PrintLayoutMode ==
			                       PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage
				? new SizeF(RenderParams.PageWidth * scale.Width, RenderParams.PageHeight * scale.Height)
				: new SizeF(RenderParams.PageHeight * scale.Width, RenderParams.PageWidth * scale.Height);
			Vector2 translate = GetTranslate(pageNumber, RenderParams.PrintLayoutMode);
			Matrix3x2 transform;
			switch (RenderParams.Sizing)
			{
				// The axes are stretched separately. For example, a 400 by 1000 source in a 300 by
				// 800 slot gets scales 0.75 and 0.8.
				case PageSizing.Fit:
					transform = Matrix3x2.CreateScale(pageSizeScaled.Width / pageSize.Width,
						pageSizeScaled.Height / pageSize.Height);
					break;
				// One factor keeps the aspect ratio: min(0.75, 0.8) = 0.75 for the example above.
				case PageSizing.FitProportional:
					transform = Matrix3x2.CreateScale(Math.Min(pageSizeScaled.Width / pageSize.Width,
						pageSizeScaled.Height / pageSize.Height));
					break;
				// The source size is ignored here, and the slot is scaled relative to the full
				// sheet.
				default:
					transform = Matrix3x2.CreateScale(pageSizeScaled.Width / RenderParams.PageWidth,
						pageSizeScaled.Height / RenderParams.PageHeight);
					break;
			}

			return MatrixEx.Translate(MatrixEx.Rotate(transform, GetPageAngle(RenderParams.PrintLayoutMode), MatrixOrderEx.Append),
				RenderParams.PageWidth * translate.X, RenderParams.PageHeight * translate.Y, MatrixOrderEx.Append);
		}

		/// <summary>
		/// Fraction of the sheet each slot takes, before the swap in GetTransform. Booklet shares
		/// the two-up split.
		/// </summary>
		private static SizeF GetItemSize(PrintLayoutMode mode)
		{
			switch (mode)
			{
				case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage:
				case PrintLayoutMode.BookletMode:
					return new SizeF(0.5f, 1);
				case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage:
					return new SizeF(0.5f, 0.5f);
				case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage:
					return new SizeF(0.25f, 0.5f);
				default:
					return new SizeF(1, 1);
			}
		}

		/// <summary>
		/// pageNumber must be below the length of the chosen array, which is 2, 4 or 8, or the
		/// lookup throws.
		/// </summary>
		private static Vector2 GetTranslate(int pageNumber, PrintLayoutMode mode)
		{
			switch (mode)
			{
				case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage:
				case PrintLayoutMode.BookletMode:
					return Translates2[pageNumber];
				case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage:
					return Translates4[pageNumber];
				case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage:
					return Translates8[pageNumber];
				default:
					return Vector2.Zero;
			}
		}

		/// <summary>
		/// Two-up, eight-up and booklet pages get a quarter turn; four-up and single pages keep
		/// their orientation.
		/// </summary>
		private static float GetPageAngle(PrintLayoutMode mode)
		{
			if (mode == PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage ||
			    mode == PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage ||
			    mode == PrintLayoutMode.BookletMode)
				return (float)(Math.PI / 2);
			return 0;
		}

		private class FitLayout : PageLayout
		{
			public FitLayout(PrintLayoutSettings renderParams) : base(renderParams)
			{
			}

			public override IEnumerable<Page<TPage>> CombinePages<TPage>(IEnumerable<TPage> sourcePages, Func<TPage, SizeF> getSize)
			{
				int sourcePageIndex = 0;
				foreach (TPage pageItem in sourcePages)
				{
					sourcePageIndex++;
					if (RenderParams.EndPage > 0 && sourcePageIndex > RenderParams.EndPage ||
					    RenderParams.StartPage > 1 && sourcePageIndex < RenderParams.StartPage)
						continue;

					var pageSize = getSize(pageItem);

					var page = new PageItem<TPage>(pageItem, GetTransform(pageSize));
					yield return new Page<TPage>(new[] { page }, 
						RenderParams.PageWidth > 0 ? RenderParams.PageWidth : pageSize.Width,
						RenderParams.PageHeight > 0 ? RenderParams.PageHeight : pageSize.Height);
				}
			}

			/// <summary>
			/// Clip, or a zero source dimension, leaves the page unscaled at the sheet origin
			/// without margins.
			/// </summary>
			private Matrix3x2 GetTransform(SizeF pageSize)
			{
					if (pageSize.Width == 0 || pageSize.Height == 0 || RenderParams.Sizing == PageSizing.Clip)
						return Matrix3x2.Identity;

					// Uses the source width when no sheet width is set. When no sheet height is
					// set, scaleY just copies scaleX. For example, an 850 by 1100 sheet with 25
					// side and 50 top and bottom margins, holding a 400 by 800 page, gives scaleX
					// 2 and scaleY 1.25, and FitProportional reduces both to 1.25.
					float scaleX = ((RenderParams.PageWidth > 0 ? RenderParams.PageWidth : pageSize.Width) - RenderParams.MarginLeft - RenderParams.MarginRight) / pageSize.Width;
					float scaleY = RenderParams.PageHeight > 0
						? (RenderParams.PageHeight - RenderParams.MarginTop - RenderParams.MarginBottom) / pageSize.Height
						: scaleX;
					if (RenderParams.Sizing == PageSizing.FitProportional)
						scaleX = scaleY = Math.Min(scaleX, scaleY);
					return MatrixEx.Scale(Matrix3x2.CreateTranslation(RenderParams.MarginLeft, RenderParams.MarginTop), scaleX, scaleY, MatrixOrderEx.Prepend);
			}
		} 

		/// <summary>
		/// The two-, four- and eight-up modes and any other unmatched mode all go to the grid
		/// layout.
		/// </summary>
		public static PageLayout Create(PrintLayoutSettings renderParams) => renderParams.PrintLayoutMode switch
		{
			PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage => new FitLayout(renderParams),
			PrintLayoutMode.BookletMode => new BookletLayout(renderParams),
			_ => new GridLayout2(renderParams),
		};

		/// <summary>
		/// pageNumber is one-based. The result is the one-based sheet number, or -1 when the page
		/// is excluded or the mode is unknown.
		/// </summary>
		public int GetActualPageNumber(int pageNumber, int pagesCount)
		{
			if (RenderParams.EndPage > 0 && pageNumber > RenderParams.EndPage)
				return -1;

			// Shifts the number so the first printed page counts as 1. For example, with StartPage
			// 3, page 9 becomes 7, so index 6 lands on four-up sheet 6/4+1 = 2.
			if (RenderParams.StartPage > 0)
				pageNumber = pageNumber - RenderParams.StartPage + 1;

			if (pageNumber <= 0)
				return -1;

			var index = pageNumber - 1;
			switch (RenderParams.PrintLayoutMode)
			{
				case PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage:
					return pageNumber;
				case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage:
					return index / 2 + 1;
				case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage:
					return index / 4 + 1;
				case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage:
					return index / 8 + 1;
				case PrintLayoutMode.BookletMode:
					// Booklet positions depend on the total page count, so the sheets are rebuilt
					// and searched for the page's index.
					var pageOrder = BuildBookletSheets(pagesCount);
					for (int i = 0; i < pageOrder.Length; i++)
					{
						var (page1, page2) = pageOrder[i];
						if (page1 == index || page2 == index)
							return i + 1;
					}

					return -1;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Returns one pair per sheet side. The number of sides is ceil(n/4)*2, so the slots fill
		/// whole folded sheets.
		/// </summary>
		internal static (int, int)[] BuildBookletSheets(int pageCount)
		{
			// even number of pages required to always have blank pages on the back
			// and obey duplex printing rules
			var evenPagesCountOnTheBack =
				pageCount <= 1 ? pageCount : (int)Math.Ceiling(pageCount / 4d) * 2;
			var pageOrder = new (int, int)[evenPagesCountOnTheBack];
			for (var i = 0; i < evenPagesCountOnTheBack; i++)
			{
				// Walks down from the last slot, so outer pages pair with inner ones. For n = 5
				// there are 4 sides: (-1,0), (1,-1), (-1,2), (3,4).
				var index = evenPagesCountOnTheBack * 2 - 1 - i;
				// don't get blank pages from the end of the pages list
				if (index >= pageCount)
					index = -1;
				// On even sides the late page goes on the left. On odd sides the early page goes
				// on the left.
				var isInFirstHalf = (i % 2 == 0);
				pageOrder[i] = isInFirstHalf ? (index, i) : (i, index);
			}

			return pageOrder;
		}
	}
}
