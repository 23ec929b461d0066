/*
 * Supplies placeholder data points for a chart in the designer, one StubDataPoint for each series
 * and category pair of the plot. The points are built lazily and cached on first use, by either
 * the indexer or the enumerator, so both share one dictionary.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubDataPointCollection : IPointCollection<IPlotDataPoint>
    {
        private int _yMin;
        private IPlot _plot;
        private Dictionary<(int, int), IPlotDataPoint> _values;
        private string _xformat;
        private IExpressionEvaluatorService _evaluatorService;

        /// <summary>
        /// The format and yMin values are not used here; they are passed unchanged to every
        /// generated StubDataPoint.
        /// </summary>
        public StubDataPointCollection(IPlot plot, IExpressionEvaluatorService evaluatorService, string format, int yMin)
        {
            _yMin = yMin;
            _plot = plot;
            _evaluatorService = evaluatorService;
            _xformat = format;
        }

        /// <summary>
        /// A pair outside the generated grid, such as a negative index or one past the plot's
        /// counts, returns null rather than throwing.
        /// </summary>
        public IPlotDataPoint this[int series, int category]
        {
            get
            {
                if (_values == null)
                {
                    _values = GenerateValues();
                }

                if (_values.TryGetValue((series, category), out var plot))
                {
                    return plot;
                }

                return null;
            }
        }

        public IEnumerator<IPlotDataPoint> GetEnumerator()
        {
            if (_values == null)
            {
                _values = GenerateValues();
            }

            return _values.Values.GetEnumerator();
        }

        /// <summary>
        /// The plot's counts are read only once, so the cache keeps the grid size seen on first
        /// access. For 2 series and 3 categories it holds 6 points, keyed (0,0) through (1,2).
        /// </summary>
        private Dictionary<(int, int), IPlotDataPoint> GenerateValues()
        {
            Dictionary<(int, int), IPlotDataPoint> valueMap = new Dictionary<(int, int), IPlotDataPoint>();
            int seriesCount = _plot.SeriesCount;
            int categoriesCount = _plot.CategoriesCount;
            for (int i = 0; i < seriesCount; i++)
            {
                for (int j = 0; j < categoriesCount; j++)
                {
                    valueMap.Add((i, j), new StubDataPoint(_plot, _evaluatorService, i, j, _xformat, _yMin));
                }
            }

            return valueMap;
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
