/*
 * Draws a map component into its layout area on a canvas and records the map's clickable regions
 * on that area. Render checks its inputs and calls Draw, then draws the frame. Draw clips the
 * canvas to the area and shifts it, then has the map renderer paint at that local origin and
 * collect interactive areas. BindInteractivity moves those areas by the same
 * ComputeCanvasTranslation offset so they line up with the drawn shapes.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
using Components = GrapeCity.ActiveReports.Rendering.Components;
internal sealed class MapAreaRenderer : IGraphicsRenderer, IRenderer
{
	private MapAreaRenderer()
	{
	}

	public void Render(GraphicsRenderContext context, ILayoutArea layoutArea)
	{
		#region Code verification

		// A missing context, canvas or content, a hidden collapsible area, or a non-map owner ends
		// rendering silently with nothing drawn.
		if (context == null || context.Canvas == null) return;
		if (layoutArea == null || layoutArea.ContentRange == null) return;

		var collapsibleLayoutArea = layoutArea as ILayoutAreaCollapsible;

		if (collapsibleLayoutArea != null && !collapsibleLayoutArea.Visible) return;

		var map = layoutArea.ContentRange.Owner as IMap;

		if (map == null) return;

		#endregion

		Draw(map, context.MetricsProvider, context.Canvas, layoutArea);

		// The frame is drawn after the map so it sits on top; borders are asked for only when
		// DoBorders is set and the parent is not a CellCollection2.
		RenderHelpers2.RenderFrame(context, layoutArea, false, !(layoutArea.Parent is CellCollection2) && context.DoBorders);
	}

	private static void Draw(IMap map, ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvas, ILayoutArea layoutArea)
	{
		List<Components.Map.InteractiveArea> mapInteractiveAreas = null;
		try
		{
			// The clip and transform changes below are undone by PopState in the finally block,
			// even if the map renderer throws.
			canvas.PushState();
			canvas.IntersectClip(new RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height));
			TranslateCanvasTransform(canvas, layoutArea);

			var viewSize = new RectangleF(0.0f, 0.0f, map.Width.ToTwips(), map.Height.ToTwips());
			// RectangleF.IsEmpty is true when width or height is zero or less, so such a map falls
			// back to the static range's item size, or else to the area's own size.
			if (viewSize.IsEmpty)
			{
				var range = layoutArea.ContentRange as IStaticContentRange;
				viewSize = range != null
					? new RectangleF(0.0f, 0.0f, range.ItemWidth, range.ItemHeight)
					: new RectangleF(0.0f, 0.0f, layoutArea.Width, layoutArea.Height);
			}

			mapInteractiveAreas = new List<Components.Map.InteractiveArea>();
			string mapLicenseBanner = null;
			if (map is Components.Map.Map)
				mapLicenseBanner = ((Components.Map.Map)map).MapLicenseBanner;
			var resourceLocator = layoutArea.ReportItem?.GetService(typeof(ResourceLocator)) as ResourceLocator ?? new DefaultResourceLocator();
			Components.Map.MapRenderer.Render(map, mapLicenseBanner, textMetricsProvider, canvas, resourceLocator, mapInteractiveAreas, viewSize, layoutArea.Page?.PageNumber);

			if (layoutArea is LayoutArea area)
				BindInteractivity(area, mapInteractiveAreas);
		}
		finally
		{
			canvas.PopState();
		}
	}

	private static void BindInteractivity(
		IBoundedContent currentLayoutArea, IEnumerable<Components.Map.InteractiveArea> mapInteractiveAreas)
	{
		IList<Components.InteractiveArea> interactivityAreas = currentLayoutArea.InteractivityAreas;
		if (interactivityAreas == null)
			return;

		var offset = ComputeCanvasTranslation(currentLayoutArea);
		foreach (Components.Map.InteractiveArea mapInteractiveArea in mapInteractiveAreas)
		{
			// The path is cloned so that shifting it into page coordinates leaves the map's own
			// area unchanged.
			var path = mapInteractiveArea.Path.Clone();
			path.Translate(offset.X, offset.Y);
			interactivityAreas.Add(new Components.InteractiveArea(mapInteractiveArea.Id, RegionEx.CreateRegion(path), mapInteractiveArea.Action, null));
		}
	}

	private static void TranslateCanvasTransform(IDrawingCanvas canvas, ILayoutArea layoutArea)
	{
		var offset = ComputeCanvasTranslation(layoutArea);
		canvas.Transform = MatrixEx.Translate(canvas.Transform, offset.X, offset.Y, MatrixOrderEx.Prepend);
	}

	private static PointF ComputeCanvasTranslation(ILayoutArea layoutArea)
	{
		var range = layoutArea.ContentRange as IStaticContentRange;
		if (range != null)
		{
			var vOffset = range.StartVertRange;
			var hOffset = range.StartHorzRange;
			// When content starts part way in, e.g. Top 1000 with StartVertRange 400, Y becomes
			// 600, so the part from offset 400 lands at the area's top.
			if (hOffset > 0.0f || vOffset > 0.0f)
				return new PointF(layoutArea.Left - hOffset, layoutArea.Top - vOffset);
		}

		return new PointF(layoutArea.Left, layoutArea.Top);
	}

	/// <summary>
	/// A single shared instance serves all callers because the renderer keeps no state.
	/// </summary>
	public static readonly MapAreaRenderer Instance = new MapAreaRenderer();
}
}
