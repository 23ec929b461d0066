/*
 * Exposes a map grid-line definition's style, hidden flag, interval, label toggle and label
 * position for rendering. Each value is evaluated through the expression evaluator only on first
 * access and is then cached, so later reads return the same result.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class MapGridLinesBase : IMapGridLines
    {
        private readonly Lazy<IStyle> _style;
        private readonly Lazy<bool> _hidden;
        private readonly Lazy<double> _interval;
        private readonly Lazy<bool> _showLabels;
        private readonly Lazy<MapLabelPositionType> _labelPosition;

        /// <summary>
        /// Nothing is evaluated here; the lambdas capture the definition and the evaluator, so
        /// evaluation errors appear only when a property is first read.
        /// </summary>
        protected MapGridLinesBase(PageReportModel.MapGridLines definition, IExpressionEvaluatorService evaluator, GrapeCity.ActiveReports.Rendering.Components.Map.IStyleFactory styleFactory)
        {
            _style = new Lazy<IStyle>(() => styleFactory.Create(definition.Style, evaluator));
            _hidden = new Lazy<bool>(() => evaluator.Evaluate<bool>(definition.Hidden));
            // The evaluated interval is passed through as is, with no range check and no default.
            _interval = new Lazy<double>(() => evaluator.Evaluate<double>(definition.Interval));
            _showLabels = new Lazy<bool>(() => evaluator.Evaluate<bool>(definition.ShowLabels));
            _labelPosition = new Lazy<MapLabelPositionType>(() => evaluator.Evaluate<MapLabelPositionType>(definition.LabelPosition));
        }

        public IStyle Style => _style.Value;

        public bool Hidden => _hidden.Value;

        public double Interval => _interval.Value;

        public bool ShowLabels => _showLabels.Value;

        public MapLabelPositionType LabelPosition => _labelPosition.Value;
    }
}
