/*
 * Placeholder entry for a chart's color legend in the designer, labelled by its series index only.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubLegendPoint : IPlotLegendPoint
    {
        const string SERIES_GROUPS_NAMES = "Series {0}";
        IPlot _plot;
        private int _index;

        /// <summary>
        /// Only two labels exist, "Series 0" and "Series 1", and each instance builds them from the
        /// format string.
        /// </summary>
        private string[] Groups = new string[2]{
        string.Format(SERIES_GROUPS_NAMES, 0), string.Format(SERIES_GROUPS_NAMES, 1)};

        private ColorLegendSeries _definition;
        public StubLegendPoint(IPlot plot, int seriesindex, int categoryindex)
        {
            _plot = plot;
            _index = seriesindex;
            _definition = _plot.Definition.ColorSeries;
        }

        public IAction Action => null;
        /// <summary>
        /// Even series indices map to "Series 0" and odd ones to "Series 1"; for example, series 3
        /// gives 3 % 2 = 1, which is "Series 1".
        /// </summary>
        public object Value => Groups[((int)Math.Round((double)_index % 2))];
    }
}
