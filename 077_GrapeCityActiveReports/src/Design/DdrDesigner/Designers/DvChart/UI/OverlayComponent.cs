/*
 * Adapts an Overlay definition to the IOverlay interface that the designer's chart rendering
 * reads. Most properties pass straight through to the definition. Value and LegendLabel are
 * evaluated through the expression evaluator on each read. Style is a DesignStyle built once in
 * the constructor, after the constructor has possibly written a default border style into the
 * overlay's own style.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using DetailLevel = GrapeCity.DataVisualization.Options.DetailLevel;
    internal class OverlayComponent : IOverlay
	{
        private readonly Overlay _overlay;
        private readonly IExpressionEvaluatorService _expressionEvaluator;

        public OverlayComponent(Overlay overlay, IExpressionEvaluatorService expressionEvaluator)
        {
            _overlay = overlay ?? throw new ArgumentNullException(nameof(overlay));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));

            // When the default border style reports an inherited value, Solid is written into the
            // overlay definition passed in, before the DesignStyle wraps that style.
            if (overlay.Style.BorderStyle.Default.IsInheritedValue())
            {
                overlay.Style.BorderStyle.Default = "Solid";
            }
            Style = new DesignStyle(overlay.Style, _expressionEvaluator);
        }

        public OverlayType Type => _overlay.Type;

        public DisplayType Display => _overlay.Display;

        public IStyle Style { get; }

        public string Field => _overlay.Field;

        public DetailLevel DetailLevel => _overlay.DetailLevel;

        public object Value
        {
            get
            {
                // A null or empty expression gives null without calling the evaluator; otherwise
                // the evaluator's result is returned as an untyped object.
                if (_overlay.Value.IsNullOrEmpty())
                {
                    return null;
                }

                return  _expressionEvaluator.Evaluate(_overlay.Value);
            }
        }

        public string LegendLabel
        {
            get
            {
                // Same rule as Value, except that the expression is evaluated to a string.
                if (_overlay.LegendLabel.IsNullOrEmpty())
                {
                    return null;
                }

                return _expressionEvaluator.Evaluate<string>(_overlay.LegendLabel);
            }
        }

        public AxisType Axis => _overlay.Axis;

        public ReferenceLineAggregateType AggregateType => _overlay.AggregateType;

        public double Start => _overlay.Start;
      
        public double End => _overlay.End;
     
        public int Order => _overlay.Order;

        public int Period => _overlay.Period;
       
        public int ForwardForecastPeriod => _overlay.ForwardForecastPeriod;
      
        public int BackwardForecastPeriod => _overlay.BackwardForecastPeriod;

        public double? Intercept => _overlay.Intercept;
	}
}
