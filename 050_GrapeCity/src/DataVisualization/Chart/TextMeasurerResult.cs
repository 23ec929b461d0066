/*
 * Holds the output of text measurement: one type pairs a single line of text with its size, and
 * the other gathers the per-line results with the overall size of a multi-line string. The setters
 * are private, so values are fixed at construction, and the single-line result can be cloned.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    using TypeScript;

    /// <summary>
    /// Used both alone and as an element of _MultiLineStringMetricsResult.lineMetricsResults.
    /// </summary>
    public class _LineStringMetricsResult : ILineStringMetricsResult, ICloneable<ILineStringMetricsResult>
    {
        private string _text;
        private ISize _size;

        public string text
        {
            get
            {
                return _text;
            }
            private set
            {
                _text = value;
            }
        }

        public ISize size
        {
            get
            {
                return _size;
            }
            private set
            {
                _size = value;
            }
        }

        public _LineStringMetricsResult(
            string text,
            ISize size)
        {
            this.text = text;
            this.size = size;
        }

        /// <summary>
        /// The new object gets the same size reference, not a new ISize, and its text and size
        /// cannot be changed afterwards.
        /// </summary>
        public ILineStringMetricsResult clone()
        {
            return new _LineStringMetricsResult(
                text,
                size);
        }
    }

    /// <summary>
    /// size is the measured size of the whole block, and each line result keeps its own text and
    /// size.
    /// </summary>
    public class _MultiLineStringMetricsResult : IMultiLineStringMetricsResult
    {
        private ISize _size;
        private List<ILineStringMetricsResult> _lineMetricsResults;

        public ISize size
        {
            get
            {
                return _size;
            }
            private set
            {
                _size = value;
            }
        }

        public List<ILineStringMetricsResult> lineMetricsResults
        {
            get
            {
                return _lineMetricsResults;
            }
            private set
            {
                _lineMetricsResults = value;
            }
        }

        public _MultiLineStringMetricsResult(
            List<ILineStringMetricsResult> lineMetricsResults,
            ISize size)
        {
            // Stores slice() of the given list rather than the caller's list itself; the line
            // results in it are not cloned.
            this.lineMetricsResults = lineMetricsResults.slice();
            this.size = size;
        }
    }
}
