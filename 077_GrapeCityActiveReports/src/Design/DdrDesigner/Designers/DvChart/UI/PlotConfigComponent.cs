/*
 * Adapts a PlotConfig to IPlotConfig for the designer. The constructor wraps the bar settings,
 * overlays, custom labels and pointers in design components that share one evaluator. It also
 * builds a border-only style from the bar line settings. Scalar settings pass straight through to
 * the config. A gauge with no pointers is given a default pointer that exists only in this
 * wrapper's Pointers collection.
 */
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using IBarSettings = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IBarOption;
    internal class PlotConfigComponent : IPlotConfig
	{
        private readonly PlotConfig _plotConfig;

        public PlotConfigComponent(PlotConfig plotConfig, IExpressionEvaluatorService evaluator, PlotType plotType)
		{
            _plotConfig = plotConfig;
            Bar = new BarSettingsComponent(plotConfig.Bar);
            Overlays = new OverlayCollection(plotConfig.Overlays, evaluator);
            // BarLineStyle wraps a new Style whose border takes the style, width and color of the
            // bar line settings.
            BarLineStyle = new PlotDesignStyle(new Style()
            {
                Border = new Border()
                {
                    Style = plotConfig.BarLineStyle.Style, 
                    Width = plotConfig.BarLineStyle.Width, 
                    Color = plotConfig.BarLineStyle.Color
                }
            }, evaluator);
            CustomLabels = new PlotLabelsCollection(plotConfig.CustomLabels, evaluator);
            Pointers = new PlotPointersCollection(plotConfig.Pointers, evaluator);
            // plotConfig.Pointers itself stays empty. The default pointer, named Pointer0, goes
            // into a local collection whose wrapper replaces the one built just above.
            if (plotConfig.Pointers.Count == 0 && plotType == PlotType.Gauge)
            {
                //Create default pointer for the gauge
                var pointer = DvUtils.CreateDefaultPointer("Pointer0");
                var pointers = new Collection<Pointer>() {pointer};
                Pointers = new PlotPointersCollection(pointers, evaluator);
            }
        }

        public bool BarLines => _plotConfig.BarLines;

        public IStyle BarLineStyle { get; }

        public IBarSettings Bar { get; }

        public ClippingMode ClippingMode => _plotConfig.ClippingMode;

        public double Offset => _plotConfig.Offset;

        public ShowNulls ShowNulls => _plotConfig.ShowNulls;

        public AxisMode AxisMode => _plotConfig.AxisMode;

        public int StartAngle =>  _plotConfig.StartAngle;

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

        /// <summary>
        /// Design style used for the bar lines. It overrides DefaultBorderColor to evaluate, as a
        /// string, the default value of the wrapped style's BorderColor through the base class's
        /// Evaluator.
        /// </summary>
        private class PlotDesignStyle : DesignStyle
        {
            public PlotDesignStyle(Style style, IExpressionEvaluatorService evaluator) : base(style, evaluator)
            {
            }

            public override string DefaultBorderColor
            {
                get
                {
                    return Evaluator.Evaluate<string>(Style.BorderColor.Default, "");
                }
            }
        }
    }
}
