/*
 * Renders a map onto a drawing canvas. Each map sub-item is wrapped in a component renderer, and a
 * layout engine sizes and places every component. The viewport is drawn first, then visible
 * dockable items in z-order, and tile errors last. All drawing passes through a wrapping canvas
 * that reports shape and image geometry to a tracker. The tracker adds that geometry to the paths
 * of the interactive-element scopes open at the time. After drawing, the internal Render turns
 * those elements into interactive areas with actions, and canvas quality settings are saved and
 * restored around the work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.ComponentsExporters.Interface;
using GrapeCity.ActiveReports.Extensibility.Rendering.Enums;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class MapRenderer
	{
		/// <summary>
		/// Picks a renderer by the runtime type of the sub-item, taking the first interface that
		/// matches; any other type yields null. The culture is invariant when the style language is
		/// empty, and a non-empty language must be a name CultureInfo accepts or its constructor
		/// throws.
		/// </summary>
		private static IMapComponent Decorate(IMapSubItem item, IMap map, IMapLicenseProvider licenseProvider)
		{
			var culture = string.IsNullOrEmpty(map.Style?.Language) ? CultureInfo.InvariantCulture : new CultureInfo(map.Style.Language);
			switch (item)
			{
				case IMapViewport viewport:
					// The viewport renderer alone gets the whole layer collection and the tile
					// provider factory resolved from the map's services.
					return new MapRenderer2(viewport, licenseProvider, map.Layers, map, (IMapTileProviderFactory)map.GetService(typeof(IMapTileProviderFactory)));
				case IMapColorScale colorScale:
					return new MapColorScaleRenderer(colorScale, culture);
				case IMapDistanceScale distanceScaleEntry:
					return new MapDistanceScaleRenderer(distanceScaleEntry);
				case IMapLegend legendEntry:
					return new MapLegendRenderer(legendEntry);
				case IMapTitle titleEntry:
					return new MapTitleRenderer(titleEntry);
				default:
					return null;
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Render(IMap map, string mapLicenseBanner, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, ResourceLocator resourceLocator, IList<InteractiveArea> interactivityAreas, RectangleF renderBounds, int? pageNumber)
		{
			// The public overload enables both interactivity and ApplyParameters actions.
			Render(map, mapLicenseBanner, metricsProvider, canvas, resourceLocator, interactivityAreas, renderBounds, pageNumber, true, true);
		}

		internal static void Render(IMap map, string mapLicenseBanner, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, ResourceLocator resourceLocator, IList<InteractiveArea> interactivityAreas, RectangleF renderBounds, int? pageNumber, bool withInteractivity, bool withInteractiveParameters)
		{
			// Interaction is recorded only when requested and a list exists to receive it;
			// otherwise the tracker's start and end calls do nothing.
			bool withInteraction = withInteractivity && interactivityAreas != null;

			var device = new MapRenderDevice(map, mapLicenseBanner, metricsProvider, canvas, resourceLocator, withInteraction);
			// The backdrop uses the full renderBounds and is drawn before the inner Render pushes
			// canvas state and sets quality.
			canvas.RenderBackdrop(map.Style, renderBounds);

			Render(map, device, renderBounds);

			if (withInteraction)
			{
				var ar = canvas as IActionRenderer;

				foreach (var element in device.InteractiveElements.Reverse())
				{
					var name = element.Name;
					var action = Map.ResolveElementAction(element.Element);
					// An element becomes an area only if it has a name and a non-empty action, and
					// ApplyParameters actions also need withInteractiveParameters.
					if (!string.IsNullOrEmpty(name) && !action.IsActionEmpty() && (action.ActionType != ActionType.ApplyParameters || withInteractiveParameters))
					{
						var interactiveArea = new InteractiveArea(name, action, element.Path.Clone());
						interactivityAreas.Add(interactiveArea);
						// Actions are rendered onto the canvas only for dockable items and only
						// when a page number is known; viewport elements are just added to the
						// list.
						if (ar != null && element.Element is IMapDockableSubItem && pageNumber != null)
						{
							ar.RenderAction(interactiveArea.Action, interactiveArea.Path.GetBounds(), pageNumber.Value);
						}
					}
				}
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Render(IMap map, IMapRenderDevice device, RectangleF renderBounds)
		{
			var targetCanvas = device.Canvas;

			// The hints are saved and set back explicitly in finally as well as by PopState, so
			// they are restored even when RenderImpl throws.
			var initialSmoothingMode = targetCanvas.SmoothingMode;
			var initialTextRenderingHint = targetCanvas.TextRenderingHint;

			try
			{
				targetCanvas.PushState();

				ConfigureOutputQuality(map, targetCanvas);

				RenderImpl(map, device, renderBounds);
			}
			finally
			{
				targetCanvas.TextRenderingHint = initialTextRenderingHint;
				targetCanvas.SmoothingMode = initialSmoothingMode;

				targetCanvas.PopState();
			}
		}

		private static void RenderImpl(IMap map, IMapRenderDevice device, RectangleF renderBounds)
		{
			// An empty rectangle, one with zero width or height, is rejected before any component
			// is built.
			if (renderBounds.IsEmpty)
			{
				throw new ArgumentOutOfRangeException(nameof(renderBounds), "Render bounds can not be empty.");
			}

			// The cache gives each sub-item one component, so the instance measured during layout
			// is the same one that renders; a null result is cached too.
			var cache = new Dictionary<IMapSubItem, IMapComponent>();
			var lookup = new Func<IMapSubItem, IMapComponent>(item =>
			{
				if (!cache.TryGetValue(item, out var decorator))
				{
					cache[item] = decorator = Decorate(item, map, device.LicenseProvider);
				}
				return decorator;
			});

			var viewport = map.Viewport;

			var dockableItems = GatherDockableSubItems(map);

			// The layout engine measures each item through this callback. Layout runs in a local
			// space starting at (0,0) with the render size, so bounds ignore renderBounds.X and Y.
			var layoutCalculator = new MapLayoutEngine(
				(item, size) => lookup(item).Measure(device.TextMetricsProvider, device.Canvas, size)
			);

			IDictionary<IMapSubItem, RectangleF> bounds = layoutCalculator.Layout(new RectangleF(0, 0, renderBounds.Width, renderBounds.Height), viewport, dockableItems);

			var viewportRenderer = lookup(viewport) as MapRenderer2;
			if (viewportRenderer != null)
			{
				viewportRenderer.Render(device, bounds[viewport]);
				viewportRenderer.RenderTileCopyrights(device);
			}

			foreach (var item in dockableItems)
			{
				// Layout must have returned bounds for every dockable item, or the indexer throws
				// KeyNotFoundException.
				lookup(item).Render(device, bounds[item]);
			}

			// tiles errors should only be rendered as the last thing,
			// since they should be above anything else
			viewportRenderer?.RenderErrors(device);
		}

		private static void ConfigureOutputQuality(IMap map, IDrawingCanvas canvas)
		{
			// Graphics smoothing is on for All or Graphics. Text gets a quality-based hint only
			// for All or Text. For example, Graphics gives AntiAlias smoothing with
			// SingleBitPerPixelGridFit text.
			canvas.SmoothingMode = map.AntiAliasing == AntiAliasing.All || map.AntiAliasing == AntiAliasing.Graphics ? SmoothingModeEx.AntiAlias : SmoothingModeEx.None;

			if (map.AntiAliasing != AntiAliasing.All && map.AntiAliasing != AntiAliasing.Text)
			{
				canvas.TextRenderingHint = TextRenderingHintEx.SingleBitPerPixelGridFit;
				return;
			}
			// A quality value outside these three cases leaves the hint as it was before the call.
			switch (map.TextAntiAliasingQuality)
			{
				case TextAntiAliasingQuality.High:
					canvas.TextRenderingHint = TextRenderingHintEx.ClearTypeGridFit;
					break;
				case TextAntiAliasingQuality.Normal:
					canvas.TextRenderingHint = TextRenderingHintEx.AntiAlias;
					break;
				case TextAntiAliasingQuality.SystemDefault:
					canvas.TextRenderingHint = TextRenderingHintEx.SystemDefault;
					break;
			}
		}

		/// <summary>
		/// Collects titles, then legends, then the color scale and distance scale, and drops nulls
		/// and hidden items. It sorts by ZIndex, breaking ties by position in this list. The query
		/// is deferred, so each enumeration repeats the filter and sort. Example: title z=0, legend
		/// z=0 and color scale z=-1 come out as color scale, title, legend.
		/// </summary>
		private static IEnumerable<IMapDockableSubItem> GatherDockableSubItems(IMap map)
		{
			var list = new List<IMapDockableSubItem>();
			list.AddRange(map.Titles.Cast<IMapDockableSubItem>());
			list.AddRange(map.Legends.Cast<IMapDockableSubItem>());
			list.Add(map.ColorScale);
			list.Add(map.DistanceScale);

			return list.Where(x => x != null && !x.Hidden).OrderBy(x => x, new ZOrderSort(list));
		}

		/// <summary>
		/// Bundles the tracking canvas, the tracker, text metrics, culture, license provider and
		/// resource locator that the component renderers draw through.
		/// </summary>
		private sealed class MapRenderDevice : IMapRenderDevice
		{
			private readonly ReportDrawingCanvas _canvas;
			private readonly InteractiveElementTracker _tracker;

			public MapRenderDevice(IMap map, string mapLicenseBanner, ITextMetricsProvider textMetricsProvider, IDrawingCanvas canvas, ResourceLocator resourceLocator, bool needInteraction)
			{
				if (map == null)
				{
					throw new ArgumentNullException(nameof(map));
				}

				if (canvas == null)
				{
					throw new ArgumentNullException(nameof(canvas));
				}

				// The tracker is built first because the wrapping canvas reports every tracked
				// shape to it.
				_tracker = new InteractiveElementTracker(needInteraction);
				_canvas = new ReportDrawingCanvas(canvas, _tracker);

				TextMetricsProvider = textMetricsProvider;

				Culture = TextLayoutService.CultureFromLanguage(map.Style.Language) ?? TextLayoutService.DefaultCulture;
				var report = map.GetService(typeof(IReport)) as IReport;
				// License level comes from an IReport service when the map offers one, and is null
				// otherwise.
				LicenseProvider = new BannerLicenseProvider(report?.LicenseLevel, mapLicenseBanner);
				ResourceLocator = resourceLocator;
			}

			public ResourceLocator ResourceLocator { get; }

			public IDrawingCanvas Canvas => _canvas;

			public ITextMetricsProvider TextMetricsProvider { get; private set; }

			public IFormatProvider Culture { get; private set; }

			public IMapLicenseProvider LicenseProvider { get; private set; }

			public IInteractiveScope TrackInteractiveArea(object element, bool transparent)
			{
				return _tracker.TrackInteractiveArea(element, transparent);
			}

			public IInteractiveScope TrackInteractiveArea(object element, bool transparent, RectangleF bounds)
			{
				return _tracker.TrackInteractiveArea(element, transparent, bounds);
			}

			public IEnumerable<InteractiveElement> InteractiveElements => _tracker.InteractiveElements;

			/// <summary>
			/// Holds one InteractiveElement per element object plus a stack of the scopes open now.
			/// Geometry drawn while scopes are nested extends every open, non-transparent element,
			/// so an inner item's shapes also grow its container's path.
			/// </summary>
			private class InteractiveElementTracker
			{
				private readonly bool _needInteraction;
				private readonly IDictionary<object, InteractiveElement> _interactiveElements = new Dictionary<object, InteractiveElement>();
				private readonly Stack<InteractiveElement> _stack = new Stack<InteractiveElement>();

				public InteractiveElementTracker(bool needInteraction)
				{
					_needInteraction = needInteraction;
				}

				public IEnumerable<InteractiveElement> InteractiveElements
				{
					get
					{
						return _interactiveElements.Values;
					}
				}

				/// <summary>
				/// The scope starts on construction and ends on Dispose, so callers wrap drawing in
				/// a using block.
				/// </summary>
				public IInteractiveScope TrackInteractiveArea(object element, bool transparent)
				{
					return new ElementScope(() =>
					{
						StartProcess(element, null, transparent);
					}, () =>
					{
						EndProcess(element);
					});
				}

				public IInteractiveScope TrackInteractiveArea(object element, bool transparent, RectangleF bounds)
				{
					return new ElementScope(() =>
					{
						StartProcess(element, bounds, transparent);
					}, () =>
					{
						EndProcess(element);
					});
				}

				/// <summary>
				/// Empty paths are skipped. A path is added to each open element that participates,
				/// and transparent elements gain only what their own bounds contribute.
				/// </summary>
				public void Track(PathEx path)
				{
					if (path.IsEmpty)
					{
						return;
					}

					foreach (var element in _stack.Where(element => element.ParticipatesInTracking))
					{
						element.Path.AddPath(path);
					}
				}

				private void StartProcess(object element, RectangleF? bounds, bool transparent)
				{
					if (!_needInteraction)
					{
						return;
					}

					// The name and path are created only the first time an element is seen, and
					// reopening the element later reuses and extends them.
					if (!_interactiveElements.TryGetValue(element, out var interactiveElement))
					{
						// Stack enumeration runs from the top down, so ancestor names are joined
						// innermost first. With "A" opened and then "B", starting "C" gives
						// "B.A.C".
						string name = _stack.Select(x => x.Name).Concat(new[]
						{
							Map.ResolveElementName(element)
						}).Aggregate((a, x) => a + "." + x);
						_interactiveElements.Add(element, interactiveElement = new InteractiveElement(element, name, new PathEx(), !transparent));
					}

					// Explicit bounds are added to the element's own path even if nothing is drawn
					// inside the scope.
					if (bounds != null && interactiveElement.ParticipatesInTracking)
					{
						interactiveElement.Path.AddRectangle(new RectangleF(bounds.Value.X, bounds.Value.Y, bounds.Value.Width, bounds.Value.Height));
					}

					_stack.Push(interactiveElement);
				}

				private void EndProcess(object element)
				{
					if (!_needInteraction)
					{
						return;
					}

					// Scopes must close in reverse order of opening; the check compares object
					// references.
					if (_stack.Peek().Element != element)
					{
						throw new InvalidOperationException("The scope was resolved in incorrect order.");
					}

					_stack.Pop();
				}

				/// <summary>
				/// Dispose runs the end action at most once, so a second Dispose does nothing.
				/// </summary>
				private class ElementScope : IInteractiveScope
				{
					private Action _action;

					public ElementScope(Action startAction, Action endAction)
					{
						startAction.Invoke();
						_action = endAction;
					}

					public void Dispose()
					{
						if (_action == null)
						{
							return;
						}
						_action.Invoke();
						_action = null;
					}
				}
			}

			/// <summary>
			/// Passes every call through to the inner canvas and then reports drawn geometry to the
			/// tracker. Stroked shapes are widened by the pen width, filled shapes use their
			/// outline, and text is not tracked.
			/// </summary>
			private sealed class ReportDrawingCanvas : IReportDrawingCanvas
			{
				private readonly IDrawingCanvas _canvas;
				private readonly InteractiveElementTracker _tracker;

				public ReportDrawingCanvas(IDrawingCanvas canvas, InteractiveElementTracker tracker)
				{
					if (canvas == null)
					{
						throw new ArgumentNullException(nameof(canvas));
					}

					if (tracker == null)
					{
						throw new ArgumentNullException(nameof(tracker));
					}

					this._canvas = canvas;
					this._tracker = tracker;
				}

				private void TrackLine(PointF[] line, float width)
				{
					var path = new PathEx();
					path.AddLines(line);
					this.TrackPath(path, width);
				}

				private void TrackPolygon(PointF[] polygon)
				{
					var path = new PathEx();
					path.AddLines(polygon);
					path.CloseAllFigures();
					this.TrackPath(path);
				}

				private void TrackPolygon(PointF[] polygon, float width)
				{
					var path = new PathEx();
					path.AddLines(polygon);
					path.CloseAllFigures();
					this.TrackPath(path, width);
				}

				private void TrackRectangle(RectangleF rect)
				{
					var path = new PathEx();
					path.AddRectangle(rect);
					this.TrackPath(path);
				}

				private void TrackRectangle(RectangleF rect, float width)
				{
					var path = new PathEx();
					path.AddRectangle(rect);
					this.TrackPath(path, width);
				}

				private void TrackEllipse(RectangleF rect)
				{
					var path = new PathEx();
					path.AddEllipse(rect.X, rect.Y, rect.Width, rect.Height);
					this.TrackPath(path);
				}

				private void TrackEllipse(RectangleF rect, float width)
				{
					var path = new PathEx();
					path.AddEllipse(rect.X, rect.Y, rect.Width, rect.Height);
					this.TrackPath(path, width);
				}

				private void TrackPath(PathEx path)
				{
					this.TrackPath(path, null);
				}

				/// <summary>
				/// Widening turns a stroke outline into the area the pen covers, so hit areas
				/// include the stroke's thickness.
				/// </summary>
				private void TrackPath(PathEx path, float? width)
				{
					if (width != null)
					{
						path.Widen((float)width);
					}

					this._tracker.Track(path);
				}

				public TextRenderingHintEx TextRenderingHint
				{
					get
					{
						return this._canvas.TextRenderingHint;
					}
					set
					{
						this._canvas.TextRenderingHint = value;
					}
				}

				public SmoothingModeEx SmoothingMode
				{
					get
					{
						return this._canvas.SmoothingMode;
					}
					set
					{
						this._canvas.SmoothingMode = value;
					}
				}

				public BrushEx CreateSolidBrush(Color color)
				{
					return this._canvas.CreateSolidBrush(color);
				}

				public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, BlendEx blend = null)
				{
					return this._canvas.CreateLinearGradientBrush(point1, point2, color1, color2, blend);
				}

				public BrushEx CreateRadialGradientBrush(PointF centerPoint, float radiusX, float radiusY, Color centerColor, Color surroundingColor)
				{
					return this._canvas.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);
				}

				public BrushEx CreateLinearGradientBrush(PointF point1, PointF point2, Color color1, Color color2, IEnumerable<GradientStopColor> stops)
				{
					return this._canvas.CreateLinearGradientBrush(point1, point2, color1, color2, stops);
				}

				public BrushEx CreateHatchBrush(HatchStyleEx hatchStyle, Color foreColor, Color backColor)
				{
					return this._canvas.CreateHatchBrush(hatchStyle, foreColor, backColor);
				}

				public PenEx CreatePen(Color color, float width)
				{
					return this._canvas.CreatePen(color, width);
				}

				public PenEx CreatePen(Color color)
				{
					return this._canvas.CreatePen(color);
				}

				public ImageEx CreateImage(ImageInfo image)
				{
					return this._canvas.CreateImage(image);
				}

				public ImageEx CreateImage(ImageInfo image, string cacheID)
				{
					return this._canvas.CreateImage(image, cacheID);
				}

				public void IntersectClip(RectangleF rect)
				{
					this._canvas.IntersectClip(rect);
				}

				public void IntersectClip(PathEx path)
				{
					this._canvas.IntersectClip(path);
				}

				public System.Numerics.Matrix3x2 Transform
				{
					get
					{
						return this._canvas.Transform;
					}
					set
					{
						this._canvas.Transform = value;
					}
				}

				public void PushState()
				{
					this._canvas.PushState();
				}

				public void PopState()
				{
					this._canvas.PopState();
				}

				public void DrawImage(ImageEx image, float x, float y, float width, float height, float opacity = 100)
				{
					this._canvas.DrawImage(image, x, y, width, height, opacity);
					this.TrackRectangle(new RectangleF(x, y, width, height));
				}

				public void DrawLine(PenEx pen, PointF x, PointF y)
				{
					// A single line goes through DrawLines, so it is drawn and tracked only once.
					this.DrawLines(pen, new[] { x, y });
				}

				public void DrawLines(PenEx pen, PointF[] polyline)
				{
					this._canvas.DrawLines(pen, polyline);
					this.TrackLine(polyline, pen.Width);
				}

				public void DrawRectangle(PenEx pen, RectangleF rect)
				{
					this._canvas.DrawRectangle(pen, rect);
					this.TrackRectangle(rect, pen.Width);
				}

				public void FillRectangle(BrushEx brush, RectangleF rect)
				{
					this._canvas.FillRectangle(brush, rect);
					this.TrackRectangle(rect);
				}

				public void DrawEllipse(PenEx pen, RectangleF rect)
				{
					this._canvas.DrawEllipse(pen, rect);
					this.TrackEllipse(rect, pen.Width);
				}

				public void FillEllipse(BrushEx brush, RectangleF rect)
				{
					this._canvas.FillEllipse(brush, rect);
					this.TrackEllipse(rect);
				}

				public void DrawPolygon(PenEx pen, PointF[] polygon)
				{
					this._canvas.DrawPolygon(pen, polygon);
					this.TrackPolygon(polygon, pen.Width);
				}

				public void FillPolygon(BrushEx brush, PointF[] polygon)
				{
					this._canvas.FillPolygon(brush, polygon);
					this.TrackPolygon(polygon);
				}

				public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
				{
					this._canvas.DrawAndFillPath(pen, brush, path);
					// The combined path is tracked without widening by the pen width.
					this.TrackPath(path);
				}

				public void DrawString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format)
				{
					this._canvas.DrawString(value, font, brush, layoutRectangle, format);
				}

				bool IActionRenderer.RenderAction(IAction action, RectangleF area, int pageNumber)
				{
					// Returns false when the inner canvas cannot render actions.
					return this._canvas is IActionRenderer ar && ar.RenderAction(action, area, pageNumber);
				}

				public bool PreRender(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea)
				{
					// Returns true when the inner canvas has no pre-render hook, so rendering goes
					// ahead.
					return this._canvas is IReportDrawingCanvas csc ? csc.PreRender(layoutArea) : true;
				}

				public void PostRender(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea)
				{
					if (this._canvas is IReportDrawingCanvas csc)
					{
						csc.PostRender(layoutArea);
					}
				}
			}
		}

		/// <summary>
		/// A tracked element's Path gathers bounds and drawn geometry. ParticipatesInTracking is
		/// the opposite of the transparent flag given when the scope opened.
		/// </summary>
		private class InteractiveElement
		{
			public InteractiveElement(object element, string name, PathEx path, bool participatesInTracking)
			{
				Element = element;
				Name = name;
				Path = path;
				ParticipatesInTracking = participatesInTracking;
			}

			public object Element { get; private set; }

			public string Name { get; private set; }

			public PathEx Path { get; private set; }

			public bool ParticipatesInTracking { get; private set; }
		}

		/// <summary>
		/// Orders by ZIndex and falls back to each item's index in the gathered list when indices
		/// are equal. Example: two legends at z=2 keep their gathered order.
		/// </summary>
		private class ZOrderSort : IComparer<IMapDockableSubItem>
		{
			private readonly IList<IMapDockableSubItem> _collection;

			public ZOrderSort(IList<IMapDockableSubItem> collection)
			{
				_collection = collection;
			}

			int IComparer<IMapDockableSubItem>.Compare(IMapDockableSubItem x, IMapDockableSubItem y)
			{
				int xZ = x.ZIndex;
				int yZ = y.ZIndex;

				if (xZ == yZ)
				{
					// Both items come from the collection, so IndexOf gives their positions and
					// two different items are never equal.
					xZ = _collection.IndexOf(x);
					yZ = _collection.IndexOf(y);
				}

				if (xZ > yZ)
				{
					return 1;
				}

				if (xZ < yZ)
				{
					return -1;
				}

				return 0;
			}
		}
	}
}
