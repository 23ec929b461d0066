/*
 * Builds a collection of ILegendRangeOption by wrapping each LegendRangeOption in source order.
 * ToList creates every wrapper immediately, so a null range throws here.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class RangeCollection: ItemCollection<ILegendRangeOption>
    {
        public RangeCollection(System.Collections.ObjectModel.Collection<LegendRangeOption> ranges) : base(
            ranges.Select(x => new LegendRangeOptionComponent(x) as ILegendRangeOption).ToList())
        {
        }
    }
}
