/*
 * Adapts the page-report model's overlay, custom-label and pointer objects to the rendering
 * interfaces IOverlay, ICustomLabel and IPointer. Each class takes its model object and an
 * expression evaluator, both required, plus a style evaluator factory. Most properties pass model
 * values straight through. Style is built by the factory on first read and then cached.
 * CustomLabel Text and Pointer End are run through the expression evaluator on every read and are
 * not cached.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using System;
using Cfg = GrapeCity.ActiveReports.PageReportModel.DV;
using DetailLevel = GrapeCity.DataVisualization.Options.DetailLevel;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    public class OverlayConfig : IOverlay
    {
        private readonly Cfg.Overlay _overlay;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        /// <summary>
        /// Cached style evaluator. It stays null until Style is first read.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _style;

        public OverlayConfig(Cfg.Overlay overlay, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _overlay = overlay ?? throw new ArgumentNullException(nameof(overlay));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            // The factory is stored as given, without the null check applied to the other two
            // arguments. It is first used when Style is read.
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }
        public string Name => _overlay.Name;

        public Cfg.OverlayType Type => _overlay.Type;

        public Cfg.DisplayType Display => _overlay.Display;

        /// <summary>
        /// Built on first read from the overlay's model style and the shared expression evaluator.
        /// Every later read returns the cached instance, so changes to the model style after that
        /// point are not picked up.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_overlay.Style, _expressionEvaluator));

        public string Field => _overlay.Field;

        public DetailLevel DetailLevel => _overlay.DetailLevel;

        /// <summary>
        /// Returned as the raw model object with no expression evaluation, unlike
        /// CustomLabelConfig.Text.
        /// </summary>
        public object Value => _overlay.Value;

        public string LegendLabel => _overlay.LegendLabel;

        public AxisType Axis => _overlay.Axis;

        public Cfg.ReferenceLineAggregateType AggregateType => _overlay.AggregateType;

        public double Start => _overlay.Start;

        public double End => _overlay.End;

        public int Order => _overlay.Order;

        public int Period => _overlay.Period;

        public int ForwardForecastPeriod => _overlay.ForwardForecastPeriod;

        public int BackwardForecastPeriod => _overlay.BackwardForecastPeriod;

        /// <summary>
        /// Nullable, so a missing intercept passes through as null instead of becoming zero.
        /// </summary>
        public double? Intercept => _overlay.Intercept;
    }

    public class CustomLabelConfig : ICustomLabel
    {
        private readonly Cfg.CustomLabel _label;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _style;

        public CustomLabelConfig(Cfg.CustomLabel label, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _label = label ?? throw new ArgumentNullException(nameof(label));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        /// <summary>
        /// Uses the same lazy pattern as OverlayConfig.Style: one style evaluator per instance,
        /// created on first access.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_label.Style, _expressionEvaluator));

        /// <summary>
        /// Evaluated to a string on each read and never cached, so every read calls the evaluator
        /// again.
        /// </summary>
        public string Text => _expressionEvaluator.Evaluate<string>(_label.Text);

        public GrapeCity.ActiveReports.PageReportModel.Length OffsetX => _label.OffsetX;

        public GrapeCity.ActiveReports.PageReportModel.Length OffsetY => _label.OffsetY;
    }

    public class PointerConfig : IPointer
    {
        private readonly Cfg.Pointer _pointer;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle _style;

        public PointerConfig(Cfg.Pointer pointer, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            _pointer = pointer ?? throw new ArgumentNullException(nameof(pointer));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            _styleEvaluatorFactory = styleEvaluatorFactory;
        }

        public GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_pointer.Style, _expressionEvaluator));

        public GrapeCity.ActiveReports.PageReportModel.Length NeedleWidth => _pointer.NeedleWidth;

        public GrapeCity.ActiveReports.PageReportModel.Length NeedlePinWidth => _pointer.NeedlePinWidth;

        /// <summary>
        /// Evaluated as a double on each read rather than stored, because the model holds an
        /// expression.
        /// </summary>
        public double End
        {
            get
            {
                // Any exception from evaluating or converting the expression is swallowed. For
                // example, an expression that cannot produce a double yields 0 instead of
                // propagating.
                try
                {
                    return _expressionEvaluator.Evaluate<double>(_pointer.End);
                }
                catch { return 0; }
            }
        }
    }
}
