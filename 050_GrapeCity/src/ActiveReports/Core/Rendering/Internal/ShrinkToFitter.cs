/*
 * Shrinks a text box's font until its content fits a given box. FitText measures once at the
 * current size and returns the original range unchanged if the text already fits. Otherwise it
 * bundles the inputs in a ShrinkToFitContext and picks one of two searches. ReduceFontSize steps
 * the size down by half a point, while ReduceWordWrap bisects between 0.5 pt and the original
 * size. Both measure each candidate through MeasureText on a TextboxProxy whose font size is set.
 * The number of measuring passes is recorded when the text box exposes a matching dump dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using D = GrapeCity.ActiveReports.Drawing;
using I = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using E = GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ShrinkToFitter
    {
        /// <summary>
        /// Holds the inputs that stay fixed across one FitText call, so that every measuring pass
        /// uses the same box, caps, provider and required line count.
        /// </summary>
        private class ShrinkToFitContext
        {
            private D.ITextMetricsProvider textMetricsProvider;
            private IExpressionEvaluatorService expressionEvaluator;
            private I.ITextBox textBox;
            private InteractivityCaps caps;
            private SizeF size;
            private int linesCount;
            private float originalFontSize;

            public D.ITextMetricsProvider TextMetricsProvider
            {
                get { return textMetricsProvider; }
                set { textMetricsProvider = value; }
            }

            public IExpressionEvaluatorService ExpressionEvaluator
            {
                get { return expressionEvaluator; }
                set { expressionEvaluator = value; }
            }

            public I.ITextBox TextBox
            {
                get { return textBox; }
                set { textBox = value; }
            }

            public InteractivityCaps Caps
            {
                get { return caps; }
                set { caps = value; }
            }

            public SizeF Size
            {
                get { return size; }
                set { size = value; }
            }

            public int LinesCount
            {
                get { return linesCount; }
                set { linesCount = value; }
            }

            public float OriginalFontSize
            {
                get { return originalFontSize; }
                set { originalFontSize = value; }
            }
        }

        /// <summary>
        /// Stores the results of a text box measurement.
        /// </summary>
        internal struct ShrinkToFitResult
        {
            /// <summary>
            /// Gets the measured cropped text range.
            /// </summary>
            public readonly E.ITextContentRange ContentRange;
            /// <summary>
            /// Gets the other text measurement data.
            /// </summary>
            public readonly TextMeasurement TextMetrics;
            /// <summary>
            /// This is the number of candidate font sizes measured. It is 0 when the text fits at
            /// its original size.
            /// </summary>
            public readonly int IterationsCount;

            public ShrinkToFitResult(E.ITextContentRange contentRange, TextMeasurement textMetrics, int iterationsCount) {
                // Assigning a default value to this first fully initialises the struct before its
                // readonly fields are set.
                this = new ShrinkToFitResult();
                ContentRange = contentRange;
                TextMetrics = textMetrics;
                IterationsCount = iterationsCount;
            }
        }

        internal static ShrinkToFitResult FitText(
            LayoutContext2 context, int width, int height, int linesCount, E.ITextContentRange range, string contentText)
        {
            var initial = range.Measure(contentText, width, height, height, context.DeviceCaps, context.TextMetricsProvider);
            // The text is accepted as is only if the measurer reports a fit, the height stays
            // within the box and at least linesCount lines are filled.
            if (initial.Fitted && initial.Height <= height && initial.LinesFilled >= linesCount) {
                return new ShrinkToFitResult(range, initial, 0);
            }

            // For example, 50 of 80 characters fitted gives 0.625, which is above 0.4 and selects
            // the stepwise search.
            var mostlyFitted = (float)initial.CharactersFitted / range.Text.Length > 0.4f;
            var textBox = (I.ITextBox)range.Owner;
            var style = textBox.Style;
            // When the style is null, the default result has a null ContentRange and zero metrics.
            if (style == null) return default(ShrinkToFitResult);

            var cache = new ShrinkToFitContext()
            {
                Caps = context.DeviceCaps,
                TextMetricsProvider = context.TextMetricsProvider,
                ExpressionEvaluator = textBox.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService,
                LinesCount = linesCount,
                OriginalFontSize = style.FontSize.ToPoints(),
                Size = new SizeF(width, height),
                TextBox = textBox
            };

            // Mostly fitted text, or text that cannot wrap, takes small linear steps. Wrapping
            // text that fits poorly uses bisection, which covers a wide range of sizes in few
            // passes.
            var result = mostlyFitted || !range.CanWrap() ?
                ReduceFontSize(cache, range, contentText) :
                ReduceWordWrap(cache, range, contentText);

            ReportIterationsCount(textBox, result.IterationsCount);

            return result;
        }

        /// <summary>
        /// Does nothing unless the item offers IDumpable and its dump holds a
        /// "ShrinkToFitMeasurings" entry that is an IDictionary&lt;string, int&gt;. The count is
        /// stored under the item's name, replacing any earlier value.
        /// </summary>
        private static void ReportIterationsCount(I.ITextBox item, int iterationsCount) {
            var inspector = item.GetService(typeof(IDumpable)) as IDumpable;
            if (inspector == null) return;

            object profiling;
            if (!inspector.Dump.TryGetValue("ShrinkToFitMeasurings", out profiling)) return;

            var itemIterations = profiling as IDictionary<string, int>;
            if (itemIterations != null)
                itemIterations[item.Name] = iterationsCount;
        }

        private static ShrinkToFitResult MeasureText(ShrinkToFitContext cache, float newFontSize, E.ITextContentRange range, string contentText) {
            // A new proxy and range are built for each candidate, so no font change carries over
            // between passes.
            var adjustableTextbox = new TextboxProxy(cache.TextBox, cache.ExpressionEvaluator);
            adjustableTextbox.SetFontSizePoints(newFontSize);
            var adjusted = new TextContentRange(adjustableTextbox, range.Width, range.Height, range.HorizontalOffset,
                range.StartPosition, range.EndPosition, false, 1);

            var measurement = adjusted.Measure(contentText, cache.Size.Width, cache.Size.Height, cache.Size.Height, cache.Caps, cache.TextMetricsProvider);
            return new ShrinkToFitResult(adjusted, measurement, 0);
        }

        private static ShrinkToFitResult ReduceFontSize(ShrinkToFitContext cache, E.ITextContentRange range, string contentText) {
            // The size starts at the original size and each pass lowers it by 0.5 pt before
            // measuring. For example, 10 pt tries 9.5, 9, … down to 1 pt, which is at most 18
            // passes.
            var spooky = cache.OriginalFontSize;
            E.ITextContentRange adjusted = new TextContentRange(cache.TextBox, range.Width, range.Height, range.HorizontalOffset,
                range.StartPosition, range.EndPosition, false, 1);
            // If the original size is 1 pt or less, the loop never runs and this placeholder, with
            // empty metrics, is returned with 0 iterations.
            var result = new ShrinkToFitResult(adjusted, new TextMeasurement(), 0);
            var iterations = 0;
            while (spooky > 1) {
                iterations++;
                spooky -= 0.5f;
                result = MeasureText(cache, spooky, adjusted, contentText);
                var measurement = result.TextMetrics;
                // These are the same acceptance rules as in FitText. If no size passes them, the
                // result at 1 pt is returned.
                if (measurement.Fitted && !(measurement.Height > cache.Size.Height) && measurement.LinesFilled >= cache.LinesCount) {
                    break;
                }
            }

            return new ShrinkToFitResult(result.ContentRange, result.TextMetrics, iterations);
        }

        private static ShrinkToFitResult ReduceWordWrap(ShrinkToFitContext cache, E.ITextContentRange range, string contentText) {
            var spooky = cache.OriginalFontSize;
            // The first MeasureText call only supplies a range for the placeholder result; its
            // measurement is not counted as an iteration.
            E.ITextContentRange adjusted = MeasureText(cache, spooky, range, contentText).ContentRange;
            var result1 = new ShrinkToFitResult(adjusted, new TextMeasurement(), 0);
            // upperBound is the smallest candidate size and lowerBound the largest. A fitting
            // midpoint raises upperBound and a failing one lowers lowerBound.
            var upperBound = 0.5f;
            var lowerBound = spooky;
            var lastFitted = false;
            var iterations = 0;
            // The search runs until the bounds are within 0.5 pt of each other and the last probe
            // fitted. It also stops if lowerBound drops below 1. For example, at 12 pt the first
            // probe is 6.25; if that fits, the next probe is 9.125.
            while ((lowerBound - upperBound > 0.5f || !lastFitted) && lowerBound >= 1) {
                spooky = (upperBound + lowerBound) / 2;
                // Only Fitted decides which bound moves. Candidate sizes below 1 pt are measured
                // at 1 pt.
                result1 = MeasureText(cache, Math.Max(1, spooky), range, contentText);
                var measurement = result1.TextMetrics;
                lastFitted = measurement.Fitted;
                if (lastFitted) {
                    upperBound = spooky;
                }
                else {
                    lowerBound = spooky;
                }

                iterations++;
            }

            return new ShrinkToFitResult(result1.ContentRange, result1.TextMetrics, iterations);
        }
    }
}
