/*
 * Holds default legend layout, position and data-point-series flag for each chart type in a
 * dictionary that is filled once, when `Items` is first read. Afterwards the same instance serves
 * every lookup. The indexer returns the entry for a chart type and throws `ArgumentException` for
 * a type with no entry, so callers must only pass the seventeen types registered in the
 * constructor or handle the exception.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    /// <summary>
    /// Utility class whit defaults for default chart legend settings.
    /// </summary>
    public sealed class LegendDefaultsInfo
    {
        /// <summary>
        /// Represents default legend settings for specific chart type.
        /// </summary>
        public struct LegendDefault
        {
            /// <summary>
            /// Defaults legend layout.
            /// </summary>
            public readonly LegendLayout Layout;
            /// <summary>
            /// Defaults legend position.
            /// </summary>
            public readonly LegendPosition Position;
            /// <summary>
            /// Series to render legend cell for legend item.
            /// </summary>
            public readonly bool UseDataPointSeries;

            /// <summary>
            /// Internal, so only this assembly creates entries; with readonly fields an entry
            /// cannot change after it is built.
            /// </summary>
            internal LegendDefault(LegendLayout layout, LegendPosition position, bool useDataPointSeries)
            {
                Layout = layout;
                Position = position;
                UseDataPointSeries = useDataPointSeries;
            }
        }

        /// <summary>
        /// Null until the first read of `Items`, which creates and keeps the table.
        /// </summary>
        private static LegendDefaultsInfo _instance;
        /// <summary>
        /// 16 is only the starting capacity; the constructor adds seventeen entries, so the
        /// dictionary grows once.
        /// </summary>
        private readonly Dictionary<ChartType, LegendDefault> _dict = new Dictionary<ChartType, LegendDefault>(16);

        /// <summary>
        /// `Add` throws on a repeated key, so each chart type may appear only once. In every entry,
        /// `Row` goes with `BottomRight` and `Column` with `Floating`. The flag is false only for
        /// Doughnut, Gauge, Linear, SmoothArea and SmoothLine.
        /// </summary>
        private LegendDefaultsInfo()
        {
            _dict.Add(ChartType.Bubble,       new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, true));
            _dict.Add(ChartType.Area,         new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, true));
            _dict.Add(ChartType.Pie,          new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, true));
            _dict.Add(ChartType.Bar,          new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    true));
            _dict.Add(ChartType.Doughnut,     new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, false));
            _dict.Add(ChartType.Gauge,        new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, false));
            _dict.Add(ChartType.Funnel,       new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, true));
            _dict.Add(ChartType.Radar,        new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    true));
            _dict.Add(ChartType.Line,         new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, true));
            _dict.Add(ChartType.Linear,       new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, false));
            _dict.Add(ChartType.SmoothArea,   new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    false));
            _dict.Add(ChartType.SmoothLine,   new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, false));
            _dict.Add(ChartType.SmoothRadar,  new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    true));
            _dict.Add(ChartType.StepLine,     new LegendDefault(LegendLayout.Row,    LegendPosition.BottomRight, true));
            _dict.Add(ChartType.Sunburst,     new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    true));
            _dict.Add(ChartType.Hierarchical, new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    true));
            _dict.Add(ChartType.Waterfall,    new LegendDefault(LegendLayout.Column, LegendPosition.Floating,    true));
        }

        /// <summary>
        /// Returns the shared instance of LegendDefaultsInfo.
        /// </summary>
        public static LegendDefaultsInfo Items => _instance ?? (_instance = new LegendDefaultsInfo());

        /// <summary>
        /// Gets the LegendDefault entity by chart type.
        /// </summary>
        /// <param name="chartType">Chart type</param>
        /// <returns>Returns the LegendDefault structure for chart type.</returns>
        public LegendDefault this[ChartType chartType]
        {
            get
            {
                // An unregistered type throws `ArgumentException` naming `chartType`, not
                // `KeyNotFoundException`.
                if (_dict.ContainsKey(chartType))
                    return _dict[chartType];

                throw new System.ArgumentException("There is no defaults for specific chart type.", "chartType");
            }
        }
    }
}
