/*
 * Provides design-time points for a chart's color and size legends. StubLegendPointCollection
 * makes a StubLegendPoint whose value alternates between two group names by series parity.
 * StubSizeLegendPointCollection makes StubSizeLegendPoints whose size index is the category, or
 * zero when the size series has no field. A new point is created on every indexer call and on
 * every enumeration.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    public class StubLegendPoint : IPlotLegendPoint
    {
        private const string SERIES_GROUPS_NAMES = "Series {0}";
        private IPlot _plot;
        private ColorLegendSeries _definition;
        private int _index;

        /// <summary>
        /// Value chooses only between these two names.
        /// </summary>
        private string[] Groups = new string[]
        {
            string.Format(SERIES_GROUPS_NAMES, 0),
            string.Format(SERIES_GROUPS_NAMES, 1)
        };

        public StubLegendPoint(IPlot plot, int seriesindex, int categoryindex)
        {
            _plot = plot;
            _index = seriesindex;
            _definition = _plot.Definition.ColorSeries;
        }

        public IAction Action => null;

        /// <summary>
        /// Even series indexes give "Series 0" and odd ones "Series 1": series 3 gives 3 % 2 = 1.
        /// The category index passed to the constructor has no effect on the value.
        /// </summary>
        public object Value => Groups[(int)Math.Round((double)(_index % 2))];
    }

    public class StubLegendPointCollection : IPointCollection<IPlotLegendPoint>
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
        /// Yields SeriesCount times CategoriesCount points in series-major order. For example, 2
        /// series and 3 categories give 6 points, 3 per series.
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

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class StubSizeLegendPointCollection : IPointCollection<IPlotLegendPoint>
    {
        private IPlot _plot;
        bool isEmpty;

        public StubSizeLegendPointCollection(IPlot plot)
        {
            // This is decided once, at construction. With no size field, every point gets index 0
            // and shows the first size. Otherwise the category index picks the size.
            isEmpty = plot.Definition.SizeSeries.Field.IsNullOrEmpty();
            _plot = plot;
        }

        public IPlotLegendPoint this[int series, int category] => new StubSizeLegendPoint(_plot, isEmpty ? 0 : category);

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

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
