/*
 * Builds layouts for report bodies, page sections and subreports. BodyLayout places body items on
 * a canvas and splits it into columns when the body has several. PageSectionLayout produces a
 * fixed-height canvas for a section. SubreportLayout reuses BodyLayout for each subreport section
 * and stacks the sections with page breaks between them, with a private bookmark service resolving
 * page numbers through the parent report.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Linq;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
	using GrapeCity.ActiveReports.Layout;
	using GrapeCity.ActiveReports.Rendering.Components;
	using GrapeCity.ActiveReports.Rendering.Layout;
	using GrapeCity.ActiveReports.Rendering.Properties;

	internal static class ReportLayouts
	{
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> BodyLayout(this LayoutContext2 context, IBody body, object sender, Size<int> size, Size<int>? availableSize, bool canCouple, bool? isFixedPage = default)
		{
			// Columns are used only when an available size is given; without one, a multi-column
			// body falls through to a single canvas.
			if (body.Columns > 1 && availableSize.HasValue)
			{
				var columns = body.Columns;
				var columnSpacing = body.ColumnSpacing.ToLayoutUnits();
				// The column width comes from the column count, the spacing and the available
				// width. The canvas is built in a context sized to one column, and ColumnLayout
				// then spreads it across the columns.
				var columnsize = ColumnLayout.CalculateColumnSize(columns, columnSpacing, availableSize.Value.Width);

				var colContext = context.EnterColumnContext(columnsize).EnterBodyContext(isFixedPage);

				return ColumnLayout.Cols(
					CanvasLayouts.Canvas(
						body.ReportItems,
						colContext,
						sender,
						size.Width,
						size.Height),
					columns,
					columnSpacing,
					columnsize,
					sender);
			}

			var bodyContext = context.EnterBodyContext(isFixedPage);
			// Auto-size also turns on when the first body item is a FixedPage, and canCouple sets
			// white space consumption in both directions.
			var layout = CanvasLayouts.Canvas(
				body.ReportItems,
				bodyContext,
				new(sender)
				{
					AutoSize = (bodyContext.AutoHeight || bodyContext.GalleyMode) | body.ReportItems.FirstOrDefault() is FixedPage,
					CanGrow = true,
					CanShrink = true,
					Width = size.Width,
					Height = size.Height,
					ConsumeWhiteSpace = canCouple
				});
			return layout;
		}
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> PageSectionLayout(this LayoutContext2 context, IPageSection section, int width, bool couple = false)
		{
			// The section height is fixed: the canvas may shrink but never grow, and it consumes
			// horizontal white space only when couple is set.
			var height = section.Height.ToLayoutUnits();
			var canvas = CanvasLayouts.Canvas(
				section.ReportItems,
				context,
				new(section)
				{
					Width = width,
					Height = height,
					CanGrow = false,
					CanShrink = true,
					ConsumeWhiteSpaceH = couple,
					ConsumeWhiteSpaceV = false,
					AutoSize = context.AutoHeight || context.GalleyMode
				});
			return LayoutExtensions3.Arrange(
				new ILayoutGroup<ILayoutGroup<ILayoutItem>>(widthSize =>
				{
					// A successful result is reported as complete, using the smaller of the passed
					// value and the section height. For example, 500 against a section height of
					// 300 gives 300, while failures pass through unchanged.
					var res = canvas(widthSize);
					return !res.IsFailed
						? SectionResults.Complete(Math.Min(widthSize, height), res.Body, EndSection.None)
						: res;
				}),
				context.IsFpl);
		}
		public static ILayoutGroup<ILayoutGroup<ILayoutItem>> SubreportLayout(this LayoutContext2 context, ISubreport subreport, int width, int height)
		{
			// An error text box replaces the subreport when processing failed. Otherwise, a
			// non-empty no-rows message replaces it when there are no rows.
			if (subreport.ProcessedWithError)
			{
				return context.ComposeLayout(
					subreport.ErrorTextBox,
					width,
					height);
			}

			if (!string.IsNullOrEmpty(subreport.NoRowsTextBox?.ContentValue) && subreport.NoRows)
			{
				return context.ComposeLayout(
					subreport.NoRowsTextBox,
					width,
					height);
			}

			var report = subreport.Report;

			var rService = report.GetService<IServiceContainer>();
			var srcService = context.Report.GetService<IServiceContainer>();
			// When the subreport has its own service container, its bookmark service is replaced
			// so that page numbers resolve through the parent report.
			if (rService != srcService)
			{
				rService.ReplaceService<IBookmarkService>(new ParentBookmarkService(context.Report));
			}

			return LayoutExtensions3.VerticalStack(
					LayoutCombinators.ApplyPageBreak(
						((ReportBase)subreport.Report).ReportSections
						.Select(section =>
						{
							var sectionWidth = section.Width.ToLayoutUnits();
							var sectionHeight = section.Body.Height.ToLayoutUnits();

							//For Fixed Page report we require that the subreport
							//size must be equal or greater than size of the body of the report    
							var bodySize = LayoutContext2.ComputeContainerSize(section.Body);

							if (context.IsFpl)
							{
								if (width < bodySize.Width || height < bodySize.Height)
								{
									throw LayoutException.SubreportTooSmall(subreport.Name, report.Name);
								}
							}

							Size<int> size;
							var isFixedPage = section.IsFixedPage();
							if (isFixedPage &&
								section.Body?.ReportItems?.FirstOrDefault(item => item is IFixedPage) is IFixedPage fp)
							{
								size = FixedPageLayouts.GetSize(context, fp);
							}
							else
							{
								// Each dimension takes the larger of its pair. A section width of
								// 800 and a width of 600 give 800, and a body height of 300 and a
								// height of 500 give 500.
								size = new Size<int>(Math.Max(sectionWidth, width), Math.Max(bodySize.Height, height));
							}

							var availableSize = section.Body.Columns > 1 ? new Size<int>(sectionWidth, sectionHeight) : size;

							if (context.IsFpl && isFixedPage)
							{
								// The content area is the section width and the body height, each
								// minus its margins. If either exceeds the given space, a covering
								// text box with the localized message, or the resource default, is
								// laid out instead.
								var maxWidth = section.Width - (section.Page.LeftMargin + section.Page.RightMargin);
								var maxHeight = section.Body.Height - (section.Page.TopMargin + section.Page.BottomMargin);
								if (maxWidth.ToLayoutUnits() >
									width ||
									maxHeight.ToLayoutUnits() > height)
								{
									var message = string.Format(context.Report.GetService<ILocalizedTextService>()?.GetLocalizedText("FplSubreportInvalidSize") ?? Resources.FplSubreportInvalidSize, maxWidth, maxHeight);
									ITextBox tb = ReportItemExtensions3.CreateCoveringTextBox(subreport as IReportItedalteVik, message);
									return context.ComposeLayout(
										tb,
										width,
										height);
								}
							}

							var body = section.Body;
							var sender = new BodyRegion(body);
							return context.EnterSection(section).BodyLayout(
								body,
								sender,
								availableSize,
								size,
								report.ConsumeContainerWhitespace,
								isFixedPage);
						})
						.ToLazyList(),
						PageBreakLocation.Between,
						EndSection.PageBreak),
				subreport);
		}

		private sealed class ParentBookmarkService : IBookmarkService
		{
			private readonly IReport parent;

			/// <summary>
			/// The parent's bookmark service is looked up on first use and cached once found. If
			/// the parent has none, page numbers resolve to null.
			/// </summary>
			private IBookmarkService ParentService => bookmarkService ??= parent.GetService<IBookmarkService>();
			private IBookmarkService bookmarkService;

			public ParentBookmarkService(IReport parentReport)
			{
				if (parentReport == null)
				{
					throw new ArgumentException(nameof(parentReport));
				}
				parent = parentReport;
			}

			public int? ResolvePageNumber(string value)
			{
				return ParentService?.ResolvePageNumber(value);
			}
		}
	}
}
