/*
 * Holds the designer wrappers for the values of one data series and gives each new value a default
 * expression. The default is Series followed by the lowest number not yet used anywhere in the
 * plot. Whenever an item is added, the first two positions are filled with such a name if they are
 * empty. Position 0 is left alone for the plot types in _xTypes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class DataValueDesignersCollection : DesignCollection<DataValue, DataValueDesigner>
    {
        /// <summary>
        /// Plot types whose position 0 is not auto-filled when items are added.
        /// </summary>
        private static readonly PlotType[] _xTypes =
        {
            PlotType.Bubble, PlotType.Candlestick, PlotType.EquiVolume,
            PlotType.Kagi, PlotType.LineBreak, PlotType.PointAndFigure, 
            PlotType.RenkoChart, PlotType.ThreeLineBreak
        };

        private ReportItem _parent;
        private Plot _plot;

        public DataValueDesignersCollection(Collection<DataValue> series, ReportItem parent, Plot plot)
        {
            _parent = parent;
            _plot = plot;
            Initialize(series);
            // The handler is attached after Initialize, so it reacts to additions made after the
            // initial load.
            ListChanged += OnListChanged;
        }

        public override DataValueDesigner CreateDesigner(DataValue item)
        {
            return new DataValueDesigner(item, _parent, _plot);
        }

        protected override DataValue CreateItem(Type type)
        {
            return new DataValue { Value = GetUniqueSeriesValue() };
        }

        private string GetUniqueSeriesValue()
        {
            // Counts up from Series0 and compares case-insensitively against every value
            // expression in every series. With Series0 and series1 already taken, the result is
            // Series2.
            int i = 0;
            const string prefix = "Series";
            var value = $"{prefix}{i}";

            while (_plot.DataSeries.Any(s => s.Values.Any(v => string.Equals(v.Value.Expression, value, StringComparison.InvariantCultureIgnoreCase))))
            {
                value = $"{prefix}{++i}";
            }

            return value;
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemAdded)
            {
                return;
            }

            // Only positions 0 and 1 are considered, or just position 0 when the list holds one
            // item.
            var end = Math.Min(Count, 2);

            for (var i = 0; i < end; i++)
            {
                if (i == 0 && _xTypes.Contains(_plot.Type))
                {
                    continue;
                }

                var designer = this[i];

                // Existing non-empty expressions are kept; only empty ones receive a generated
                // name.
                if (ExpressionExtensions.IsNullOrEmpty(designer.Component.Value))
                {
                    designer.Component.Value = GetUniqueSeriesValue();
                }
            }
        }
    }
}
