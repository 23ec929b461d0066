/*
 * A plain holder for one chart area: its style plus category and value axis lists, each created
 * empty so items can be added straight away.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using System.Collections.ObjectModel;

    internal class ChartArea2
    {
        public Style Style = new Style();
        public Collection<ChartAxis> CategoryAxes = new Collection<ChartAxis>();
        public Collection<ChartAxis> ValueAxes = new Collection<ChartAxis>();
    }
}
