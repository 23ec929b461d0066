/*
 * Adapts a chart plot's definition objects into the design-time interfaces the chart renderer
 * reads. Scalar settings are read straight from the wrapped PlotConfig on each access. Styles and
 * the overlay, label and pointer collections are built once, in the constructor, by wrapping each
 * definition item with the shared expression evaluator. Pointer end values and default border
 * colours are resolved through that evaluator when they are read.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class PlotConfigComponent : IPlotConfig
    {
        private readonly PlotConfig _plotConfig;

        public PlotConfigComponent(PlotConfig plotConfig, IExpressionEvaluatorService evaluatorService, PlotType type)
        {
            _plotConfig = plotConfig;
            // Nested wrappers and collections are fixed here, so items added to the definition's
            // lists later will not show up in this component; the scalar properties below still
            // reflect later edits.
            Bar = new BarSettingsComponent(plotConfig.Bar);
            Style = new PlotDesignStyle(plotConfig.Style, evaluatorService);
            SymbolStyle = new PlotDesignStyle(plotConfig.SymbolStyle, evaluatorService);

            Overlays = new OverlayCollection(plotConfig.Overlays, evaluatorService);
            // Builds a separate Style holding only a Border copied from the bar line style's
            // Style, Width and Color, so later edits to plotConfig.BarLineStyle are not seen
            // through this property.
            BarLineStyle = new PlotDesignStyle(new Style { Border = new Border { Style = plotConfig.BarLineStyle.Style, Width = plotConfig.BarLineStyle.Width, Color = plotConfig.BarLineStyle.Color } }, evaluatorService);
            CustomLabels = new PlotLabelsCollection(plotConfig.CustomLabels, evaluatorService);
            Pointers = new PlotPointersCollection(plotConfig.Pointers, evaluatorService);
            // For a radar plot with no pointers, the collection set just above is replaced with
            // one holding a default pointer named "Pointer0". The definition's own Pointers list
            // stays empty; only this component sees the pointer.
            if (plotConfig.Pointers.Count == 0 && type == PlotType.Radar)
            {
                var defPointer = DvUtils.CreateDefaultPointer("Pointer0");
                var pointers = new System.Collections.ObjectModel.Collection<Pointer>() { defPointer };
                Pointers = new PlotPointersCollection(pointers, evaluatorService);
            }
        }

        public bool BarLines => _plotConfig.BarLines;
        public IStyle BarLineStyle { get; }
        public IBarSettings Bar { get; }

        public ClippingMode ClippingMode => _plotConfig.ClippingMode;
        public double Offset => _plotConfig.Offset;
        public ShowNulls ShowNulls => _plotConfig.ShowNulls;
        public AxisMode AxisMode => _plotConfig.AxisMode;
        public int StartAngle => _plotConfig.StartAngle;
        public int Sweep => _plotConfig.Sweep;
        public double InnerRadius => _plotConfig.InnerRadius;
        public IStyle Style { get; }
        public IStyle SymbolStyle { get; }
        public bool SwapAxes => _plotConfig.SwapAxes;
        public LineAspect LineAspect => _plotConfig.LineAspect;

        public IItemCollection<IOverlay> Overlays { get; }
        public IItemCollection<IPointer> Pointers { get; }
        public IItemCollection<ICustomLabel> CustomLabels { get; }
        public OverlappingLabels OverlappingLabels => _plotConfig.OverlappingLabels;
        public Arrangement SeriesArrangement => _plotConfig.SeriesArrangement;

        private class PlotDesignStyle : DesignStyle
        {
            public PlotDesignStyle(Style style, IExpressionEvaluatorService evaluator) : base(style, evaluator)
            {
            }

            /// <summary>
            /// Replaces the inherited value by evaluating the Default of the style's BorderColor
            /// expression as a string through the evaluator.
            /// </summary>
            public override string DefaultBorderColor => DesignerUtilities.Evaluate<string>(Evaluator, Style.BorderColor.Default, "");
        }
    }

    internal class OverlayCollection : ItemCollection<IOverlay>
    {
        /// <summary>
        /// Wraps each definition item in source order, so an empty source gives an empty
        /// collection. ToList copies the wrappers, so the result does not follow later changes to
        /// the source collection.
        /// </summary>
        public OverlayCollection(System.Collections.ObjectModel.Collection<Overlay> plots, IExpressionEvaluatorService evaluator)
            : base(plots.Select(x => (IOverlay)new OverlayComponent(x, evaluator)).ToList())
        {
        }
    }

    internal class PlotLabelsCollection : ItemCollection<ICustomLabel>
    {
        public PlotLabelsCollection(System.Collections.ObjectModel.Collection<CustomLabel> plots, IExpressionEvaluatorService evaluator)
            : base(plots.Select(x => (ICustomLabel)new CustomLabelComponent(x, evaluator)).ToList())
        {
        }
    }

    internal class PlotPointersCollection : ItemCollection<IPointer>
    {
        public PlotPointersCollection(System.Collections.ObjectModel.Collection<Pointer> plots, IExpressionEvaluatorService evaluator)
            : base(plots.Select(x => (IPointer)new PointerComponent(x, evaluator)).ToList())
        {
        }
    }

    internal class PointerComponent : IPointer
    {
        private readonly Pointer _pointer;
        private readonly IExpressionEvaluatorService _expressionEvaluator;

        public PointerComponent(Pointer pointer, IExpressionEvaluatorService expressionEvaluator)
        {
            // Both arguments are required. A null argument fails here instead of failing later
            // when Style or End is read.
            _pointer = pointer ?? throw new System.ArgumentNullException("pointer");
            _expressionEvaluator = expressionEvaluator ?? throw new System.ArgumentNullException("expressionEvaluator");
            Style = new DesignStyle(_pointer.Style, _expressionEvaluator);
        }

        public IStyle Style { get; }
        /// <summary>
        /// Evaluated again on every read. Any exception thrown during evaluation is swallowed and
        /// returns a boxed int 0, so callers get either the evaluated object or 0.
        /// </summary>
        public object End { get { try { return _expressionEvaluator.Evaluate(_pointer.End); } catch { return 0; } } }
        public Length NeedleWidth => _pointer.NeedleWidth;
        public Length NeedlePinWidth => _pointer.NeedlePinWidth;
    }
}
