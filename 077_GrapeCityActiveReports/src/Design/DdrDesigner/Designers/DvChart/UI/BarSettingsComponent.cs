/*
 * Exposes a chart BarSettings definition through the IBarOption interface, passing each optional
 * dimension straight through with no evaluation or defaults.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using IBarSettings = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IBarOption;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

    class BarSettingsComponent : IBarSettings
    {
        readonly BarSettings _chartBar;

        /// <summary>
        /// The reference is stored without a check, so a null definition fails only when a property
        /// is first read.
        /// </summary>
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
