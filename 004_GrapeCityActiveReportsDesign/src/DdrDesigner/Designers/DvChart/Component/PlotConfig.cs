/*
 * Adapts a page-report plot configuration model to the rendering-side IPlotConfig4 interface for
 * the chart designer. Scalar settings are read from the wrapped model on every access, so later
 * edits to the model show through. Styles, text, tooltip, bar options and the rule, overlay, label
 * and pointer collections are wrapped once in the constructor, and the style wrappers share one
 * evaluator service. For a gauge bar with no pointers, the constructor substitutes one default
 * pointer held only by the wrapper, so the model's own pointer list stays empty. TooltipConfig and
 * TextConfig wrap nested settings in the same way.
 */
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using PlotConfigPageModel = GrapeCity.ActiveReports.PageReportModel.DV.PlotConfig;
using PlotRule = GrapeCity.ActiveReports.PageReportModel.DV.Rule;
using PlotOverlay = GrapeCity.ActiveReports.PageReportModel.DV.Overlay;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
    using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;
    using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
    using OverlappingLabels = GrapeCity.DataVisualization.Options.OverlappingLabels;
    using LinePosition = GrapeCity.DataVisualization.Options.LinePosition;
    using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
    using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
    using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
    /// <summary>
    /// Each nested wrapper is built once, here, from the model's sub-objects as they are at
    /// construction. Replacing one of those sub-objects on the model later is not reflected in the
    /// wrapper.
    /// </summary>
    internal class PlotConfig : IPlotConfig4
    {
        private readonly PlotConfigPageModel _plotConfig;

        public PlotConfig(PlotConfigPageModel plotConfig, IExpressionEvaluatorService evaluatorService, PlotChartType plotChartType)
        {
            _plotConfig = plotConfig;

            Style = new PlotDesignStyle(plotConfig.Style, evaluatorService);
            SymbolStyle = new DesignStyle(plotConfig.SymbolStyle, evaluatorService);
            Text = new TextConfig(plotConfig.Text, evaluatorService);
            Tooltip = new TooltipConfig(plotConfig.Tooltip);
            Bar = new BarOption(plotConfig.Bar);
            // The model's collections are cast to Collection<T> so that the collection wrappers
            // can take them directly.
            Rules = new RuleCollection((Collection<PlotRule>)plotConfig.Rules, evaluatorService);
            Overlays = new OverlayCollection((Collection<PlotOverlay>)plotConfig.Overlays, evaluatorService);
            BarLineStyle = new PlotDesignStyle(plotConfig.BarLineStyle, evaluatorService);
            CustomLabels = new PlotLabelsCollection((Collection<CustomLabel>)plotConfig.CustomLabels, evaluatorService);
            // Pointers is first wrapped from the model and then, in the gauge bar case below,
            // replaced.
            Pointers = new PlotPointersCollection((Collection<Pointer>)plotConfig.Pointers, evaluatorService);
            // The fallback applies only when the model has no pointers and the chart is a gauge
            // bar. In every other case the model's pointers are used as they are, even when the
            // list is empty.
            if (plotConfig.Pointers.Count == 0 && plotChartType == PlotChartType.GaugeBar)
            {
                // The default pointer gets a black background and an end expression of "0". It
                // lives in a local collection, so it is never added to the page model.
                Pointer pointer = new Pointer();
                pointer.Style.BackgroundColor = ExpressionInfo.Parse("Black");
                pointer.End = ExpressionInfo.Parse("0");
                Collection<Pointer> asm = new Collection<Pointer>();
                asm.Add(pointer);
                Pointers = new PlotPointersCollection((Collection<Pointer>)asm, evaluatorService);
            }
        }

        /// <summary>
        /// Expression-bearing members are handed over as they are; only the style wrappers use the
        /// evaluator.
        /// </summary>
        public Action Action => _plotConfig.Action;
        public bool BarLines => _plotConfig.BarLines;
        public IStyle BarLineStyle { get; }
        public IBarOption Bar { get; }
        public ClippingMode ClippingMode => _plotConfig.ClippingMode;
        public double Offset => _plotConfig.Offset;
        public double Opacity => _plotConfig.Opacity;
        public double SymbolOpacity => _plotConfig.SymbolOpacity;
        public int SymbolSize => _plotConfig.SymbolSize;
        public ShowNulls ShowNulls => _plotConfig.ShowNulls;
        public bool Radial => _plotConfig.Radial;
        public AxisMode AxisMode => _plotConfig.AxisMode;
        public int StartAngle => _plotConfig.StartAngle;
        public int Sweep => _plotConfig.Sweep;
        public double InnerRadius => _plotConfig.InnerRadius;
        public IStyle Style { get; }
        public IStyle SymbolStyle { get; }
        public SymbolShape SymbolShape => _plotConfig.SymbolShape;
        public bool SwapAxes => _plotConfig.SwapAxes;
        public bool Symbols => _plotConfig.Symbols;
        public LineAspect LineAspect => _plotConfig.LineAspect;
        public ITextConfig Text { get; }
        public ITooltipConfig Tooltip { get; }
        public IItemCollection<IRule> Rules { get; }
        public IItemCollection<IOverlay> Overlays { get; }
        public IItemCollection<IPointer> Pointers { get; }
        public IItemCollection<ICustomLabel> CustomLabels { get; }
        public bool UnpivotData => _plotConfig.UnpivotData;

        /// <summary>
        /// A style wrapper whose default border color comes from evaluating the Default part of the
        /// model's BorderColor expression. An empty string is passed as the fallback.
        /// </summary>
        private class PlotDesignStyle : DesignStyle
        {
            public PlotDesignStyle(PageReportModel.Style style, IExpressionEvaluatorService evaluatorService) : base(style, evaluatorService) { }
            public override string DefaultBorderColor => DesignerUtilities.Evaluate<string>(Evaluator, Style.BorderColor.Default, "");
        }
    }

    /// <summary>
    /// Exposes the tooltip template straight from the page model, with no expression evaluation.
    /// </summary>
    internal class TooltipConfig : ITooltipConfig
    {
        private readonly PageReportModel.DV.TooltipConfig _plotConfigTooltip;

        public TooltipConfig(PageReportModel.DV.TooltipConfig tooltip)
        {
            _plotConfigTooltip = tooltip;
        }
        public string Template => _plotConfigTooltip.Template;
    }

    /// <summary>
    /// Wraps the text settings: the connecting line and label styles become evaluating design
    /// styles, and the other settings are read from the model.
    /// </summary>
    internal class TextConfig : ITextConfig
    {
        private readonly PageReportModel.DV.TextConfig _plotConfigText;
        public TextConfig(PageReportModel.DV.TextConfig text, IExpressionEvaluatorService evaluatorService)
        {
            _plotConfigText = text;
            ConnectingLine = new DesignStyle(text.ConnectingLine, evaluatorService);
            Style = new DesignStyle(text.Style, evaluatorService);
        }
        public IStyle ConnectingLine { get; }
        public LinePosition LinePosition => _plotConfigText.LinePosition;
        public double Offset => _plotConfigText.Offset;
        public OverlappingLabels OverlappingLabels => _plotConfigText.OverlappingLabels;
        public TextPosition TextPosition => _plotConfigText.TextPosition;
        public string Template => _plotConfigText.Template;
        public IStyle Style { get; }
    }
}
