/*
 * Draws laid-out report areas onto a graphics canvas and serves as the fallback graphics renderer
 * for report items. RenderPage draws the header, body and footer sections through the singleton's
 * Render, then an optional evaluation message on top. Render chooses a drawing routine from the
 * type of the area's content owner, and most routines recurse into child areas through
 * RenderReportItem. RenderReportItem asks the context's renderer factory for a graphics or image
 * renderer and falls back to this class. Frames, backgrounds and content are gated by the
 * context's DoBackground, DoBorders and DoContent flags, and interactive extras depend on the
 * features the target device reports.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering.Components.Table;
using GrapeCity.ActiveReports.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using System.ComponentModel;

using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ExpressionInfo;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using ExpInfo = GrapeCity.ActiveReports.Extensibility.Rendering.Components.ExpressionInfo;
using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
using ar = GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Rendering
{ /// <summary>
	/// Provides methods for rendering RDL reports to graphic device. 
	/// </summary>
	/// <remarks>Used for rendering to PDF and TIFF file formats.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class GraphicalRenderer : IGraphicsRenderer
	{
		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static readonly IGraphicsRenderer Instance = new GraphicalRenderer();

		/// <summary>
		/// Private so that the shared Instance is the only object of this type.
		/// </summary>
		private GraphicalRenderer()
		{
			// nothing are needed to do for GraphicalRenderer itself
		}

		/// <summary>
		/// Checks its arguments, then sends the area to one handler based on its content owner,
		/// wrapped in a lambda that repeats the visibility checks.
		/// </summary>
		void IGraphicsRenderer.Render(GraphicsRenderContext context, ILayoutArea area)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			if (area == null)
				throw new ArgumentNullException(nameof(area));

			if (area.ContentRange == null)
				throw new ArgumentOutOfRangeException(nameof(area), "ContentRange property of area must not be null.");

			// Collapsible areas that carry a report item are skipped as early as possible, before
			// the target device is read.
			if (area is ILayoutAreaCollapsible && area.ReportItem != null)
			{
				if (SkipRendering(context, area))
					return;
			}

			TargetDeviceKind target = (TargetDeviceKind)context.TargetDevice[Features.TargetDevice].Descriptor;

			// Wraps a handler so that areas with a report item are drawn only if their
			// TargetDevice setting is visible on the current target and the item is not skipped as
			// hidden.
			Action<Action<GraphicsRenderContext, ILayoutArea>> render = renderContent =>
				{
					if (area.ReportItem != null)
					{
						if (!LayersUtils.IsVisible(area.ReportItem.TargetDevice, target))
							return;

						if (SkipRendering(context, area))
							return;

					}
					renderContent(context, area);
				};

			// The specific content types are tested first, and the factory lookup is only reached
			// for content none of them matches.
			var content = area.ContentRange.Owner;
			// Avoid virtual method call on GetRenderer when not needed.
			if (content is IMatrix)
			{
				// Matrix, table and chart contents get background before and borders after their
				// own drawing, through RenderBorderAndBackground.
				render(RenderBorderAndBackground(RenderMatrix));
			}
			else if (content is ITable || content is ITablix)
			{
				render(RenderBorderAndBackground(RenderTable));
			}
			else if (content is IChart)
			{
				render(RenderBorderAndBackground(RenderChart));
			}
			else if (content is ITextItem)
			{
				render(RenderText);
			}
			else if (content is ILine)
			{
				render(RenderLine);
			}
			else if (content is IImage)
			{
				render(ImageRenderer.RenderImage);
			}
			else if (content is IListContent)
			{
				render(RenderListContent);
			}
			else if (content is IBand)
			{
				render(RenderRectangleWithAction);
			}
			else if (ReportItemsFactories.GetRenderer<IGraphicsRenderer>(content) is IGraphicsRenderer renderer)
			{
				render((renderContext, layoutArea) => renderer.Render(renderContext, layoutArea));
			}
			else if (area is ILayoutSection
				|| content is IShape || content is IList
				|| content is IFixedPage || content is ISubreport
				|| content is IBandedList)
			{
				render(RenderRectangle);
			}
			else if (content is IReportItemContainer)
			{
				render(RenderAreaContent);
			}
			else
			{
				// Fallback is off here because RenderReportItem would otherwise hand the same area
				// back to Instance and come back to this branch forever.
				RenderReportItem(context, area, false);
			}
		}

		/// <summary>
		/// An item is skipped when it is Hidden, unless it is IsDelayedHidded and the context asks
		/// for dynamically hidden items to be drawn.
		/// </summary>
		static bool SkipRendering(GraphicsRenderContext context, ILayoutArea area)
		{
			return area.ReportItem.Hidden &&
					(!area.ReportItem.IsDelayedHidded() || !context.RenderDynamicallyHidden);
		}


		/// <summary>
		/// Draws every cell's content first and every cell frame afterwards, so the frames go over
		/// the content.
		/// </summary>
		private static void RenderTable(GraphicsRenderContext context, ILayoutArea tableArea)
		{
			if (tableArea.Children == null)
				return;

			var grid = tableArea as IGrid;
			// With no grid or zero rows the children are drawn as ordinary report items; otherwise
			// each child is a row whose children are cells.
			if (grid == null || grid.Rows == 0)
			{
				foreach (var child in tableArea.Children)
					RenderReportItem(context, child);
			}
			else
			{
				foreach (var child in tableArea.Children)
				{
					if (child == null || child.Children == null)
						continue;

					foreach (var cell in child.Children)
						if (cell.ReportItem != null)
							RenderReportItem(context, cell);
				}

				// The frame pass is enclosed in a StartElement/EndElement pair carrying an
				// Artifact when the canvas supports it.
				var accessibleCanvas = context.Canvas as IAccessibleCanvas;
				accessibleCanvas?.StartElement(new Artifact());

				foreach (var child in tableArea.Children)
				{
					if (child == null || child.Children == null)
						continue;

					// Every area of each row is framed if it has a report item.
					// The border is drawn only when that item is not hidden.
					foreach (var cell in child.Children)
					{
						if (cell.ReportItem != null)
							GraphicalUtils.RenderFrame(context, cell, false, !cell.ReportItem.Hidden);
					}
				}

				accessibleCanvas?.EndElement();
			}
		}

		/// <summary>
		/// Matrix children may be grid cells, whose Content is drawn, or plain areas, which are
		/// drawn directly; cells with no content or no report item are ignored.
		/// </summary>
		private static void RenderMatrix(GraphicsRenderContext context, ILayoutArea matrixArea)
		{
			IReadOnlyList<ILayoutArea> children = matrixArea.Children;
			if (children == null)
				return;


			foreach (var child in children)
			{
				if (child is IGridCell cell)
				{
					if (cell.Content == null)
						continue;
					if (cell.Content.ReportItem == null)
						continue;

					RenderReportItem(context, cell.Content);
				}
				else
				{
					RenderReportItem(context, child);
				}
			}

			// Only grid cells get frames, drawn in a second pass after all content and enclosed in
			// an Artifact element.
			var accessibleCanvas = context.Canvas as IAccessibleCanvas;
			accessibleCanvas?.StartElement(new Artifact());

			foreach (var child in children)
			{
				if (child is IGridCell cell)
				{
					if (cell.Content == null)
						continue;
					if (cell.Content.ReportItem == null)
						continue;

					GraphicalUtils.RenderFrame(context, cell.Content, false, !cell.Content.ReportItem.Hidden);
				}
			}

			accessibleCanvas?.EndElement();
		}

		/// <summary>
		/// A list's action region is registered before its children are drawn.
		/// </summary>
		private static void RenderListContent(GraphicsRenderContext context, ILayoutArea area)
		{
			RenderItemAction(context, area);
			RenderAreaContent(context, area);
		}

		/// <summary>
		/// Registers a clickable region covering the whole area when the device supports
		/// interactivity and the owner has a non-empty action.
		/// </summary>
		private static void RenderItemAction(GraphicsRenderContext context, ILayoutArea area)
		{
			if (!context.TargetDevice[Features.FeatureInteractivity].Supported)
				return;

			var hasApplyParamsFeature = context.TargetDevice[Features.FeatureInteractiveParameters].Supported;

			IAction action = area.ContentRange.Owner.Action;
			// ApplyParameters actions need the interactive parameters feature as well; without it
			// no region is made.
			if (action.IsActionEmpty() ||
				(action.ActionType == ActionType.ApplyParameters && !hasApplyParamsFeature))
				return;

			// Canvases that do not implement IActionRenderer get no action region.
			if (context.Canvas is IActionRenderer actionRenderer)
				actionRenderer.RenderAction(action, new RectangleF(area.Left, area.Top, area.Width, area.Height), area.Page.PageNumber);
		}

		private static void RenderRectangleWithAction(GraphicsRenderContext context, ILayoutArea area)
		{
			RenderItemAction(context, area);
			RenderRectangle(context, area);
		}

		/// <summary>
		/// Draws background, then children clipped to the frame's clip region, then borders, so
		/// borders are painted over the children.
		/// </summary>
		internal static void RenderRectangle(GraphicsRenderContext context, ILayoutArea area)
		{
			var canvas = context.Canvas;
			var clip = GraphicalUtils.RenderFrame(context, area, context.DoBackground);

			// Only render background
			var clip_content = clip != null && area.Children != null && area.Children.Count > 0;
			// Clipping uses a pushed canvas state only when a clip exists and there are children,
			// and the state is popped so the clip does not leak into later drawing.
			if (clip_content)
			{
				canvas.PushState();
				GraphicalUtils.IntersectClip(canvas, clip);
			}
			RenderAreaContent(context, area);
			if (clip_content)
			{
				canvas.PopState();
			}

			// Only render borders
			GraphicalUtils.RenderFrame(context, area, false, !(area.Parent is GridCellList) && context.DoBorders);
		}

		/// <summary>
		/// Draws the children in the order given by SortedChildren, each through RenderReportItem,
		/// and does nothing when DoContent is off.
		/// </summary>
		private static void RenderAreaContent(GraphicsRenderContext context, ILayoutArea area)
		{
			if (context == null || area == null)
				return;

			if (!context.DoContent)
				return;

			if (area.Children != null)
			{
				foreach (var r in area.SortedChildren())
				{
					RenderReportItem(context, r);
				}
			}
		}

		/// <summary>
		/// Builds a handler that draws background, then content, then borders.
		/// </summary>
		private static Action<GraphicsRenderContext, ILayoutArea> RenderBorderAndBackground(
			Action<GraphicsRenderContext, ILayoutArea> renderContent)
		{
			return (context, area) =>
			{
				GraphicalUtils.RenderFrame(context, area, context.DoBackground);

				renderContent(context, area);

				// Borders are left out for areas whose parent is a GridCellList; the table and
				// matrix passes draw cell frames themselves.
				GraphicalUtils.RenderFrame(context, area, false, !(area.Parent is GridCellList) && context.DoBorders);
			};
		}

		/// <summary>
		/// Resolves and runs a renderer for one child area, bracketed by the canvas's PreRender and
		/// PostRender when it has them.
		/// </summary>
		private static void RenderReportItem(GraphicsRenderContext context, ILayoutArea area, bool fallback = true)
		{
			if (area == null)
				throw new ArgumentNullException(nameof(area));

			if (area.ReportItem == null)
				return;

			TargetDeviceKind target = (TargetDeviceKind)context.TargetDevice[Features.TargetDevice].Descriptor;
			if (!LayersUtils.IsVisible(area.ReportItem.TargetDevice, target))
				return;

			if (SkipRendering(context, area))
				return;

			// A graphics renderer is preferred over an image renderer for the same item.
			IRenderer renderer = context.RenderersFactory.GetRenderer<IGraphicsRenderer>(area.ReportItem)
				?? context.RenderersFactory.GetRenderer<IImageRenderer>(area.ReportItem);

			// Only when fallback is true does this class itself draw items that have no registered
			// renderer.
			if (renderer == null && fallback)
				renderer = GraphicalRenderer.Instance;

			if (renderer != null)
			{
				// ReSharper disable once SuspiciousTypeConversion.Global
				var reportRenderer = context.Canvas as IReportDrawingCanvas;
				// PreRender returning false makes the item skipped entirely, and PostRender is not
				// called for it.
				if (reportRenderer != null && !reportRenderer.PreRender(area))
				{
					return;
				}

				if (renderer is IGraphicsRenderer graphicalRenderer)
				{
					graphicalRenderer.Render(context, area);
				}
				else if (renderer is IImageRenderer imageRenderer)
				{
					// Image renderers return an image stream, which is drawn inside the area's
					// padding.
					ImageInfo imageInfo = imageRenderer.Render(area, null, SizeF.Empty);
					if (imageInfo != null && imageInfo.Stream != null)
					{
						var image = context.Canvas.CreateImage(imageInfo);

						var style = area.GetStyle();
						if (style == null)
							return;
						// For example, Left 1000 with left and right padding 72 gives x 1072 and
						// width 2000 - 144 = 1856 for a 2000-wide area.
						context.Canvas.DrawImage(image,
							area.Left + style.PaddingLeft.ToTwips(), area.Top + style.PaddingTop.ToTwips(),
							area.Width - (style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips()),
							area.Height - (style.PaddingBottom.ToTwips() + style.PaddingTop.ToTwips()));
					}
				}

				reportRenderer?.PostRender(area);
			}
		}

		private const int TWIPSPERINCH = 1440;


		/// <summary>
		/// Draws the frame, then the text with extra padding reserved for a check box, toggle image
		/// or sorting image, then those images.
		/// </summary>
		private static void RenderText(GraphicsRenderContext context, ILayoutArea area)
		{
			var canvas = context.Canvas;
			GraphicalUtils.RenderFrame(context, area, context.DoBackground, !(area.Parent is GridCellList) && context.DoBorders);
			if (!context.DoContent)
				return;
			var paddingHorz = 0f;
			var paddingVert = 0f;
			var rigthPadding = 0f;
			var bottomPadding = 0f;
			var hasToggleImage = false;
			var hasSortingImage = false;
			var canGrow = true;

			var hasInteractivity = context.TargetDevice[Features.FeatureInteractivity].Supported;
			var hasInteractiveToggling = context.TargetDevice[Features.FeatureInteractiveSortingToggling].Supported;
			var hasApplyParamsFeature = context.TargetDevice[Features.FeatureInteractiveParameters].Supported;

			var textBox = area.ReportItem as ITextBox;
			var isCheckBox = area.ReportItem is ICheckBox;

			// Check boxes get their paddings from GetCheckBoxExtraPaddings and never get toggle or
			// sorting images.
			if (isCheckBox)
			{
				GraphicalUtils.GetCheckBoxExtraPaddings(area, out paddingHorz, out paddingVert, out rigthPadding, out bottomPadding);
			}
			else if (hasInteractivity && hasInteractiveToggling)
			{
				// The toggle image takes space on the left: its width plus its left offset is
				// added to the horizontal padding.
				hasToggleImage = GraphicalUtils.IsToggleItemArea(context, area);
				if (hasToggleImage)
					paddingHorz += GraphicalUtils.ToggleImageWidth + GraphicalUtils.ToggleImageLeftOffset;

				hasSortingImage = GraphicalUtils.IsSortingControllerArea(context, area);
				// Only a text box with CanGrow set counts as growable; other items make canGrow
				// false.
				canGrow = textBox != null && textBox.CanGrow;
				// Space for the sort image is reserved on the right only for growable text boxes.
				if (hasSortingImage && canGrow)
					rigthPadding += GraphicalUtils.SortingImageWidth + GraphicalUtils.SortingImageTextSpacing;
			}

			GraphicalUtils.RenderTextItem(canvas, context.MetricsProvider, context.BookmarkService, area, paddingHorz, paddingVert,
				rigthPadding, bottomPadding, context.PatchCollector, hasInteractivity, hasApplyParamsFeature);

			if (isCheckBox)
				AddCheckBoxImage(context, area);

			// Images are drawn after the text so they sit on top of it.
			if (hasToggleImage || hasSortingImage)
				AddActionImage(context, area, canGrow, hasToggleImage, hasSortingImage);
		}

		/// <summary>
		/// Draws a line item diagonally across its area with the owner's default border style,
		/// width and color.
		/// </summary>
		private static void RenderLine(GraphicsRenderContext context, ILayoutArea area)
		{
			var canvas = context.Canvas;
			IStyle style = area.ContentRange.Owner.Style;
			var defaultBorderStyle = style.DefaultBorderStyle;
			var dashStyle = GraphicalUtils.DashStyleFromString(defaultBorderStyle);
			// Border styles that DashStyleFromString does not map draw nothing.
			if (dashStyle == null)
				return;

			PointF start;
			PointF end;
			// Opposite signs of the item's width and height mean the line runs from top-right to
			// bottom-left; for example width 1440 and height -720 give signs 1 and -1.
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

			var borderWidth = style.DefaultBorderWidth.ToTwips();
			var borderColor = style.DefaultBorderColor.ToColor();

			// Double is drawn by DrawDoubleLine instead of a single dashed stroke.
			if (string.Equals("Double", defaultBorderStyle, StringComparison.InvariantCultureIgnoreCase))
			{
				GraphicalUtils.DrawDoubleLine(canvas, borderWidth, borderColor, start, end);
			}
			else
			{
				GraphicalUtils.DrawLine(canvas, borderWidth, borderColor, dashStyle.Value, start, end);
			}
		}

		/// <summary>
		/// Draws a chart clipped to its area, inside a pushed canvas state that is popped at the
		/// end.
		/// </summary>
		private static void RenderChart(GraphicsRenderContext context, ILayoutArea area)
		{
			context.Canvas.PushState();

			IChart chart = area.ContentRange.Owner as IChart;
			var location = new RectangleF(
				area.Left,  //X value of rendering location
				area.Top,  //Y value of rendering location
				area.Width,  //Width should include padding space
				area.Height);  //Height should include padding space

			context.Canvas.IntersectClip(location);

			// For an area that is a slice of a larger item, the chart is laid out at full item
			// size and shifted back by the slice's start offsets, so the clip shows just that
			// slice. For example, item height 10000, StartVertRange 6000 and Top 500 give a Y of
			// -5500.
			if (area.Parent != null && area.ContentRange is IStaticContentRange staticContentRange)
			{
				location = new RectangleF(
					area.Left - staticContentRange.StartHorzRange, // X value of rendering location
					area.Top - staticContentRange.StartVertRange, // Y value of rendering location
					(float)staticContentRange.ItemWidth, // Width should include padding space
					(float)staticContentRange.ItemHeight); // Height should include padding space
			}

			// The factory wraps the chart model and canvas, and its CoreChart is what gets drawn
			// with interactivity.
			var cChart = new ChartProviderFactory(chart, new ChartContextAdapter(chart), context.Canvas);

			var hasInteractivity = context.TargetDevice[Features.FeatureInteractivity].Supported;
			var hasApplyParamsFeature = context.TargetDevice[Features.FeatureInteractiveParameters].Supported;
			ChartInteractivityHelper.RenderInteractiveChart(cChart.CoreChart, context.MetricsProvider, context.Canvas, area, location, hasInteractivity, hasApplyParamsFeature);
			context.Canvas.PopState();
		}


		/// <summary>
		/// Draws the check box square, plus a check mark when Checked, inside the padded bounds.
		/// </summary>
		private static void AddCheckBoxImage(GraphicsRenderContext context, ILayoutArea area)
		{
			var checkBox = area.ReportItem as ICheckBox;
			if (checkBox == null)
				return;

			var style = area.GetStyle();
			var bounds = new RectangleF(area.Left, area.Top, area.Width, area.Height);

			var x = style.PaddingLeft.ToTwips();
			var y = style.PaddingTop.ToTwips();
			bounds.X += x;
			bounds.Y += y;
			bounds.Width -= x + style.PaddingRight.ToTwips();
			bounds.Height -= y + style.PaddingBottom.ToTwips();

			// Padded bounds smaller than the 180-unit box in either direction leave the box out.
			if (bounds.Width < 180f || bounds.Height < 180f)
				return;

			// CalculateCheckLocation places the box's top-left corner from CheckAlignment, the
			// bounds and the border widths.
			var checkLocation = CalculateCheckLocation(checkBox.CheckAlignment, bounds, style);
			var color = style.Color.ToColor(Color.Black);

			var canvas = context.Canvas;
			using (var pen = canvas.CreatePen(color))
			{
				canvas.DrawRectangle(pen, new RectangleF(checkLocation.X, checkLocation.Y, 180f, 180f));

				if (!checkBox.Checked)
					return;

				// The check mark is drawn with twice the outline's pen width, as two strokes
				// through three points inside the box.
				pen.Width *= 2;
				var startPointOfCheck = new PointF(checkLocation.X + 36f, checkLocation.Y + 180f - 90f);
				var bottomCornerPointOfCheck = new PointF(checkLocation.X + 60f, checkLocation.Y + 180f - 36f);
				var endPointOfCheck = new PointF(checkLocation.X + 180f - 36f, checkLocation.Y + 36f);
				canvas.DrawLine(pen, startPointOfCheck, bottomCornerPointOfCheck);
				canvas.DrawLine(pen, bottomCornerPointOfCheck, endPointOfCheck);
			}
		}

		/// <summary>
		/// Finds the box's top-left corner from the alignment, using separate horizontal and
		/// vertical switches; alignments not listed leave that coordinate 0.
		/// </summary>
		private static PointF CalculateCheckLocation(CheckAlignment checkAlignment, RectangleF bounds, IStyle style)
		{
			var imageLocation = new PointF();

			switch (checkAlignment)
			{
				case CheckAlignment.TopLeft:
				case CheckAlignment.MiddleLeft:
				case CheckAlignment.BottomLeft:
					imageLocation.X = bounds.Left + style.GetActualBorderWidth(BorderType.Left);
					break;
				case CheckAlignment.TopCenter:
				case CheckAlignment.MiddleCenter:
				case CheckAlignment.BottomCenter:
					// Centering subtracts 90, half of the 180 box; for example Left 100 and Width
					// 1000 give X = 100 + 500 - 90 = 510.
					imageLocation.X = bounds.Left + bounds.Width / 2 - 90f;
					break;
				case CheckAlignment.TopRight:
				case CheckAlignment.MiddleRight:
				case CheckAlignment.BottomRight:
					// Right and bottom alignments subtract the border width and the full 180 box
					// from the far edge.
					imageLocation.X = bounds.Right - style.GetActualBorderWidth(BorderType.Right) - 180f;
					break;
			}
			switch (checkAlignment)
			{
				case CheckAlignment.TopLeft:
				case CheckAlignment.TopCenter:
				case CheckAlignment.TopRight:
					imageLocation.Y = bounds.Top + style.GetActualBorderWidth(BorderType.Top);
					break;
				case CheckAlignment.MiddleLeft:
				case CheckAlignment.MiddleCenter:
				case CheckAlignment.MiddleRight:
					imageLocation.Y = bounds.Top + bounds.Height / 2 - 90f;
					break;
				case CheckAlignment.BottomLeft:
				case CheckAlignment.BottomCenter:
				case CheckAlignment.BottomRight:
					imageLocation.Y = bounds.Bottom - style.GetActualBorderWidth(BorderType.Bottom) - 180f;
					break;
			}

			return imageLocation;
		}

		/// <summary>
		/// Vector images shared by all calls and drawn by AddToggleImage and AddSortingImage.
		/// </summary>
		private static SvgImage TogglePlusImg = SvgImage.FromString(
			@"<svg><path d=""M 0 0 h 120 v 120 h -120 z"" stroke=""DarkCyan"" stroke-width=""10"" fill=""White""/><path d=""M 20 60 h 80 M 60 20 v 80"" stroke=""Black"" stroke-width=""10""/></svg>", 1);
		private static SvgImage ToggleMinusImg = SvgImage.FromString(
			@"<svg><path d=""M 0 0 h 120 v 120 h -120 z"" stroke=""DarkCyan"" stroke-width=""10"" fill=""White""/><path d=""M 20 60 h 80"" stroke=""Black"" stroke-width=""10""/></svg>", 1);
		private static SvgImage NoSortImg = SvgImage.FromString(
			@"<svg><path d=""M 100 0 L 180 80 L 20 80 z M 100 200 L 180 120 L 20 120 z"" fill=""Black"" stroke-width=""10""/></svg>", 1);
		private static SvgImage UpSortImg = SvgImage.FromString(
			@"<svg><path d=""M 100 30 L 180 110 L 20 110 z"" fill=""Black"" stroke-width=""10""/></svg>", 1);
		private static SvgImage DownSortImg = SvgImage.FromString(
			@"<svg><path d=""M 100 110 L 180 30 L 20 30 z"" fill=""Black"" stroke-width=""10""/></svg>", 1);


		/// <summary>
		/// Draws the expand/collapse image at the top-left inside the padding, offset by the toggle
		/// image offsets; ToggleMinusImg is used when expanded and TogglePlusImg otherwise.
		/// </summary>
		private static void AddToggleImage(GraphicsRenderContext context,
			ILayoutArea area)
		{
			var toggleController = (IToggleController)area.ReportItem;
			if (toggleController == null)
				return;

			var canvas = context.Canvas;
			var style = area.ReportItem.Style;

			var x = area.Left + style.PaddingLeft.ToTwips() + GraphicalUtils.ToggleImageLeftOffset;
			var y = area.Top + style.PaddingTop.ToTwips() + GraphicalUtils.ToggleImageTopOffset;
			var image = toggleController.IsExpanded ? ToggleMinusImg : TogglePlusImg;

			SvgCanvasExtensions.DrawSvg(canvas, x, y, image);
		}

		/// <summary>
		/// Places the sort image where GetSortingImageLocation reports, then moves it by 15% of the
		/// image width and height.
		/// </summary>
		private static void AddSortingImage(GraphicsRenderContext context, ILayoutArea area, bool canGrow)
		{
			var sortingController = (ISortingController)area.ReportItem;
			var canvas = context.Canvas;
			var location = GraphicalUtils.GetSortingImageLocation(context.MetricsProvider, area, canGrow, GraphicalUtils.SortingImageWidth);

			var imageLocation = new PointF(
				location.X + GraphicalUtils.SortingImageWidth * 0.15F,
				location.Y + GraphicalUtils.SortingImageHeight * 0.15F);

			// Ascending uses UpSortImg, Descending uses DownSortImg, and any other state uses
			// NoSortImg.
			var image = sortingController.SortTargetState == SortState.Ascending
				? UpSortImg
				: sortingController.SortTargetState == SortState.Descending
					? DownSortImg
					: NoSortImg;

			SvgCanvasExtensions.DrawSvg(canvas, imageLocation.X, imageLocation.Y, image);
		}

		/// <summary>
		/// Either image, both or neither are drawn, depending on the flags set in RenderText.
		/// </summary>
		private static void AddActionImage(GraphicsRenderContext context, ILayoutArea area, bool canGrow, bool isToggleArea, bool isSortingArea)
		{
			if (isToggleArea)
				AddToggleImage(context, area);
			if (isSortingArea)
				AddSortingImage(context, area, canGrow);
		}

		/// <summary>
		/// Renders the <paramref name="page"/> to the <paramref name="context"/>.
		/// </summary>
		/// <param name="context">The <see cref="GraphicsRenderContext"/> that is used for drawing.</param>
		/// <param name="page">
		/// A <see cref="ILayoutPage"/> that represents a page. <see cref="P:Page.Header"/> section, main body
		/// <see cref="P:Page.BodyArea"/> section, <see cref="P:Page.Footer"/> section are drawn with this method
		/// </param>
		/// <remarks>Used for rendering to image and PDF file formats.</remarks>
		public static void RenderPage(GraphicsRenderContext context, ILayoutPage page)
		{
			// Sections are drawn in order, so later sections paint over earlier ones where they
			// overlap.
			RenderSection(page.Header, context);
			RenderSection(page.BodyArea, context);
			RenderSection(page.Footer, context);

			// The evaluation message comes last so it lies on top of the page.
			if (context.EvalMessage != null)
			{
				RenderEval(page, context.Canvas, context.EvalMessage);
			}
		}

		/// <summary>
		/// Draws the message in red, word-wrapped within the bounds the page computes for its
		/// position.
		/// </summary>
		private static void RenderEval(ILayoutPage page, IDrawingCanvas canvas, EvalMessageInfo evalMessage)
		{
			// Nothing is drawn unless the body area is a section with a Report and the text is
			// non-empty.
			if ((page.BodyArea as ILayoutSection)?.Report == null || string.IsNullOrEmpty(evalMessage.Text))
				return;

			using (var brush = canvas.CreateSolidBrush(Color.Red))
			{
				var f = StringFormatEx.GetGenericTypographic;
				f.WrapMode = WrapMode.WordWrap;
				// Arial at size 9 is used when the message has no font.
				var fEx = evalMessage.Font ?? new FontInfo("Arial", 9f);

				(canvas as IReportDrawingCanvas)?.PreRender(page.BodyArea);
				canvas.DrawString(evalMessage.Text, fEx, brush, page.CalculateEvaluationBounds(evalMessage.Position), f);
				// The drawing is bracketed by PreRender and PostRender for the body area on
				// canvases that support it.
				if (!(canvas is IReportDrawingCanvas reportRenderer))
				{
					return;
				}

				reportRenderer.PostRender(page.BodyArea);
			}
		}

		/// <summary>
		/// Draws one page section; null areas, areas that are not sections, and sections with no
		/// Report are ignored.
		/// </summary>
		private static void RenderSection(ILayoutArea section, GraphicsRenderContext context)
		{
			if (section == null)
				return;

			if (!(section is ILayoutSection layoutSection))
				return;

			if (layoutSection.Report == null)
				return;

			// ReSharper disable once SuspiciousTypeConversion.Global
			var reportRenderer = context.Canvas as IReportDrawingCanvas;
			// Unlike RenderReportItem, the PreRender result is ignored here, so the section is
			// always drawn.
			reportRenderer?.PreRender(section);

			// Goes through the singleton's Render, which chooses the section's handler by its
			// content owner.
			Instance.Render(context, section);

			if (reportRenderer == null)
			{
				return;
			}

			reportRenderer.PostRender(section);
		}
	}
}
