/*
 * Base for map views whose zoom is the definition's Zoom expression, evaluated as a double on the
 * first read of Zoom and then cached; null arguments are rejected in the constructor, while
 * evaluation errors appear only when Zoom is read.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class MapViewZoom
    {
        private readonly Lazy<double> _zoom;
        protected MapViewZoom(MapView definition, IExpressionEvaluatorService evaluator)
        {
            if (definition == null) throw new ArgumentNullException("definition");
            if (evaluator == null) throw new ArgumentNullException("evaluator");
            this._zoom = new Lazy<double>(() =>
            evaluator.Evaluate<double>(definition.Zoom));
        }

        public double Zoom
        => this._zoom.Value;
    }
}
