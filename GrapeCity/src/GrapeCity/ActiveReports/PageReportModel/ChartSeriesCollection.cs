/*
 * Keeps chart series in insertion order as a Collection<T>, with a bulk add that appends each item
 * through Add.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// A collection of <see cref="ChartSeries"/> instances.
    /// </summary>
    [Serializable]
    public sealed class ChartSeriesCollection : Collection<ChartSeries>
    {
        public ChartSeriesCollection()
        {
        }

        public void AddRange(IEnumerable<ChartSeries> collection)
        {
            // A null sequence is ignored rather than throwing.
            if (collection == null) return;
            foreach (var item in collection)
                Add(item);
        }
    }
}
