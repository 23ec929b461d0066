/*
 * Measures a string that may span several lines for a render engine. The string is split on
 * newlines, and each segment is wrapped, truncated with an ellipsis, or left as is, according to
 * the overflow mode. Every measurement goes through measureLine to the engine's measureString. The
 * per-line sizes are then folded into one overall size, and the axis they stack along depends on
 * the engine's writing mode. The wrap policy given at construction is used only in wrap mode.
 */
#pragma warning disable
namespace GrapeCity.DataVisualization.Chart {
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;
    
    
    public class _MeasureMultiLineStringRenderApi : IMeasureMultiLineStringRenderApi, IRenderApi {
        
        private IStringWrapPolicy _wordWrapPolicy;
        
        private string _api;
        
        public _MeasureMultiLineStringRenderApi(IStringWrapPolicy wordWrapPolicy) {
            this.wordWrapPolicy = wordWrapPolicy;
            api = "measureMultiLineString";
        }
        
        /// <summary>
        /// Lets the policy split one newline-free segment against the limit and separators, then
        /// measures each resulting line on its own, keeping the policy's order.
        /// </summary>
        private List<ILineStringMetricsResult> measureWrappedLines(IRenderEngine renderEngine, IStringWrapPolicy policy, string text, double limit, List<string> separators) {
            List<ILineStringMetricsResult> results = new List<ILineStringMetricsResult>();
            foreach (string line in policy.buildWrappedStrings(renderEngine, text, limit, separators).lines) {
                ArrayExtension.push(results, new _LineStringMetricsResult(line, this.measureLine(renderEngine, line)));
            }
            return results;
        }
        
        /// <summary>
        /// Returns the line unchanged if it fits; otherwise finds the longest prefix that still
        /// fits with "..." appended. In vertical mode the height, not the width, is compared with
        /// the limit.
        /// </summary>
        private ILineStringMetricsResult measureTruncatedLine(IRenderEngine renderEngine, string line, double limit) {
            bool vertical = renderEngine.textWritingMode == TextWritingMode.Vertical;
            ISize size = this.measureLine(renderEngine, line);
            if ((vertical ? size.height : size.width) <= limit) {
                return new _LineStringMetricsResult(line, size);
            }
            ISize ellipsisSize = this.measureLine(renderEngine, "...");
            // When even "..." is too long, tries "..", then ".", then gives up with empty text and
            // zero width.
            if (!((vertical ? ellipsisSize.height : ellipsisSize.width) <= limit)) {
                size = this.measureLine(renderEngine, "..");
                if ((vertical ? size.height : size.width) <= limit) {
                    return new _LineStringMetricsResult("..", size);
                }
                size = this.measureLine(renderEngine, ".");
                if ((vertical ? size.height : size.width) <= limit) {
                    return new _LineStringMetricsResult(".", size);
                }
                return new _LineStringMetricsResult("", new Size(0d, size.height));
            }
            ISize bestSize = new Size(0d, 0d);
            string bestText = "";
            double length = 0d;
            // Here length counts the prefix characters accepted so far, and step is the amount to
            // try next. For example, with 10 characters of which 6 fit beside "...", the attempts
            // are 10, 5, 10, 7, 6, 10, 8 and 7 characters, and the search ends at 6.
            double step = line.Length;
            while (step > 0d) {
                string candidate = StringExtension.substring(line, 0d, length + step) + "...";
                size = this.measureLine(renderEngine, candidate);
                if ((vertical ? size.height : size.width) <= limit) {
                    length += step;
                    bestSize = size;
                    bestText = candidate;
                    // After a success the next attempt takes the whole rest of the line, so the
                    // search widens again before narrowing.
                    step = line.Length - length;
                }
                else {
                    // A failure at a one-character step means no longer prefix fits, so the search
                    // ends.
                    if (step == 1d) {
                        break;
                    }
                    step = GrapeCity.DataVisualization.TypeScript.Math.floor(step / 2d);
                    if (step < 1d) {
                        step = 1d;
                    }
                }
            }
            // No prefix was accepted: one character plus the ellipsis is tried once more, and
            // otherwise the bare "...", already known to fit, is returned.
            if (length <= 0d) {
                length = 1d;
                string shortest = StringExtension.substring(line, 0d, length) + "...";
                size = this.measureLine(renderEngine, shortest);
                if ((vertical ? size.height : size.width) <= limit) {
                    return new _LineStringMetricsResult(shortest, size);
                }
                return new _LineStringMetricsResult("...", ellipsisSize);
            }
            return new _LineStringMetricsResult(bestText, bestSize);
        }
        
