/*
 * Presents a plot's configuration model to the renderer as IPlotConfig4. Scalar settings such as
 * angles, opacity, symbol size and axis mode are forwarded from the model on each read. Styles,
 * the bar option, the text and tooltip configs and the lists of rules, overlays, pointers and
 * custom labels are wrapped lazily: each is built on first read and then cached. Expression-based
 * wrappers get the shared expression evaluator, and most also get the style factory. The bar
 * option and tooltip receive only their model part. The constructor also adjusts the model's
 * default border color before any style is created.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Provides plot config parameter for DV chart.
    /// </summary>
    public class PlotConfig : Extensibility.Rendering.Components.DV.IPlotConfig4
    {
        /// <summary>
        /// Source model. The constructor's write goes through this same object that was passed in,
        /// so the change is made on the model and is not held in this adapter.
        /// </summary>
        private readonly PageReportModel.DV.PlotConfig _plotConfig;
        private readonly IExpressionEvaluatorService _expressionEvaluator;
        private readonly IStyleEvaluatorFactory _styleEvaluatorFactory;
        /// <summary>
        /// Lazy caches, each set by its getter on first read. With the ?? (x = ...) form a null
        /// result is not kept, so a factory that returns null is asked again on each read.
        /// </summary>
        private IStyle _style;
        private IStyle _symbolStyle;
        private IStyle _barLineStyle;
        private IBarOption _bar;
        /// <summary>
        /// Wrapper collections created from the model's lists on first read. Every wrapper is given
        /// the evaluator, and all except the rules also get the style factory.
        /// </summary>
        private IItemCollection<IRule> _rules;
        private IItemCollection<IOverlay> _overlays;
        private IItemCollection<IPointer> _pointers;
        private IItemCollection<ICustomLabel> _labels;
        private ITextConfig _text;
        private ITooltipConfig _tooltip;

        /// <summary>
        /// Initializes new instance of the <see cref="PlotConfig"/> class.
        /// </summary>
        /// <param name="plotConfig">Source <see cref="PageReportModel.DV.PlotConfig"/>.</param>
        /// <param name="expressionEvaluator">Expression service to evaluate <see cref="PlotConfig"/> expression.</param>
        /// <param name="styleEvaluatorFactory">Style service that creates <see cref="IStyle"/> instance.</param>
        public PlotConfig(PageReportModel.DV.PlotConfig plotConfig, IExpressionEvaluatorService expressionEvaluator, IStyleEvaluatorFactory styleEvaluatorFactory)
        {
            // The null check comes first, so the border-color step below never runs on a null
            // model.
            _plotConfig = plotConfig ?? throw new ArgumentNullException(nameof(plotConfig));
            _expressionEvaluator = expressionEvaluator ?? throw new ArgumentNullException(nameof(expressionEvaluator));
            // Stored as given; it is needed only when a style or a wrapper that takes it is read.
            _styleEvaluatorFactory = styleEvaluatorFactory;

            // When the default border color is marked as inherited, it is replaced with
            // ExpressionInfo.EmptyString. Style, built later from the same model, then sees that
            // value instead of the inherited one. Because Style is lazy, the style evaluator
            // created by this object is always made after this step.
            if (plotConfig.Style.BorderColor.Default.IsInheritedValue())
            {
                // The write goes into the passed-in model object itself, so it persists beyond
                // this adapter.
                _plotConfig.Style.BorderColor.Default = ExpressionInfo.EmptyString;
            }
        }

        /// <inheritdoc />
        public PageReportModel.Action Action => _plotConfig.Action;

        /// <inheritdoc />
        public bool BarLines => _plotConfig.BarLines;

        /// <inheritdoc />
        public IStyle BarLineStyle => _barLineStyle ?? (_barLineStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_plotConfig.BarLineStyle, _expressionEvaluator));

        /// <inheritdoc />
        public IBarOption Bar => _bar ?? (_bar = new BarOption(_plotConfig.Bar));

        /// <inheritdoc />
        public ClippingMode ClippingMode => _plotConfig.ClippingMode;

        /// <inheritdoc />
        public double Offset => _plotConfig.Offset;

        /// <inheritdoc />
        public double Opacity => _plotConfig.Opacity;

        /// <inheritdoc />
        public double SymbolOpacity => _plotConfig.SymbolOpacity;

        /// <inheritdoc />
        public int SymbolSize => _plotConfig.SymbolSize;

        /// <inheritdoc />
        public ShowNulls ShowNulls => _plotConfig.ShowNulls;

        /// <inheritdoc />
        [Obsolete("This property is obsolete. Use AxisMode instead.")]
        public bool Radial => _plotConfig.Radial;

        /// <inheritdoc />
        public AxisMode AxisMode => _plotConfig.AxisMode;

        /// <inheritdoc />
        public int StartAngle => _plotConfig.StartAngle;

        /// <inheritdoc />
        public int Sweep => _plotConfig.Sweep;

        /// <inheritdoc />
        public double InnerRadius => _plotConfig.InnerRadius;

        /// <inheritdoc />
        public IStyle Style => _style ?? (_style = _styleEvaluatorFactory.CreateStyleEvaluator(_plotConfig.Style, _expressionEvaluator));

        /// <inheritdoc />
        public IStyle SymbolStyle => _symbolStyle ?? (_symbolStyle = _styleEvaluatorFactory.CreateStyleEvaluator(_plotConfig.SymbolStyle, _expressionEvaluator));

        /// <inheritdoc />
        public SymbolShape SymbolShape => _plotConfig.SymbolShape;

        /// <inheritdoc />
        public bool SwapAxes => _plotConfig.SwapAxes;

        /// <inheritdoc />
        public bool Symbols => _plotConfig.Symbols;

        /// <inheritdoc />
        public LineAspect LineAspect => _plotConfig.LineAspect;

        /// <inheritdoc />
        public ITextConfig Text => _text ?? (_text = new TextConfig(_plotConfig.Text, _expressionEvaluator, _styleEvaluatorFactory));

        /// <inheritdoc />
        public ITooltipConfig Tooltip => _tooltip ?? (_tooltip = new TooltipConfig(_plotConfig.Tooltip));

        /// <inheritdoc />
        public IItemCollection<IRule> Rules => _rules ?? (_rules = _plotConfig.Rules.Select(rule => new RuleConfig(rule, _expressionEvaluator)).ToItemCollection());

        /// <inheritdoc />
        public IItemCollection<IOverlay> Overlays => _overlays ?? (_overlays = _plotConfig.Overlays.Select(overlay => new OverlayConfig(overlay, _expressionEvaluator, _styleEvaluatorFactory)).ToItemCollection());

        /// <inheritdoc />
        public IItemCollection<IPointer> Pointers => _pointers ?? (_pointers = _plotConfig.Pointers.Select(pointer => new PointerConfig(pointer, _expressionEvaluator, _styleEvaluatorFactory)).ToItemCollection());

        /// <inheritdoc />
        public IItemCollection<ICustomLabel> CustomLabels => _labels ?? (_labels = _plotConfig.CustomLabels.Select(label => new CustomLabelConfig(label, _expressionEvaluator, _styleEvaluatorFactory)).ToItemCollection());

        /// <inheritdoc />
        public bool UnpivotData => _plotConfig.UnpivotData;
    }
}
