/*
 * Exposes one legend range option through ILegendRangeOption. The constructor rejects a null
 * option, and To and Title read straight through to it.
 */
using System;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    class LegendRangeOptionComponent : ILegendRangeOption
    {
        private readonly LegendRangeOption _range;

        public LegendRangeOptionComponent(LegendRangeOption range)
        {
            _range = range ?? throw new ArgumentNullException(nameof(range));
        }

        public double To => _range.To;
        public string Title => _range.Title;
    }
}
