using System;
using System.Linq;
using System.Drawing;
using System.Numerics;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// As an IPointTransform, this class maps map coordinates to canvas twips through the chain
	/// built by InverseTransformationMatrix, and it passes itself as that transform to the tile and
	/// element renderers.
	/// </summary>
	internal sealed class MapRenderer2 : IMapComponent, IPointTransform
	{
		/// <summary>
		/// Computes meridian and parallel positions and their labels once, in the constructor, from
		/// the viewport's map limits. RenderGrid reads the results and later attaches sampled
		/// points to these same GridLine objects.
		/// </summary>
		private class GridLineBuilder
		{
			public GridLineBuilder(IMapViewport mapViewport, ITextMetricsProvider textMetricsProvider, IFormatProvider formatProvider)
			{
				if (mapViewport == null)
					throw new ArgumentNullException(nameof(mapViewport));
				if (textMetricsProvider == null)
					throw new ArgumentNullException(nameof(textMetricsProvider));

				m_mapViewport = mapViewport;
				m_textMetricsProvider = textMetricsProvider;
				m_formatProvider = formatProvider;

				m_mapLowerLimit = new PointF((float)m_mapViewport.MapLimits.MinimumX, (float)m_mapViewport.MapLimits.MinimumY);
				m_mapUpperLimit = new PointF((float)m_mapViewport.MapLimits.MaximumX, (float)m_mapViewport.MapLimits.MaximumY);
				MeridianLines = GenerateMeridiansGridLines();
				ParallelLines = GenerateParallelsGridLines();
			}

			internal IEnumerable<GridLine> MeridianLines { get; private set; }

			internal IEnumerable<GridLine> ParallelLines { get; private set; }

			private IEnumerable<GridLine> GenerateMeridiansGridLines()
			{
				var meridians = m_mapViewport.MapMeridians;

				// A NaN interval means automatic. GetIdealInterval then aims at about 20
				// meridians, and limits spanning exactly -180 to 180 give an interval of 20.
				var meridianIdealInterval = !double.IsNaN(meridians.Interval) ? meridians.Interval : GetIdealInterval(180, -180, m_mapUpperLimit.X, m_mapLowerLimit.X, 20);
				var meridianPositions = GeneratePositions(meridianIdealInterval, m_mapLowerLimit.X, m_mapUpperLimit.X);
				return GenerateGridLines(meridians, meridianPositions, true);
			}

			private IEnumerable<GridLine> GenerateParallelsGridLines()
			{
				var parallels = m_mapViewport.MapParallels;

				// Parallels use the same rule with 10 steps, so limits spanning exactly -90 to 90
				// give an interval of 10.
				var parallelIdealInterval = !double.IsNaN(parallels.Interval) ? parallels.Interval : GetIdealInterval(90, -90, m_mapUpperLimit.Y, m_mapLowerLimit.Y, 10);
				var parallelPositions = GeneratePositions(parallelIdealInterval, m_mapLowerLimit.Y, m_mapUpperLimit.Y);
				return GenerateGridLines(parallels, parallelPositions, false);
			}

			/// <summary>
			/// Labels are formatted and measured only when ShowLabels is on. Otherwise Label stays
			/// null and LabelSize stays empty.
			/// </summary>
			private IEnumerable<GridLine> GenerateGridLines(IMapGridLines gridLines, IEnumerable<double> positions, bool hasLongitude)
			{
				var values = new List<GridLine>();
				foreach (var position in positions)
				{
					var gridLine = new GridLine {Position = position};
					if (gridLines.ShowLabels)
					{
						gridLine.Label = GetText(gridLine.Position, gridLines.Style);
						gridLine.LabelSize = GetLabelSize(gridLine.Label, gridLines.Style);
					}
					values.Add(gridLine);
				}
				return values;
			}

			private static IEnumerable<double> GeneratePositions(double interval, double lowerLimit, double upperLimit)
			{
				var values = new List<double>();
				// Written as a negated greater-than so that a NaN interval, as well as a zero or
				// negative one, yields no positions.
				if (!(interval > 0))
					return values;

				// When the limits straddle zero, positions are counted outward from 0, so 0 is
				// always a position. For example, -30..50 with interval 20 walks up to 0, 20, 40
				// and down to -20 (-40 is below -30), giving -20, 0, 20, 40 once sorted.
				if (lowerLimit.LesserThan(0) && upperLimit.GreaterThan(0))
				{
					for (var value = 0.0; value.LesserEqual(upperLimit); value += interval)
						values.Add(value);

					for (var value = -interval; value.GreaterEqual(lowerLimit); value -= interval)
						values.Add(value);
				}
				else if (upperLimit.GreaterThan(0))
				{
					// When the lower limit is at or above zero, positions start at the first
					// multiple of the interval not below it. For 15..70 with interval 20,
					// Ceiling(0.75) is 1, giving 20, 40, 60. A lower limit of exactly 0 also lands
					// here and starts at 0.
					for (var value = System.Math.Ceiling(lowerLimit / interval) * interval; value.LesserEqual(upperLimit); value += interval)
						values.Add(value);
				}
				else if (upperLimit.LesserEqual(0))
				{
					// Limits entirely at or below zero walk down from the highest multiple not above
					// the upper limit.
					for (var value = System.Math.Floor(upperLimit / interval) * interval; value.GreaterEqual(lowerLimit); value -= interval)
						values.Add(value);
				}

				// Sorting merges the upward and downward runs of the zero-straddling case. OrderBy
				// is lazy, so the order is applied on each enumeration.
				return values.OrderBy(v => v);
			}

			/// <summary>
			/// When the limits equal the full range, maxSteps itself is returned as the interval.
			/// Otherwise the span divided by maxSteps is rounded up at its own power of ten. For
			/// 0..45 with 20 steps, delta is 2.25, Log10 gives 0.35, which truncates to 0, so
			/// magnitude is 1 and the interval is 3. The int cast truncates toward zero, so a delta
			/// of 0.5 also gets magnitude 1 and interval 1.
			/// </summary>
			private static double GetIdealInterval(double maxValue, double minValue, double maxPosition, double minPosition, double maxSteps)
			{
				if (maxValue.Equal(maxPosition) && minValue.Equal(minPosition))
					return maxSteps;
				var delta = (maxPosition - minPosition) / maxSteps;
				var magnitude = System.Math.Pow(10, (int)System.Math.Log10(delta));
				return System.Math.Ceiling(delta / magnitude) * magnitude;
			}

			private SizeF GetLabelSize(string text, IStyle style)
			{
				var format = new StringFormatEx { Alignment = StringAlignmentEx.Center, LineAlignment = StringLineAlignmentEx.Center };
				// Uses the extended style's FontInfo when the style provides one; otherwise builds
				// one from the style's font settings.
				var font = style is IStyleExtended fx ? fx.FontInfo : new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight, style.TextDecoration);
				// Width and height are unbounded, so the label is measured at its natural
				// single-block size.
				var size = m_textMetricsProvider.MeasureString(font, text, style, format, float.MaxValue, float.MaxValue);
				return new SizeF(size.Width, size.Height);
			}

			private string GetText(double value, IStyle style)
			{
				// Formats with the style's Format string and the provider passed to Layout.
				return value.ToString(style.Format, m_formatProvider);
			}

			private readonly IMapViewport m_mapViewport;
			private readonly ITextMetricsProvider m_textMetricsProvider;
			private readonly IFormatProvider m_formatProvider;
			private readonly PointF m_mapLowerLimit;
			private readonly PointF m_mapUpperLimit;

		}

		/// <summary>
		/// Position is the X limit value for a meridian or the Y value for a parallel. Points is
		/// filled by CurvesConnectAcrossOrigin, and Label and LabelSize by GridLineBuilder.
		/// LabelRect and LabelAnchor aren't assigned in this file.
		/// </summary>
		public class GridLine
		{
			public string Label { get; set; }
			public SizeF LabelSize { get; set; }
			public RectangleF LabelRect { get; set; }
			public double Position { get; set; }
			public IEnumerable<PointF> Points { get; set; }
			public PointF? LabelAnchor { get; set; }
		}

		public const float TWIPSPERPOINT = 20;	// 1 twips = 1/20 pt
		/// <summary>
		/// Number of samples for each grid line that the projection curves; straight grid lines use
		/// two samples.
		/// </summary>
		private const int GridLineCurvePointsNumber = 100;

		/// <summary>
		/// Fixed font and colors for the banner, error and limit messages drawn through
		/// RenderMessage.
		/// </summary>
		private static class MapLabelStyle
		{
			public const string FontName = "Tahoma";
			public const float FontSize = 9;
			public static readonly Color ForeColor = Color.FromArgb(0xFF, 0xFF, 0, 0);
			public static readonly Color BackColor = Color.FromArgb(0xAA, 0xFF, 0xFF, 0xFF);
			public static readonly Color BorderColor = Color.FromArgb(0xAA, 0xC8, 0xC8, 0xC8);
		}

		private static class CopyrightStyle
		{
			public const string FontName = "Tahoma";
			public const float FontSize = 7;
			public static readonly Color ForeColor = Color.FromArgb(0xFF, 0x7D, 0x7D, 0x7D);
		}

		/// <summary>
		/// Cached map-to-canvas transform. Null marks it stale, and InverseTransformationMatrix
		/// rebuilds it on next use.
		/// </summary>
		private IPointTransform m_mappingCoordinates;
		private RectangleF m_canvasViewRect;
		private RectangleF m_mapViewRect;
		private MapCoordinateSystem m_coordinateSystem;
		private MapProjection m_projection;
		private float m_centerAtProjX;
		private float m_centerAtProjY;
		private float m_centerX;
		private float m_centerY;
		private MapViewCenterUnits m_centerUnits;
		private float m_zoom;
		private IMapViewport MapViewport { get; }
		private readonly IMapLicenseProvider m_licenseProvider;
		private readonly IItemCollection<IMapLayer> m_allLayers;
		private GridLineBuilder m_gridDescription;
		/// <summary>
		/// Filled by RenderContent and cleared at the start of each Render; RenderErrors draws only
		/// the first entry.
		/// </summary>
		private readonly List<string> m_renderingErrors = new List<string>();
		private readonly List<string> m_tileCopyrights = new List<string>();
		/// <summary>
		/// Caps handed to ElementLimiter; because one limiter spans all vector layers in a pass,
		/// these act as totals.
		/// </summary>
		private readonly int? m_maximumElementCount;
		private readonly int? m_maximumPointCount;
		private readonly IMapTileProviderFactory m_tileProviderFactory;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapRenderer2"/> class.
		/// </summary>
		/// <param name="viewport">The viewport to be based upon.</param>
		/// <param name="licenseProvider">The component to retrieve license-related information from.</param>
		/// <param name="layers">The layers the map contains.</param>
		/// <param name="map">The map used for rendering environment information.</param>
		/// <param name="tileProviderFactory">The factory to create objects which load and provide the map tiles</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="viewport"/> is <see langword="null" />
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="layers"/> is <see langword="null" />
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="map"/> is <see langword="null" />
		/// </exception>
		public MapRenderer2(IMapViewport viewport, IMapLicenseProvider licenseProvider, IEnumerable<IMapLayer> layers, IMap map, IMapTileProviderFactory tileProviderFactory)
		{
			// layers, map, viewport and licenseProvider are required, but tileProviderFactory
			// isn't checked; it is used only when a visible tile layer is rendered.
			if (layers == null)
				throw new ArgumentNullException(nameof(layers));
			if (map == null)
				throw new ArgumentNullException(nameof(map));
			this.MapViewport = viewport ?? throw new ArgumentNullException(nameof(viewport));
			this.m_licenseProvider = licenseProvider ?? throw new ArgumentNullException(nameof(licenseProvider));
			m_allLayers = layers.ToItemCollection();
			m_tileProviderFactory = tileProviderFactory;
			m_maximumElementCount = map.MaximumSpatialElementCount;
			m_maximumPointCount = map.MaximumTotalPointCount;

			// Default view is centered at 50% both ways at 100% zoom. These values stay in effect
			// while the viewport has no MapView.
			m_centerX = 50;
			m_centerY = 50;
			m_centerUnits = MapViewCenterUnits.Percents;
			m_zoom = 100;
		}

		public float CenterX
		{
			get => m_centerX;
			set
			{
				// Each setter invalidates the cached transform before storing its value, so the
				// next Transform call rebuilds the transform with the new setting.
				SetDirty();
				m_centerX = value;
			}
		}

		public float CenterY
		{
			get => m_centerY;
			set
			{
				SetDirty();
				m_centerY = value;
			}
		}

		public MapViewCenterUnits CenterUnits
		{
			get => m_centerUnits;
			set
			{
				SetDirty();
				m_centerUnits = value;
			}
		}

		public float Zoom
		{
			get => m_zoom;

			set
			{
				SetDirty();
				m_zoom = value;
			}
		}
		public MapCoordinateSystem CoordinateSystem
		{
			get => m_coordinateSystem;

			set
			{
				SetDirty();
				m_coordinateSystem = value;
			}
		}

		/// <summary>
		/// Gets of sets the map projection.
		/// </summary>
		/// <value>
		/// The map projection.
		/// </value>
		public MapProjection Projection
		{
			get => m_projection;

			set
			{
				SetDirty();
				m_projection = value;
			}
		}

		/// <summary>
		/// Gets or sets the center (in projection space) of the map viewport X.
		/// </summary>
		/// <value>
		/// The center X.
		/// </value>
		public float ProjectionCenterX
		{
			get => m_centerAtProjX;

			set
			{
				SetDirty();
				m_centerAtProjX = value;
			}
		}

		/// <summary>
		/// Gets or sets the center (in projection space) of the map viewport Y.
		/// </summary>
		/// <value>
		/// The center Y.
		/// </value>
		public float ProjectionCenterY
		{
			get => m_centerAtProjY;

			set
			{
				SetDirty();
				m_centerAtProjY = value;
			}
		}

		/// <summary>
		/// Gets or sets the rectangle on the canvas (in twips) defining the map area.
		/// </summary>
		/// <value>
		/// The rectangle on the canvas space.
		/// </value>
		public RectangleF CanvasViewRect
		{
			get => m_canvasViewRect;
			set
			{
				SetDirty();
				m_canvasViewRect = value;
			}
		}

		/// <summary>
		/// Gets or sets the map viewport rectangle (in map coordinates).
		/// </summary>
		/// <value>
		/// The rectangle on the map space.
		/// </value>
		public RectangleF MapViewRect
		{
			get => m_mapViewRect;
			set
			{
				SetDirty();
				m_mapViewRect = value;
			}
		}

		/// <summary>
		/// Determines whether the specified <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapLayer"/> is visible based on current state of the viewport.
		/// </summary>
		/// <param name="layer">The layer to check.</param>
		/// <returns>
		/// <see langword="true" /> if the specified <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapLayer"/> is visible; otherwise, <see langword="false" />.
		/// </returns>
		public bool IsLayerVisible(IMapLayer layer)
		{
			switch (layer.VisibilityMode)
			{
				case MapVisibilityMode.Hidden:
					return false;
				case MapVisibilityMode.ZoomBased:
					// The zoom range is inclusive at both ends: with MinZoom 50 and MaxZoom 150,
					// the layer shows at Zoom 50 and at 150. Only the default branch checks the
					// projection, so a ZoomBased tile layer is judged by zoom alone.
					return layer.MinZoom <= Zoom && Zoom <= layer.MaxZoom;
				default:
					// hide tile layer for non-Mercator projections:
					if (layer is IMapTileLayer && Projection != MapProjection.Mercator)
						return false;
					return true;
			}
		}

		/// <summary>
		/// Measures this instance of an Map.
		/// </summary>
		/// <param name="tm">ITextMetricsProvider instance.</param>
		/// <param name="canvas">IDrawingCanvas instance.</param>
		/// <param name="constraints">Given constraints.</param>
		/// <returns>
		/// Requested map size when measuring.
		/// </returns>
		public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
		{
			// Always returns an empty size; the map requests no size of its own.
			return SizeF.Empty;
		}

		/// <summary>
		/// Performs and caches layout-specific calculations.
		/// </summary>
		/// <param name="tm">ITextMetricsProvider instance.</param>
		public void Layout(ITextMetricsProvider tm, IFormatProvider formatProvider)
		{
			// Must run before RenderGrid, which reads m_gridDescription. A new builder has no
			// points on its grid lines, so the grid is resampled after each Layout.
			m_gridDescription = new GridLineBuilder(MapViewport, tm, formatProvider);
		}

		/// <summary>
		/// Renders the errors occurred during tile rendering.
		/// </summary>
		/// <param name="device">The device.</param>
		public void RenderErrors(IMapRenderDevice device)
		{
			// Only the first tile error is shown, even when several layers failed. Render clears
			// the list, so this reflects the last pass.
			if (m_renderingErrors.Count > 0)
			{
				RenderMapError(device, m_renderingErrors[0]);
			}
			// The banner appears only when unlicensed and its text isn't blank; it can be drawn
			// alongside an error message.
			if (!m_licenseProvider.IsLicensed)
			{
				if (!string.IsNullOrWhiteSpace(m_licenseProvider.MapLicenseBanner))
				{
					RenderBanner(device, m_licenseProvider.MapLicenseBanner);
				}
			}
		}

		/// <summary>
		/// Renders the tile copyrights.
		/// </summary>
		/// <param name="device">The device.</param>
		public void RenderTileCopyrights(IMapRenderDevice device)
		{
			if (m_tileCopyrights.Count > 0)
			{
				RenderTileCopyright(device.Canvas, m_tileCopyrights[0]);
			}
		}

		/// <summary>
		/// Renders the specified <see cref="GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice"/> device.
		/// </summary>
		/// <param name="device">The device.</param>
		/// <param name="viewportRect">The rectangle size (in twips) containing the viewport.</param>
		public void Render(IMapRenderDevice device, RectangleF viewportRect)
		{
			// Layout runs first so that grid positions follow the viewport's current limits.
			Layout(device.TextMetricsProvider, device.Culture);
			var canvas = device.Canvas;

			var margin = MapViewport.ContentMargin.ToTwips();

			// ContentMargin is removed from each side: a viewport at 0,0 sized 1000x800 with
			// margin 50 gives 50,50 sized 900x700. The map is fitted into this inner rectangle,
			// while the shadow, backdrop, clip, grid bounds and border use the full viewportRect.
			var canvasViewRect = new RectangleF(viewportRect.X + margin, viewportRect.Y + margin, viewportRect.Width - 2 * margin, viewportRect.Height - 2 * margin);

			var limits = MapViewport.MapLimits;
			var mapRect = new RectangleF(
				(float) limits.MinimumX,
				(float) limits.MinimumY,
				(float) (limits.MaximumX - limits.MinimumX),
				(float) (limits.MaximumY - limits.MinimumY));

			CanvasViewRect = canvasViewRect;
			MapViewRect = mapRect;
			Projection = MapViewport.MapProjection;
			CoordinateSystem = MapViewport.MapCoordinateSystem;
			// NaN projection centers become 0.
			Func<double, float> toFloat = v => !double.IsNaN(v) ? (float)v : 0;
			ProjectionCenterX = toFloat(MapViewport.ProjectionCenterX);
			ProjectionCenterY = toFloat(MapViewport.ProjectionCenterY);

			// Without a MapView, center and zoom keep their previous values, which are the
			// constructor defaults on the first render.
			var view = MapViewport.MapView;
			if (view != null)
			{
				CenterX = (float) view.CenterX;
				CenterY = (float) view.CenterY;
				CenterUnits = view.CenterUnits;
				Zoom = (float) view.Zoom;
			}

			// Must follow all the property assignments above: CalculateScaleFactor calls
			// Transform, which builds the cached transform from them.
			MapViewport.ScaleFactor = CalculateScaleFactor();
			canvas.RenderShadow(MapViewport.Style, viewportRect, MapViewport.ShadowIntensity);

			// Render viewport backdrop
			canvas.RenderBackdrop(MapViewport.Style, viewportRect);

			//reset lists of errors and copyrights:
			m_renderingErrors.Clear();
			// Cleared before content is drawn, so RenderErrors and RenderTileCopyrights show only
			// this pass's results.
			m_tileCopyrights.Clear();

			try
			{
				// Clips to the viewport. The finally block restores the state even if a layer
				// throws, and the border is drawn after PopState, so it isn't clipped.
				canvas.PushState();
				canvas.IntersectClip(viewportRect);

				// GridUnderContent decides whether the grid is drawn before or after the layers;
				// exactly one of the two calls runs.
				if (MapViewport.GridUnderContent)
					RenderGrid(device.Canvas, viewportRect);

				// Render viewport content here
				RenderContent(device);

				if (!MapViewport.GridUnderContent)
					RenderGrid(device.Canvas, viewportRect);
			}
			finally
			{
				canvas.PopState();
			}

			canvas.RenderBorder(MapViewport.Style, viewportRect);
		}

		/// <summary>
		/// Finds the latitude shown at the vertical center of the content and measures the
		/// projected twips length of that parallel across the longitude limits. It returns the
		/// constant times the cosine of that latitude times the longitude span, divided by 360 and
		/// by that length.
		/// </summary>
		private float CalculateScaleFactor()
		{
			var mapLimits = MapViewport.MapLimits;
			var yLower = mapLimits.MinimumY;
			var yUpper = mapLimits.MaximumY;
			var xLower = (float) mapLimits.MinimumX;
			var xUpper = (float) mapLimits.MaximumX;

			//crazy case, but could happen
			if (yUpper - yLower < double.Epsilon)
				return 0;

			float latitudeAsInLinearEquator;
			// With Coordinates units and a numeric CenterY, that value is used directly as the
			// latitude.
			if (CenterUnits == MapViewCenterUnits.Coordinates
				&& !float.IsNaN(CenterY))
			{
				latitudeAsInLinearEquator = CenterY;
			}
			else
			{
				// 1. For percents we perform calculation of the map content center
				//    like it's center of the map element.
				// 2. CenterX is ignored because it doesn't affect the position of the map center
				//    (the center always keeps its own X coordinate inside the viewport).
				var lat = (float) yLower;
				var lat2 = (float) yUpper;
				var lon = (xUpper + xLower) / 2;
				var latCenterParam = float.IsNaN(CenterY) ? 50 : CenterY;

				var pts = Transform(new PointF[] {new PointF(lon, lat), new PointF(lon, lat2)}).ToArray();
				// Twips Y of the content center. pts[0] is the lower limit and pts[1] the upper
				// one, and the output Y axis is flipped, so pts[1].Y is smaller. With 700 and 100
				// and a center of 50, this gives 100 - 50*(-600)/100 = 400, the midpoint; a center
				// of 25 gives 250, nearer the upper limit.
				var mapContentCenterTwips = pts[1].Y - latCenterParam * (pts[1].Y - pts[0].Y) / 100;

				//let's find the optimal point (latitude) right on the equator line:
				latitudeAsInLinearEquator = CurveMath.Min((float) yLower, (float) yUpper, v =>
				{
					var ptProjected = Transform(new PointF[] { new PointF(lon, v) }).First();
					return Math.Abs(ptProjected.Y - mapContentCenterTwips);
				}, 1f).X;
			}

			// The chosen latitude is clamped into the map's Y limits.
			latitudeAsInLinearEquator = (float) Math.Max(latitudeAsInLinearEquator, yLower);
			latitudeAsInLinearEquator = (float) Math.Min(latitudeAsInLinearEquator, yUpper);

			//let's calculate the distance represented by 1 degree (at the found equator line):
			var lengthOfParallelsArc = GetParallelArcLength(latitudeAsInLinearEquator, xLower, xUpper);
			var longitudeRange = Math.Abs(xUpper - xLower);
			// Multiplying by 2π/360 converts degrees to radians for Math.Cos.
			return (float) ((40075.017986394196 * Math.Cos(latitudeAsInLinearEquator * 2 * Math.PI / 360) * longitudeRange) / 360 / lengthOfParallelsArc);
		}

		private float GetParallelArcLength(float latitude, float lowerLongitude, float upperLongitude)
		{
			// Length, in canvas units, of the projected parallel at this latitude between the two
			// longitudes, from CurveMath.Length with 512 as its last argument.
			return CurveMath.Length(lon => Transform(new PointF[] { new PointF(lon, latitude) }).First(), lowerLongitude, upperLongitude, 512);
		}

		private void RenderContent(IMapRenderDevice device)
		{
			// Where is lazy, so visibility is tested inside the loop with the current Zoom and
			// Projection, and layers keep their collection order.
			var visibleLayers = m_allLayers.Where(IsLayerVisible);
			// One limiter is shared by all layers, so earlier layers use up the caps before later
			// ones are reached.
			var elementCounter = new ElementLimiter(m_maximumElementCount, m_maximumPointCount);
			foreach (var layer in visibleLayers)
			{
				if (layer is IMapTileLayer tileLayer)
				{
					try
					{
						var tileProvider = m_tileProviderFactory.CreateProvider(tileLayer);
						// Zoom is the value Render took from MapView, or the default when there is
						// no view.
						MapTileRenderer.Render(device, this, tileLayer, tileProvider, CanvasViewRect, MapViewport.MapLimits, Zoom);
						if (!string.IsNullOrEmpty(tileProvider.Copyright))
							m_tileCopyrights.Add(tileProvider.Copyright);
					}
					catch (Exception ex)
					{
						m_renderingErrors.Add(ex.Message);
					}
					continue;
				}

				// Vector layer
				if (!(layer is IMapVectorLayer vectorLayer))
					continue;
				// The tracked area is disposed after the layer's elements render. The second
				// argument tells whether the layer's resolved element action is empty.
				using (var trackInteractiveArea = device.TrackInteractiveArea(layer, GrapeCity.ActiveReports.Rendering.Components.Map.Map.ResolveElementAction(layer).IsActionEmpty()))
				{
					// Elements pass through the limiter, which counts them against the shared
					// caps.
					var elements = elementCounter.Enumerate(vectorLayer.Elements);
					var vectorLayerRenderer = new MapElementRenderer2(elements);
					vectorLayerRenderer.Render(device, this);
				}
			}

			// The point-limit message takes precedence; the element-limit message is shown only
			// when the point limit wasn't reached, so at most one appears.
			if (elementCounter.IsPointsLimitReached)
			{
				RenderMaxTotalPointCountReachedError(device);
			}

			if (elementCounter.IsElementsLimitReached && elementCounter.IsPointsLimitReached == false)
			{
				RenderMaxSpatialElementCountReachedError(device);
			}
		}

		/// <summary>
		/// Renders the grid.
		/// </summary>
		/// <param name="canvas">The canvas.</param>
		/// <param name="gridBounds">The grid bounds area the grid is to occupy.</param>
		public void RenderGrid(IDrawingCanvas canvas, RectangleF gridBounds)
		{
			// A grid set is drawn when it isn't hidden, its interval is NaN (automatic) or at
			// least float.Epsilon in magnitude, and its color isn't transparent. An interval of 0
			// therefore hides the set.
			Func<IMapGridLines, bool> isVisible = gridLines => !gridLines.Hidden &&
															(double.IsNaN(gridLines.Interval) || Math.Abs(gridLines.Interval) >= float.Epsilon) &&
															!(gridLines.Style.Color.ToColor().IsTransparent());
			var meridiansVisible = isVisible(MapViewport.MapMeridians);
			var parallelsVisible = isVisible(MapViewport.MapParallels);

			canvas.PushState();
			try
			{
				var labelsRenderer = new GridRenderer(MapViewRect, InverseTransformationMatrix);

				//Calculating a clip path for grid lines to not exceed the map's element bounds
				var gridClipPath = new PathEx();
				gridClipPath.AddRectangle(gridBounds);

				// Labels are drawn before IntersectClip narrows the canvas clip, and they receive
				// gridClipPath themselves. Meridian labels also receive the parallel lines when
				// parallels are visible.
				if (parallelsVisible && MapViewport.MapParallels.ShowLabels)
					labelsRenderer.Render(canvas, m_gridDescription.ParallelLines.ToArray(), MapViewport.MapParallels, false, null, gridBounds, gridClipPath);
				if (meridiansVisible && MapViewport.MapMeridians.ShowLabels)
					labelsRenderer.Render(canvas, m_gridDescription.MeridianLines.ToArray(), MapViewport.MapMeridians, true, parallelsVisible ? m_gridDescription.ParallelLines : null, gridBounds, gridClipPath);

				canvas.IntersectClip(gridClipPath);
				if (parallelsVisible)
				{
					using (var parallelsPen = canvas.CreateBorderPen(MapViewport.MapParallels.Style))
					{
						// Parallels are sampled along X across MapViewRect, curved only for
						// HammerAitoff and Bonne, and never joined at the origin.
						CurvesConnectAcrossOrigin(m_gridDescription.ParallelLines, MapViewRect.Left, MapViewRect.Width + MapViewRect.Left, Project180DegreesLatitudeTo90DegreesLatitude, true, false);
						RenderGridLines(canvas, m_gridDescription.ParallelLines, parallelsPen, Project180DegreesLatitudeTo90DegreesLatitude);
					}
				}
				if (meridiansVisible)
				{
					using (var meridiansPen = canvas.CreateBorderPen(MapViewport.MapMeridians.Style))
					{
						// Meridians are sampled along Y across MapViewRect, curved for the
						// projections listed in Project90DegreesLatitudeTo180DegreesLatitude, and
						// joined at 0 when the range straddles it.
						CurvesConnectAcrossOrigin(m_gridDescription.MeridianLines, MapViewRect.Top, MapViewRect.Height + MapViewRect.Top, Project90DegreesLatitudeTo180DegreesLatitude, false, true);
						RenderGridLines(canvas, m_gridDescription.MeridianLines, meridiansPen, Project90DegreesLatitudeTo180DegreesLatitude);
					}
				}
			}
			finally
			{
				canvas.PopState();
			}
		}

		/// <summary>
		/// Drops the cached transform; InverseTransformationMatrix rebuilds it lazily.
		/// </summary>
		private void SetDirty()
		{
			m_mappingCoordinates = null;
		}

		/// <summary>
		/// Gets an inverse transformation matrix used for transforming points on the map surface.
		/// </summary>
		/// <value>
		/// The inverse transformation matrix.
		/// </value>
		private IPointTransform InverseTransformationMatrix
		{
			get
			{
				if (m_mappingCoordinates == null)
				{
					var mapSrcBounds = ExpandProjectionRect(ConvertCoordinatesToGeographic(MapViewRect, CoordinateSystem), Projection);
					// Uniform scale that fits the projected bounds inside the canvas rectangle,
					// times Zoom/100. A 9000x4500 canvas with 360x180 bounds gives min(25, 25) =
					// 25; at Zoom 200 this becomes 50.
					var scaling = Math.Min(m_canvasViewRect.Width / mapSrcBounds.Width, m_canvasViewRect.Height / mapSrcBounds.Height) * Zoom / 100;
					var mapSrcViewCenter = ViewPortCenterToViewPort(mapSrcBounds);
					// Offsets place the chosen center at the canvas center. Because M22 is
					// -scaling, a projected Y maps to -y*scaling + ty, and the helper returns Y
					// already negated, so the center lands at mid-height. The flip puts larger Y
					// values higher on the canvas.
					var tx = m_canvasViewRect.Left + m_canvasViewRect.Width / 2 - mapSrcViewCenter.X * scaling;
					var ty = m_canvasViewRect.Top + m_canvasViewRect.Height / 2 - mapSrcViewCenter.Y * scaling;
					var transformationOutputSpace = new Matrix3x2(scaling, 0f,
						0f, -scaling,
						tx, ty);

					// The magic: first we project via geographical projection on view input space (defined by MapViewport.MapViewRect),
					// and then we scale into output space (like orthographic projection)
					m_mappingCoordinates = MapTransforms.Concat(ProjectionTransform.Create(Projection, ProjectionCenterX, ProjectionCenterY), new AffineTransform(transformationOutputSpace));
				}
				return m_mappingCoordinates;
			}
		}

		/// <summary>
		/// Returns the view center in projected space, with Y negated to match the flipped row of
		/// the output matrix.
		/// </summary>
		private PointF ViewPortCenterToViewPort(RectangleF viewPort)
		{
			PointF center;
			switch (CenterUnits)
			{
				case MapViewCenterUnits.Percents:
					// CenterX is measured from the left edge, and CenterY so that a larger value
					// means a larger Y. With bounds top -90, height 180 and CenterY 75, Y is -(-90
					// + 45) = 45.
					return new PointF()
					{
						X = viewPort.Left + CenterX / 100 * viewPort.Width,
						Y = -(viewPort.Top + (100 - CenterY) / 100 * viewPort.Height)
					};

				case MapViewCenterUnits.Coordinates:
					// NaN coordinates fall back to the middle of the bounds.
					if (double.IsNaN(CenterX) || double.IsNaN(CenterY))
					{
						return new PointF
						{
							X = viewPort.Left + viewPort.Width / 2,
							Y = -(viewPort.Top + viewPort.Height / 2)
						};	
					}
					// Coordinates are projected with the same projection and center as the
					// transform.
					center = ProjectionTransform.Create(Projection, ProjectionCenterX, ProjectionCenterY).Transform(new []
					{
						new PointF(CenterX, CenterY)
					}).First();
					return new PointF()
					{
						X = center.X,
						Y = -center.Y
					};
			}

			// Any other units value throws.
			throw new InvalidOperationException("Unsupported center units: " + CenterUnits);
		}

		private static T Limit<T>(T value, T minValue, T maxValue) where T : IComparable<T>
		{
			if (value.CompareTo(minValue) < 0)
				return minValue;

			if (value.CompareTo(maxValue) > 0)
				return maxValue;

			return value;
		}

		/// <summary>
		/// We assume that map difference in longitudes must be at most 360.
		/// </summary>
		private RectangleF ConvertCoordinatesToGeographic(RectangleF rect, MapCoordinateSystem coordinateSystem)
		{
			// Only Geographic rectangles are clamped: X to ±180, Y to ±90, width to at most 360
			// and height to at most 180. Width and height aren't reduced when X or Y is clamped.
			// Other systems are returned unchanged.
			if (coordinateSystem == MapCoordinateSystem.Geographic)
			{
				var x = Limit(rect.X, -180f, 180f);
				var y = Limit(rect.Y, -90f, 90f);
				var width = Math.Min(360, rect.Width);
				var height = Math.Min(180, rect.Height);
				return new RectangleF(x, y, width, height);
			}
			return rect;
		}

		/// <summary>
		/// The result is a new Bounding Geometry describing the source rectangle in target projection space
		/// for calculation purpose only.
		/// </summary>
		/// <param name="rect">Input rectangle (source space)</param>
		/// <param name="projection">Target projection</param>
		/// <returns></returns>
		private RectangleF ExpandProjectionRect(RectangleF rect, MapProjection projection)
		{
			var points = new List<PointF>
			{
				new PointF(rect.Left, rect.Top),
				new PointF(rect.Right, rect.Top),
				new PointF(rect.Left, rect.Bottom),
				new PointF(rect.Right, rect.Bottom)
			};

			// Mercator and the enum's default value are projected from the four corners only.
			// Other projections also get equator and central-meridian points when the rectangle
			// spans them.
			if (projection != default(MapProjection) && projection != MapProjection.Mercator)
			{
				//insert points for equator line and central meridian to the bounding rectangle
				if (rect.Top < 0f && rect.Bottom > 0f)
				{
					points.Add(new PointF(rect.Left, 0f));
					points.Add(new PointF(rect.Right, 0f));
				}

				if (rect.Left < ProjectionCenterX && rect.Right > ProjectionCenterX)
				{
					points.Add(new PointF(ProjectionCenterX, rect.Top));
					points.Add(new PointF(ProjectionCenterX, rect.Bottom));
				}

				//insert all points along lines of latitudes and longitudes to the bounding rectangle for these projections, which curve the meridians:
				if (Projection == MapProjection.Bonne && ProjectionCenterY != 0)
				{
					// For Bonne with a non-zero ProjectionCenterY (this check reads the Projection
					// property), each edge is sampled in 360 steps across and 180 down, at least
					// float.Epsilon apart. A width of 360 gives a step of 1, about 359 interior
					// points per horizontal edge.
					var stepX = rect.Width / 360;
					if (stepX < float.Epsilon)
						stepX = float.Epsilon;
					var stepY = rect.Height / 180;
					if (stepY < float.Epsilon)
						stepY = float.Epsilon;

					for (var y = rect.Top + stepY; y < rect.Bottom; y += stepY)
					{
						points.Add(new PointF(rect.Left, y));
						points.Add(new PointF(rect.Right, y));
					}
					for (var x = rect.Left + stepX; x < rect.Right; x += stepX)
					{
						points.Add(new PointF(x, rect.Top));
						points.Add(new PointF(x, rect.Bottom));
					}
				}
			}

			// Starting at the infinities lets the first projected point set all four edges of the
			// bounding box.
			var projectedRectLeft = float.PositiveInfinity;
			var projectedRectRight = float.NegativeInfinity;
			var projectedRectTop = float.PositiveInfinity;
			var projectedRectBottom = float.NegativeInfinity;

			foreach (var point in ProjectionTransform.Create(projection, ProjectionCenterX, ProjectionCenterY).Transform(points))
			{
				projectedRectLeft = Math.Min(projectedRectLeft, point.X);
				projectedRectRight = Math.Max(projectedRectRight, point.X);
				projectedRectTop = Math.Min(projectedRectTop, point.Y);
				projectedRectBottom = Math.Max(projectedRectBottom, point.Y);
			}

			return new RectangleF(
				projectedRectLeft,
				projectedRectTop,
				projectedRectRight - projectedRectLeft,
				projectedRectBottom - projectedRectTop);
		}

		/// <summary>
		/// Every map-to-canvas mapping goes through the cached chain, including the scale factor
		/// search, the grid lines and the layer renderers that receive this instance.
		/// </summary>
		public IEnumerable<PointF> Transform(IEnumerable<PointF> points)
		{
			return InverseTransformationMatrix.Transform(points);
		}

		private void RenderGridLines(IDrawingCanvas d2DCanvas, IEnumerable<GridLine> gridLines, PenEx pen, bool curve)
		{
			foreach (var gridLine in gridLines)
			{
				// Points are copied and projected. A curve with more than two points is drawn as a
				// smooth curve with tension 1 and a null brush (outline only); otherwise a
				// polyline is drawn, and lines with fewer than two points are skipped.
				var points = Transform(gridLine.Points.Select(pt => new PointF(pt.X, pt.Y))).ToArray();
				if (curve && points.Length > 2)
				{
					var path = new PathEx();
					path.AddCurve(points, 1f);
					d2DCanvas.DrawAndFillPath(pen, null, path);
				}
				else
				{
					if (points.Length < 2)
						continue;
					d2DCanvas.DrawLines(pen, points);
				}
			}
		}

		private static void CurvesConnectAcrossOrigin(IEnumerable<GridLine> gridLines, double lowerBound, double upperBound, bool curve, bool isPositionHorizontal, bool shouldConnect)
		{
			// Points are generated once per builder: if any line already has points, the whole
			// call returns.
			var glArray = gridLines as GridLine[] ?? gridLines.ToArray();
			//points are already generated
			if (glArray.Any(gl => gl.Points != null))
				return;

			var pointsNumber = 2;
			if (curve)
				pointsNumber = GridLineCurvePointsNumber;

			// Joining at the origin happens only when shouldConnect is set and the bounds straddle
			// 0.
			var connectOrigin = shouldConnect && lowerBound < 0 && upperBound > 0;
			foreach (var gridLine in glArray)
			{
				var points = new List<PointF>();
				gridLine.Points = points;
				// With bounds -60..60 and two samples, delta is 120. Step 0 adds -60; step 1, at
				// 60, first inserts 0 and then 60, giving three points: -60, 0, 60. With 100
				// samples, the 0 point is inserted before the first positive sample.
				var delta = Math.Abs(upperBound - lowerBound) / (pointsNumber - 1);
				var originConnected = false;
				for (var step = 0; step < pointsNumber; step++)
				{
					var position = (float) gridLine.Position;
					var curvePosition = (float) (lowerBound + step * delta);
					//connect axis
					if (curvePosition > 0 && connectOrigin && !originConnected)
					{
						points.Add(isPositionHorizontal ? new PointF(0, position) : new PointF(position, 0));
						originConnected = true;
					}
					points.Add(isPositionHorizontal ? new PointF(curvePosition, position) : new PointF(position, curvePosition));
				}
			}
		}

		/// <summary>
		/// Projections whose meridians are drawn as curves.
		/// </summary>
		private bool Project90DegreesLatitudeTo180DegreesLatitude
		{
			get
			{
				switch (Projection)
				{
					case MapProjection.Robinson:
					case MapProjection.Fahey:
					case MapProjection.Eckert3:
					case MapProjection.HammerAitoff:
					case MapProjection.Wagner3:
					case MapProjection.Bonne:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Projections whose parallels are drawn as curves.
		/// </summary>
		private bool Project180DegreesLatitudeTo90DegreesLatitude
		{
			get
			{
				switch (Projection)
				{
					case MapProjection.HammerAitoff:
					case MapProjection.Bonne:
						return true;
					default:
						return false;
				}
			}
		}

		private void RenderBanner(IMapRenderDevice device, string text)
		{
			// The banner sits at the top, and its vertical padding multiplier of 4 makes the box
			// taller.
			RenderMessage(device.Canvas, device.TextMetricsProvider, text, StringAlignmentEx.Near, 4);
		}

		private void RenderMapError(IMapRenderDevice device, string text)
		{
			// Error messages are centered vertically.
			RenderMessage(device.Canvas, device.TextMetricsProvider, text, StringAlignmentEx.Center, 1);
		}

		private void RenderMaxSpatialElementCountReachedError(IMapRenderDevice device)
		{
			// Both limit messages use resource texts and sit at the top.
			RenderMessage(device.Canvas, device.TextMetricsProvider, Resources.sau, StringAlignmentEx.Near, 1);
		}

		private void RenderMaxTotalPointCountReachedError(IMapRenderDevice device)
		{
			RenderMessage(device.Canvas, device.TextMetricsProvider, Resources.sav, StringAlignmentEx.Near, 1);
		}

		private void RenderMessage(IDrawingCanvas canvas, ITextMetricsProvider textMetricsProvider,
			string text, StringAlignmentEx verticalAlignment, int pixelSpaceMultiplicator)
		{
			// Padding and margin of 100 are in CanvasViewRect units.
			RenderText(canvas, textMetricsProvider, text,
				verticalAlignment, pixelSpaceMultiplicator, MapLabelStyle.FontName, MapLabelStyle.FontSize,
				100, 100, MapLabelStyle.ForeColor, MapLabelStyle.BackColor, MapLabelStyle.BorderColor);
		}

		private void RenderText(IDrawingCanvas canvas, ITextMetricsProvider textMetricsProvider,
			string text, StringAlignmentEx verticalAlignment, int pixelSpaceMultiplicator,
			string fontName, float fontSize,
			float padding, float margin,
			Color color, Color backgroundColor, Color borderColor)
		{
			var fontInfo = new FontInfo(fontName, fontSize);
			var format = new StringFormatEx
			{
				Alignment = StringAlignmentEx.Center,
				LineAlignment = StringLineAlignmentEx.Center,
				Trimming = StringTrimmingEx.None
			};
			// Text is measured against the area left after removing margin and padding on each
			// side, at least 1: a canvas width of 9000 allows 8600.
			var size = textMetricsProvider.MeasureString(
				fontInfo, text, null, format,
				Math.Max(1, CanvasViewRect.Width - margin * 2 - padding * 2),
				Math.Max(1, CanvasViewRect.Height - margin * 2 - padding * 2)
			);
			// Padding applies on each side horizontally; vertical padding is multiplied, so a text
			// height of 200 with multiplier 4 gives 200 + 800 = 1000.
			var backRectSize = new SizeF(size.Width + padding * 2, size.Height + padding * 2 * pixelSpaceMultiplicator);
			// Near alignment keeps the box one margin below the canvas top.
			var backRectTop = margin;
			switch (verticalAlignment)
			{
				case StringAlignmentEx.Center:
					backRectTop = CanvasViewRect.Height / 2 - backRectSize.Height / 2;
					break;
				case StringAlignmentEx.Far:
					backRectTop = CanvasViewRect.Height - backRectSize.Height - margin;
					break;
			}

			// The box is centered horizontally within CanvasViewRect and offset by its origin.
			var backRect = new RectangleF(
				CanvasViewRect.X + CanvasViewRect.Width / 2 - backRectSize.Width / 2,
				CanvasViewRect.Y + backRectTop,
				backRectSize.Width, backRectSize.Height);

			using (var colorBrush = canvas.CreateSolidBrush(color))
			using (var backBrush = canvas.CreateSolidBrush(backgroundColor))
			using (var borderPen = canvas.CreatePen(borderColor))
			{
				format.WrapMode = WrapMode.WordWrap;
				// Fill, text, then border, so the border is drawn over the background.
				canvas.FillRectangle(backBrush, backRect);
				canvas.DrawString(text, new FontInfo(fontName, fontSize),
					colorBrush, backRect, format);
				canvas.DrawRectangle(borderPen, backRect);
			}
		}

		private void RenderTileCopyright(IDrawingCanvas canvas, string text)
		{
			using (var brush = canvas.CreateSolidBrush(CopyrightStyle.ForeColor))
			{
				var format = new StringFormatEx
				{
					Alignment = StringAlignmentEx.Center,
					LineAlignment = StringLineAlignmentEx.Far,
					Trimming = StringTrimmingEx.None,
					WrapMode = WrapMode.WordWrap
				};
				var fontInfo = new FontInfo(CopyrightStyle.FontName, CopyrightStyle.FontSize);
				canvas.DrawString(text, fontInfo, brush, CanvasViewRect, format);
			}
		}
	}
}
