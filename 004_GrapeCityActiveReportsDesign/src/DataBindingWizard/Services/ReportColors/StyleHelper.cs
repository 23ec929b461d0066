/*
 * Copies style settings onto a page-report Style and clones Style objects, routing every property
 * through one table keyed by property name that holds a getter and setter pair. ApplyStyleTo<T>
 * takes a sequence of style bindings from the node, and the private overload looks up each
 * binding's PropertyName in the table. It converts the binding's value to an ExpressionInfo
 * through its invariant-culture string and assigns it. CloneStyle walks the same table to copy
 * each non-null expression into a new Style. A property missing from the table is neither applied
 * nor cloned, and a failure on one property is swallowed so the others still go through.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Globalization;
using StyleValue = GrapeCity.ActiveReports.Design.Win.Internal.StyleBinding;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
    static class StyleHelper
    {
        /// <summary>
        /// IAlternatingNode is tested first, so a node that implements both interfaces supplies its
        /// style expressions rather than its evaluated value. A node implementing neither gives
        /// null, and targetStyle is left untouched.
        /// </summary>
        public static void ApplyStyleTo<T>(T node, Style targetStyle) where T : class
        {
            var styles = node is IAlternatingNode ? 
                (IEnumerable<StyleValue>)(node as IAlternatingNode).GetStyleExpressions()
                : node is IStyleNode ? (node as IStyleNode).GetEvaluatedValue() :
                null;

            // Both overloads match equally well, and C# prefers the non-generic one, so this calls
            // the private overload below rather than recursing.
            ApplyStyleTo(styles, targetStyle);
        }

        public static Style CloneStyle(Style source)
        {
            // A null source gives null, not an empty Style.
            if (source == null) return null;
            var targetStyle = new Style();
            // Only properties listed in the table are copied. Every other Style member keeps
            // whatever a fresh Style has.
            foreach (var property in StyleProperties)
            {
                // An exception from one property's getter or setter is ignored, so the remaining
                // properties are still copied.
                try
                {
                    var expressionInfo = property.Value.Get(source);
                    // A null expression is skipped, leaving the target's own value for that
                    // property in place.
                    if (expressionInfo != null)
                    {
                        property.Value.Set(targetStyle, expressionInfo);
                    }
                }
                catch
                {
                }
            }
            return targetStyle;
        }

        /// <summary>
        /// Any value is accepted and turned into an expression by way of its text form. Failure is
        /// reported through the return value instead of an exception.
        /// </summary>
        public static bool TryCreateExpression(object value, out ExpressionInfo result)
        {
            try
            {
                // Invariant culture keeps numbers culture-neutral. For example, the double 1.5
                // becomes "1.5" even under a culture that writes "1,5", so the parsed expression
                // is the same on every machine.
                var constantStr = Convert.ToString(value, CultureInfo.InvariantCulture);
                result = ExpressionInfo.FromString(constantStr);
                return true;
            }
            catch
            {
                // If either the conversion or FromString throws, the caller gets false and a null
                // result.
                result = null;
                return false;
            }
        }

        private static void ApplyStyleTo(IEnumerable<StyleValue> values, Style targetStyle)
        {
            // Null arrives when the node matched neither interface in the public overload.
            if (values == null) return;
            foreach (var appendStyle in values)
            {

                // A binding is applied only if its name is in the table and its value converts.
                // The lookup uses the dictionary's default case-sensitive comparison, so
                // "fontsize" does not match "FontSize". Bindings that fail either test are skipped
                // silently.
                if (StyleProperties.TryGetValue(appendStyle.PropertyName, out var styleProperty) &&
                    TryCreateExpression(appendStyle.Value, out var expressionInfo))
                {
                    // Bindings are applied in sequence order, so if two carry the same
                    // PropertyName the later one overwrites the earlier one. A setter that throws
                    // affects only its own binding.
                    try
                    {
                        styleProperty.Set(targetStyle, expressionInfo);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// This static table, built once and shared by every call, is the single list of properties
        /// that apply and clone handle, and a new property needs an entry here. Border keys carry a
        /// side prefix, so "LeftBorderWidth" maps to BorderWidth.Left and "DefaultBorderWidth" to
        /// BorderWidth.Default. All other keys come from nameof, so each equals its Style property
        /// name.
        /// </summary>
        private static Dictionary<string, StyleProperty> StyleProperties = new()
        {
            {"DefaultBorderWidth", new StyleProperty(s => s.BorderWidth.Default, (s, v) => s.BorderWidth.Default = v) },
            {"LeftBorderWidth", new StyleProperty(s => s.BorderWidth.Left, (s, v) => s.BorderWidth.Left = v) },
            {"RightBorderWidth", new StyleProperty(s => s.BorderWidth.Right, (s, v) => s.BorderWidth.Right = v) },
            {"TopBorderWidth", new StyleProperty(s => s.BorderWidth.Top, (s, v) => s.BorderWidth.Top = v) },
            {"BottomBorderWidth", new StyleProperty(s => s.BorderWidth.Bottom, (s, v) => s.BorderWidth.Bottom = v) },

            {"DefaultBorderStyle", new StyleProperty( s => s.BorderStyle.Default, (s, v) => s.BorderStyle.Default = v) },
            {"LeftBorderStyle", new StyleProperty( s => s.BorderStyle.Left, (s, v) => s.BorderStyle.Left = v) },
            {"RightBorderStyle", new StyleProperty( s => s.BorderStyle.Right, (s, v) => s.BorderStyle.Right = v) },
            {"TopBorderStyle", new StyleProperty( s => s.BorderStyle.Top, (s, v) => s.BorderStyle.Top = v) },
            {"BottomBorderStyle", new StyleProperty( s => s.BorderStyle.Bottom, (s, v) => s.BorderStyle.Bottom = v) },

            {"DefaultBorderColor", new StyleProperty(s => s.BorderColor.Default, (s, v) => s.BorderColor.Default = v) },
            {"LeftBorderColor", new StyleProperty(s => s.BorderColor.Left, (s, v) => s.BorderColor.Left = v) },
            {"RightBorderColor", new StyleProperty(s => s.BorderColor.Right, (s, v) => s.BorderColor.Right = v) },
            {"TopBorderColor", new StyleProperty(s => s.BorderColor.Top, (s, v) => s.BorderColor.Top = v) },
            {"BottomBorderColor", new StyleProperty(s => s.BorderColor.Bottom, (s, v) => s.BorderColor.Bottom = v) },

            {nameof(Style.Angle), new StyleProperty(s => s.Angle, (s, v) => s.Angle = v) },
            {nameof(Style.BackgroundColor), new StyleProperty(s => s.BackgroundColor, (s, v) => s.BackgroundColor = v) },

            {nameof(Style.PaddingLeft), new StyleProperty(s => s.PaddingLeft, (s, v) => s.PaddingLeft = v) },
            {nameof(Style.PaddingRight), new StyleProperty(s => s.PaddingRight, (s, v) => s.PaddingRight = v) },
            {nameof(Style.PaddingTop), new StyleProperty(s => s.PaddingTop, (s, v) => s.PaddingTop = v) },
            {nameof(Style.PaddingBottom), new StyleProperty(s => s.PaddingBottom, (s, v) => s.PaddingBottom = v) },
            {nameof(Style.WritingMode), new StyleProperty(s => s.WritingMode, (s, v) => s.WritingMode = v) },

            {nameof(Style.FontFamily), new StyleProperty(s => s.FontFamily, (s, v) => s.FontFamily = v) },
            {nameof(Style.FontSize), new StyleProperty(s => s.FontSize, (s, v) => s.FontSize = v) },
            {nameof(Style.FontStyle), new StyleProperty(s => s.FontStyle, (s, v) => s.FontStyle = v) },
            {nameof(Style.FontWeight), new StyleProperty(s => s.FontWeight, (s, v) => s.FontWeight = v) },
            {nameof(Style.TextDecoration), new StyleProperty(s => s.TextDecoration, (s, v) => s.TextDecoration = v) },

            {nameof(Style.Direction), new StyleProperty(s => s.Direction, (s, v) => s.Direction = v) },
            {nameof(Style.WrapMode), new StyleProperty(s => s.WrapMode,(s, v) => s.WrapMode = v) },
            {nameof(Style.Color), new StyleProperty(s => s.Color, (s, v) => s.Color = v) },
            {nameof(Style.TextAlign), new StyleProperty(s => s.TextAlign, (s, v) => s.TextAlign = v) },
            {nameof(Style.TextJustify), new StyleProperty(s => s.TextJustify, (s, v) => s.TextJustify = v) },
            {nameof(Style.VerticalAlign), new StyleProperty(s => s.VerticalAlign, (s, v) => s.VerticalAlign = v) },
            {nameof(Style.Format), new StyleProperty(s => s.Format, (s, v) => s.Format = v) },
            {nameof(Style.LineHeight), new StyleProperty(s => s.LineHeight, (s, v) => s.LineHeight = v) },
            {nameof(Style.Language), new StyleProperty(s => s.Language, (s, v) => s.Language = v) },
            {nameof(Style.BackgroundGradientType), new StyleProperty(s => s.BackgroundGradientType, (s, v) => s.BackgroundGradientType = v) },
            {nameof(Style.BackgroundGradientEndColor), new StyleProperty(s => s.BackgroundGradientEndColor, (s, v) => s.BackgroundGradientEndColor = v) },
            {nameof(Style.Calendar), new StyleProperty(s => s.Calendar, (s, v) => s.Calendar = v) },

            {nameof(Style.NumeralLanguage), new StyleProperty(s => s.NumeralLanguage, (s, v) => s.NumeralLanguage = v) },
            {nameof(Style.NumberingStyle), new StyleProperty(s => s.NumberingStyle, (s, v) => s.NumberingStyle = v) },
            {nameof(Style.NumeralVariant), new StyleProperty(s => s.NumeralVariant, (s, v) => s.NumeralVariant = v) },
            {nameof(Style.LineSpacing), new StyleProperty(s => s.LineSpacing, (s, v) => s.LineSpacing = v) },
            {nameof(Style.CharacterSpacing), new StyleProperty(s => s.CharacterSpacing, (s, v) => s.CharacterSpacing = v) },
            {nameof(Style.ShadowOffset), new StyleProperty(s => s.ShadowOffset, (s, v) => s.ShadowOffset = v) },
            {nameof(Style.ShrinkToFit), new StyleProperty(s => s.ShrinkToFit, (s, v) => s.ShrinkToFit = v) },
            {nameof(Style.MinCondenseRate), new StyleProperty(s => s.MinCondenseRate, (s, v) => s.MinCondenseRate = v) },
            {nameof(Style.HeadingLevel), new StyleProperty(s => s.HeadingLevel, (s, v) => s.HeadingLevel = v) },
            {nameof(Style.MaxLevel), new StyleProperty(s => s.MaxLevel, (s, v) => s.MaxLevel = v) },
            {nameof(Style.LeadingChar), new StyleProperty(s => s.LeadingChar, (s, v) => s.LeadingChar = v) },
            {nameof(Style.LabelExpression), new StyleProperty(s => s.LabelExpression, (s, v) => s.LabelExpression = v) },
            {nameof(Style.TextIndent), new StyleProperty(s => s.TextIndent, (s, v) => s.TextIndent = v) },
            {nameof(Style.UnicodeBiDi), new StyleProperty(s => s.UnicodeBiDi, (s, v) => s.UnicodeBiDi = v) },
            {nameof(Style.UprightInVerticalText), new StyleProperty(s => s.UprightInVerticalText, (s, v) => s.UprightInVerticalText = v) },
        };

        /// <summary>
        /// Each entry wraps a Style member that holds an ExpressionInfo, so that apply and clone
        /// can read and write any listed property through the same two delegates without knowing
        /// which member it is.
        /// </summary>
        private record StyleProperty(Func<Style, ExpressionInfo> Get, Action<Style, ExpressionInfo> Set);
    }
}
