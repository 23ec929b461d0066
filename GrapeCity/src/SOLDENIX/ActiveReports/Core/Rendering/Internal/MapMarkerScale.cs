/*
 * Supplies marker settings as the values of a map marker rule. On first access, each MapMarker in
 * the rule becomes a MapMarkerItem, in rule order, and ProduceValues returns the first count of
 * them. Each item evaluates its style when it is built. Image details are evaluated only when the
 * style is Image, and they are wrapped in a MapMarkerImageSource that uses the given image
 * locator.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class MapMarkerScale : MapRuleBase<IMapMarkerSettings>
  {
    private readonly Lazy<IItemCollection<IMapMarkerSettings>> markers;

    public MapMarkerScale(MapMarkerRule rule, IEnumerable<object> values, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator, IMapImageLocator imageLocator) : base(rule, values, evaluator)
    {
      // Built lazily, so marker expressions are evaluated only when markers are first needed. The
      // result is then reused for every later ProduceValues call.
      this.markers = new Lazy<IItemCollection<IMapMarkerSettings>>((Func<IItemCollection<IMapMarkerSettings>>) (() => ItemCollectionExtensions.ToItemCollection<IMapMarkerSettings>(Enumerable.Select<MapMarker, IMapMarkerSettings>((IEnumerable<MapMarker>) rule.MapMarkers, (Func<MapMarker, IMapMarkerSettings>) (marker => (IMapMarkerSettings) new MapMarkerScale.MapMarkerItem(marker, evaluator, imageLocator))))));
    }

    public IItemCollection<IMapMarkerSettings> Markers => this.markers.Value;

    /// <summary>
    /// If the rule defines fewer markers than count, the result is shorter than count.
    /// </summary>
    protected override IEnumerable<IMapMarkerSettings> ProduceValues(int count) => Enumerable.Take<IMapMarkerSettings>((IEnumerable<IMapMarkerSettings>) this.Markers, count);

    private sealed class MapMarkerItem : IMapMarkerSettings
    {
      public MapMarkerItem(MapMarker marker, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator, IMapImageLocator imageLocator)
      {
        // An empty style expression gives Circle.
        this.MarkerStyle = EvalServiceExtension.Evaluate<MapMarkerStyle>(evaluator, marker.MapMarkerStyle, MapMarkerStyle.Circle);
        // For any style other than Image, MarkerImage stays unset.
        if (this.MarkerStyle != MapMarkerStyle.Image)
          return;
        GrapeCity.ActiveReports.PageReportModel.MapMarkerImage mapMarkerImage = marker.MapMarkerImage;
        // The defaults are External for the source, "Transparent" for the transparent color and
        // AutoFit for the resize mode. The MIME type has no default, and the image value is
        // evaluated as a raw object.
        ImageSource imageSource = EvalServiceExtension.Evaluate<ImageSource>(evaluator, mapMarkerImage.Source, ImageSource.External);
        string mimetype = EvalServiceExtension.Evaluate<string>(evaluator, mapMarkerImage.MIMEType);
        var imageData = evaluator.Evaluate(mapMarkerImage.Value);
        string transColor = EvalServiceExtension.Evaluate<string>(evaluator, mapMarkerImage.TransparentColor, "Transparent");
        MapImageResizeMode mapImageResizeMode = EvalServiceExtension.Evaluate<MapImageResizeMode>(evaluator, mapMarkerImage.ResizeMode, MapImageResizeMode.AutoFit);
        this.MarkerImage = (IMapMarkerImage) new MapMarkerImageSource(imageLocator, imageSource, mimetype, imageData, transColor, mapImageResizeMode);
      }

      public MapMarkerStyle MarkerStyle { get; private set; }

      public IMapMarkerImage MarkerImage { get; private set; }
    }
  }
}
