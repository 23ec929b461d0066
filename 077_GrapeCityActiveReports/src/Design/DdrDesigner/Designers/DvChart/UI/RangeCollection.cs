/*
 * Wraps each legend range definition in a LegendRangeOptionComponent, eagerly and in order. A null
 * entry throws ArgumentNullException while the collection is being built.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

    class RangeCollection : ItemCollection<ILegendRangeOption>
    {
        public RangeCollection(Collection<LegendRangeOption> legendRanges) : base(legendRanges.Select(b => (ILegendRangeOption)new LegendRangeOptionComponent(b)).ToList())
        {
        }
    }
}
