/*
 * Structural equality checks for chart style option objects, one comparer class per option
 * interface, each exposing a shared static instance and an _equalsWith method. Every _equalsWith
 * follows the same path: identical references (including two nulls) are equal, a single null is
 * unequal, and otherwise the properties are compared in a fixed order, returning false at the
 * first mismatch. Colour, number and string properties are handed to other comparers' shared
 * instances, so those decide how their values match. Nullable doubles compared inline count as
 * equal only when both are null or both hold the same value.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Chart;
    using global::System;

    public class _StrokeWidthOptionEqualityComparer : IEqualityComparer<global::GrapeCity.DataVisualization.Options.IStrokeWidthOption>
    {
        /// <summary>
        /// Shared instance, usable from any caller because the class keeps no fields.
        /// </summary>
        public static readonly _StrokeWidthOptionEqualityComparer _strokeWidthOptionEqualityComparer =
            new _StrokeWidthOptionEqualityComparer();

        public bool _equalsWith(
            global::GrapeCity.DataVisualization.Options.IStrokeWidthOption a,
            global::GrapeCity.DataVisualization.Options.IStrokeWidthOption b)
        {
            // Also covers both arguments being null, so the null check below only sees exactly one
            // null.
            if (object.ReferenceEquals(a, b) == true)
                return true;

            if ((a is null) || (b is null))
                return false;

            // Each side is cast to double? so the shared number comparer can be used for all four
            // edges, compared top, right, bottom, left.
            if (_NumberEqualityComparer._numberEqualityComparer._equalsWith((Nullable<double>)a.top, (Nullable<double>)b.top) == false)
                return false;

            if (_NumberEqualityComparer._numberEqualityComparer._equalsWith((Nullable<double>)a.right, (Nullable<double>)b.right) == false)
                return false;

            if (_NumberEqualityComparer._numberEqualityComparer._equalsWith((Nullable<double>)a.bottom, (Nullable<double>)b.bottom) == false)
                return false;

            if (_NumberEqualityComparer._numberEqualityComparer._equalsWith((Nullable<double>)a.left, (Nullable<double>)b.left) == false)
                return false;

            return true;
        }
    }

    public class _StyleDataPointStyleOptionEqualityComparer : IEqualityComparer<global::GrapeCity.DataVisualization.Options.IDataPointStyleOption>
    {
        /// <summary>
        /// Shared instance; the class holds no state.
        /// </summary>
        public static readonly _StyleDataPointStyleOptionEqualityComparer _styleDataPointStyleOptionEqualityComparer =
            new _StyleDataPointStyleOptionEqualityComparer();

        public bool _equalsWith(
            global::GrapeCity.DataVisualization.Options.IDataPointStyleOption a,
            global::GrapeCity.DataVisualization.Options.IDataPointStyleOption b)
        {
            if (object.ReferenceEquals(a, b) == true)
                return true;

            if ((a is null) || (b is null))
                return false;

            // Fill colour is checked first, and opacity is checked only if the fills match.
            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.fill, b.fill) == false)
                return false;

            double? opacityA = a.opacity;
            double? opacityB = b.opacity;
            // Both parts are needed because GetValueOrDefault maps null to 0: for null against 0
            // the values match but HasValue differs, so the result is false. A NaN on both sides
            // also returns false, because NaN != NaN.
            if (opacityA.GetValueOrDefault() != opacityB.GetValueOrDefault() || opacityA.HasValue != opacityB.HasValue)
            {
                return false;
            }

            double? strokeOpacity = a.strokeOpacity;
            double? opacity = b.strokeOpacity;
            // Same null-aware test written in positive form; the non-short-circuit & gives the
            // same result as && here because both operands are plain bool comparisons.
            if (!(strokeOpacity.GetValueOrDefault() == opacity.GetValueOrDefault() & strokeOpacity.HasValue == opacity.HasValue))
            {
                return false;
            }

            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.stroke, b.stroke) == false)
                return false;

            // Stroke width is compared by the extension method rather than by
            // _StrokeWidthOptionComparer directly.
            if (_StrokeWidthOptionExtension._equalsStrokeWidthOption(a.strokeWidth, b.strokeWidth) == false)
                return false;

            // Compared with the != operator of the property's type, unlike
            // _StyleOptionEqualityComparer, which passes its dash array to the string comparer.
            if (a.strokeDasharray != b.strokeDasharray)
                return false;

            return true;
        }
    }

    public class _StyleOptionEqualityComparer : IEqualityComparer<global::GrapeCity.DataVisualization.Options.IStyleOption>
    {
        /// <summary>
        /// Shared instance; the class holds no state.
        /// </summary>
        public static readonly _StyleOptionEqualityComparer _defaultEqualityComparer = new _StyleOptionEqualityComparer();

        public bool _equalsWith(
            global::GrapeCity.DataVisualization.Options.IStyleOption a,
            global::GrapeCity.DataVisualization.Options.IStyleOption b)
        {
            if (object.ReferenceEquals(a, b) == true)
                return true;

            if ((a is null) || (b is null))
                return false;

            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.backgroundColor, b.backgroundColor) == false)
                return false;

            // Here strokeWidth is a single number on IStyleOption, unlike the per-edge stroke
            // width option compared above.
            if (_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.strokeWidth, b.strokeWidth) == false)
                return false;

            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.stroke, b.stroke) == false)
                return false;

            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.fill, b.fill) == false)
                return false;

            if (_StringEqualityComparer._stringEqualityComparer._equalsWith(a.strokeDasharray, b.strokeDasharray) == false)
                return false;

            return true;
        }
    }

    public class _SymbolDataPointStyleOptionEqualityComparer : IEqualityComparer<global::GrapeCity.DataVisualization.Options.IDataPointStyleOption>
    {
        /// <summary>
        /// Shared instance; the class holds no state.
        /// </summary>
        public static readonly _SymbolDataPointStyleOptionEqualityComparer _symbolDataPointStyleOptionEqualityComparer =
            new _SymbolDataPointStyleOptionEqualityComparer();

        public bool _equalsWith(
            global::GrapeCity.DataVisualization.Options.IDataPointStyleOption a,
            global::GrapeCity.DataVisualization.Options.IDataPointStyleOption b)
        {
            if (object.ReferenceEquals(a, b) == true)
                return true;

            if ((a is null) || (b is null))
                return false;

            // Only symbol-related properties are read; the fill and stroke properties checked by
            // the style comparer above are ignored here.
            double? symbolSize = a.symbolSize;
            double? symbolSize1 = b.symbolSize;
            // Null-aware test: 5 against 5 passes, null against null passes, and null against 0
            // fails on HasValue.
            if (symbolSize.GetValueOrDefault() != symbolSize1.GetValueOrDefault() || symbolSize.HasValue != symbolSize1.HasValue)
            {
                return false;
            }

            double? symbolOpacity = a.symbolOpacity;
            double? symbolOpacity1 = b.symbolOpacity;
            if (symbolOpacity.GetValueOrDefault() != symbolOpacity1.GetValueOrDefault() || symbolOpacity.HasValue != symbolOpacity1.HasValue)
            {
                return false;
            }

            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolFill, b.symbolFill) == false)
                return false;

            if (_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.symbolStroke, b.symbolStroke) == false)
                return false;

            // The locals from the opacity check are reused for stroke opacity and then stroke
            // width, so each pair is read just before its test.
            symbolOpacity = a.symbolStrokeOpacity;
            symbolOpacity1 = b.symbolStrokeOpacity;
            if (symbolOpacity.GetValueOrDefault() != symbolOpacity1.GetValueOrDefault() || symbolOpacity.HasValue != symbolOpacity1.HasValue)
            {
                return false;
            }

            symbolOpacity = a.symbolStrokeWidth;
            symbolOpacity1 = b.symbolStrokeWidth;
            if (symbolOpacity.GetValueOrDefault() != symbolOpacity1.GetValueOrDefault() || symbolOpacity.HasValue != symbolOpacity1.HasValue)
            {
                return false;
            }

            // Compared with the type's != operator, as the style data point comparer does for its
            // dash array.
            if (a.symbolStrokeDasharray != b.symbolStrokeDasharray)
                return false;

            return true;
        }
    }

    public class _TextDecorationOptionEqualityComparer : IEqualityComparer<global::GrapeCity.DataVisualization.Options.ITextDecorationOption>
    {
        /// <summary>
        /// Shared instance; the class holds no state.
        /// </summary>
        public static readonly _TextDecorationOptionEqualityComparer _textDecorationOptionEqualityComparer =
            new _TextDecorationOptionEqualityComparer();

        public bool _equalsWith(
            global::GrapeCity.DataVisualization.Options.ITextDecorationOption a,
            global::GrapeCity.DataVisualization.Options.ITextDecorationOption b)
        {
            if (object.ReferenceEquals(a, b) == true)
                return true;

            if ((a is null) || (b is null))
                return false;

            // The three decoration flags are compared directly with !=, in the order underline,
            // overline, line-through.
            if (a.underline != b.underline)
                return false;

            if (a.overline != b.overline)
                return false;

            if (a.lineThrough != b.lineThrough)
                return false;

            return true;
        }
    }

    public class _ValueOptionEqualityComparer : IEqualityComparer<global::GrapeCity.DataVisualization.Options.IValueOption>
    {
        /// <summary>
        /// Shared instance; the class holds no state.
        /// </summary>
        public static readonly _ValueOptionEqualityComparer _defaultEqualityComparer = new _ValueOptionEqualityComparer();

        public bool _equalsWith(
            global::GrapeCity.DataVisualization.Options.IValueOption a,
            global::GrapeCity.DataVisualization.Options.IValueOption b)
        {
            if (object.ReferenceEquals(a, b) == true)
                return true;

            if ((a is null) || (b is null))
                return false;

            // The numeric value goes through the shared number comparer, so null and NaN handling
            // is left to that comparer.
            if (_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.value, b.value) == false)
                return false;

            // The type is compared with its own != operator after the value, and only if the
            // values already match.
            if (a.type != b.type)
                return false;

            return true;
        }
    }
}
