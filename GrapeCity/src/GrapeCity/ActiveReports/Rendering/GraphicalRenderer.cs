/*
 * Paints a laid-out report page onto a drawing canvas. RenderPage draws the header, body and
 * footer sections in that order, and each section goes through the single Render entry point.
 * Render chooses a drawing routine from the type of the item that owns the area's content range.
 * Container routines call RenderReportItem for each child area, and that method lets a renderer
 * from the context's factory take over when one is registered. Areas are skipped when hidden or
 * aimed at another target device. Canvases that implement IReportDrawingCanvas get
 * PreRender/PostRender calls around each section and item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using DVChart = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart;
using Style = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering
{
    using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
	/// <summary>
	/// Renders <see cref="IReportItem"/>'s.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GraphicalRenderer : IGraphicsRenderer, IRenderer
	{
		#region Render<IReportItem>
		/// <summary>
		/// Renderer instance.
		/// </summary>
		public static readonly IGraphicsRenderer Instance = new GraphicalRenderer();

		private const int TWIPSPERINCH = 1440;

        /// <summary>
        /// The constructor is private, so the Instance field holds the only object of this class
        /// and every recursive call goes back through it.
        /// </summary>
        private GraphicalRenderer()
		{
        }

        void IGraphicsRenderer.Render(GraphicsRenderContext context, ILayoutArea area)
		{
            if (context == null)
			{
                throw new ArgumentNullException("context");
			}

            if (area == null)
			{
				throw new ArgumentNullException("area");
			}

            // Dispatch below reads ContentRange.Owner, so a null range is rejected here before any
            // drawing starts.
            if (area.ContentRange == null)
            {
                throw new ArgumentOutOfRangeException("area", "ContentRange property of area must not be null.");
            }

            // Collapsible areas whose item is hidden are dropped before the target-device lookup.
            // Other areas are checked for hiding inside RenderContent.
            if (area is ILayoutAreaCollapsible && area.ReportItem != null && SkipRendering(context, area))
            {
                return;
            }

            var target = (TargetDeviceKind)context.TargetDevice[Features.TargetDevice].Descriptor;

			// Wraps the chosen routine with the visibility checks: the area's ReportItem must
			// match the current target device and must not be hidden. Areas without a ReportItem,
			// such as plain sections, are drawn without these checks.
			Action<Action<GraphicsRenderContext, ILayoutArea>> RenderContent = by =>
			{
				if (area.ReportItem != null)
				{
                    if (!GrapeCity.ActiveReports.Layout.LayersUtils.IsVisible(area.ReportItem.TargetDevice, target))
                    {
                        return;
                    }

                    if (SkipRendering(context, area))
                        return;
                }

                by(context, area);
			};
			// The routine is chosen from the content range's owner, while visibility is tested on
			// area.ReportItem. The first matching branch wins, so an item that implements several
			// of these interfaces gets the earliest one; for example, IMatrix is tested before
			// ITable.
			IReportItem reportItem = area.ContentRange.Owner;


            // Grid-like items and charts are wrapped so that the background is drawn first, then
            // the content, then the borders on top.
            if (reportItem is IMatrix)
            {
                RenderContent(RenderBorderAndBackground(RenderMatrix));
            }
            else if (reportItem is ITable || reportItem is ITablix)
            {
                RenderContent(RenderBorderAndBackground(RenderTable));
            }
            else if (reportItem is IChart)
            {
                RenderContent(RenderBorderAndBackground(RenderChart));
            }
            else if (reportItem is DVChart)
            {
                RenderContent(RenderBorderAndBackground(RenderDVChart));
            }
            else if (reportItem is ITextItem)
            {
                RenderContent(RenderText);
            }
            else if (reportItem is ILine)
            {
                RenderContent(RenderLine);
            }
            else if (reportItem is IImage)
            {
                RenderContent(ImageRenderer.RenderImage);
            }
            else if (reportItem is IListContent)
            {
                RenderContent(RenderListContent);
            }
            else if (reportItem is IBand)
            {
                RenderContent(RenderRectangleWithAction);
            }
            else if (area is ILayoutSection || reportItem is IShape || reportItem is IList ||
                     reportItem is IFixedPage || reportItem is ISubreport || reportItem is IBandedList)
            {
                RenderContent(RenderRectangle);
            }
            else if (reportItem is IReportItemContainer)
            {
                RenderContent(RenderAreaContent);
            }
            else
            {
                // renderDefaultIfAbsent is false here. With true, RenderReportItem would fall back
                // to Instance.Render for this same area, land in this branch again and recurse
                // without end.
                RenderReportItem(context, area, renderDefaultIfAbsent: false);
            }
        }

		/// <summary>
		/// An item is skipped only when it is Hidden and either it is not delayed-hidden or the
		/// context does not render dynamically hidden items. For example, Hidden=true, delayed=true
		/// and RenderDynamicallyHidden=true draws the item; Hidden=false never skips.
		/// </summary>
		private static bool SkipRendering(GraphicsRenderContext context, ILayoutArea area)
		
            => area.ReportItem.Hidden && (!area.ReportItem.IsDelayedHidded() || !context.RenderDynamicallyHidden);
		#endregion
        
		#region Render
		private static void RenderTable(GraphicsRenderContext context, ILayoutArea area)
		{
			// When the area is not a grid or has zero rows, its children are drawn as ordinary
			// items with no separate border pass.
			if (area.Children == null)
			{
				return;
			}
			
            var grid = area as IGrid;
			if (grid == null || grid.Rows == 0)
			{
				foreach (var childarea in area.Children)
				{
					RenderReportItem(context, childarea);
				}
				return;
			}

			// First pass: the content of every cell in every row, with empty rows skipped.
			foreach (var tableRow in area.Children)
			{
				if (tableRow == null || tableRow.Children == null)
				{
					continue;
				}

				foreach (var cell in tableRow.Children)
				{
					if (cell.ReportItem != null)
					{
						RenderReportItem(context, cell);
					}
				}
			}

			foreach (var tableRow in area.Children)
			{
				if (tableRow == null || tableRow.Children == null)
				{
					continue;
				}

				foreach (var cell in tableRow.Children)
				{
					if (cell?.ReportItem != null)
					{	
						// Borders are drawn only after every row's cells are painted, so a
						// neighbouring cell's background cannot cover a frame. Every cell of each
						// row gets this frame. Its borders are left out when that cell's item is
						// hidden.
						RenderHelpers2.RenderFrame(context, cell, false, !cell.ReportItem.Hidden);
					}
				}
			}
		}

		/// <summary>
		/// Children are either grid cells, whose Content area is drawn, or other areas, which are
		/// drawn directly. Cell frames are drawn in a second loop, after all content, so that later
		/// cells cannot paint over earlier borders.
		/// </summary>
		private static void RenderMatrix(GraphicsRenderContext context, ILayoutArea area)
		{
			var childAreas = area.Children;
			if (childAreas == null)
			{
				return;
			}
			foreach (var childarea in childAreas)
			{
				if (childarea is IGridCell cell)
				{
					if (cell.Content != null && cell.Content.ReportItem != null)
					{
						RenderReportItem(context, cell.Content);
					}
				}
				else
				{
					RenderReportItem(context, childarea);
				}
			}
			// Second pass: only grid cells with content get a frame. Borders are left off when
			// that content's item is hidden.
			foreach (var childarea in childAreas)
			{
				if (childarea is IGridCell gridCell && gridCell.Content != null && gridCell.Content.ReportItem != null)
				{
					RenderHelpers2.RenderFrame(context, gridCell.Content, false, !gridCell.Content.ReportItem.Hidden);
				}
			}
		}

		/// <summary>
		/// The action region is registered before the children are drawn. Unlike RenderRectangle,
		/// no frame is drawn here.
		/// </summary>
		private static void RenderListContent(GraphicsRenderContext context, ILayoutArea area)
		{
			RenderItemAction(context, area);
			RenderAreaContent(context, area);
		}

		/// <summary>
		/// Registers the owner's action for the whole area rectangle on the given page. Canvases
		/// that are not IReportDrawingCanvas get nothing.
		/// </summary>
		private static void RenderItemAction(GraphicsRenderContext context, ILayoutArea area)
		{
			var action = area.ContentRange.Owner.Action;
			if (action != null)
			{
				(context.Canvas as IReportDrawingCanvas)?.RenderAction(action, new RectangleF(area.Left, area.Top, area.Width, area.Height), area.Page.PageNumber);
			}
		}

		private static void RenderRectangleWithAction(GraphicsRenderContext context, ILayoutArea area)
		{
			RenderItemAction(context, area);
			RenderRectangle(context, area);
		}

		/// <summary>
		/// Background first. The path returned by RenderFrame also clips the children, so they
		/// cannot draw outside the frame.
		/// </summary>
		internal static void RenderRectangle(GraphicsRenderContext context, ILayoutArea area)
		{
			var canvas = context.Canvas;

			var pathEx = RenderHelpers2.RenderFrame(context, area, context.DoBackground, false);
			// A clip is pushed only when there is both a frame path and at least one child. The
			// same flag guards PopState, which keeps the push and pop paired.
			var useClip = pathEx != null && area.Children != null && area.Children.Count > 0;
			if (useClip)
			{
				canvas.PushState();
				canvas.IntersectClip(pathEx);
			}

			RenderAreaContent(context, area);

			if (useClip)
			{
				canvas.PopState();
			}

			// Borders are drawn last, over the children. They are left out when the parent is a
			// CellCollection2 or the context turns borders off.
			RenderHelpers2.RenderFrame(context, area, false, !(area.Parent is CellCollection2) && context.DoBorders);
		}

		private static void RenderAreaContent(GraphicsRenderContext context, ILayoutArea area)
		{
			if (context == null || area == null)
			{
				return;
			}
			// With DoContent off, nothing is drawn, so callers can paint only the frames.
			if (!context.DoContent)
			{
				return;
			}
			if (area.Children != null)
			{
				// Children are drawn in SortedChildren order, so later children paint over earlier
				// ones.
				foreach (var childarea in area.SortedChildren())
				{
					RenderReportItem(context, childarea);
				}
			}
		}

		/// <summary>
		/// Returns a wrapper that draws the background, then the content, then the borders. Each
		/// step uses the context's DoBackground and DoBorders flags, and the same CellCollection2
		/// rule as RenderRectangle.
		/// </summary>
		private static Action<GraphicsRenderContext, ILayoutArea> RenderBorderAndBackground(Action<GraphicsRenderContext, ILayoutArea> renderContent)
		{
			return (by, area) =>
			{
				RenderHelpers2.RenderFrame(by, area, by.DoBackground, false);
				renderContent(by, area);
				RenderHelpers2.RenderFrame(by, area, false, !(area.Parent is CellCollection2) && by.DoBorders);
			};
		}
		#endregion

		#region Render LayoutSection, LayoutArea

		/// <summary>
		/// Renders report page to specified canvas.
		/// </summary>
		/// <param name="context">GraphicsRenderContext.</param>
		/// <param name="page">Layout Page.</param>
		public static void RenderPage(GraphicsRenderContext context, ILayoutPage page)
		{
			// Sections are drawn in order, so the body paints over the header and the footer over
			// both.
			RenderSection(page.Header, context);
			RenderSection(page.BodyArea, context);
			RenderSection(page.Footer, context);

			// The evaluation message is drawn after all sections so that it lies on top of the
			// page content.
			if (context.EvalMessage != null)
			{
				RenderEval(page, context.Canvas, context.EvalMessage);
			}
		}

		private static void RenderEval(ILayoutPage page, IDrawingCanvas canvas, EvalMessageInfo info)
		{
			// Nothing is drawn unless the body is a layout section with a report and the message
			// text is non-empty.
			var bodyArea = page.BodyArea as ILayoutSection;
			if (bodyArea?.Report == null || string.IsNullOrEmpty(info.Text))
			{
				return;
			}

			using (BrushEx brushEx = canvas.CreateSolidBrush(Color.Red))
			{
				var format = StringFormatEx.GetGenericTypographic;
				format.WrapMode = WrapMode.WordWrap;

				// Arial at size 9 is used when the message has no font.
				var font = info.Font ?? new FontInfo("Arial", 9);

				(canvas as IReportDrawingCanvas)?.PreRender(page.BodyArea);
				canvas.DrawString(info.Text, font, brushEx, page.CalculateEvaluationBounds(info.Position, excludeMargins: false), format);
				// The message is bracketed by PreRender/PostRender of the body area only when the
				// canvas supports them.
				if (!(canvas is IReportDrawingCanvas report)) return;
				report.PostRender(page.BodyArea);
			}
		}

		private static void RenderSection(ILayoutArea area, GraphicsRenderContext context)
		{
			if (area == null)
			{
				return;
			}
			// Only ILayoutSection areas that have a Report are drawn; anything else is silently
			// ignored.
			if (!(area is ILayoutSection part))
			{
				return;
			}

			if (part.Report == null)
			{
				return;
			}

			// Here the PreRender result is not checked, so a section is always drawn.
			// RenderReportItem, by contrast, skips an item when PreRender returns false.
			if (context.Canvas is IReportDrawingCanvas report)
			{
				report.PreRender(area);
				Instance.Render(context, area);
				report.PostRender(area);
			}
			else
			{
				Instance.Render(context, area);
			}
		}
		#endregion
		#region RenderReportItem
		// they remain here because needs  GraphicalRenderer.Instance
		private static void RenderReportItem(GraphicsRenderContext context, ILayoutArea area, bool renderDefaultIfAbsent = true)
		{
			// A null area throws, but an area without a ReportItem simply draws nothing.
			if (area == null)
			{
				throw new ArgumentNullException("area");
			}

			if (area.ReportItem == null)
			{
				return;
			}

            var target = (TargetDeviceKind) context.TargetDevice[Features.TargetDevice].Descriptor;
            if (!GrapeCity.ActiveReports.Layout.LayersUtils.IsVisible(area.ReportItem.TargetDevice, target))
            {
                return;
            }

			if (SkipRendering(context, area))
				return;
			
			// Lookup order: a graphics renderer registered for the item, then an image renderer,
			// then this class, but only when defaults are allowed.
			IRenderer renderer =
				(IRenderer)context.RenderersFactory.GetRenderer<IGraphicsRenderer>(area.ReportItem) ??
				(IRenderer)context.RenderersFactory.GetRenderer<IImageRenderer>(area.ReportItem)
				?? (renderDefaultIfAbsent ? Instance : null);

			if (renderer == null)
			{
				return;
			}

			var canvas = context.Canvas as IReportDrawingCanvas;
			// A PreRender result of false skips the item entirely, including PostRender.
			if (canvas != null && !canvas.PreRender(area))
			{
				return;
			}
			if (renderer is IGraphicsRenderer graphicalRenderer)
			{
				graphicalRenderer.Render(context, area);
			}
			else if (renderer is IImageRenderer imageRenderer)
			{
				// The image renderer is called with no size hint. A result without a stream draws
				// nothing.
				var imageInfo = imageRenderer.Render(area, null, SizeF.Empty);
				if (imageInfo != null && imageInfo.Stream != null)
				{
					ImageEx img = context.Canvas.CreateImage(imageInfo);
                    
					var style = area.GetStyle();
                    if (style == null)
                    {
                        return;
                    }

					// The image fills the area inside the padding. Example: area (0,0,1440,720)
					// with 60 twips of padding on each side draws at (60,60) with size 1320×600.
					context.Canvas.DrawImage(img, area.Left + style.PaddingLeft.ToTwips(),
                        area.Top + style.PaddingTop.ToTwips(), area.Width - (style.PaddingLeft.ToTwips()
                            + style.PaddingRight.ToTwips()), area.Height - (style.PaddingBottom.ToTwips()
                                                                                 + style.PaddingTop.ToTwips()), 100f);
				}
			}
			if (canvas != null)
			{
				canvas.PostRender(area);
			}
		}
		#endregion
        
		#region RenderText
		private static void RenderText(GraphicsRenderContext context, ILayoutArea area)
		{
			var canvas = context.Canvas;

			// Unlike RenderRectangle, the background and borders are drawn in one call, before the
			// text, so the text lies on top of both.
			RenderHelpers2.RenderFrame(context, area,context.DoBackground, !(area.Parent is CellCollection2) && context.DoBorders);
			
			if (!context.DoContent)
			{
				return;
			}
			
			float leftOffset = 0;
			float rightOffset = 0;
			float topOffset = 0;
			float bottomOffset = 0;
			bool doesContentContainToggleImage = false;
			bool doesContentContainSortingImage = false;
			// canGrow starts as true and stays true for check boxes. Otherwise it is true only for
			// an ITextBox with CanGrow.
			bool canGrow = true;

			var isBasicTextItem = area.ReportItem is ITextBox;
			var isCheckBox = area.ReportItem is ICheckBox;
			// Check boxes take their text insets from the helper, so toggle and sorting images are
			// never added to them.
			if (isCheckBox) // CheckBox element contains checked/unchecked image, we have to set offset for text
			{
				RenderHelpers2.GetCheckBoxPadding(area, out leftOffset, out rightOffset, out topOffset, out bottomOffset);
			}
			else
			{
				doesContentContainToggleImage = RenderHelpers2.IsToggleInteractive(context, area);
				if (doesContentContainToggleImage)
				{
					leftOffset += RenderHelpers2.ToggleImageWidth + RenderHelpers2.ToggleImageLeftOffset;
				}

				doesContentContainSortingImage = RenderHelpers2.IsSortingInteractive(context, area);
				canGrow = isBasicTextItem && (area.ReportItem as ITextBox).CanGrow;
				// The sorting image pushes the text down only when the text box can grow.
				// Otherwise no top offset is added for it.
				if (doesContentContainSortingImage && canGrow)
				{
					topOffset += RenderHelpers2.SortingImageWidth + RenderHelpers2.SortingImageTextSpacing;
				}
			}
			
			// The four offsets shrink the text rectangle so that the text does not overlap the
			// images drawn after it.
			RenderHelpers2.DrawTextArea(
				canvas,
				context.MetricsProvider,
				context.BookmarkService,
				area,
				leftOffset, rightOffset, topOffset, bottomOffset);
            
			// Images are drawn after the text, so they appear over it.
			if (isCheckBox)
			{
				AddCheckBoxImage(context, area);
			}

			if (doesContentContainToggleImage | doesContentContainSortingImage)
			{
				AddActionImage(context, area, canGrow, doesContentContainToggleImage, doesContentContainSortingImage);
			}
		}
		#endregion

		#region RenderLine
		/// <summary>
		/// A line is drawn corner to corner across its area, using the owner's default border
		/// style, width and color.
		/// </summary>
		private static void RenderLine(GraphicsRenderContext context, ILayoutArea area)
		{
			IDrawingCanvas canvas = context.Canvas;

			var style = area.ContentRange.Owner.Style;
			string fillStyle = style.DefaultBorderStyle;

			// When the border style does not map to a dash style, the line is not drawn at all.
			PenStyleEx? dashStyle = RenderHelpers2.DashStyleFromString(fillStyle);
			if (!dashStyle.HasValue)
			{
				return;
			}

			PointF start, end;
			// When the item's width and height have opposite signs, the line runs from top-right
			// to bottom-left. Example: width 1440 and height −720 give signs 1 and −1, and 1 ==
			// −(−1), so the start is the top-right corner.
			if (Math.Sign(area.ReportItem.Width.ToTwips()) == -Math.Sign(area.ReportItem.Height.ToTwips()))
			{
				start = new PointF(area.Left + area.Width, area.Top);
				end = new PointF(area.Left, area.Top + area.Height);
			}
			else
			{
				start = new PointF(area.Left, area.Top);
				end = new PointF(area.Left + area.Width, area.Top + area.Height);
			}

			float width = style.DefaultBorderWidth.ToTwips();
			Color color = style.DefaultBorderColor.ToColor();

			// "Double" is compared case-insensitively and gets its own drawing call. Every other
			// style is drawn with a centered pen and flat caps.
			if (string.Equals("Double", fillStyle, StringComparison.InvariantCultureIgnoreCase))
			{
				canvas.DrawDoubleLine(width, color, start, end);
			}
			else
			{
				RenderHelpers2.DrawLine(canvas, width, color, dashStyle.Value, start, end, PenAlignment.Center, LineCap.Flat, LineCap.Flat);
			}
		}
		#endregion

		#region RenderChart
		private static void RenderChart(GraphicsRenderContext context, ILayoutArea area)
		{
			var chart = area.ContentRange.Owner as IChart;

			RectangleF rect = new RectangleF(area.Left, area.Top, area.Width, area.Height);

			// The clip is set to the visible area before the rectangle is changed, so a chart
			// split across pages shows only its own slice.
			context.Canvas.PushState();
			context.Canvas.IntersectClip(rect);

			if (area.Parent != null)
			{
				var staticrange = area.ContentRange as IStaticContentRange;
				if (staticrange != null)
				{
					// The rectangle moves back by the amount already shown and takes the item's
					// full size. Example: Top 5000, StartVertRange 3000 and ItemHeight 8000 draw
					// the chart from 2000 to 10000, clipped to this area.
					rect = new RectangleF(area.Left - staticrange.StartHorzRange,
						area.Top - staticrange.StartVertRange, (float)staticrange.ItemWidth, (float)staticrange.ItemHeight);
				}
			}

			var chartWrapper = new ChartProviderFactory(chart, new ChartModelAdapter(chart), context.Canvas);
			ChartInteractivity.RenderChart(chartWrapper.CoreChart, context.MetricsProvider, context.Canvas, area, rect);

			// Restores the clip pushed at the start, so later items are not clipped to the chart.
			context.Canvas.PopState();
		}

        private static void RenderDVChart(GraphicsRenderContext context, ILayoutArea area)
        {
			// An owner that is not this chart type draws nothing, and no canvas state is pushed in
			// that case.
			DVChart chart = area?.ContentRange?.Owner as DVChart;
            if (chart is null)
            {
                return;
            }

            // Text layout follows the language set in the item's style.
            var renderContext = new TextLayoutService(area.ReportItem.Style.Language);
            RectangleF areaRect = new RectangleF(area.Left, area.Top, area.Width, area.Height);

            context.Canvas.PushState();
            context.Canvas.IntersectClip(areaRect);

            if (area.Parent != null)
            {
                if (area.ContentRange is IStaticContentRange staticRange)
                {
                    areaRect = new RectangleF(area.Left - staticRange.StartHorzRange,
                        area.Top - staticRange.StartVertRange, (float)staticRange.ItemWidth, (float)staticRange.ItemHeight);
                }
            }

            // The same full-item rectangle and clip method as RenderChart is used here, so a chart
            // split across pages stays at its full size.
            Components.DV.ChartRenderer.Render(chart, context.MetricsProvider, context.Canvas, area, areaRect, renderContext);

            context.Canvas.PopState();
        }
        #endregion

        #region Aux
        /// <summary>
        /// The SVG images are parsed once into static fields and shared by every draw call.
        /// </summary>
        private static readonly SvgDrawing TogglePlusImg =
			SvgDrawing.FromString(@"<svg><path d=""M 0 0 h 120 v 120 h -120 z"" stroke=""DarkCyan"" stroke-width=""10"" fill=""White""/><path d=""M 20 60 h 80 M 60 20 v 80"" stroke=""Black"" stroke-width=""10""/></svg>", 1f);

		private static readonly SvgDrawing ToggleMinusImg =
			SvgDrawing.FromString(@"<svg><path d=""M 0 0 h 120 v 120 h -120 z"" stroke=""DarkCyan"" stroke-width=""10"" fill=""White""/><path d=""M 20 60 h 80"" stroke=""Black"" stroke-width=""10""/></svg>", 1f);

		private static readonly SvgDrawing NoSortImg =
			SvgDrawing.FromString(@"<svg><path d=""M 100 0 L 180 80 L 20 80 z M 100 200 L 180 120 L 20 120 z"" fill=""Black"" stroke-width=""10""/></svg>", 1f);

		private static readonly SvgDrawing UpSortImg =
			SvgDrawing.FromString(@"<svg><path d=""M 100 30 L 180 110 L 20 110 z"" fill=""Black"" stroke-width=""10""/></svg>", 1f);

		private static readonly SvgDrawing DownSortImg =
			SvgDrawing.FromString(@"<svg><path d=""M 100 110 L 180 30 L 20 30 z"" fill=""Black"" stroke-width=""10""/></svg>", 1f);

		/// <summary>
		/// Only ICheckBox items get a box. Unchecked boxes show only the 180×180 outline.
		/// </summary>
		private static void AddCheckBoxImage(GraphicsRenderContext context, ILayoutArea area)
		{
			var checkBox = area.ReportItem as ICheckBox;
			if (checkBox == null)
				return;

			var style = area.GetStyle();
			RectangleF rect = new RectangleF(area.Left, area.Top, area.Width, area.Height);
			float pl = style.PaddingLeft.ToTwips();
			float pt = style.PaddingTop.ToTwips();
			rect.X += pl;
			rect.Y += pt;
			// The rectangle is shrunk by the padding on all four sides before the size test.
			rect.Width = rect.Width - (pl + style.PaddingRight.ToTwips());
			rect.Height = rect.Height - (pt + style.PaddingBottom.ToTwips());

			// A box that would not fit within the padded area in either direction is left out.
			if (rect.Width < 180f || rect.Height < 180f)
				return;

			PointF location = CalculateCheckLocation(checkBox.CheckAlignment, rect, style);
			// Black is passed as the default color to ToColor.
			Color color = style.Color.ToColor(Color.Black);

            IDrawingCanvas canvas = context.Canvas;
            using (PenEx pen = canvas.CreatePen(color))
            {
                canvas.DrawRectangle(pen, new RectangleF(location.X, location.Y, 180f, 180f));

                if (!checkBox.Checked)
                    return;

                // The pen width is doubled only for the check mark, and only after the outline has
                // been drawn.
                pen.Width *= 2;

                // The mark is two strokes relative to the box corner: from (36,90) down to
                // (60,144), then up to (144,36).
                PointF start = new PointF(location.X + 36f,
                                          location.Y + 180f - 90f);
                PointF checkPoint = new PointF(location.X + 60f,
                                               location.Y + 180f - 36f);
                PointF end = new PointF(location.X + 180f - 36f,
                                        location.Y + 36f);

                canvas.DrawLine(pen, start, checkPoint);
                canvas.DrawLine(pen, checkPoint, end);
            }
        }

		/// <summary>
		/// Column and row are chosen separately. Left and top edges are inset by the border width,
		/// right and bottom edges are moved in by the border width plus the 180 box size, and
		/// centers subtract half the box. Example: Left 100, Width 1000, MiddleCenter gives X = 100
		/// + 500 − 90 = 510, so the box spans 510–690 around 600. Values not listed leave the
		/// coordinate at 0.
		/// </summary>
		private static PointF CalculateCheckLocation(CheckAlignment location, RectangleF rect, IStyle style)
		{
			PointF checkLocation = new PointF();
			switch (location)
			{
				case CheckAlignment.BottomLeft:
				case CheckAlignment.MiddleLeft:
				case CheckAlignment.TopLeft:
					checkLocation.X = rect.Left + style.GetActualBorderWidth(BorderType.Left);
					break;
				case CheckAlignment.BottomCenter:
				case CheckAlignment.MiddleCenter:
				case CheckAlignment.TopCenter:
					checkLocation.X = rect.Left + rect.Width / 2 - 90f;
					break;
				case CheckAlignment.BottomRight:
				case CheckAlignment.MiddleRight:
				case CheckAlignment.TopRight:
					checkLocation.X = rect.Right - style.GetActualBorderWidth(BorderType.Right) - 180f;
					break;
			}
			switch (location)
			{
				case CheckAlignment.TopCenter:
				case CheckAlignment.TopLeft:
				case CheckAlignment.TopRight:
					checkLocation.Y = rect.Top + style.GetActualBorderWidth(BorderType.Top);
					break;
				case CheckAlignment.MiddleCenter:
				case CheckAlignment.MiddleLeft:
				case CheckAlignment.MiddleRight:
					checkLocation.Y = rect.Top + rect.Height / 2 - 90f;
					break;
				case CheckAlignment.BottomCenter:
				case CheckAlignment.BottomLeft:
				case CheckAlignment.BottomRight:
					checkLocation.Y = rect.Bottom - style.GetActualBorderWidth(BorderType.Bottom) - 180f;
					break;
					
			}
			return checkLocation;
		}

		private static void AddToggleImage(GraphicsRenderContext context, ILayoutArea area)
		{
			var toggleController = area.ReportItem as IToggleController;
			if (toggleController == null)
				return;
			
			IDrawingCanvas canvas = context.Canvas;
			// Uses ReportItem.Style directly rather than area.GetStyle(), unlike the check box
			// code.
			IStyle style = area.ReportItem.Style;
			float left = area.Left + style.PaddingLeft.ToTwips() + RenderHelpers2.ToggleImageLeftOffset;
			float top = area.Top + style.PaddingTop.ToTwips() + RenderHelpers2.ToggleImageTopOffset;
			// Expanded controllers show the minus image, collapsed ones the plus image.
			canvas.DrawSvg(left, top, toggleController.IsExpanded ? ToggleMinusImg : TogglePlusImg);
		}

		private static void AddSortingImage(GraphicsRenderContext context, ILayoutArea area, bool canGrow)
		{
			var sortingController = area.ReportItem as GrapeCity.ActiveReports.Extensibility.Rendering.Components.ISortingController;
			IDrawingCanvas canvas = context.Canvas;

			PointF imagePosition = RenderHelpers2.ComputeSortingImageOrigin(context.MetricsProvider, area, canGrow, RenderHelpers2.SortingImageWidth);
			// The image is shifted by 15% of the sorting image width and height from the computed
			// origin. For example, a width of 200 moves X by 30.
			PointF zeroPointOffset = new PointF(imagePosition.X + RenderHelpers2.SortingImageWidth * 0.15f, imagePosition.Y + RenderHelpers2.SortingImageHeight * 0.15f);

			// Ascending maps to the up image and Descending to the down image. Any other state
			// gets the two-triangle no-sort image.
			SvgDrawing img = sortingController.SortTargetState == GrapeCity.ActiveReports.Extensibility.Rendering.Components.SortState.Ascending ? UpSortImg :
                                                                       sortingController.SortTargetState == GrapeCity.ActiveReports.Extensibility.Rendering.Components.SortState.Descending ? DownSortImg :
                                                                                                                            NoSortImg;
			canvas.DrawSvg(zeroPointOffset.X, zeroPointOffset.Y, img);
		}

		/// <summary>
		/// The two flags are checked independently, so one text item can show both a toggle and a
		/// sorting image.
		/// </summary>
		private static void AddActionImage(GraphicsRenderContext context, ILayoutArea area, bool canGrow, bool isContainingToggle, bool isContainingSorting)
		{
			if (isContainingToggle)
			{
				AddToggleImage(context, area);
			}
			if (isContainingSorting)
			{
				AddSortingImage(context, area, canGrow);
			}
		}
		#endregion
	}
}
