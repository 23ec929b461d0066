/*
 * Supplies a map view whose center comes from a custom view definition, with zoom inherited from
 * MapViewZoom. The center coordinates are evaluated lazily from expressions and are always
 * reported in percent units.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class CustomMapView : MapViewZoom, IMapView
    {
        private readonly Lazy<double> _centerX;
        private readonly Lazy<double> _centerY;
        public CustomMapView(MapCustomView definition, IExpressionEvaluatorService evaluator) : base(definition, evaluator)
        {
            if (definition == null)
                throw new ArgumentNullException("definition");
            if (evaluator == null)
                throw new ArgumentNullException("evaluator");
            // The 50 passed as the default puts an unset coordinate at 50 percent, the middle of
            // the view, because CenterUnits below is fixed to Percents.
            _centerX = new Lazy<double>(() => evaluator.Evaluate(definition.CenterX, 50d));
            _centerY = new Lazy<double>(() => evaluator.Evaluate(definition.CenterY, 50d));
        }

        public double CenterX => _centerX.Value;

        public double CenterY => _centerY.Value;

        public MapViewCenterUnits CenterUnits => MapViewCenterUnits.Percents;
    }
}
