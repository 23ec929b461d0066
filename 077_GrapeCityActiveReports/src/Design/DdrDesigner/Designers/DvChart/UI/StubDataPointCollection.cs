/*
 * Supplies chart data points keyed by a (series, category) pair, built from the plot's series and
 * category counts. The indexer and the enumerator both fill the dictionary on first use and reuse
 * it afterwards. Points are therefore created once per collection, and counts that change later
 * are not picked up. Each point shares the plot, evaluator, X format and minimum Y passed to the
 * constructor.
 */
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubDataPointCollection : IPointCollection<IPlotDataPoint>
    {
        private int _yMin;
        private IPlot _plot;
        private string _xformat;
        private IExpressionEvaluatorService _evaluatorService;
        private Dictionary<(int, int), IPlotDataPoint> _values;

        public StubDataPointCollection(IPlot plot, IExpressionEvaluatorService evaluatorService, string xFormat, int yMin)
        {
            _yMin = yMin;
            _plot = plot;
            _evaluatorService = evaluatorService;
            _xformat = xFormat;
        }

        /// <summary>
        /// Returns null rather than throwing for a pair outside the generated range, for example
        /// series 5 when the plot has 3 series.
        /// </summary>
        public IPlotDataPoint this[int series, int category]
        {
            get
            {
                if (_values == null)
                    _values = GenerateValues();
                if (_values.TryGetValue((series, category), out var point))
                    return point;
                return null;
            }
        }

        public IEnumerator<IPlotDataPoint> GetEnumerator()
        {
            if (_values == null)
                _values = GenerateValues();
            return _values.Values.GetEnumerator();
        }

        private Dictionary<(int series, int category), IPlotDataPoint> GenerateValues()
        {
            var values = new Dictionary<(int, int), IPlotDataPoint>();
            int seriesCount = _plot.SeriesCount;
            int categoryCount = _plot.CategoriesCount;
            // The outer loop runs over SeriesCount and the inner loop over CategoriesCount,
            // whatever the loop variables are called. The key is therefore (series index, category
            // index): with 2 series and 3 categories the keys are (0,0), (0,1), (0,2), (1,0),
            // (1,1) and (1,2).
            for (int idxCategory = 0; idxCategory < seriesCount; idxCategory++)
            {
                for (int idxSeries = 0; idxSeries < categoryCount; idxSeries++)
                {
                    values.Add((idxCategory, idxSeries), new StubDataPoint(_plot, _evaluatorService, idxCategory, idxSeries, _xformat, _yMin));
                }
            }
            return values;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
