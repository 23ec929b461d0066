using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// The value aggregate encoding.
    /// </summary>
    public interface IValueAggregateEncoding
    {
        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <value>
        /// The field.
        /// </value>
        IEncodingField Field { get; }

        /// <summary>
        /// Gets the aggregate.
        /// </summary>
        /// <value>
        /// The aggregate.
        /// </value>
        AggregateType Aggregate { get; }
    }
}
