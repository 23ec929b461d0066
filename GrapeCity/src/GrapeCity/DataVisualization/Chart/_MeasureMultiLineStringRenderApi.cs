/*
 * Measures text that may span several lines, for a render engine that writes either horizontally
 * or vertically. measureMultiLineString splits the text at each "\n" and handles each line by its
 * overflow mode: the injected wrap policy breaks it up, a binary search over prefix lengths
 * truncates it with an ellipsis, or it is measured unchanged. Every path ends in Measure, which
 * calls the engine. The per-line sizes are then folded into one total, and in vertical mode width
 * and height swap roles throughout.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _MeasureMultiLineStringRenderApi : IMeasureMultiLineStringRenderApi, IRenderApi
    {
        /// <summary>
        /// Line-breaking strategy used only for TextOverflow.Wrap; the constructor sets it once.
        /// </summary>
        private IStringWrapPolicy _wordWrapPolicy;

        /** @ignore **/
        public _MeasureMultiLineStringRenderApi(IStringWrapPolicy wordWrapPolicy)
        {
            this.wordWrapPolicy = wordWrapPolicy;

            // Name under which this render API is identified; it is fixed at construction.
            api = "measureMultiLineString";
        }

        /// <summary>
        /// Wrap mode: the policy decides where the line breaks, and each resulting piece is
        /// measured through Measure, so an empty piece still reports line thickness.
        /// </summary>
        private List<ILineStringMetricsResult> CutAtLength(IRenderEngine renderEngine, IStringWrapPolicy wordWrapPolicy, string s, double limit, List<string> separators)
        {
            var results = new List<ILineStringMetricsResult>();

            var items = wordWrapPolicy.buildWrappedStrings(renderEngine, s, limit, separators).lines;

            foreach (var item in items)
            {
                results.push(new _LineStringMetricsResult(item, this.Measure(renderEngine, item)));
            }

            return results;
        }

        private ILineStringMetricsResult CutAtLength(IRenderEngine renderEngine, string s, double limit)
        {
            // In vertical writing the limit constrains height, otherwise width; every fit test
            // below follows this choice.
            var vertical = renderEngine.textWritingMode == TextWritingMode.Vertical;

            var size = this.Measure(renderEngine, s);
            if (vertical ? size.height <= limit : size.width <= limit)
            {
                return new _LineStringMetricsResult(s, size);
            }

            ISize resultSize = new Size(0, 0);
            var resultSubString = "";

            // Binary search for the longest prefix that fits with "..." appended. base_ is the
            // accepted prefix length: on a fit it grows and step_ resets to the remaining
            // characters, and on a miss step_ halves until it drops below 1. Example with 10
            // characters where at most 4 fit: it tries 10, 5, 2 (fits), 10, 6, 4 (fits), 10, 7, 5,
            // then stops with the 4-character prefix.
            var base_ = 0d;
            double step_ = s.Length;
            while ((step_ >= 1 && step_ <= s.Length))
            {
                var subString = s.substring(0, base_ + step_) + "...";

                var size_ = this.Measure(renderEngine, subString);
                if (vertical ? size_.height <= limit : size_.width <= limit)
                {
                    base_ += step_;
                    resultSize = size_;
                    resultSubString = subString;

                    step_ = s.Length - base_;

                    continue;
                }

                step_ = Math.floor(new double?(step_ / 2));
            }

            // No prefix fit, so fall back in turn to the first character with "...", then "...",
            // "..", "." alone, and finally an empty string with zero width and the height measured
            // for ".".
            if (resultSubString.Length > 0)
            {
                return new _LineStringMetricsResult(resultSubString, resultSize);
            }

            var firstCharString = s.substring(0, 1) + "...";
            var fallbackSize = this.Measure(renderEngine, firstCharString);
            if (vertical ? fallbackSize.height <= limit : fallbackSize.width <= limit)
            {
                return new _LineStringMetricsResult(firstCharString, fallbackSize);
            }

            fallbackSize = this.Measure(renderEngine, "...");
            if (vertical ? fallbackSize.height <= limit : fallbackSize.width <= limit)
            {
                return new _LineStringMetricsResult("...", fallbackSize);
            }

            fallbackSize = this.Measure(renderEngine, "..");
            if (vertical ? fallbackSize.height <= limit : fallbackSize.width <= limit)
            {
                return new _LineStringMetricsResult("..", fallbackSize);
            }

            fallbackSize = this.Measure(renderEngine, ".");
            if (vertical ? fallbackSize.height <= limit : fallbackSize.width <= limit)
            {
                return new _LineStringMetricsResult(".", fallbackSize);
            }

            return new _LineStringMetricsResult("", new Size(0, fallbackSize.height));
        }

        /// <summary>
        /// Non-empty text is measured by the engine as is. Empty text would have no thickness, so
        /// "A" is measured and its advance (height when vertical, width otherwise) is set to zero,
        /// leaving a box that still occupies one line.
        /// </summary>
        private ISize Measure(IRenderEngine renderEngine, string s)
        {
            if (s.Length > 0)
            {
                return renderEngine.measureString(s);
            }

            var vertical = renderEngine.textWritingMode == TextWritingMode.Vertical;
            var size = renderEngine.measureString("A");
            if (vertical)
            {
                size.height = 0;
            }
            else
            {
                size.width = 0;
            }

            return size;
        }

        /** @ignore **/
        public IStringWrapPolicy wordWrapPolicy
        {
            get { return _wordWrapPolicy; }
            private set { _wordWrapPolicy = value; }
        }

        /** @ignore **/
        public IMultiLineStringMetricsResult measureMultiLineString(IRenderEngine renderEngine, string s, double limit, TextOverflow overflow, List<string> separators)
        {
            // Null text produces no lines and a zero size.
            if (s == null)
            {
                List<ILineStringMetricsResult> lineMetricsResults2 = new List<ILineStringMetricsResult>();
                Size resultSize2 = new Size(0, 0);
                return new _MultiLineStringMetricsResult(lineMetricsResults2, resultSize2);
            }

            var vertical = renderEngine.textWritingMode == TextWritingMode.Vertical;

            // An empty string yields one empty line rather than none. It keeps the line thickness
            // with a zero advance, like any other empty line.
            if (s.Length == 0)
            {
                var emptyLineResult = new _LineStringMetricsResult("", this.Measure(renderEngine, ""));
                return new _MultiLineStringMetricsResult(new List<ILineStringMetricsResult> { emptyLineResult }, emptyLineResult.size);
            }

            List<ILineStringMetricsResult> lineMetricsResults1 = new List<ILineStringMetricsResult>();
            Size resultSize1 = new Size(0, 0);
            var metricsResult = new _MultiLineStringMetricsResult(lineMetricsResults1, resultSize1);
            // Each "\n" starts a new line, so consecutive newlines give empty lines that still add
            // their thickness to the total.
            var substrings1 = s.split("\n");
            foreach (var substring in substrings1)
            {
                if (overflow == TextOverflow.Wrap)
                {
                    // The wrap path may add several entries for a single source line.
                    metricsResult.lineMetricsResults.push(this.CutAtLength(renderEngine, wordWrapPolicy, substring, limit, separators).toArray());
                }
                else if (overflow == TextOverflow.Ellipsis)
                {
                    metricsResult.lineMetricsResults.push(this.CutAtLength(renderEngine, substring, limit));
                }
                else
                {
                    // Any other overflow mode keeps the line whole even when it exceeds limit.
                    metricsResult.lineMetricsResults.push(new _LineStringMetricsResult(substring, this.Measure(renderEngine, substring)));
                }
            }

            // Lines stack along the thickness axis. Horizontal example: lines of 30x12 and 50x12
            // give 50 wide (the maximum) by 24 tall (the sum); vertical mode sums widths and takes
            // the largest height.
            foreach (var lineMetricsResult_ in metricsResult.lineMetricsResults)
            {
                if (vertical)
                {
                    metricsResult.size.width += lineMetricsResult_.size.width;
                    if (metricsResult.size.height < lineMetricsResult_.size.height)
                    {
                        metricsResult.size.height = lineMetricsResult_.size.height;
                    }
                }
                else
                {
                    metricsResult.size.height += lineMetricsResult_.size.height;
                    if (metricsResult.size.width < lineMetricsResult_.size.width)
                    {
                        metricsResult.size.width = lineMetricsResult_.size.width;
                    }
                }
            }

            return metricsResult;
        }

        private string _api;
        /** @ignore **/
        public string api
        {
            get { return this._api; }
            private set { this._api = value; }
        }
    }
}
