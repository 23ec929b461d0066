using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Export;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Provides processing of pages with respect of <see cref="PrintLayoutMode"/> and other settings from <see cref="PageLayoutOptions"/>.
	/// </summary>
	internal abstract class PageLayout
	{
		/// <summary>
		/// Translations for rotated two-up pages; the X of 1 offsets the 90-degree rotation, which
		/// swings content to negative X.
		/// </summary>
		private static readonly Vector2[] Translates2 = {new Vector2(1, 0), new Vector2(1, 1 / 2f)};

		private static readonly Vector2[] Translates4 =
		{
			new Vector2(0, 0), new Vector2(1 / 2f, 0), new Vector2(0, 1 / 2f), new Vector2(1 / 2f, 1 / 2f)
		};

		/// <summary>
		/// Eight-up places two columns of four rotated pages; the X values of 1 and 1/2 offset the
		/// rotation.
		/// </summary>
		private static readonly Vector2[] Translates8 =
		{
			new Vector2(1, 0), new Vector2(1 / 2f, 0),
			new Vector2(1, 1 / 4f), new Vector2(1 / 2f, 1 / 4f),
			new Vector2(1, 1 / 2f), new Vector2(1 / 2f, 1 / 2f),
			new Vector2(1, 3 / 4f), new Vector2(1 / 2f, 3 / 4f),
		};

		/// <summary>
		/// Returned when a sheet number maps to no original page.
		/// </summary>
		private const int DummyPageIndex = -1;

		protected readonly PageLayoutOptions Settings;

		private PageLayout(PageLayoutOptions settings)
		{
			Settings = settings;
		}

		/// <summary>
		/// Creates a page layout which corresponds to the <see cref="PrintLayoutMode"/> of the given settings.
		/// </summary>
		/// <param name="settings">Layout settings.</param>
		/// <returns>A page layout.</returns>
		public static PageLayout Create(PageLayoutOptions settings)
		{
			switch (settings.PrintLayoutMode)
			{
				case PrintLayoutMode.PerOriginalPage:
					return new SinglePageLayout(settings);
				case PrintLayoutMode.BookletMode:
					return new BookletLayout(settings);
				default:
					return new MultiPageLayout(settings);
			}
		}

		/// <summary>
		/// Combines pages into groups according to <see cref="PrintLayoutMode"/>.
		/// </summary>
		/// <typeparam name="TPage">Type of a source page.</typeparam>
		/// <param name="pages">Source pages.</param>
		/// <returns>A list of grouped pages for a current <see cref="Settings"/>.</returns>
		public abstract IEnumerable<Page<TPage>> CombinePages<TPage>(IEnumerable<TPage> pages, Func<TPage, SizeF> pageSize);

		/// <summary>
		/// Gets a number of original page by the new page number which was generated after grouping pages.
		/// </summary>
		/// <param name="pageNumber">A new page number.</param>
		/// <param name="bookletPagesCount">A number of physical pages for a booklet. Must be passed only for booklet generation. Can be ignored otherwise.</param>
		/// <returns>A number of original page.</returns>
		public int GetActualPageNumber(int pageNumber, int bookletPagesCount)
		{
			// Exclude pages which are not in range.
			if (Settings.EndPage > 0 && pageNumber > Settings.EndPage)
			{
				return DummyPageIndex;
			}
			if (Settings.StartPage > 0)
			{
				// The sheet number is shifted so that StartPage becomes 1, keeping the mapping
				// relative to the chosen range.
				pageNumber = pageNumber - Settings.StartPage + 1;
			}
			if (pageNumber <= 0)
			{
				return DummyPageIndex;
			}

			var pageNumberBase0 = pageNumber - 1;
			switch (Settings.PrintLayoutMode)
			{
				case PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage:
					return pageNumber;
				case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage:
					return pageNumberBase0/2 + 1;
				case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage:
					return pageNumberBase0/4 + 1;
				case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage:
					return pageNumberBase0/8 + 1;
				case PrintLayoutMode.BookletMode:
					// Calculate actual number of physical for a logical page.
					var f = GetBookletSheetPairs(bookletPagesCount);
					for (var i = 0; i < f.Length; i++)
					{
						// The lookup uses the same pairing as CombinePages, so it only matches
						// when bookletPagesCount equals the page count used when the booklet was
						// built.
						var (iA, iB) = f[i];
						if (iA == pageNumberBase0 || iB == pageNumberBase0)
						{
							return i + 1;
						}
					}
					return DummyPageIndex;
			}
			return DummyPageIndex;
		}

		/// <summary>
		/// Calculates a transform matrix for a given page size and page index.
		/// </summary>
		/// <param name="pageSize">Original page size.</param>
		/// <param name="pageIndex">An index of a page on a group.</param>
		/// <returns>Transformation matrix.</returns>
		private Matrix3x2 CalculateScaleMatrix(SizeF pageSize, int pageIndex)
		{
			// A zero page or sheet size would divide by zero below, so the page is drawn
			// untransformed instead.
			if (pageSize.Width == 0 || pageSize.Height == 0 || Settings.PageWidth == 0 || Settings.PageHeight == 0)
			{
				return Matrix3x2.Identity;
			}

			var layoutRatio = GetLayoutSize(Settings.PrintLayoutMode);
			// Every mode except four-up rotates pages by 90 degrees, so the target width and
			// height are taken from the swapped sheet dimensions; four-up keeps the sheet
			// orientation.
			var scaleFactorSize = Settings.PrintLayoutMode == PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage
				? new SizeF(Settings.PageWidth * layoutRatio.Width, Settings.PageHeight * layoutRatio.Height)
				: new SizeF(Settings.PageHeight * layoutRatio.Width, Settings.PageWidth * layoutRatio.Height);

			var translateA = GetLayoutTranslate(pageIndex, Settings.PrintLayoutMode);

			Matrix3x2 scaleMx;
			switch (Settings.Sizing)
			{
				case PageSizing.Fit:
					scaleMx = Matrix3x2.CreateScale(scaleFactorSize.Width/pageSize.Width, scaleFactorSize.Height/pageSize.Height);
					break;
				case PageSizing.FitProportional:
					scaleMx = Matrix3x2.CreateScale(Math.Min(scaleFactorSize.Width/pageSize.Width, scaleFactorSize.Height/pageSize.Height));
					break;
				default:
					// The scale is relative to the sheet size rather than the page size, so with
					// the default sizing it is the bare layout ratio (for example 0.5 for two-up)
					// whatever the page size.
					scaleMx = Matrix3x2.CreateScale(scaleFactorSize.Width / Settings.PageWidth, scaleFactorSize.Height / Settings.PageHeight);
					break;
			}

			var rotation = GetLayoutRotation(Settings.PrintLayoutMode);
			// Scale first, then rotate, then translate, all appended; the translation is a
			// fraction of the sheet size, so for example Translates2[1] shifts by the full width
			// and half the height.
			return MatrixEx.Translate(MatrixEx.Rotate(scaleMx, rotation, MatrixOrderEx.Append), Settings.PageWidth * translateA.X, Settings.PageHeight * translateA.Y, MatrixOrderEx.Append);
		}

		/// <summary>
		/// Gets a size of area for a page on a group.
		/// </summary>
		/// <param name="pageLayoutMode">A current layout.</param>
		/// <returns>A size of area for a page on a group.</returns>
		private static SizeF GetLayoutSize(PrintLayoutMode pageLayoutMode)
		{
			switch (pageLayoutMode)
			{
				case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage:
				case PrintLayoutMode.BookletMode:
					return new SizeF(1 / 2f, 1);
				case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage:
					return new SizeF(1 / 2f, 1 / 2f);
				case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage:
					return new SizeF(1 / 4f, 1 / 2f);
			}
			return new SizeF(1, 1);
		}

		/// <summary>
		/// Gets a translation for page's index.
		/// </summary>
		/// <param name="pageIndex">Page's index.</param>
		/// <param name="pageLayoutMode">A current layout.</param>
		/// <returns>Translation factor.</returns>
		private static Vector2 GetLayoutTranslate(int pageIndex, PrintLayoutMode pageLayoutMode)
		{
			switch (pageLayoutMode)
			{
				case PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage:
				case PrintLayoutMode.BookletMode:
					// Indexes past the table length throw, so pageIndex must stay below the
					// pages-per-sheet count of the mode.
					return Translates2[pageIndex];
				case PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage:
					return Translates4[pageIndex];
				case PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage:
					return Translates8[pageIndex];
			}
			return Vector2.Zero;
		}

		/// <summary>
		/// Gets a rotation angle for a page on a group.
		/// </summary>
		/// <param name="pageLayoutMode">A current layout.</param>
		/// <returns>Angle in radians.</returns>
		private static float GetLayoutRotation(PrintLayoutMode pageLayoutMode)
		{
			return pageLayoutMode == PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage || pageLayoutMode == PrintLayoutMode.BookletMode ||
			       pageLayoutMode == PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage
				? (float)(Math.PI / 2) // 90 deg
				: 0;
		}

		/// <summary>
		/// Calculates the page index pairs of physical pages for booklet printing mode.
		/// </summary>
		/// <param name="pagesCount">A number of original source pages.</param>
		/// <returns>For every physical page a pair of indexes of original pages placed on it.
		/// Absence of page is denoted as -1.</returns>
		internal static (int, int)[] GetBookletSheetPairs(int pagesCount)
		{
			// Fewer than two pages need no padding; otherwise the count rounds up to whole sheets
			// of four pages, two physical sides each. Example: 5 pages give ceil(5/4)*2 = 4
			// physical pages holding 8 slots.
			var bookletPagesCount = pagesCount <= 1 ? pagesCount : (int)Math.Ceiling(pagesCount/4d) * 2;

			var pageNumbers = new (int, int)[bookletPagesCount];
			for (var i = 0; i < bookletPagesCount; i++)
			{
				// Slots are filled from the back of the booklet inwards, so side i pairs slot
				// 2n-1-i with slot i; slots past the real page count become -1 blanks.
				var pageIndex = bookletPagesCount*2 - i - 1;
				if (pageIndex >= pagesCount)
				{
					pageIndex = -1;
				}

				// Even and odd sides swap the left/right order of the pair, so the low-numbered
				// page lands on the correct half after the sheet is turned.
				var isEven = i%2 == 0;
				pageNumbers[i] = isEven ? (pageIndex, i) : (i, pageIndex);
			}
			return pageNumbers;
		}

		/// <summary>
		/// A transform matrix and resulting page content.
		/// </summary>
		/// <typeparam name="TContent">A page content's type.</typeparam>
		public readonly struct PageItem<TContent>
		{
			/// <summary>
			/// A page's content.
			/// </summary>
			public readonly TContent Content;

			/// <summary>
			/// Transform factors.
			/// </summary>
			public readonly Matrix3x2 Transform;

			internal PageItem(TContent content, Matrix3x2 transform)
			{
				Content = content;
				Transform = transform;
			}
		}

		/// <summary>
		/// Represents a page which can contain a set of pages.
		/// </summary>
		/// <typeparam name="TContent">A page's content's type.</typeparam>
		public readonly struct Page<TContent>
		{
			private readonly float _width;
			private readonly float _height;
			public readonly PageItem<TContent>[] Content;

			internal Page(PageItem<TContent>[] content, float pageWidth = 0, float pageHeight = 0)
			{
				Content = content;
				_width = pageWidth;
				_height = pageHeight;
			}

			public float Width => _width;

			public float Height => _height;
		}

		/// <summary>
		/// Provides page grouping for the <see cref="PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage"/>, <see cref="PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage"/>,
		/// <see cref="PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage"/> and <see cref="PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage"/> layouts.
		/// </summary>
		private class MultiPageLayout : PageLayout
		{
			/// <summary>
			/// A number of logical pages per physical page.
			/// </summary>
			private readonly int _pagesPerSheet = 1;

			public MultiPageLayout(PageLayoutOptions settings) : base(settings)
			{
				_pagesPerSheet = Settings.PrintLayoutMode switch
				{
					PrintLayoutMode.TwoLogicalPagesOnSinglePhysicalPage => 2,
					PrintLayoutMode.FourLogicalPagesOnSinglePhysicalPage => 4,
					PrintLayoutMode.EightLogicalPagesOnSinglePhysicalPage => 8,
					_ => 1
				};
			}

			public override IEnumerable<Page<TPage>> CombinePages<TPage>(IEnumerable<TPage> pages, Func<TPage, SizeF> pageSizeFn)
			{
				var pageNumber = 0;
				var pagesPerSheet = _pagesPerSheet;
				var indexOnSheet = 0;
				var items = new List<PageItem<TPage>>(pagesPerSheet);

				using (var pageEnumerator = pages.GetEnumerator())
				{
					while (pageEnumerator.MoveNext())
					{
						var page = pageEnumerator.Current;

						// Number of pages is starting from a 1st page.
						pageNumber++;

						// Exclude pages which are not in range.
						if ((Settings.EndPage > 0 && pageNumber > Settings.EndPage) || (Settings.StartPage > 1 && pageNumber < Settings.StartPage))
						{
							continue;
						}

						// Calculate an index of the page on a physical page.
						indexOnSheet++;
						var pageSize = pageSizeFn(page);
						var transform = CalculateScaleMatrix(pageSize, indexOnSheet - 1);

						items.Add(new PageItem<TPage>(page, transform));

						// The sheet is closed on indexOnSheet, so sheets are grouped relative to
						// StartPage and every sheet but the last is full.
						if (indexOnSheet%pagesPerSheet != 0)
						{
							continue;
						}

						yield return new Page<TPage>(content: items.ToArray(), pageWidth: Settings.PageWidth, pageHeight: Settings.PageHeight);

						// The item list is reused for every sheet; ToArray above copies it before
						// it is cleared.
						indexOnSheet = 0;
						items.Clear();
					}
				}

				// If there are some left pages: return rest of pages. Used when there are some not filled slots on page.
				if (items.Any())
				{
					yield return new Page<TPage>(content: items.ToArray(), pageWidth: Settings.PageWidth, pageHeight: Settings.PageHeight);
				}
			}
		}

		/// <summary>
		/// Provides page grouping for the <see cref="PrintLayoutMode.BookletMode"/> layout.
		/// </summary>
		private class BookletLayout : PageLayout
		{
			public BookletLayout(PageLayoutOptions settings) : base(settings)
			{
			}

			public override IEnumerable<Page<TPage>> CombinePages<TPage>(IEnumerable<TPage> pages, Func<TPage, SizeF> pageSizeFn)
			{
				// The list is written to below, so read-only lists and other sequences are copied
				// first.
				var pagesAsList = pages is IList<TPage> list && !list.IsReadOnly ? list : pages.ToList();
				var numArr = GetBookletSheetPairs(pagesAsList.Count);

				// Every item has a pair of page indexes, so outer cycle handles such pairs.
				for (var i = 0; i < numArr.Length; i++)
				{
					var (i1, i2) = numArr[i];

					var pi = new List<PageItem<TPage>>(2);
					if (IncludePageInRendering(Settings, i1))
					{
						var currPage = pagesAsList[i1];
						var pageSize = pageSizeFn(currPage);
						pi.Add(new PageItem<TPage>(content: currPage, transform: CalculateScaleMatrix(pageSize, 0)));
						// Each slot is cleared once it is placed, releasing the reference held by
						// this list.
						pagesAsList[i1] = default;
					}

					if (IncludePageInRendering(Settings, i2))
					{
						var currPage = pagesAsList[i2];
						var pageSize = pageSizeFn(currPage);
						pi.Add(new PageItem<TPage>(content: currPage, transform: CalculateScaleMatrix(pageSize, 1)));
						pagesAsList[i2] = default;
					}

					// Sheets whose two slots are both blanks or out of range are skipped, so the
					// yielded count can be lower than the number of pairs.
					if (pi.Count > 0)
					{
						yield return new Page<TPage>(content: pi.ToArray(), pageWidth: Settings.PageWidth, pageHeight: Settings.PageHeight);
					}
				}
			}

			/// <summary>
			/// Checks whether a page with the given index exists and is in the page range.
			/// </summary>
			private static bool IncludePageInRendering(PageLayoutOptions settings, int pageIndex)
			{
				if (pageIndex < 0)
				{
					return false;
				}
				// pageIndex is zero-based while StartPage and EndPage are one-based, so StartPage
				// 3 excludes indexes 0 and 1 and EndPage 5 keeps indexes up to 4.
				if (settings.StartPage > 1 && pageIndex < settings.StartPage - 1)
				{
					return false;
				}
				return settings.EndPage <= 0 || pageIndex < settings.EndPage;
			}
		}

		/// <summary>
		/// Provides grouping for the <see cref="PrintLayoutMode.PerOriginalPage"/> page layout.
		/// </summary>
		private class SinglePageLayout : PageLayout
		{
			public SinglePageLayout(PageLayoutOptions settings) : base(settings)
			{
			}

			public override IEnumerable<Page<TPage>> CombinePages<TPage>(IEnumerable<TPage> pages, Func<TPage, SizeF> pageSizeFn)
			{
				var pageNumber = 0;
				foreach (var page in pages)
				{
					pageNumber++;

					// Exclude pages which are not in range.
					if ((Settings.EndPage > 0 && pageNumber > Settings.EndPage) || (Settings.StartPage > 1 && pageNumber < Settings.StartPage))
					{
						continue;
					}

					var pageSize = pageSizeFn(page);
					var transform = CalculateScaleMatrix(pageSize);

					yield return new Page<TPage>
						(content: new[] { new PageItem<TPage>(content: page, transform: transform)},
							pageWidth: Settings.PageWidth > 0 ? Settings.PageWidth : pageSize.Width,
							pageHeight: Settings.PageHeight > 0 ? Settings.PageHeight : pageSize.Height
						);
				}
			}

			private Matrix3x2 CalculateScaleMatrix(SizeF pageSize)
			{
				if (pageSize.Width == 0 || pageSize.Height == 0 || Settings.Sizing == PageSizing.ActualSize)
				{
					return Matrix3x2.Identity;
				}

				var width = (Settings.PageWidth - Settings.MarginLeft - Settings.MarginRight) / pageSize.Width;
				// Without a sheet height the vertical scale follows the horizontal one, keeping
				// proportions.
				var height = Settings.PageHeight > 0 ? (Settings.PageHeight - Settings.MarginTop - Settings.MarginBottom) / pageSize.Height : width;
				if (Settings.Sizing == PageSizing.FitProportional)
				{
					width = height = Math.Min(width, height);
				}

				// Scale is prepended, so content is scaled first and then shifted by the left and
				// top margins.
				return MatrixEx.Scale(Matrix3x2.CreateTranslation(Settings.MarginLeft, Settings.MarginTop), width, height, MatrixOrderEx.Prepend);
			}
		}
	}
}
