/*
 * Holds the results of measuring text: one line's text and size, or per-line results with an
 * overall size for several lines. Setters are private, so values stay as set at construction.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineStringMetricsResult : ILineStringMetricsResult, ICloneable<ILineStringMetricsResult>
    {
        public _LineStringMetricsResult(string text, ISize size)
        {
            this.text = text;
            this.size = size;
        }

        public string text { get; private set; }
        public ISize size { get; private set; }
        /// <summary>
        /// The clone gets the same text and the same ISize reference.
        /// </summary>
        public ILineStringMetricsResult clone()
        {
            return new _LineStringMetricsResult(text, size);
        }
    }

    public class _MultiLineStringMetricsResult : IMultiLineStringMetricsResult
    {
        public _MultiLineStringMetricsResult(List<ILineStringMetricsResult> lineMetricsResults, ISize size)
        {
            // A slice of the caller's list is stored, so later adds or removes on that list do not
            // reach this result.
            this.lineMetricsResults = lineMetricsResults.slice();
            this.size = size;
        }
        public ISize size { get; private set; }
        public List<ILineStringMetricsResult> lineMetricsResults { get; private set; }
    }
}
