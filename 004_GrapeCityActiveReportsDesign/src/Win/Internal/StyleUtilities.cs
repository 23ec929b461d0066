/*
 * Copies report style values between a fixed table of named Style members and other sources. The
 * generic ApplyStyleTo turns a style node into a list of named values and hands it to the private
 * overload, which looks up each name in StyleProperties, turns the value into an ExpressionInfo
 * through TryCreateExpression, and writes it to the target. CloneStyle walks the same table to
 * copy one Style into a new one. A Style member that has no entry in that table is never read or
 * written by any of these methods.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Provides helper methods for working with styles and expressions.
    /// </summary>
    internal static class StyleUtilities
    {
        /// <summary>
        /// Applies styles from the specified node to the target style.
        /// </summary>
        /// <typeparam name="T">The type of the node.</typeparam>
        /// <param name="node">The node containing style expressions or evaluated values.</param>
        /// <param name="targetStyle">The target style to apply the styles to.</param>
        public static void ApplyStyleTo<T>(T node, Style targetStyle)
            where T : class
        {
            // The AlternatingStyleNode arm is tested before the StyleNode arm, so a node that
            // matches both takes the first arm. A null node or any other type reaches the discard
            // arm and yields null.
            IEnumerable<PropertyValue> styleExpressions = node switch
            {
                AlternatingStyleNode alternatingNode => alternatingNode.GetStyleExpressions(),
                StyleNode styleNode => styleNode.GetEvaluatedValue(),
                _ => null
            };

            // A null list from the discard arm makes the private overload return at once, leaving
            // targetStyle unchanged.
            ApplyStyleTo(styleExpressions, targetStyle);
        }

        /// <summary>
        /// Creates a clone of the specified style.
        /// </summary>
        /// <param name="source">The source style to clone.</param>
        /// <returns>A new style that is a clone of the source.</returns>
        public static Style CloneStyle(Style source)
        {
            // A null source gives a null result, not an empty Style.
            if (source is null)
            {
                return null;
            }

            // Any member that is not copied below keeps whatever value a fresh Style has.
            var clone = new Style();
            // The loop goes over the table's entries, so only the members listed in
            // StyleProperties are cloned.
            foreach (var prop in StyleProperties)
            {
                try
                {
                    // The border entries read through BorderWidth, BorderStyle or BorderColor. If
                    // that inner object is missing, this access throws, and the catch below skips
                    // only that entry.
                    var value = prop.Value.Get(source);
                    // Null values are not written, so the clone keeps its own default for that
                    // member rather than an explicit null.
                    if (value != null)
                    {
                        prop.Value.Set(clone, value);
                    }
                }
                catch
                {
                    // Property might not exist or be settable, skip it
                }
            }

            return clone;
        }

        /// <summary>
        /// Tries to create an expression from the specified value.
        /// </summary>
        /// <param name="value">The value to convert to an expression.</param>
        /// <param name="result">The resulting expression, or null if conversion failed.</param>
        /// <returns>True if the expression was created successfully; otherwise, false.</returns>
        public static bool TryCreateExpression(object value, out ExpressionInfo result)
        {
            try
            {
                // The invariant culture makes number formatting independent of the machine. For
                // example, the double 1.5 becomes "1.5" even under a culture whose decimal
                // separator is a comma.
                var s = Convert.ToString(value, CultureInfo.InvariantCulture);
                // Any exception, whether thrown while converting the value or while parsing the
                // string, is caught below and turned into a false result.
                result = ExpressionInfo.FromString(s);
                return true;
            }
            catch
            {
                // The out parameter must be assigned on every path, so the failure path sets it to
                // null before returning false.
                result = null;
                return false;
            }
        }

        /// <summary>
        /// This overlays the given values onto targetStyle. Members that the list does not name
        /// keep their current values, and each entry is applied on its own, so one bad entry does
        /// not stop the rest.
        /// </summary>
        private static void ApplyStyleTo(IEnumerable<PropertyValue> values, Style targetStyle)
        {
            if (values == null)
            {
                return;
            }

            foreach (var styleValue in values)
            {
                // The lookup uses the dictionary's default comparer, which is case-sensitive. A
                // name such as "fontsize" would not match the "FontSize" key, so that entry is
                // ignored.
                if (!StyleProperties.TryGetValue(styleValue.PropertyName, out var prop))
                {
                    continue;
                }

                // Values that cannot be turned into an ExpressionInfo are dropped without changing
                // the target.
                if (!TryCreateExpression(styleValue.Value, out var styleExpression))
                {
                    continue;
                }

                try
                {
                    // If the same property name appears twice in the list, the later entry
                    // overwrites the earlier one, because each is set in order.
                    prop.Set(targetStyle, styleExpression);
                }
                catch
                {
                    // Skip properties that can't be set
                }
            }
        }

        // Dictionary mapping style property names to getter/setter functions
        private static Dictionary<string, StyleProperty> StyleProperties = new()
        {
            ["DefaultBorderWidth"] = new(s => s.BorderWidth.Default, (s, v) => s.BorderWidth.Default = v),
            ["LeftBorderWidth"] = new(s => s.BorderWidth.Left, (s, v) => s.BorderWidth.Left = v),
            ["RightBorderWidth"] = new(s => s.BorderWidth.Right, (s, v) => s.BorderWidth.Right = v),
            ["TopBorderWidth"] = new(s => s.BorderWidth.Top, (s, v) => s.BorderWidth.Top = v),
            ["BottomBorderWidth"] = new(s => s.BorderWidth.Bottom, (s, v) => s.BorderWidth.Bottom = v),
            ["DefaultBorderStyle"] = new(s => s.BorderStyle.Default, (s, v) => s.BorderStyle.Default = v),
            ["LeftBorderStyle"] = new(s => s.BorderStyle.Left, (s, v) => s.BorderStyle.Left = v),
            ["RightBorderStyle"] = new(s => s.BorderStyle.Right, (s, v) => s.BorderStyle.Right = v),
            ["TopBorderStyle"] = new(s => s.BorderStyle.Top, (s, v) => s.BorderStyle.Top = v),
            ["BottomBorderStyle"] = new(s => s.BorderStyle.Bottom, (s, v) => s.BorderStyle.Bottom = v),
            ["DefaultBorderColor"] = new(s => s.BorderColor.Default, (s, v) => s.BorderColor.Default = v),
            ["LeftBorderColor"] = new(s => s.BorderColor.Left, (s, v) => s.BorderColor.Left = v),
            ["RightBorderColor"] = new(s => s.BorderColor.Right, (s, v) => s.BorderColor.Right = v),
            ["TopBorderColor"] = new(s => s.BorderColor.Top, (s, v) => s.BorderColor.Top = v),
            ["BottomBorderColor"] = new(s => s.BorderColor.Bottom, (s, v) => s.BorderColor.Bottom = v),
            ["Angle"] = new(s => s.Angle, (s, v) => s.Angle = v),
            ["BackgroundColor"] = new(s => s.BackgroundColor, (s, v) => s.BackgroundColor = v),
            ["PaddingLeft"] = new(s => s.PaddingLeft, (s, v) => s.PaddingLeft = v),
            ["PaddingRight"] = new(s => s.PaddingRight, (s, v) => s.PaddingRight = v),
            ["PaddingTop"] = new(s => s.PaddingTop, (s, v) => s.PaddingTop = v),
            ["PaddingBottom"] = new(s => s.PaddingBottom, (s, v) => s.PaddingBottom = v),
            ["WritingMode"] = new(s => s.WritingMode, (s, v) => s.WritingMode = v),
            ["FontFamily"] = new(s => s.FontFamily, (s, v) => s.FontFamily = v),
            ["FontSize"] = new(s => s.FontSize, (s, v) => s.FontSize = v),
            ["FontStyle"] = new(s => s.FontStyle, (s, v) => s.FontStyle = v),
            ["FontWeight"] = new(s => s.FontWeight, (s, v) => s.FontWeight = v),
            ["TextDecoration"] = new(s => s.TextDecoration, (s, v) => s.TextDecoration = v),
            ["Direction"] = new(s => s.Direction, (s, v) => s.Direction = v),
            ["WrapMode"] = new(s => s.WrapMode, (s, v) => s.WrapMode = v),
            ["Color"] = new(s => s.Color, (s, v) => s.Color = v),
            ["TextAlign"] = new(s => s.TextAlign, (s, v) => s.TextAlign = v),
            ["TextJustify"] = new(s => s.TextJustify, (s, v) => s.TextJustify = v),
            ["VerticalAlign"] = new(s => s.VerticalAlign, (s, v) => s.VerticalAlign = v),
            ["Format"] = new(s => s.Format, (s, v) => s.Format = v),
            ["LineHeight"] = new(s => s.LineHeight, (s, v) => s.LineHeight = v),
            ["Language"] = new(s => s.Language, (s, v) => s.Language = v),
            ["BackgroundGradientType"] = new(s => s.BackgroundGradientType, (s, v) => s.BackgroundGradientType = v),
            ["BackgroundGradientEndColor"] = new(s => s.BackgroundGradientEndColor, (s, v) => s.BackgroundGradientEndColor = v),
            ["Calendar"] = new(s => s.Calendar, (s, v) => s.Calendar = v),
            ["NumeralLanguage"] = new(s => s.NumeralLanguage, (s, v) => s.NumeralLanguage = v),
            ["NumberingStyle"] = new(s => s.NumberingStyle, (s, v) => s.NumberingStyle = v),
            ["NumeralVariant"] = new(s => s.NumeralVariant, (s, v) => s.NumeralVariant = v),
            ["LineSpacing"] = new(s => s.LineSpacing, (s, v) => s.LineSpacing = v),
            ["CharacterSpacing"] = new(s => s.CharacterSpacing, (s, v) => s.CharacterSpacing = v),
            ["ShadowOffset"] = new(s => s.ShadowOffset, (s, v) => s.ShadowOffset = v),
            ["ShrinkToFit"] = new(s => s.ShrinkToFit, (s, v) => s.ShrinkToFit = v),
            ["MinCondenseRate"] = new(s => s.MinCondenseRate, (s, v) => s.MinCondenseRate = v),
            ["HeadingLevel"] = new(s => s.HeadingLevel, (s, v) => s.HeadingLevel = v),
            ["MaxLevel"] = new(s => s.MaxLevel, (s, v) => s.MaxLevel = v),
            ["LeadingChar"] = new(s => s.LeadingChar, (s, v) => s.LeadingChar = v),
            ["LabelExpression"] = new(s => s.LabelExpression, (s, v) => s.LabelExpression = v),
            ["TextIndent"] = new(s => s.TextIndent, (s, v) => s.TextIndent = v),
            ["UnicodeBiDi"] = new(s => s.UnicodeBiDi, (s, v) => s.UnicodeBiDi = v),
            ["UprightInVerticalText"] = new(s => s.UprightInVerticalText, (s, v) => s.UprightInVerticalText = v)
        };

        /// <summary>
        /// Both delegates take and return ExpressionInfo, so every table entry must point at a
        /// Style member of that type. Get reads the member from a Style, and Set writes a value
        /// into it.
        /// </summary>
        private record StyleProperty(Func<Style, ExpressionInfo> Get, Action<Style, ExpressionInfo> Set);
    }
}
