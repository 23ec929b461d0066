using System;
using System.IO;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Provides styling information overrides.
    /// </summary>
    internal sealed class StyleOverride : GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle
    {
        /// <summary>
        /// Every member except BackgroundColor passes straight through to this wrapped style.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle innerStyle;
        private readonly string backgroundColorOverride;

        /// <summary>
        /// Initializes a new instance of the <see cref="StyleOverride"/> class.
        /// </summary>
        /// <param name="style">Item style to override.</param>
        /// <param name="backgroundColor">Background color value.</param>
        public StyleOverride(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style, string backgroundColor)
        {
            innerStyle = style;
            // A null or empty color keeps the wrapped style's background.
            backgroundColorOverride = backgroundColor;
        }

        /// <summary>
        /// Gets default border width <see cref="Length"/> we've unable to get other style properties.
        /// </summary>
        /// <remarks>
        ///  Use any other specified border properties before this one.
        /// </remarks>
        public Length DefaultBorderWidth => innerStyle.DefaultBorderWidth;

        /// <summary>
        /// Gets left side border width <see cref="Length"/>.
        /// </summary>
        public Length LeftBorderWidth => innerStyle.LeftBorderWidth;

        /// <summary>
        /// Gets top side border width <see cref="Length"/>.
        /// </summary>
        public Length TopBorderWidth => innerStyle.TopBorderWidth;

        /// <summary>
        /// Gets right side border width <see cref="Length"/>.
        /// </summary>
        public Length RightBorderWidth => innerStyle.RightBorderWidth;

        /// <summary>
        /// Gets bottom side border width <see cref="Length"/>.
        /// </summary>
        public Length BottomBorderWidth => innerStyle.BottomBorderWidth;

        /// <summary>
        /// Gets border style that applies to any side for which a side specific style is not
        /// specified <see cref="string"/>.
        /// </summary>
        public string DefaultBorderStyle => innerStyle.DefaultBorderStyle;

        /// <summary>
        /// Gets left border style <see cref="string"/>.
        /// </summary>
        public string LeftBorderStyle => innerStyle.LeftBorderStyle;

        /// <summary>
        /// Gets top border style <see cref="string"/>.
        /// </summary>
        public string TopBorderStyle => innerStyle.TopBorderStyle;

        /// <summary>
        /// Gets right border style <see cref="string"/>.
        /// </summary>
        public string RightBorderStyle => innerStyle.RightBorderStyle;

        /// <summary>
        /// Gets bottom border style <see cref="string"/>.
        /// </summary>
        public string BottomBorderStyle => innerStyle.BottomBorderStyle;

        /// <summary>
        /// Gets default border color that applies to any side for which a side specific color is
        /// not specified <see cref="string"/>.
        /// </summary>
        public string DefaultBorderColor => innerStyle.DefaultBorderColor;

        /// <summary>
        /// Gets left border color <see cref="string"/>.
        /// </summary>
        public string LeftBorderColor => innerStyle.LeftBorderColor;

        /// <summary>
        /// Gets top border color <see cref="string"/>.
        /// </summary>
        public string TopBorderColor => innerStyle.TopBorderColor;

        /// <summary>
        /// Gets right border color <see cref="string"/>.
        /// </summary>
        public string RightBorderColor => innerStyle.RightBorderColor;

        /// <summary>
        /// Gets bottom border color <see cref="string"/>.
        /// </summary>
        public string BottomBorderColor => innerStyle.BottomBorderColor;

        /// <summary>
        /// Gets background color <see cref="string"/>.
        /// </summary>
        public string BackgroundColor => string.IsNullOrEmpty(backgroundColorOverride) ? innerStyle.BackgroundColor : backgroundColorOverride;

        /// <summary>
        /// Gets background color gradient style <see cref="string"/>.
        /// </summary>
        public string BackgroundGradientType => innerStyle.BackgroundGradientType;

        /// <summary>
        /// Gets background color gradient ending color <see cref="string"/>.
        /// </summary>
        public string BackgroundGradientEndColor => innerStyle.BackgroundGradientEndColor;

        /// <summary>
        /// Gets background image source value <see cref="object"/>.
        /// </summary>
        public object BackgroundImageValue => innerStyle.BackgroundImageValue;

        /// <summary>
        /// Gets background image source <see cref="ImageSource"/>.
        /// </summary>
        public ImageSource BackgroundImageSource => innerStyle.BackgroundImageSource;

        /// <summary>
        /// Gets background image MIME type <see cref="string"/>.
        /// </summary>
        /// <remarks>Currently only used with embedded images.</remarks>
        public string BackgroundImageMimeType => innerStyle.BackgroundImageMimeType;
        
        /// <summary>
        /// Gets value stating how background image repeats to fill space <see cref="string"/>.
        /// </summary>
        public string BackgroundRepeat => innerStyle.BackgroundRepeat;

        /// <summary>
        /// Gets background image stream <see cref="Stream"/>.
        /// </summary>
        public Stream BackgroundImage => innerStyle.BackgroundImage;

        /// <summary>
        /// Gets left padding <see cref="Length"/>.
        /// </summary>
        public Length PaddingLeft => innerStyle.PaddingLeft;

        /// <summary>
        /// Gets top padding <see cref="Length"/>.
        /// </summary>
        public Length PaddingTop => innerStyle.PaddingTop;

        /// <summary>
        /// Gets right padding <see cref="Length"/>.
        /// </summary>
        public Length PaddingRight => innerStyle.PaddingRight;

        /// <summary>
        /// Gets bottom padding <see cref="Length"/>.
        /// </summary>
        public Length PaddingBottom => innerStyle.PaddingBottom;

        /// <summary>
        /// Gets direction of flow for text in reference to x or y axis <see cref="string"/>.
        /// </summary>
        public string WritingMode => innerStyle.WritingMode;

        /// <summary>
        /// Gets font family name <see cref="string"/>.
        /// </summary>
        public string FontFamily => innerStyle.FontFamily;

        /// <summary>
        /// Gets font size <see cref="Length"/>.
        /// </summary>
        public Length FontSize => innerStyle.FontSize;

        /// <summary>
        /// Gets font style <see cref="string"/>.
        /// </summary>
        public string FontStyle => innerStyle.FontStyle;

        /// <summary>
        /// Gets text decoration <see cref="string"/>.
        /// </summary>
        public string TextDecoration => innerStyle.TextDecoration;

        /// <summary>
        /// Gets text weight <see cref="string"/>.
        /// </summary>
        public string FontWeight => innerStyle.FontWeight;

        /// <summary>
        /// Gets direction of flow of text characters <see cref="string"/>.
        /// </summary>
        public string Direction => innerStyle.Direction;

        /// <summary>
        /// Gets how text wraps if it exceeds its width <see cref="string"/>.
        /// </summary>
        public string WrapMode => innerStyle.WrapMode;

        /// <summary>
        /// Gets color of the text in the format #HEXVAL <see cref="string"/>.
        /// </summary>
        public string Color => innerStyle.Color;

        /// <summary>
        /// Gets horizontal alignment of multi-line text <see cref="string"/>.
        /// </summary>
        public string TextAlign => innerStyle.TextAlign;

        /// <summary>
        /// Gets how whitespace in a multi-line text is distributed such that each line ends at the
        /// same location <see cref="string"/>.
        /// </summary>
        public string TextJustify => innerStyle.TextJustify;

        /// <summary>
        /// Gets vertical alignment of multi-line text within the width/height of the control <see cref="string"/>.
        /// </summary>
        public string VerticalAlign => innerStyle.VerticalAlign;

        /// <summary>
        /// Gets format string to apply to textbox's value when it is displayed <see cref="string"/>.
        /// </summary>
        public string Format => innerStyle.Format;

        /// <summary>
        /// Gets vertical spacing between lines in a multi-line control <see cref="Length"/>.
        /// </summary>
        public Length LineHeight => innerStyle.LineHeight;

        /// <summary>
        /// Gets culture of number and date formats if different from default of the report
        /// <see cref="string"/>.
        /// </summary>
        public string Language => innerStyle.Language;

        /// <summary>
        /// Gets calendar to use with the culture if the culture has more than one calendar
        /// <see cref="string"/>.
        /// </summary>
        public string Calendar => innerStyle.Calendar;

        /// <summary>
        /// Gets for Arabic, Indic, and Persian cultures, the language to use for numbered string
        /// formatting <see cref="string"/>.
        /// </summary>
        public string NumeralLanguage => innerStyle.NumeralLanguage;

        /// <summary>
        /// Gets for Arabic, Indic, and Persian cultures with more than one native digit set, the
        /// setting for which numeral to use NumeralLanguage <see cref="int"/>.
        /// </summary>
        public int NumeralVariant => innerStyle.NumeralVariant;

        /// <summary>
        /// Gets vertical spacing between paragraphs in a multi-line control <see cref="Length"/>.
        /// </summary>
        public Length LineSpacing => innerStyle.LineSpacing;

        /// <summary>
        /// Gets horizontal spacing between individual letters in a single-line control <see cref="Length"/>.
        /// </summary>
        public Length CharacterSpacing => innerStyle.CharacterSpacing;

        /// <summary>
        /// Gets length from base of report item to use for drawing a shadow
        /// <see cref="Length"/>.
        /// </summary>
        public Length ShadowOffset => innerStyle.ShadowOffset;

        /// <summary>
        /// Gets value stating if the control should be permitted to shrink horizontally to fit its
        /// parent when narrowed <see cref="bool"/>.
        /// </summary>
        public bool ShrinkToFit => innerStyle.ShrinkToFit;

        /// <summary>
        /// Gets minimum condense rate to apply to a single-line control when the control is
        /// shrunk <see cref="int"/>.
        /// </summary>
        public int MinCondenseRate => innerStyle.MinCondenseRate;

        /// <summary>
        /// Gets angle of rotation of text in relation to the left side of the control
        /// <see cref="float"/>.
        /// </summary>
        public float Angle => innerStyle.Angle;

        /// <summary>
        /// Gets a postive integer representing the depth within the hierarchy of this heading
        /// level <see cref="int"/>.
        /// </summary>
        public int HeadingLevel => innerStyle.HeadingLevel;

        /// <summary>
        /// Gets maximum depth of the heading hierarchy; for positive values, increase in
        /// HeadingLevel will hide the heading <see cref="int"/>.
        /// </summary>
        public int MaxLevel => innerStyle.MaxLevel;

        /// <summary>
        /// Gets string to use to fill in whitespace left between Value and the right side of the
        /// control when no string is entered <see cref="string"/>.
        /// </summary>
        public string LeadingChar => innerStyle.LeadingChar;

        /// <summary>
        /// Gets expression of the textbox that is placed into the navigation tree <see cref="string"/>.
        /// </summary>
        public string LabelExpression => innerStyle.LabelExpression;

        /// <summary>
        /// Gets value stating whether to display page numbers <see cref="bool"/>.
        /// </summary>
        public bool DisplayPageNumber => innerStyle.DisplayPageNumber;

        /// <summary>
        /// Gets positive indent size of the first word in each paragraph the text <see cref="Length"/>.
        /// </summary>
        public Length TextIndent => innerStyle.TextIndent;
    }

    /// <summary>
    /// Provides calculated interval boundaries based on a map size rule.
    /// </summary>
    internal sealed class MapSizeSteps : MapRuleBase<Length>
    {
        private readonly Lazy<Length> startSize;
        private readonly Lazy<Length> endSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapSizeSteps"/> class.
        /// </summary>
        public MapSizeSteps(GrapeCity.ActiveReports.PageReportModel.MapSizeRule definition, IEnumerable<object> values, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator)
            : base(definition, values, evaluator)
        {
            // Evaluation is deferred until first use; the string passed with each expression is
            // the default used for the start or end size.
            startSize = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(definition.StartSize, "5pt"));
            endSize = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(definition.EndSize, "30pt"));
        }

        /// <summary>
        /// Gets the starting size to map to shape size group boundary values <see cref="Length"/>.
        /// </summary>
        public Length StartSize => startSize.Value;

        /// <summary>
        /// Gets the maximum size to map to shape size group boundary values <see cref="Length"/>.
        /// </summary>
        public Length EndSize => endSize.Value;

        /// <inheritdoc/>
        protected override IEnumerable<Length> ProduceValues(int count)
        {
            // With one or two steps the configured sizes are used as they are; more steps are
            // spread linearly.
            switch (count)
            {
                case 1:
                    return new[] { StartSize };
                case 2:
                    return new[] { StartSize, EndSize };
                default:
                    var start = StartSize.ToTwips();
                    // The step divides by count - 1, so the last step reaches EndSize:
                    // 5pt to 30pt in 6 steps gives 5, 10, 15, 20, 25 and 30pt.
                    var step = (EndSize.ToTwips() - start) / (count - 1);
                    var result = new List<Length>();
                    for (int i = 0; i < count; ++i)
                    {
                        result.Add(Length.FromTwips(start + (step * i), Length.Unit.Points));
                    }

                    return result;
            }
        }
    }

    /// <summary>
    /// Provides a range of values which map to a specific output value.
    /// </summary>
    internal abstract class ValueRange<T>
    {
        /// <summary>
        /// Gets the output value for this range of values.
        /// </summary>
        public abstract T Value { get; }

        /// <summary>
        /// Gets a flag stating if this range spans numeric values.
        /// </summary>
        public abstract bool IsScalar { get; }

        /// <summary>
        /// Gets the start boundary input value for the range.
        /// </summary>
        public abstract object Start { get; }

        /// <summary>
        /// Gets the value between the start and end for the range.
        /// </summary>
        public abstract object Middle { get; }

        /// <summary>
        /// Gets the end boundary input value for the range.
        /// </summary>
        public abstract object End { get; }

        /// <summary>
        /// Determines if the specified value is in this range.
        /// </summary>
        public abstract bool IsInRange(object value);

        /// <summary>
        /// Creates a range representing a single input value.
        /// </summary>
        public static ValueRange<T> Create(object value, T output)
        {
            return new SingleValueRange(value, output);
        }

        /// <summary>
        /// Creates a range of values.
        /// </summary>
        public static ValueRange<T> Create(double start, double end, bool startInclusive, bool endInclusive, T output)
        {
            return new NumericRange(start, end, startInclusive, endInclusive, output);
        }

        /// <summary>
        /// Provides a basic implementation of a boundary range.
        /// </summary>
        private class SingleValueRange : ValueRange<T>
        {
            private readonly object value;
            private readonly T output;

            public SingleValueRange(object start, T output)
            {
                value = start;
                this.output = output;
            }

            /// <inheritdoc/>
            public override bool IsScalar => false;

            /// <inheritdoc/>
            public override object Start => value;

            /// <inheritdoc/>
            public override object Middle => value;

            /// <inheritdoc/>
            public override object End => value;

            /// <inheritdoc/>
            public override T Value => output;

            /// <inheritdoc/>
            public override bool IsInRange(object value)
            {
                // Matching uses Equals on the stored value, so a boxed 1 and 1.0 do not match; a
                // null stored value never matches.
                return this.value != null && this.value.Equals(value);
            }
        }

        /// <summary>
        /// Provides a basic implementation of a number range.
        /// </summary>
        private class NumericRange : ValueRange<T>
        {
            private readonly double start;
            private readonly double end;
            private readonly bool startInclusive;
            private readonly bool endInclusive;
            private readonly T output;

            public NumericRange(double start, double end, bool startInclusive, bool endInclusive, T output)
            {
                this.start = start;
                this.end = end;
                this.startInclusive = startInclusive;
                this.endInclusive = endInclusive;
                this.output = output;
            }

            /// <inheritdoc/>
            public override bool IsScalar => true;

            /// <inheritdoc/>
            public override object Start => start;

            /// <inheritdoc/>
            public override object Middle => (start + end) / 2;

            /// <inheritdoc/>
            public override object End => end;

            /// <inheritdoc/>
            public override T Value => output;

            /// <inheritdoc/>
            public override bool IsInRange(object value)
            {
                if (!(value is IConvertible))
                {
                    return false;
                }

                var number = Convert.ToDouble(value);
                // The start check follows startInclusive and the end check follows endInclusive; a
                // NaN bound or value fails both comparisons.
                if (startInclusive ? start.CompareTo(number) <= 0 : start.CompareTo(number) < 0)
                {
                    return endInclusive ? number.CompareTo(end) <= 0 : number.CompareTo(end) < 0;
                }

                return false;
            }
        }
    }
}