        /// <summary>
        /// Empty text is measured as "A" with its extent along the writing direction set to zero.
        /// An empty line therefore still has a line's thickness but no length.
        /// </summary>
        private ISize measureLine(IRenderEngine renderEngine, string text) {
            if (text.Length > 0) {
                return renderEngine.measureString(text);
            }
            ISize size = renderEngine.measureString("A");
            if (renderEngine.textWritingMode == TextWritingMode.Vertical) {
                size.height = 0d;
            }
            else {
                size.width = 0d;
            }
            return size;
        }
        
        public IStringWrapPolicy wordWrapPolicy {
            get {
                return this._wordWrapPolicy;
            }
            private set {
                this._wordWrapPolicy = value;
            }
        }
        
        public string api {
            get {
                return this._api;
            }
            private set {
                this._api = value;
            }
        }
        
        /// <summary>
        /// Null gives no lines and zero size. An empty string gives one empty line with the full
        /// size of "A", whereas an empty segment inside a longer string gets zero length from
        /// measureLine.
        /// </summary>
        public IMultiLineStringMetricsResult measureMultiLineString(IRenderEngine renderEngine, string s, double limit, GrapeCity.DataVisualization.Options.TextOverflow overflow, List<string> separators) {
            if (s == null) {
                return new _MultiLineStringMetricsResult(new List<ILineStringMetricsResult>(), new Size(0d, 0d));
            }
            bool vertical = renderEngine.textWritingMode == TextWritingMode.Vertical;
            if (!(s.Length > 0)) {
                _LineStringMetricsResult emptyLine = new _LineStringMetricsResult("", this.measureLine(renderEngine, "A"));
                return new _MultiLineStringMetricsResult(new List<ILineStringMetricsResult>() { emptyLine }, emptyLine.size);
            }
            _MultiLineStringMetricsResult result = new _MultiLineStringMetricsResult(new List<ILineStringMetricsResult>(), new Size(0d, 0d));
            // Each "\n"-separated segment is handled on its own, so wrapping and truncation never
            // cross an explicit line break.
            foreach (string line in StringExtension.split(s, "\n")) {
                if (overflow == GrapeCity.DataVisualization.Options.TextOverflow.Wrap) {
                    ArrayExtension.push(result.lineMetricsResults, ArrayExtension.toArray(this.measureWrappedLines(renderEngine, wordWrapPolicy, line, limit, separators)));
                }
                else if (overflow == GrapeCity.DataVisualization.Options.TextOverflow.Ellipsis) {
                    ArrayExtension.push(result.lineMetricsResults, this.measureTruncatedLine(renderEngine, line, limit));
                }
                else {
                    ArrayExtension.push(result.lineMetricsResults, new _LineStringMetricsResult(line, this.measureLine(renderEngine, line)));
                }
            }
            // In horizontal mode the line heights add up and the width is that of the widest line;
            // for example, lines of 40x12 and 25x12 give 40x24. Vertical mode swaps the roles of
            // width and height.
            foreach (ILineStringMetricsResult lineResult in result.lineMetricsResults) {
                if (!vertical) {
                    result.size.height += lineResult.size.height;
                    if (result.size.width < lineResult.size.width) {
                        result.size.width = lineResult.size.width;
                    }
                }
                else {
                    result.size.width += lineResult.size.width;
                    if (result.size.height < lineResult.size.height) {
                        result.size.height = lineResult.size.height;
                    }
                }
            }
            return result;
        }
    }
}
