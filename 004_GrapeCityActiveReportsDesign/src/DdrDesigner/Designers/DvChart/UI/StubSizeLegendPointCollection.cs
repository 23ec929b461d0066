/*
 * Yields placeholder size-legend entries for the designer, one for each series and category pair,
 * with the value chosen by category index only.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubSizeLegendPointCollection : IPointCollection<IPlotLegendPoint>
    {
        IPlot _plot;
        bool isEmpty;
        public StubSizeLegendPointCollection(IPlot plot)
        {
            // Checked once, at construction. If the size series has no field, every entry uses
            // index 0 and so shows 5; otherwise category j uses j modulo 4, so category 5 shows
            // 10.
            this.isEmpty = ((LegendSeries) plot.Definition.SizeSeries).Field.IsNullOrEmpty();
            this._plot = plot;
        }

        public IPlotLegendPoint this[int series, int category] => new StubSizeLegendPoint(this._plot, this.isEmpty ? 0 : category);
        public IEnumerator<IPlotLegendPoint> GetEnumerator()
        {
            for (int i = 0; i < _plot.SeriesCount; i++)
            {
                for (int j = 0; j < _plot.CategoriesCount; j++)
                {
                    yield return new StubSizeLegendPoint(_plot, isEmpty ? 0 : j);
                }
            }
        }
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
