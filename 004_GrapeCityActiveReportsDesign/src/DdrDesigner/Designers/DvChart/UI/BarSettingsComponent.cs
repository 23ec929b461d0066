/*
 * Exposes a chart definition's bar settings through IBarSettings, reading each nullable size value
 * directly from the wrapped BarSettings on every access, without any expression evaluation.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class BarSettingsComponent : IBarSettings
    {
        private readonly BarSettings _chartBar;

        public BarSettingsComponent(BarSettings chartBar)
        {
            _chartBar = chartBar;
        }

        public double? BottomWidth => _chartBar.BottomWidth;
        public double? NeckHeight => _chartBar.NeckHeight;
        public double? Overlap => _chartBar.Overlap;
        public double? TopWidth => _chartBar.TopWidth;
        public double? Width => _chartBar.Width;
    }
}
