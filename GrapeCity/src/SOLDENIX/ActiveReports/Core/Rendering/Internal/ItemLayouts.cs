/*
 * Turns a single report item into its layout. The public ComposeLayout measures the item and
 * substitutes a placeholder when the item is hidden. Otherwise it asks SelectLayout for the
 * type-specific layout, then wraps it with arranging, keep-together and page-break behaviour.
 * SelectLayout dispatches on the item's interfaces, and for containers it goes through
 * CanvasLayouts, which calls ComposeLayout for each child, so the two recurse down the item tree.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
	using GrapeCity.ActiveReports.Layout;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

	internal static class ItemLayouts
	{
		/// <summary>
		///     Compose content layout.
		/// </summary>
		/// <param name="context">The parent context.</param>
		/// <param name="reportItem">The objects to compose.</param>
		/// <param name="availableWidth">The <see cref="int"/>, If not null then width of available area otherwise it available area has no width limit.</param>
		/// <param name="availableHeight">The <see cref="int"/>, If not null then height of available area otherwise it available area has no height limit.</param>
		/// <param name="size">The size of object.</param>
		/// <returns>
		///     Content from wrapped reportItem.
		/// </returns>
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> ComposeLayout(this LayoutContext2 context, IReportItem reportItem, int? availableWidth, int? availableHeight, Size<int> size = default)
		{
			var measuredSize = reportItem.MeasureItem(availableWidth, availableHeight, true);
			bool hasToggle = false;
			if (reportItem is IToggleReceiver trec)
			{
				hasToggle = !string.IsNullOrEmpty(trec.ToggleItem);
			}

			var isDelayedHidden = reportItem.IsDelayedHidded();
			// Hidden items that are not delayed-hidden, and hidden items with a toggle, get a
			// placeholder. A hidden item with no toggle that is not dynamically hidden keeps its
			// measured size, so a hidden 100x40 box still reserves 100x40, while a toggled or
			// dynamically hidden one reserves 100x0.
			if (reportItem.Hidden && (!isDelayedHidden || hasToggle))
			{
				if (hasToggle == false && !reportItem.IsDynamicallyHidden)
				{
					return LayoutExtensions3.Divisible(measuredSize.Width, measuredSize.Height, (_, __) => new PlaceholderItem(reportItem));
				}

				return
					LayoutExtensions3.Divisible(
						measuredSize.Width,
						0,
						(width, height) => new PlaceholderItem(reportItem));
			}

			var reportItemLayout = context.SelectLayout(reportItem, measuredSize);

			return ComposeLayout(context, reportItem, reportItemLayout, size);
		}

		private static ILayoutGroup<ILayoutGroup<ILayoutItem>> ComposeLayout(LayoutContext2 context, IReportItem reportItem, ILayoutGroup<ILayoutGroup<ILayoutItem>> layout, Size<int> size)
		{
			// The wrappers nest in this order, so the page break wraps keep-together, which wraps
			// the arranged layout.
			if (!context.InsideCell && reportItem.RequireArranging(context))
			{
				layout = LayoutExtensions3.Arrange(layout, context.IsFpl);
			}

			if (reportItem.KeepTogether && context.PageSection == LayoutPageSectionType.SectionBody && !context.GalleyMode)
			{
				// The caller's size is subtracted from the section size to get the room left for
				// keeping the item together, and the default zero size leaves the whole section.
				// For example, a 1000x800 section and a size of 0x200 leave 1000x600. With no
				// section size the calculation starts from Size.Empty.
				var availableSize = context.SectionSize ?? Size<int>.Empty;
				availableSize.Height -= size.Height;
				availableSize.Width -= size.Width;

				layout =
					LayoutExtensions3.KeepTogether(layout, availableSize);
			}

			var pb = reportItem.GetPageBreak();
			var np = reportItem.GetNewPage();

			if (pb != BreakLocation.None)
			{
				layout = LayoutExtensions3.PageBreak(layout, pb, np);
			}

			return layout;
		}

		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> SelectLayout(this LayoutContext2 context, IReportItem reportItem, Size<int> size)
		{
			// The checks run in this order and the first matching interface wins, so an item that
			// implements several of them gets the earliest layout. The specific containers are
			// tried before the generic IReportItemContainer fallback.
			if (reportItem is ITextItem tbItem)
			{
				var lObj = (tbItem as IReportItedalteVik)?.Program as TextBoxProgram;
				var staticInstance = lObj?.StaticInstance;

				// A layout already stored on the text box program is reused as is.
				if (lObj != null && lObj.LayoutProgram != null)
				{
					return (ILayoutGroup<ILayoutGroup<ILayoutItem>>)lObj.LayoutProgram;
				}
				var layout = LayoutExtensions3.TextBox(context, tbItem, size.Width, size.Height);
				// When the program has a static instance, the memoized layout is stored on it, so
				// later calls return that layout without rebuilding it.
				if (staticInstance != null && lObj.LayoutProgram == null)
				{
					lObj.LayoutProgram = layout = LayoutCombinators.Memoize(layout);
				}
				return layout;
			}

			// A data region with no rows and a message is laid out as its no-rows text box, with
			// the size passed as the available limits.
			if (reportItem is IDataRegion { NoRows: true } dr &&
				!string.IsNullOrEmpty(dr.NoRowsMessage))
			{
				return context.ComposeLayout(dr.NoRowsTextBox, size.Width, size.Height);
			}

			if (reportItem is IStaticItem)
			{
				return reportItem.StaticItemLayout(size, context.SectionSize);
			}
			if (reportItem is ITocList toc)
			{
				// TOC lists and lists are laid out inside a data-region context.
				return context.EnterDataRegionContext().TocListLayout(toc);
			}

			if (reportItem is IList list)
			{
				return context.EnterDataRegionContext().ListLayout(list, size);
			}

			if (reportItem is ITable table)
			{
				return TableLayoutExtensions.TableLayout(context, table);
			}

			if (reportItem is IMatrix matrix)
			{
				return MatrixLayoutExtensions.MatrixLayout(context, matrix);
			}

			if (reportItem is ITablix tablix)
			{
				return TablixLayoutExtensions.TablixLayout(context, tablix);
			}

			if (reportItem is IBandedList bandedList)
			{
				return BandedListLayoutExtensions.BandedListLayout(context, bandedList);
			}

			if (reportItem is ISubreport subreport)
			{
				return context.SubreportLayout(subreport, size.Width, size.Height);
			}

			if (reportItem is IFixedPage fp)
			{
				return FixedPageLayouts.FixedPageLayout(context, fp);
			}

			if (reportItem is ICustomReportItem ci)
			{
				return ReportItemLayoutExtensions.CustomReportItemLayout(ci, context.TextMetricsProvider, size, context.SectionSize, context.IsFpl);
			}

			if (reportItem is IRectangle r)
			{
				// Non-scrollable rectangles, and scrollable ones whose overflow grows, act as
				// flexible canvases. Other scrollable rectangles keep a fixed size and never
				// shrink, grow or consume white space.
				return r is IScrollableRectangle { Overflow: Overflow.Grow } or not IScrollableRectangle ?
					CanvasLayouts.Canvas((IReportItemContainer)r, context, size.Width, size.Height, true, true, r.ConsumeWhiteSpace) :
					CanvasLayouts.Canvas((IReportItemContainer)r, context, size.Width, size.Height, false, false, false);
			}

			if (reportItem is IContentPlaceHolder cph)
			{
				return CanvasLayouts.Canvas((IReportItemContainer)cph, context, size.Width, size.Height, true, true, cph.ConsumeWhiteSpace);
			}

			if (reportItem is IListContent li)
			{
				return CanvasLayouts.Canvas((IReportItemContainer)li, context, size.Width, size.Height, true, true, li.ConsumeWhiteSpace);
			}

			if (reportItem is ReportPartItemWrapper pi)
			{
				return pi.PartItemLayout(context, size);
			}

			if (reportItem is IReportItemContainer ric)
			{
				return CanvasLayouts.Canvas(ric, context, size.Width, size.Height, true, true, false);
			}

			if (reportItem is IShape)
			{
				return reportItem.StaticItemLayout(size, context.SectionSize);
			}

			// Any item not matched above gets a fixed layout of the given size.
			return LayoutExtensions3.Fixed(reportItem, size.Width, size.Height);
		}
	}
}
