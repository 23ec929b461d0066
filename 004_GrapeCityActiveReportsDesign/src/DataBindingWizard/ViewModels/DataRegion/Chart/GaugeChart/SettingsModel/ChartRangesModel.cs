/*
 * Bundles a sequence of gauge RangeSettings into one model object.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart.SettingsModel
{
    internal class ChartRangesModel
    {
        public IEnumerable<RangeSettings> Ranges { get; set; }
    }
}
