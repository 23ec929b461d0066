using GrapeCity.ActiveReports.PageReportModel.DV;
using DetailLevel = GrapeCity.DataVisualization.Options.DetailLevel;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The overlays.
    /// </summary>
    public interface IOverlay
    {
        /// <summary>
        /// The name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The type.
        /// </summary>
        OverlayType Type { get; }

        /// <summary>
        /// The display type.
        /// </summary>
        DisplayType Display { get; }

        /// <summary>
        /// The style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// The field.
        /// </summary>
        string Field { get; }

        /// <summary>
        /// The detail level.
        /// </summary>
        DetailLevel DetailLevel { get; }

        /// <summary>
        /// The value depending on type.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// The legend label.
        /// </summary>
        string LegendLabel { get; }

        /// <summary>
        /// The axis.
        /// </summary>
        AxisType Axis { get; }

        /// <summary>
        /// The aggregate type.
        /// </summary>
        ReferenceLineAggregateType AggregateType { get; }

        /// <summary>
        /// The start date.
        /// </summary>
        double Start { get; }

        /// <summary>
        /// The end date.
        /// </summary>
        double End { get; }

        /// <summary>
        /// The order.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// The period.
        /// </summary>
        int Period { get; }

        /// <summary>
        /// The forward forecast period.
        /// </summary>
        int ForwardForecastPeriod { get; }

        /// <summary>
        /// The backward forecast period.
        /// </summary>
        int BackwardForecastPeriod { get; }

        /// <summary>
        /// Intercept.
        /// </summary>
        double? Intercept { get; }
    }
}
