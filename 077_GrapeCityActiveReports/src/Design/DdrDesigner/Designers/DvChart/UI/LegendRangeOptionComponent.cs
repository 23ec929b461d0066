/*
 * Wraps a LegendRangeOption as an ILegendRangeOption, exposing its upper bound and title unchanged
 * and rejecting a null option at construction.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using System;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

    class LegendRangeOptionComponent : ILegendRangeOption
    {
        private readonly LegendRangeOption _range;

        public LegendRangeOptionComponent(LegendRangeOption range)
        {
            _range = range ?? throw new ArgumentNullException("range");
        }

        public double To => _range.To;

        public string Title => _range.Title;
    }
}
