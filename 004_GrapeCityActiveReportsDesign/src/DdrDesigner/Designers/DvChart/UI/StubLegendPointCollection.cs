/*
 * Yields placeholder color-legend entries for the designer and creates a new StubLegendPoint on
 * every access instead of caching them.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubLegendPointCollection : IPointCollection<IPlotLegendPoint>
    {
        private IPlot _plot;
        public StubLegendPointCollection(IPlot plot)
        {
            _plot = plot;
        }
        public IPlotLegendPoint this[int series, int category]
        {
            get
            {
                return new StubLegendPoint(_plot, series, category);
            }
        }
        /// <summary>
        /// Walks series first, then categories, and re-reads the plot counts on each loop test. A
        /// point's label depends only on its series, so every category of one series yields the
        /// same text.
        /// </summary>
        public IEnumerator<IPlotLegendPoint> GetEnumerator()
        {
            for (int i = 0; i < _plot.SeriesCount; i++)
            {
                for (int j = 0; j < _plot.CategoriesCount; j++)
                {
                    yield return new StubLegendPoint(_plot, i, j);
                }
            }
        }
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
