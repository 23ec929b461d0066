using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
using ClippingMode = GrapeCity.DataVisualization.Options.ClippingMode;
using ShowNulls = GrapeCity.DataVisualization.Options.ShowNulls;
using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The plot configuration.
    /// </summary>
    public interface IPlotConfig
    {
        /// <summary>
        /// The action.
        /// </summary>
        Action Action { get; }

        /// <summary>
        /// The bar lines.
        /// </summary>
        bool BarLines { get; }

        /// <summary>
        /// The bar.
        /// </summary>
        IBarOption Bar { get; }

        /// <summary>
        /// The clipping mode.
        /// </summary>
        ClippingMode ClippingMode { get; }

        /// <summary>
        /// The offset.
        /// </summary>
        double Offset { get; }

        /// <summary>
        /// The opacity.
        /// </summary>
        double Opacity { get; }

        /// <summary>
        /// The symbol opacity.
        /// </summary>
        double SymbolOpacity { get; }

        /// <summary>
        /// The show nulls.
        /// </summary>
        ShowNulls ShowNulls { get; }

        /// <summary>
        /// Gets a value indicating whether it is Radial.
        /// </summary>
        [System.Obsolete("This property is obsolete. Use AxisMode instead.")]
        bool Radial { get; }

        /// <summary>
        /// Gets the axis mode.
        /// </summary>
        AxisMode AxisMode { get; }

        /// <summary>
        /// The start angle.
        /// </summary>
        int StartAngle { get; }

        /// <summary>
        /// The sweep.
        /// </summary>
        int Sweep { get; }

        /// <summary>
        /// The inner radius.
        /// </summary>
        double InnerRadius { get; }

        /// <summary>
        /// The style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// The symbol style.
        /// </summary>
        IStyle SymbolStyle { get; }

        /// <summary>
        /// The symbol shape.
        /// </summary>
        SymbolShape SymbolShape { get; }

        /// <summary>
        /// The swap axes.
        /// </summary>
        bool SwapAxes { get; }

        /// <summary>
        /// The symbols.
        /// </summary>
        bool Symbols { get; }

        /// <summary>
        /// The line aspects.
        /// </summary>
        LineAspect LineAspect { get; }

        /// <summary>
        /// The text.
        /// </summary>
        ITextConfig Text { get; }

        /// <summary>
        /// The tooltip.
        /// </summary>
        ITooltipConfig Tooltip { get; }

        /// <summary>
        /// The rules.
        /// </summary>
        IItemCollection<IRule> Rules { get; }

        /// <summary>
        /// The overlays.
        /// </summary>
        IItemCollection<IOverlay> Overlays { get; }

        /// <summary>
        /// The unpivot data.
        /// </summary>
        bool UnpivotData { get; }
    }
}
