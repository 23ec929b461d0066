/*
 * Adapts a custom map view definition to IMapView by adding a center point that is evaluated
 * lazily from the definition. Each coordinate defaults to 50 when its expression yields nothing,
 * and the units are fixed at percents, so an unset view is centered at 50% by 50%.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal sealed class MapViewAdapter : MapViewBase2, IMapView
  {
    public MapViewAdapter(MapCustomView definition, IExpressionEvaluatorService evaluator) : base(definition, evaluator)
    {
      // Both arguments are checked for null before the lazy factories capture them.
      if (definition == null)
        throw new ArgumentNullException(nameof(definition));
      if (evaluator == null)
        throw new ArgumentNullException(nameof(evaluator));
      _centerX = new Lazy<double>(() => evaluator.Evaluate(definition.CenterX, 50d));
      _centerY = new Lazy<double>(() => evaluator.Evaluate(definition.CenterY, 50d));
    }

    private readonly Lazy<double> _centerX;
    public double CenterX => _centerX.Value;

    private readonly Lazy<double> _centerY;
    public double CenterY => _centerY.Value;

    public MapViewCenterUnits CenterUnits => MapViewCenterUnits.Percents;
  }
}
