/*
 * Wraps the list of series belonging to a chart's data.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System.Collections.ObjectModel;

    internal class ChartSeriesContainer
    {
        public Collection<ChartSeries2> ChartSeriesCollection = new Collection<ChartSeries2>();
    }
}
