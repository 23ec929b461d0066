/*
 * Placeholder entry for a chart's size legend in the designer; its value cycles through four fixed
 * sizes.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubSizeLegendPoint : IPlotLegendPoint
    {
        IPlot _plot;
        private LegendSeries _definition;
        int _value;
        int[] sizeRanges = new int[4] { 5, 10, 15, 20 };
        public StubSizeLegendPoint(IPlot plot, int value)
        {
            _plot = plot;
            _definition = _plot.Definition.SizeSeries;
            _value = value;
        }

        public IAction Action => null;
        /// <summary>
        /// Picks from 5, 10, 15 and 20 by the index modulo 4; for example, index 6 gives 6 % 4 = 2,
        /// which is 15.
        /// </summary>
        public object Value => sizeRanges[this._value % 4];
    }
}
