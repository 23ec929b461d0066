using GrapeCity.ActiveReports.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
  /// <summary>
  /// Passes itself as the IPointTransform to the tile renderer and the spatial element renderer, so
  /// every layer goes through the same cached projection and canvas fit as the grid.
  /// </summary>
  internal sealed class MapViewportRenderer : IMapMeasurableElement, IPointTransform
  {
    /// <summary>
    /// Number of samples along each curved grid line; straight grid lines get only their two end
    /// points.
    /// </summary>
    private const int GridLineCurvePointsNumber = 100;
    public const float TWIPSPERPOINT = 20f;
    /// <summary>
    /// Cached projection-plus-matrix transform. Null means Transformation must rebuild it on its
    /// next use.
    /// </summary>
    private IPointTransform transform;
    private System.Drawing.RectangleF canvasViewRect;
    private System.Drawing.RectangleF mapViewRect;
    private MapCoordinateSystem coordinateSystem;
    private MapProjection projection;
    private float projectionCenterX;
    private float projectionCenterY;
    private float centerX;
    private float centerY;
    private MapViewCenterUnits centerUnits;
    private float zoom;
    private readonly IMapViewport viewport;
    private readonly IMapLicenseProvider licenseProvider;
    private readonly IItemCollection<IMapLayer> layers;
    /// <summary>
    /// Replaced by Layout at every Render. The GridLine objects it holds gain their Points on the
    /// first RenderGrid after that.
    /// </summary>
    private MapViewportRenderer.GridLayout gridLayout;
    /// <summary>
    /// Element and point caps taken from the map. One limiter built from them is shared by all
    /// vector layers in a pass, so the caps apply to the viewport's total.
    /// </summary>
    private readonly int? maxElementCount;
    private readonly int? maxPointCount;
    private readonly IMapTileProviderFactory tileProviderFactory;
    /// <summary>
    /// Messages from tile layers that threw during the last Render. RenderErrors shows only the
    /// first one.
    /// </summary>
    private readonly List<string> errors = new List<string>();
    private readonly List<string> tileCopyrights = new List<string>();

    /// <summary>
    /// The defaults, 50/50 percent at zoom 100, center the projected map bounds and fit them to the
    /// canvas with no extra magnification. Render replaces them when the viewport has a MapView.
    /// </summary>
    public MapViewportRenderer(
      IMapViewport viewport,
      IMapLicenseProvider licenseProvider,
      IEnumerable<IMapLayer> layers,
      IMap map,
      IMapTileProviderFactory tileProviderFactory)
    {
      if (layers == null)
        throw new ArgumentNullException("layers");
      if (map == null)
        throw new ArgumentNullException("map");
      this.viewport = viewport ?? throw new ArgumentNullException(nameof (viewport));
      this.licenseProvider = licenseProvider ?? throw new ArgumentNullException(nameof (licenseProvider));
      this.layers = layers.ToItemCollection<IMapLayer>();
      this.tileProviderFactory = tileProviderFactory;
      this.maxElementCount = map.MaximumSpatialElementCount;
      this.maxPointCount = map.MaximumTotalPointCount;
      this.CenterX = 50f;
      this.CenterY = 50f;
      this.CenterUnits = MapViewCenterUnits.Percents;
      this.Zoom = 100f;
    }

    /// <summary>
    /// Like every view setter below, this clears the cached transform before storing the value.
    /// Assigning the same value again still forces a rebuild on the next Transform call.
    /// </summary>
    public float CenterX
    {
      get
      {
        return this.centerX;
      }
      set
      {
        this.ResetTransform();
        this.centerX = value;
      }
    }

    public float CenterY
    {
      get
      {
        return this.centerY;
      }
      set
      {
        this.ResetTransform();
        this.centerY = value;
      }
    }

    /// <summary>
    /// Selects how GetViewCenter and CalculateScaleFactor read CenterX and CenterY: as percentages
    /// of the projected bounds, or as map coordinates.
    /// </summary>
    public MapViewCenterUnits CenterUnits
    {
      get
      {
        return this.centerUnits;
      }
      set
      {
        this.ResetTransform();
        this.centerUnits = value;
      }
    }

    /// <summary>
    /// Percentage applied on top of the fit-to-canvas scale: 100 fits the projected limits exactly,
    /// and 200 doubles the scale (see Transformation).
    /// </summary>
    public float Zoom
    {
      get
      {
        return this.zoom;
      }
      set
      {
        this.ResetTransform();
        this.zoom = value;
      }
    }

    public MapCoordinateSystem CoordinateSystem
    {
      get
      {
        return this.coordinateSystem;
      }
      set
      {
        this.ResetTransform();
        this.coordinateSystem = value;
      }
    }

    public MapProjection Projection
    {
      get
      {
        return this.projection;
      }
      set
      {
        this.ResetTransform();
        this.projection = value;
      }
    }

    public float ProjectionCenterX
    {
      get
      {
        return this.projectionCenterX;
      }
      set
      {
        this.ResetTransform();
        this.projectionCenterX = value;
      }
    }

    public float ProjectionCenterY
    {
      get
      {
        return this.projectionCenterY;
      }
      set
      {
        this.ResetTransform();
        this.projectionCenterY = value;
      }
    }

    public System.Drawing.RectangleF CanvasViewRect
    {
      get
      {
        return this.canvasViewRect;
      }
      set
      {
        this.ResetTransform();
        this.canvasViewRect = value;
      }
    }

    public System.Drawing.RectangleF MapViewRect
    {
      get
      {
        return this.mapViewRect;
      }
      set
      {
        this.ResetTransform();
        this.mapViewRect = value;
      }
    }

    /// <summary>
    /// Applied by RenderLayers as a filter, so a layer rejected here is neither drawn nor counted
    /// by the limiter.
    /// </summary>
    public bool IsLayerVisible(IMapLayer layer)
    {
      switch (layer.VisibilityMode)
      {
        case MapVisibilityMode.Hidden:
          return false;
        case MapVisibilityMode.ZoomBased:
          // Both bounds are inclusive. With MinZoom 50 and MaxZoom 150, the layer shows at zoom 50
          // and 150 and is hidden at 151.
          return layer.MinZoom <= (double) this.Zoom && (double) this.Zoom <= layer.MaxZoom;
        default:
          // This check applies only in this branch. A tile layer that is neither Hidden nor
          // ZoomBased is dropped under every projection except Mercator, while a ZoomBased tile
          // layer is not checked against the projection.
          if (layer is IMapTileLayer && this.Projection != MapProjection.Mercator)
            return false;
          return true;
      }
    }

    /// <summary>
    /// Always reports an empty size; the viewport uses whatever rectangle Render is given.
    /// </summary>
    public SizeF Measure(ITextMetricsProvider provider, IDrawingCanvas canvas, SizeF proposedSize) => System.Drawing.SizeF.Empty;

    /// <summary>
    /// Recomputes grid positions, label texts and label sizes from the viewport's current limits.
    /// Render calls this first, so the grid follows any change to the limits.
    /// </summary>
    public void Layout(ITextMetricsProvider provider, IFormatProvider culture) => this.gridLayout = new MapViewportRenderer.GridLayout(this.viewport, provider, culture);

    /// <summary>
    /// Of several tile failures, only the first message is drawn, centered vertically. The license
    /// banner is drawn at the top only when the provider is unlicensed and its banner text is not
    /// blank.
    /// </summary>
    public void RenderErrors(IMapRenderDevice device)
    {
      if (this.errors.Count > 0)
        this.RenderError(device, this.errors[0]);
      if (this.licenseProvider.IsLicensed || string.IsNullOrWhiteSpace(this.licenseProvider.MapLicenseBanner))
        return;
      this.RenderLicenseBanner(device, this.licenseProvider.MapLicenseBanner);
    }

    public void RenderTileCopyrights(IMapRenderDevice device)
    {
      if (this.tileCopyrights.Count <= 0)
        return;
      this.RenderCopyright(device.Canvas, this.tileCopyrights[0]);
    }

    public void Render(IMapRenderDevice device, RectangleF clientRectangle)
    {
      this.Layout(device.TextMetricsProvider, device.Culture);
      IDrawingCanvas canvas = device.Canvas;
      // The margin is converted to twips and removed from all four sides. For example, a 10000 x
      // 6000 client area with a 144-twip margin gives a 9712 x 5712 content rectangle.
      float mapMargin = this.viewport.ContentMargin.ToTwips();
      RectangleF contentRect = new RectangleF(clientRectangle.X + mapMargin, clientRectangle.Y + mapMargin, clientRectangle.Width - 2f * mapMargin, clientRectangle.Height - 2f * mapMargin);
      IMapLimits mapLimits = this.viewport.MapLimits;
      // The map limits as a rectangle whose Y is the minimum latitude. Its Bottom is therefore the
      // largest Y, even though that edge is drawn at the top of the canvas.
      System.Drawing.RectangleF mapViewRect = new System.Drawing.RectangleF((float) mapLimits.MinimumX, (float) mapLimits.MinimumY, (float) (mapLimits.MaximumX - mapLimits.MinimumX), (float) (mapLimits.MaximumY - mapLimits.MinimumY));
      // Each of these assignments clears the cached transform. The transform is first rebuilt
      // inside CalculateScaleFactor, after all inputs have been set.
      this.CanvasViewRect = contentRect;
      this.MapViewRect = mapViewRect;
      this.Projection = this.viewport.MapProjection;
      this.CoordinateSystem = this.viewport.MapCoordinateSystem;
      // A NaN projection center becomes 0 rather than reaching the projection.
      Func<double, float> toSingle = MapViewportRenderer.CachedDelegates.cachedToSingle ?? (MapViewportRenderer.CachedDelegates.cachedToSingle = new Func<double, float>(MapViewportRenderer.CachedDelegates.Instance.ToSingle));
      this.ProjectionCenterX = toSingle(this.viewport.ProjectionCenterX);
      this.ProjectionCenterY = toSingle(this.viewport.ProjectionCenterY);
      IMapView mapView = this.viewport.MapView;
      // Without a MapView, the previous center and zoom are kept; on the first call these are the
      // constructor defaults.
      if (mapView != null)
      {
        this.CenterX = (float) mapView.CenterX;
        this.CenterY = (float) mapView.CenterY;
        this.CenterUnits = mapView.CenterUnits;
        this.Zoom = (float) mapView.Zoom;
      }
      // Stored back on the viewport so other consumers can read the kilometres-per-canvas-unit
      // value computed for this pass.
      this.viewport.ScaleFactor = this.CalculateScaleFactor();
      canvas.RenderShadow(this.viewport.Style, clientRectangle, this.viewport.ShadowIntensity);
      canvas.RenderBackdrop(this.viewport.Style, clientRectangle);
      // Cleared before the layers render, so RenderErrors and RenderTileCopyrights report only
      // this pass.
      this.errors.Clear();
      this.tileCopyrights.Clear();
      try
      {
        // The pushed state confines the grid and layers to the client rectangle. The border is
        // drawn after PopState, so this clip does not cut it.
        canvas.PushState();
        canvas.IntersectClip(clientRectangle);
        // GridUnderContent picks whether the grid is drawn before the layers, so they cover it, or
        // after them, so it overlays them.
        if (this.viewport.GridUnderContent)
          this.RenderGrid(device.Canvas, clientRectangle);
        this.RenderLayers(device);
        if (!this.viewport.GridUnderContent)
          this.RenderGrid(device.Canvas, clientRectangle);
      }
      finally
      {
        canvas.PopState();
      }
      canvas.RenderBorder(this.viewport.Style, clientRectangle);
    }

    /// <summary>
    /// Finds the latitude shown at the view's vertical center and returns how many kilometres of
    /// that parallel fall on one canvas unit. It calls Transform, so it needs every view property
    /// set first.
    /// </summary>
    private float CalculateScaleFactor()
    {
      MapViewportRenderer.CenterOffsetClosure closure = new MapViewportRenderer.CenterOffsetClosure();
      closure.owner = this;
      double minimumY = this.viewport.MapLimits.MinimumY;
      double maximumY = this.viewport.MapLimits.MaximumY;
      float mapLeft = (float) this.viewport.MapLimits.MinimumX;
      float mapRight = (float) this.viewport.MapLimits.MaximumX;
      // Zero-height limits make the latitude search and the ratio meaningless, so the factor is 0.
      if (maximumY - minimumY < double.Epsilon)
        return 0.0f;
      float centerLatitude;
      // In coordinate mode, CenterY is already the center latitude and needs no search.
      if (this.CenterUnits == MapViewCenterUnits.Coordinates && !float.IsNaN(this.CenterY))
      {
        centerLatitude = this.CenterY;
      }
      else
      {
        // Percent mode, or coordinate mode with a NaN CenterY, treated as 50 percent.
        float centerPercent = float.IsNaN(this.CenterY) ? 50f : this.CenterY;
        closure.longitude = (mapRight + mapLeft) / 2f;
        // array[0] is the bottom edge (MinimumY) and array[1] the top edge (MaximumY), both
        // projected at the middle longitude of the limits.
        PointF[] array = ((IEnumerable<PointF>) this.Transform(new PointF[2]
        {
          new PointF(closure.longitude, (float) minimumY),
          new PointF(closure.longitude, (float) maximumY)
        })).ToArray<PointF>();
        // Target canvas Y, with the percentage measured from the top. If the top projects to Y
        // 1000 and the bottom to 5000, then 25 percent gives 1000 - 25 * (1000 - 5000) / 100 =
        // 2000.
        closure.mapContentCenterTwips = array[1].Y - centerPercent * (array[1].Y - array[0].Y) / 100f;
        // Passes the distance function ComputeCenterOffset over the latitude range
        // MinimumY..MaximumY to CurveExtremums.Min. The X of its result is used as the center
        // latitude.
        centerLatitude = CurveExtremums.Min((float) minimumY, (float) maximumY, new Func<float, float>(closure.ComputeCenterOffset), 1f).X;
      }
      // Keeps the latitude within the map limits before measuring the parallel.
      float clampedLatitude = (float) Math.Max((double) centerLatitude, minimumY);
      float latitude = (float) Math.Min((double) clampedLatitude, maximumY);
      // Drawn length, in canvas units, of the parallel at this latitude from the left to the right
      // edge of the limits.
      float parallelLength = this.MeasureParallelLength(latitude, mapLeft, mapRight);
      float mapWidth = Math.Abs(mapRight - mapLeft);
      // The Earth's equatorial circumference in km, times cos(latitude), gives the parallel's real
      // length; mapWidth/360 takes the share the map spans. For example, latitude 60 (cos 0.5),
      // width 360 and a drawn length of 10000 give 40075.018 * 0.5 * 360 / (360 * 10000), about
      // 2.004 km per unit.
      return (float) (40075.017986394196 * Math.Cos((double) latitude * 2.0 * 3.1415926535897931 / 360.0) * (double) mapWidth / (360.0 * (double) parallelLength));
    }

    /// <summary>
    /// Measures the parallel through the full transform, so curved parallels (Hammer-Aitoff, Bonne)
    /// are measured along the curve, with 512 as the sampling argument to CurveExtremums.Length.
    /// </summary>
    private float MeasureParallelLength(float latitude, float mapLeft, float mapRight) => CurveExtremums.Length(new Func<float, PointF>(new MapViewportRenderer.LatitudeProjectionClosure()
    {
      owner = this,
      latitude = latitude
    }.ProjectLatitude), mapLeft, mapRight, 512);

    /// <summary>
    /// Carries the fixed longitude and target canvas Y for the center-latitude search.
    /// ComputeCenterOffset returns how far, in canvas units, latitude y at that longitude lands
    /// from the target.
    /// </summary>
    private sealed class CenterOffsetClosure
    {
      public MapViewportRenderer owner;
      public float longitude;
      public float mapContentCenterTwips;

      internal float ComputeCenterOffset(float y)
      {
        return Math.Abs(((IEnumerable<PointF>) this.owner.Transform(new PointF[1]
        {
          new PointF(this.longitude, y)
        })).First<PointF>().Y - this.mapContentCenterTwips);
      }
    }

    /// <summary>
    /// Traces one parallel: for a given longitude, returns the canvas position of that longitude at
    /// the fixed latitude.
    /// </summary>
    private sealed class LatitudeProjectionClosure
    {
      public MapViewportRenderer owner;
      public float latitude;

      internal PointF ProjectLatitude(float longitude) => ((IEnumerable<PointF>) this.owner.Transform(new PointF[1]
      {
        new PointF(longitude, this.latitude)
      })).First<PointF>();
    }

    private void RenderLayers(IMapRenderDevice device)
    {
      IMapVectorLayer vectorLayer = (IMapVectorLayer) null;
      IInteractiveScope interactiveScope = (IInteractiveScope) null;
      // A single limiter across all vector layers, so an early layer can use up the budget and
      // leave later layers with fewer or no elements.
      SpatialElementLimiter limiter = new SpatialElementLimiter(this.maxElementCount, this.maxPointCount);
      // Visible layers are drawn in collection order, so later layers paint over earlier ones.
      foreach (IMapLayer interactive in this.layers.Where<IMapLayer>(new Func<IMapLayer, bool>(this.IsLayerVisible)))
      {
        IMapTileLayer tileLayer = interactive as IMapTileLayer;
        if (tileLayer != null)
        {
          try
          {
            // Any exception from creating or drawing a tile layer is caught. Its message is kept
            // for RenderErrors, and the loop continues with the next layer.
            IMapTileProviderInternal tileProvider = this.tileProviderFactory.CreateProvider(tileLayer);
            // Uses the MapView's own zoom when a MapView exists, otherwise the renderer's Zoom.
            MapTileRenderer.Render(device, this, tileLayer, tileProvider, this.CanvasViewRect, this.viewport.MapLimits, this.viewport.MapView?.Zoom ?? this.Zoom);
            if (!string.IsNullOrEmpty(tileProvider.Copyright))
              this.tileCopyrights.Add(tileProvider.Copyright);
          }
          catch (Exception ex)
          {
            this.errors.Add(ex.Message);
          }
          continue;
        }
        vectorLayer = interactive as IMapVectorLayer;
        // Layers that are neither tile nor vector layers are skipped.
        if (vectorLayer == null)
          continue;
        // The interactive area covers only this layer's drawing. Its flag comes from whether the
        // layer's resolved action is empty, and the scope is disposed even if drawing throws.
        interactiveScope = device.TrackInteractiveArea((object) interactive, GrapeCity.ActiveReports.Rendering.Components.Map.Map.ResolveElementAction(interactive).IsActionEmpty());
        try
        {
          new MapSpatialElementRenderer(limiter.Enumerate(vectorLayer.Elements)).Render(device, this);
        }
        finally
        {
          if (interactiveScope != null)
            interactiveScope.Dispose();
        }
      }
      // Both messages use the same top placement, so at most one is drawn. The points message wins
      // when both limits are reached.
      if (limiter.IsPointsLimitReached)
        this.RenderPointsLimitMessage(device);
      if (!limiter.IsElementsLimitReached || limiter.IsPointsLimitReached)
        return;
      this.RenderElementsLimitMessage(device);
    }

    public void RenderGrid(IDrawingCanvas canvas, RectangleF clientRect)
    {
      Func<IMapGridLines, bool> isGridVisible = MapViewportRenderer.CachedDelegates.cachedGridVisibility ?? (MapViewportRenderer.CachedDelegates.cachedGridVisibility = new Func<IMapGridLines, bool>(MapViewportRenderer.CachedDelegates.Instance.IsGridVisible));
      // A line set is drawn only when it is not hidden, its interval is not effectively zero, and
      // its style color is not transparent. A NaN interval passes this test.
      bool meridiansVisible = isGridVisible(this.viewport.MapMeridians);
      bool parallelsVisible = isGridVisible(this.viewport.MapParallels);
      canvas.PushState();
      try
      {
        // Labels are laid out before the lines. pathEx starts as the client rectangle, is handed
        // to the label layout, and then becomes the clip for the lines.
        GridLineLabelLayout labelLayout = new GridLineLabelLayout(this.MapViewRect, this.Transformation);
        PathEx pathEx = new PathEx();
        pathEx.AddRectangle(clientRect);
        if (parallelsVisible && this.viewport.MapParallels.ShowLabels)
          labelLayout.Render(canvas, this.gridLayout.Parallels.ToArray<MapViewportRenderer.GridLine>(), (IMapGridLines) this.viewport.MapParallels, false, (IEnumerable<MapViewportRenderer.GridLine>) null, clientRect, pathEx);
        if (meridiansVisible && this.viewport.MapMeridians.ShowLabels)
          labelLayout.Render(canvas, this.gridLayout.Meridians.ToArray<MapViewportRenderer.GridLine>(), (IMapGridLines) this.viewport.MapMeridians, true, parallelsVisible ? this.gridLayout.Parallels : (IEnumerable<MapViewportRenderer.GridLine>) null, clientRect, pathEx);
        canvas.IntersectClip(pathEx);
        if (parallelsVisible)
        {
          using (PenEx pen = canvas.CreateBorderPen(this.viewport.MapParallels.Style))
          {
            // Parallels run horizontally from the left to the right map limit, without an inserted
            // zero point. Points are kept in map coordinates and transformed only when drawn.
            MapViewportRenderer.BuildGridLinePoints(this.gridLayout.Parallels, (double) this.MapViewRect.Left, (double) this.MapViewRect.Width + (double) this.MapViewRect.Left, this.CurvedParallels, true, false);
            this.DrawGridLines(canvas, this.gridLayout.Parallels, pen, this.CurvedParallels);
          }
        }
        // Returning here still runs the finally block, so the canvas state is always popped.
        if (!meridiansVisible)
          return;
        using (PenEx pen = canvas.CreateBorderPen(this.viewport.MapMeridians.Style))
        {
          // Meridians run from the bottom limit (Top is MinimumY) to the top limit. An extra point
          // at latitude 0 is added when that range crosses the equator.
          MapViewportRenderer.BuildGridLinePoints(this.gridLayout.Meridians, (double) this.MapViewRect.Top, (double) this.MapViewRect.Height + (double) this.MapViewRect.Top, this.CurvedMeridians, false, true);
          this.DrawGridLines(canvas, this.gridLayout.Meridians, pen, this.CurvedMeridians);
        }
      }
      finally
      {
        canvas.PopState();
      }
    }

    /// <summary>
    /// Forces Transformation to rebuild on its next access.
    /// </summary>
    private void ResetTransform() => this.transform = (IPointTransform) null;

    private IPointTransform Transformation
    {
      get
      {
        if (this.transform == null)
        {
          // Geographic limits are clamped first; the bounds are then measured in projected space,
          // not in degrees.
          RectangleF mercatorBounds = this.GetProjectedBounds(this.ClampToGeographic(this.MapViewRect, this.CoordinateSystem), this.Projection);
          // Fits the projected bounds inside the canvas on the tighter axis, then applies zoom.
          // Example: a 9000 x 4500 canvas and 360 x 180 bounds give min(25, 25) = 25, which
          // becomes 50 at zoom 200.
          float scale = Math.Min(this.canvasViewRect.Width / mercatorBounds.Width, this.canvasViewRect.Height / mercatorBounds.Height) * this.Zoom / 100f;
          System.Drawing.PointF center = this.GetViewCenter(mercatorBounds);
          // Chooses the offsets so the view center lands at the canvas center. With the canvas at
          // (0,0) and center (0,0), the offsets are 4500 and 2250.
          float offsetX = (float) ((double) this.canvasViewRect.Left + (double) this.canvasViewRect.Width / 2.0 - (double) center.X * (double) scale);
          float offsetY = (float) ((double) this.canvasViewRect.Top + (double) this.canvasViewRect.Height / 2.0 - (double) center.Y * (double) scale);
          // The negative Y scale flips north up: with scale 25 and offset 2250, projected y 10
          // maps to canvas y 2000, above the center.
          System.Numerics.Matrix3x2 m = new System.Numerics.Matrix3x2(scale, 0.0f, 0.0f, -scale, offsetX, offsetY);
          // Points are projected first and then scaled and moved onto the canvas by the matrix.
          this.transform = TransformHelper.Concat(Projections.Create(this.Projection, this.ProjectionCenterX, this.ProjectionCenterY), (IPointTransform) new MatrixTransform(m));
        }
        return this.transform;
      }
    }

    /// <summary>
    /// Returns the view center in projected space with Y negated. The negation cancels the matrix's
    /// negative Y scale in the offset computed by Transformation.
    /// </summary>
    private System.Drawing.PointF GetViewCenter(System.Drawing.RectangleF mercatorBounds)
    {
      switch (this.CenterUnits)
      {
        // CenterX 0 is the left edge and 100 the right edge. CenterY 0 is the top, meaning the
        // largest Y, and 100 the bottom. For 360 x 180 bounds starting at (-180, -90), 50/50 gives
        // (0, 0).
        case MapViewCenterUnits.Percents:
          return new System.Drawing.PointF()
          {
            X = mercatorBounds.Left + this.CenterX / 100f * mercatorBounds.Width,
            Y = -(mercatorBounds.Top + (float) (100.0 - (double) this.CenterY) / 100f * mercatorBounds.Height)
          };
        case MapViewCenterUnits.Coordinates:
          // If either coordinate is NaN, the view falls back to the middle of the projected
          // bounds.
          if (double.IsNaN((double) this.CenterX) || double.IsNaN((double) this.CenterY))
            return new System.Drawing.PointF()
            {
              X = (float) ((double) mercatorBounds.Left + (double) mercatorBounds.Width / 2.0),
              Y = -(float) ((double) mercatorBounds.Top + (double) mercatorBounds.Height / 2.0)
            };
          // Uses the projection alone, without the matrix, so the center is in the same space as
          // the bounds it is compared with.
          System.Drawing.PointF projectedCenter = Projections.Create(this.Projection, this.ProjectionCenterX, this.ProjectionCenterY).Transform(new PointF[1]
          {
            new PointF(this.CenterX, this.CenterY)
          }).First<PointF>();
          return new System.Drawing.PointF()
          {
            X = projectedCenter.X,
            Y = -projectedCenter.Y
          };
        default:
          // Any other enum value throws when the transform is built.
          throw new InvalidOperationException("Unsupported center units: " + ((object) this.CenterUnits).ToString());
      }
    }

    /// <summary>
    /// Returns min when value is below it, max when above it, and otherwise value itself.
    /// </summary>
    private static T3 Clamp<T3>(T3 value, T3 min, T3 max) where T3 : IComparable<T3>
    {
      if (value.CompareTo(min) < 0)
        return min;
      return value.CompareTo(max) > 0 ? max : value;
    }

    /// <summary>
    /// Non-geographic systems pass through unchanged. For geographic ones, only the origin is
    /// clamped and the size capped: X -200, Y -100, size 400 x 200 becomes X -180, Y -90, size 360
    /// x 180.
    /// </summary>
    private RectangleF ClampToGeographic(RectangleF viewport, MapCoordinateSystem coordinateSystem)
    {
      if (coordinateSystem != MapCoordinateSystem.Geographic)
        return viewport;
      return new System.Drawing.RectangleF(MapViewportRenderer.Clamp<float>(viewport.X, -180f, 180f), MapViewportRenderer.Clamp<float>(viewport.Y, -90f, 90f), Math.Min(360f, viewport.Width), Math.Min(180f, viewport.Height));
    }

    private RectangleF GetProjectedBounds(
      RectangleF mercatorViewport,
      MapProjection projection)
    {
      // The four corners are always sampled, so the min/max loop never ends with infinite values.
      List<System.Drawing.PointF> pointFList = new List<System.Drawing.PointF>()
      {
        new System.Drawing.PointF(mercatorViewport.Left, mercatorViewport.Top),
        new System.Drawing.PointF(mercatorViewport.Right, mercatorViewport.Top),
        new System.Drawing.PointF(mercatorViewport.Left, mercatorViewport.Bottom),
        new System.Drawing.PointF(mercatorViewport.Right, mercatorViewport.Bottom)
      };
      // Projections other than Mercator and the enum default get extra samples, because their
      // edges may project to curves whose extremes lie between the corners.
      if (projection != default (MapProjection) && projection != MapProjection.Mercator)
      {
        // When the view crosses the equator, the left and right edges are also sampled at latitude
        // 0.
        if ((double) mercatorViewport.Top < 0.0 && (double) mercatorViewport.Bottom > 0.0)
        {
          pointFList.Add(new System.Drawing.PointF(mercatorViewport.Left, 0.0f));
          pointFList.Add(new System.Drawing.PointF(mercatorViewport.Right, 0.0f));
        }
        // When the view spans the projection's central meridian, the top and bottom edges are also
        // sampled there.
        if ((double) mercatorViewport.Left < (double) this.ProjectionCenterX && (double) mercatorViewport.Right > (double) this.ProjectionCenterX)
        {
          pointFList.Add(new System.Drawing.PointF(this.ProjectionCenterX, mercatorViewport.Top));
          pointFList.Add(new System.Drawing.PointF(this.ProjectionCenterX, mercatorViewport.Bottom));
        }
        // A Bonne projection with a non-zero center latitude gets dense edge sampling: up to 179
        // interior rows on the left and right edges and up to 359 interior columns on the top and
        // bottom edges.
        if (this.Projection == MapProjection.Bonne && (double) this.ProjectionCenterY != 0.0)
        {
          float stepX = mercatorViewport.Width / 360f;
          if ((double) stepX < 1.4012984643248171E-45)
            stepX = float.Epsilon;
          float stepY = mercatorViewport.Height / 180f;
          if ((double) stepY < 1.4012984643248171E-45)
            stepY = float.Epsilon;
          for (float y = mercatorViewport.Top + stepY; (double) y < (double) mercatorViewport.Bottom; y += stepY)
          {
            pointFList.Add(new System.Drawing.PointF(mercatorViewport.Left, y));
            pointFList.Add(new System.Drawing.PointF(mercatorViewport.Right, y));
          }
          for (float x = mercatorViewport.Left + stepX; (double) x < (double) mercatorViewport.Right; x += stepX)
          {
            pointFList.Add(new System.Drawing.PointF(x, mercatorViewport.Top));
            pointFList.Add(new System.Drawing.PointF(x, mercatorViewport.Bottom));
          }
        }
      }
      float minX = float.PositiveInfinity;
      float maxX = float.NegativeInfinity;
      float minY = float.PositiveInfinity;
      float maxY = float.NegativeInfinity;
      foreach (System.Drawing.PointF pointF in Projections.Create(projection, this.ProjectionCenterX, this.ProjectionCenterY).Transform(pointFList))
      {
        minX = Math.Min(minX, pointF.X);
        maxX = Math.Max(maxX, pointF.X);
        minY = Math.Min(minY, pointF.Y);
        maxY = Math.Max(maxY, pointF.Y);
      }
      return new System.Drawing.RectangleF(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// IPointTransform entry point used by the layers and the grid: projection plus canvas fit,
    /// built on first use.
    /// </summary>
    public IEnumerable<System.Drawing.PointF> Transform(
      IEnumerable<System.Drawing.PointF> points)
    {
      return (IEnumerable<System.Drawing.PointF>) this.Transformation.Transform(points);
    }

    /// <summary>
    /// Converts each line's map-coordinate points to canvas points and draws them, either as a
    /// smooth curve or as a polyline.
    /// </summary>
    private void DrawGridLines(IDrawingCanvas canvas, IEnumerable<MapViewportRenderer.GridLine> lines, PenEx pen, bool curveLines)
    {
      foreach (MapViewportRenderer.GridLine line in lines)
      {
        System.Drawing.PointF[] array = ((IEnumerable<System.Drawing.PointF>) this.Transform(line.Points.Select<System.Drawing.PointF, System.Drawing.PointF>(MapViewportRenderer.CachedDelegates.cachedClonePoint ?? (MapViewportRenderer.CachedDelegates.cachedClonePoint = new Func<System.Drawing.PointF, System.Drawing.PointF>(MapViewportRenderer.CachedDelegates.Instance.ClonePoint))))).ToArray<System.Drawing.PointF>();
        // A curve needs more than two points. Straight lines and two-point curves fall through to
        // DrawLines.
        if (curveLines && array.Length > 2)
        {
          PathEx path = new PathEx();
          path.AddCurve(array, 1f);
          canvas.DrawAndFillPath(pen, (BrushEx) null, path);
          continue;
        }
        // A line with fewer than two points cannot be drawn and is skipped.
        if (array.Length < 2)
          continue;
        canvas.DrawLines(pen, array);
      }
    }

    /// <summary>
    /// Fills each GridLine's Points from linesThreshold (start) to mapSize (end) along the axis
    /// chosen by horizontal.
    /// </summary>
    private static void BuildGridLinePoints(
      IEnumerable<MapViewportRenderer.GridLine> positions,
      double linesThreshold,
      double mapSize,
      bool curvedLine,
      bool horizontal,
      bool addZeroPoint)
    {
      MapViewportRenderer.GridLine[] array = !(positions is MapViewportRenderer.GridLine[]) ? ((IEnumerable<MapViewportRenderer.GridLine>) positions).ToArray<MapViewportRenderer.GridLine>() : (MapViewportRenderer.GridLine[]) positions;
      // If any line already has points, none are rebuilt. Since GridLayout is replaced each
      // Render, points are built once per pass.
      if (((IEnumerable<MapViewportRenderer.GridLine>) array).Any<MapViewportRenderer.GridLine>(MapViewportRenderer.CachedDelegates.cachedHasPoints ?? (MapViewportRenderer.CachedDelegates.cachedHasPoints = new Func<MapViewportRenderer.GridLine, bool>(MapViewportRenderer.CachedDelegates.Instance.HasPoints))))
        return;
      int pointCount = curvedLine ? GridLineCurvePointsNumber : 2;
      // A zero point is inserted only when it is requested and the range runs from negative to
      // positive.
      bool insertZero = addZeroPoint && linesThreshold < 0.0 && mapSize > 0.0;
      foreach (MapViewportRenderer.GridLine gridLine in array)
      {
        List<System.Drawing.PointF> pointFList = new List<System.Drawing.PointF>();
        gridLine.Points = (IEnumerable<System.Drawing.PointF>) pointFList;
        // Even spacing between samples. For a range of -80..80, a straight line gets step 160 and
        // a curved one gets 160/99, about 1.616.
        double step = Math.Abs(mapSize - linesThreshold) / (double) (pointCount - 1);
        bool zeroAdded = false;
        for (int index = 0; index < pointCount; ++index)
        {
          float position = (float) gridLine.Position;
          float offset = (float) (linesThreshold + (double) index * step);
          // Inserts the exact 0 just before the first positive sample. A straight meridian at 30
          // over -80..80 becomes (30,-80), (30,0), (30,80).
          if ((double) offset > 0.0 && insertZero && !zeroAdded)
          {
            pointFList.Add(horizontal ? new System.Drawing.PointF(0.0f, position) : new System.Drawing.PointF(position, 0.0f));
            zeroAdded = true;
          }
          pointFList.Add(horizontal ? new System.Drawing.PointF(offset, position) : new System.Drawing.PointF(position, offset));
        }
      }
    }

    /// <summary>
    /// Projections whose meridians must be sampled densely and drawn as curves.
    /// </summary>
    private bool CurvedMeridians
    {
      get
      {
        if (this.projection != MapProjection.Robinson && this.projection != MapProjection.Fahey && this.projection != MapProjection.Eckert3 && this.projection != MapProjection.HammerAitoff && this.projection != MapProjection.Wagner3)
          return this.projection == MapProjection.Bonne;
        return true;
      }
    }

    /// <summary>
    /// Projections whose parallels must be sampled densely and drawn as curves.
    /// </summary>
    private bool CurvedParallels => this.projection == MapProjection.HammerAitoff || this.projection == MapProjection.Bonne;

    /// <summary>
    /// The license banner sits at the top of the content area; errors sit at its vertical center.
    /// </summary>
    private void RenderLicenseBanner(IMapRenderDevice device, string text) => this.RenderMessage(device.Canvas, device.TextMetricsProvider, text, StringAlignmentEx.Near);

    private void RenderError(IMapRenderDevice device, string text) => this.RenderMessage(device.Canvas, device.TextMetricsProvider, text, StringAlignmentEx.Center);

    private void RenderElementsLimitMessage(IMapRenderDevice device) => this.RenderMessage(device.Canvas, device.TextMetricsProvider, Resources.MapMaxElementsLimitReached, StringAlignmentEx.Near);

    private void RenderPointsLimitMessage(IMapRenderDevice device) => this.RenderMessage(device.Canvas, device.TextMetricsProvider, Resources.MapMaxPointsLimitReached, StringAlignmentEx.Near);

    /// <summary>
    /// Every message uses a fixed style: Tahoma at size 9, margins of 100, and the MessageStyle
    /// colors.
    /// </summary>
    private void RenderMessage(IDrawingCanvas canvas, ITextMetricsProvider provider, string text, StringAlignmentEx verticalAlignment) => this.RenderMessageBox(canvas, provider, text, verticalAlignment, MapViewportRenderer.MessageStyle.FontName, 9f, 100f, 100f, MapViewportRenderer.MessageStyle.ForeColor, MapViewportRenderer.MessageStyle.BackColor, MapViewportRenderer.MessageStyle.BorderColor);

    /// <summary>
    /// Example: a 6000 x 4000 content area with margins 100 measures the text within 5600 x 3600.
    /// Text of 2000 x 300 makes a 2200 x 500 box, centered horizontally at left X + 1900.
    /// </summary>
    private void RenderMessageBox(
      IDrawingCanvas canvas,
      ITextMetricsProvider provider,
      string text,
      StringAlignmentEx verticalAlignment,
      string fontName,
      float fontSize,
      float xMarginPts,
      float yMarginPts,
      Color foreColor,
      Color backColor,
      Color borderColor)
    {
      FontInfo font = new FontInfo(fontName, fontSize);
      StringFormatEx format = new StringFormatEx()
      {
        Alignment = StringAlignmentEx.Center,
        LineAlignment = StringLineAlignmentEx.Center,
        Trimming = StringTrimmingEx.None
      };
      // Both margins are taken from each dimension of the measuring area. The result is kept at 1
      // or more, so a tiny canvas still gets a positive area.
      TextMetrics textMetrics = provider.MeasureString(font, text, (GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle) null, format, Math.Max(1f, this.CanvasViewRect.Width - yMarginPts * 2f - xMarginPts * 2f), Math.Max(1f, this.CanvasViewRect.Height - yMarginPts * 2f - xMarginPts * 2f), (CultureInfo) null);
      // Padding uses xMarginPts on all sides; yMarginPts only positions the box vertically.
      System.Drawing.SizeF size = new System.Drawing.SizeF(textMetrics.Width + xMarginPts * 2f, textMetrics.Height + xMarginPts * 2f);
      float top = yMarginPts;
      // Near keeps top at yMarginPts (100 in the example). Center gives 2000 - 250 = 1750, and Far
      // gives 4000 - 500 - 100 = 3400.
      switch (verticalAlignment)
      {
        case StringAlignmentEx.Center:
          top = (float) ((double) this.CanvasViewRect.Height / 2.0 - (double) size.Height / 2.0);
          break;
        case StringAlignmentEx.Far:
          top = this.CanvasViewRect.Height - size.Height - yMarginPts;
          break;
      }
      System.Drawing.RectangleF layoutRect = new System.Drawing.RectangleF((float) ((double) this.CanvasViewRect.X + (double) this.CanvasViewRect.Width / 2.0 - (double) size.Width / 2.0), this.CanvasViewRect.Y + top, size.Width, size.Height);
      using (BrushEx textBrush = canvas.CreateSolidBrush(foreColor))
      {
        using (BrushEx backBrush = canvas.CreateSolidBrush(backColor))
        {
          using (PenEx pen = canvas.CreatePen(borderColor))
          {
            // The box is filled first, then the text and border are drawn over the fill.
            format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap;
            canvas.FillRectangle(backBrush, layoutRect);
            canvas.DrawString(text, new FontInfo(font.Family, font.Size), textBrush, layoutRect, format);
            canvas.DrawRectangle(pen, layoutRect);
          }
        }
      }
    }

    /// <summary>
    /// Draws the attribution centered and word-wrapped along the bottom of the content area, in
    /// grey Tahoma at size 7.
    /// </summary>
    private void RenderCopyright(IDrawingCanvas canvas, string text)
    {
      using (BrushEx brush = canvas.CreateSolidBrush(MapViewportRenderer.CopyrightStyle.ForeColor))
      {
        StringFormatEx format = new StringFormatEx()
        {
          Alignment = StringAlignmentEx.Center,
          LineAlignment = StringLineAlignmentEx.Far,
          Trimming = StringTrimmingEx.None,
          WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap
        };
        FontInfo font = new FontInfo(MapViewportRenderer.CopyrightStyle.FontName, 7f);
        canvas.DrawString(text, font, brush, this.CanvasViewRect, format);
      }
    }

    /// <summary>
    /// Grid line positions and labels derived from the map limits. Positions are in degrees along X
    /// for meridians and along Y for parallels.
    /// </summary>
    private class GridLayout
    {
      private readonly IMapViewport viewport;
      private readonly ITextMetricsProvider textMetricsProvider;
      private readonly IFormatProvider culture;
      private readonly System.Drawing.PointF minimum;
      private readonly System.Drawing.PointF maximum;
      private IEnumerable<MapViewportRenderer.GridLine> meridians;
      private IEnumerable<MapViewportRenderer.GridLine> parallels;

      public GridLayout(
        IMapViewport mapViewport,
        ITextMetricsProvider textMetricsProvider,
        IFormatProvider culture)
      {
        if (mapViewport == null)
          throw new ArgumentNullException("mapViewport");
        if (textMetricsProvider == null)
          throw new ArgumentNullException("textMetricsProvider");
        this.viewport = mapViewport;
        this.textMetricsProvider = textMetricsProvider;
        this.culture = culture;
        // Corner points of the map limits; they bound the range of meridian and parallel
        // positions.
        this.minimum = new System.Drawing.PointF((float) this.viewport.MapLimits.MinimumX, (float) this.viewport.MapLimits.MinimumY);
        this.maximum = new System.Drawing.PointF((float) this.viewport.MapLimits.MaximumX, (float) this.viewport.MapLimits.MaximumY);
        this.Meridians = this.CreateMeridians();
        this.Parallels = this.CreateParallels();
      }

      internal IEnumerable<MapViewportRenderer.GridLine> Meridians
      {
        get
        {
          return this.meridians;
        }
        private set
        {
          this.meridians = value;
        }
      }

      internal IEnumerable<MapViewportRenderer.GridLine> Parallels
      {
        get
        {
          return this.parallels;
        }
        private set
        {
          this.parallels = value;
        }
      }

      private IEnumerable<MapViewportRenderer.GridLine> CreateMeridians()
      {
        IMapGridLines mapMeridians = this.viewport.MapMeridians;
        // An explicit interval wins unless it is NaN. Otherwise a rounded interval aims at about
        // 20 meridians, and full-world limits of -180..180 give exactly 20 degrees.
        IEnumerable<double> positions = MapViewportRenderer.GridLayout.GetPositions(!double.IsNaN(mapMeridians.Interval) ? mapMeridians.Interval : MapViewportRenderer.GridLayout.GetInterval(180.0, -180.0, (double) this.maximum.X, (double) this.minimum.X, 20.0), (double) this.minimum.X, (double) this.maximum.X);
        return this.CreateGridLines(mapMeridians, positions, true);
      }

      private IEnumerable<MapViewportRenderer.GridLine> CreateParallels()
      {
        IMapGridLines mapParallels = this.viewport.MapParallels;
        // Same as meridians, but for latitudes: full -90..90 limits give 10 degrees, and narrower
        // limits aim at about 10 lines.
        IEnumerable<double> positions = MapViewportRenderer.GridLayout.GetPositions(!double.IsNaN(mapParallels.Interval) ? mapParallels.Interval : MapViewportRenderer.GridLayout.GetInterval(90.0, -90.0, (double) this.maximum.Y, (double) this.minimum.Y, 10.0), (double) this.minimum.Y, (double) this.maximum.Y);
        return this.CreateGridLines(mapParallels, positions, false);
      }

      /// <summary>
      /// Creates one GridLine per position. Label text and size are filled only when ShowLabels is
      /// set; Points stay null for BuildGridLinePoints.
      /// </summary>
      private IEnumerable<MapViewportRenderer.GridLine> CreateGridLines(
        IMapGridLines gridLines,
        IEnumerable<double> positions,
        bool horizontal)
      {
        List<MapViewportRenderer.GridLine> gridLineList = new List<MapViewportRenderer.GridLine>();
        foreach (double position in positions)
        {
          MapViewportRenderer.GridLine gridLine = new MapViewportRenderer.GridLine()
          {
            Position = position
          };
          if (gridLines.ShowLabels)
          {
            gridLine.Label = this.FormatLabel(gridLine.Position, gridLines.Style);
            gridLine.LabelSize = this.MeasureLabel(gridLine.Label, gridLines.Style);
          }
          gridLineList.Add(gridLine);
        }
        return (IEnumerable<MapViewportRenderer.GridLine>) gridLineList;
      }

      private static IEnumerable<double> GetPositions(double step, double min, double max)
      {
        List<double> positions = new List<double>();
        // When the range crosses zero, stepping starts at 0, so a line always sits at 0. The
        // result is sorted. Example: step 30 over -100..100 gives -90, -60, -30, 0, 30, 60, 90.
        if (DoubleExtensions.LesserThan(min, 0.0) && DoubleExtensions.GreaterThan(max, 0.0))
        {
          for (double position = 0.0; DoubleExtensions.LesserEqual(position, max); position += step)
            positions.Add(position);
          for (double position = -step; DoubleExtensions.GreaterEqual(position, min); position -= step)
            positions.Add(position);
        }
        else if (DoubleExtensions.GreaterThan(max, 0.0))
        {
          for (double position = Math.Ceiling(min / step) * step; DoubleExtensions.LesserEqual(position, max); position += step)
            positions.Add(position);
        }
        else if (DoubleExtensions.LesserEqual(max, 0.0))
        {
          for (double position = Math.Floor(max / step) * step; DoubleExtensions.GreaterEqual(position, min); position -= step)
            positions.Add(position);
        }
        // Sorting is needed because the zero-crossing branch adds ascending values first and then
        // descending ones.
        return (IEnumerable<double>) positions.OrderBy<double, double>(MapViewportRenderer.GridLayout.CachedSelectors.identityKeySelector ?? (MapViewportRenderer.GridLayout.CachedSelectors.identityKeySelector = new Func<double, double>(MapViewportRenderer.GridLayout.CachedSelectors.Instance.Identity)));
      }

      /// <summary>
      /// Returns lineCount itself when the limits equal the full range. Otherwise it rounds
      /// range/lineCount up to a leading digit: -10..40 with 20 lines gives 2.5, magnitude 1, and
      /// interval 3.
      /// </summary>
      private static double GetInterval(double max, double min, double maxValue, double minValue, double lineCount)
      {
        if (DoubleExtensions.Equal(max, maxValue) && DoubleExtensions.Equal(min, minValue))
          return lineCount;
        double rawInterval = (maxValue - minValue) / lineCount;
        // The int cast truncates toward zero, so a raw interval of 0.25 has log10 of about -0.6
        // and magnitude 1, which yields an interval of 1.
        double magnitude = Math.Pow(10.0, (double) (int) Math.Log10(rawInterval));
        return Math.Ceiling(rawInterval / magnitude) * magnitude;
      }

      /// <summary>
      /// Uses the extended style's ready FontInfo when available; otherwise it builds the font from
      /// the style's family, size in points, style, weight and decoration.
      /// </summary>
      private SizeF MeasureLabel(string text, IStyle style)
      {
        StringFormatEx format = new StringFormatEx()
        {
          Alignment = StringAlignmentEx.Center,
          LineAlignment = StringLineAlignmentEx.Center
        };
        FontInfo font;
        if (style is IStyleExtended styleExtended)
          font = styleExtended.FontInfo;
        else
          font = new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight, style.TextDecoration);
        // The available area is unbounded, so the size is the label's natural size.
        TextMetrics textMetrics = this.textMetricsProvider.MeasureString(font, text, style, format, float.MaxValue, float.MaxValue, (CultureInfo) null);
        return new System.Drawing.SizeF(textMetrics.Width, textMetrics.Height);
      }

      /// <summary>
      /// Formats the position with the style's format string and the culture passed to Layout.
      /// </summary>
      private string FormatLabel(double value, IStyle labelStyle) => value.ToString(labelStyle.Format, this.culture);

      [Serializable]
      internal sealed class CachedSelectors
      {
        /// <summary>
        /// Lazily created identity key for sorting positions, stored statically so it is reused
        /// across calls.
        /// </summary>
        public static Func<double, double> identityKeySelector;
        public static readonly MapViewportRenderer.GridLayout.CachedSelectors Instance = new MapViewportRenderer.GridLayout.CachedSelectors();

        internal double Identity(double value) => value;
      }
    }

    [Serializable]
    private sealed class CachedDelegates
    {
      /// <summary>
      /// Static delegate caches, each created on first use and then reused by every renderer
      /// instance.
      /// </summary>
      public static Func<double, float> cachedToSingle;
      public static Func<IMapGridLines, bool> cachedGridVisibility;
      public static Func<System.Drawing.PointF, System.Drawing.PointF> cachedClonePoint;
      public static Func<MapViewportRenderer.GridLine, bool> cachedHasPoints;
      public static readonly MapViewportRenderer.CachedDelegates Instance = new MapViewportRenderer.CachedDelegates();

      /// <summary>
      /// Turns NaN into 0; any other value is narrowed to float.
      /// </summary>
      internal float ToSingle(double o)
      {
        if (double.IsNaN(o))
          return 0.0f;
        return (float) o;
      }

      /// <summary>
      /// A line set is invisible when hidden, when its interval is below the smallest float, or
      /// when its color is transparent. Both signs of the interval count, because of Math.Abs.
      /// </summary>
      internal bool IsGridVisible(IMapGridLines o)
      {
        if (o.Hidden || Math.Abs(o.Interval) < 1.4012984643248171E-45)
          return false;
        return !ColorExtension.IsTransparent(ColorExtension.ToColor(o.Style.Color));
      }

      internal System.Drawing.PointF ClonePoint(System.Drawing.PointF p) => new System.Drawing.PointF(p.X, p.Y);

      /// <summary>
      /// Lets BuildGridLinePoints detect that points were already built for this layout.
      /// </summary>
      internal bool HasPoints(MapViewportRenderer.GridLine p) => p.Points != null;
    }

    /// <summary>
    /// One meridian or parallel: its position in degrees, optional label text and size, and its
    /// map-coordinate points.
    /// </summary>
    public class GridLine
    {
      public string Label { get; set; }

      public System.Drawing.SizeF LabelSize { get; set; }

      public System.Drawing.RectangleF LabelRect { get; set; }

      public double Position { get; set; }

      /// <summary>
      /// Null until BuildGridLinePoints runs; after that it holds map coordinates, which
      /// DrawGridLines transforms at draw time.
      /// </summary>
      public IEnumerable<System.Drawing.PointF> Points { get; set; }

      public System.Drawing.PointF? LabelAnchor { get; set; }
    }

    /// <summary>
    /// Message colors: opaque red text on a partly transparent white fill, with a partly
    /// transparent light grey border.
    /// </summary>
    private static class MessageStyle
    {
      public const string FontName = "Tahoma";
      public const float FontSize = 9f;
      public static readonly Color ForeColor = Color.FromArgb((int) byte.MaxValue, (int) byte.MaxValue, 0, 0);
      public static readonly Color BackColor = Color.FromArgb(170, (int) byte.MaxValue, (int) byte.MaxValue, (int) byte.MaxValue);
      public static readonly Color BorderColor = Color.FromArgb(170, 200, 200, 200);
    }

    private static class CopyrightStyle
    {
      public const string FontName = "Tahoma";
      public const float FontSize = 7f;
      public static readonly Color ForeColor = Color.FromArgb((int) byte.MaxValue, 125, 125, 125);
    }
  }
}
