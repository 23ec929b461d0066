/*
 * Copies style property values from a designer node onto a page-report Style, turning each value
 * into an expression first. The generic ApplyStyleTo picks where the node's bindings come from and
 * passes them to the private overload. That overload looks up each binding's property name in the
 * static StyleSetters table, converts the value with TryCreateExpression, and calls the matching
 * setter. Bindings with an unknown name, a value that cannot be converted, or a setter that throws
 * are skipped, so one bad binding does not stop the rest.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class StyleApplier
    {
        /// <summary>
        /// If a node implements both interfaces, the IAlternationNode branch wins because it is
        /// tested first. A node matching neither, or a null a, gives a null sequence, which the
        /// private overload treats as nothing to apply, so b is left unchanged.
        /// </summary>
        public static void ApplyStyleTo<T>(T a, GrapeCity.ActiveReports.PageReportModel.Style b)
            where T : class
        {
            IEnumerable<StyleBinding> c;
            if(a is IAlternationNode)
                c = (a as IAlternationNode).GetStyleExpressions();
            else if(a is IStyleNode)
                c = (a as IStyleNode).GetEvaluatedValue();
            else
                c = null;
            ApplyStyleTo(c,b);
        }

        /// <summary>
        /// Returns false and sets b to null when the conversion or the parse throws, because the
        /// catch takes any exception.
        /// </summary>
        public static bool TryCreateExpression(object a, out GrapeCity.Enterprise.Data.Expressions.ExpressionInfo b)
        {
            bool c;
            try
            {
                // Uses the invariant culture so numbers format the same on every machine. For
                // example, 1.5 becomes "1.5" even under a culture that would write "1,5", so the
                // expression parser sees one fixed format.
                var d = Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture);
                b = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(d);
                c = true;
            }
            catch
            {
                b = null;
                c = false;
            }
            return c;
        }
        /// <summary>
        /// Applies the bindings in sequence order, so if two bindings name the same property, the
        /// later one overwrites the earlier on b.
        /// </summary>
        private static void ApplyStyleTo(IEnumerable<StyleBinding> a, GrapeCity.ActiveReports.PageReportModel.Style b)
        {
            if(a == null)
                return;
            foreach(var c in a)
            {
                // The dictionary uses the default string comparer, which is case-sensitive and
                // ordinal, so "fontsize" does not match "FontSize". The lookup runs before the
                // conversion, so values for unknown names are never parsed.
                if(StyleSetters.TryGetValue(c.PropertyName, out var propertySetter) && TryCreateExpression(c.Value, out var expression))
                {
                    try
                    {
                        // Any exception from a setter is swallowed so the remaining bindings are
                        // still applied; the property it targeted keeps whatever value it had.
                        propertySetter(b, expression);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Maps a binding's property name to an assignment on Style. The fifteen border keys are
        /// composite names such as "LeftBorderWidth", each routed to one side (Default, Left,
        /// Right, Top, Bottom) of the nested BorderWidth, BorderStyle or BorderColor object. The
        /// other keys use nameof, so they always equal the Style property names. The collection
        /// initializer calls Add, so adding a key twice throws when the type is first initialized,
        /// and StyleApplier then becomes unusable.
        /// </summary>
        private static Dictionary<string, Action<GrapeCity.ActiveReports.PageReportModel.Style, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>> StyleSetters = new Dictionary
        <string, Action<GrapeCity.ActiveReports.PageReportModel.Style, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>>
        {
            { "DefaultBorderWidth", (a,b) => a.BorderWidth.Default = b},
            { "LeftBorderWidth", (a,b) => a.BorderWidth.Left = b},
            { "RightBorderWidth", (a,b) => a.BorderWidth.Right = b},
            { "TopBorderWidth", (a,b) => a.BorderWidth.Top = b},
            { "BottomBorderWidth", (a,b) => a.BorderWidth.Bottom = b},
            { "DefaultBorderStyle", (a,b) => a.BorderStyle.Default = b},
            { "LeftBorderStyle", (a,b) => a.BorderStyle.Left = b},
            { "RightBorderStyle", (a,b) => a.BorderStyle.Right = b},
            { "TopBorderStyle", (a,b) => a.BorderStyle.Top = b},
            { "BottomBorderStyle", (a,b) => a.BorderStyle.Bottom = b},
            { "DefaultBorderColor", (a,b) => a.BorderColor.Default = b},
            { "LeftBorderColor", (a,b) => a.BorderColor.Left = b},
            { "RightBorderColor", (a,b) => a.BorderColor.Right = b},
            { "TopBorderColor", (a,b) => a.BorderColor.Top = b},
            { "BottomBorderColor", (a,b) => a.BorderColor.Bottom = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.Angle), (a,b) => a.Angle = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.BackgroundColor), (a,b) => a.BackgroundColor = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.PaddingLeft), (a,b) => a.PaddingLeft = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.PaddingRight), (a,b) => a.PaddingRight = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.PaddingTop), (a,b) => a.PaddingTop = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.PaddingBottom), (a,b) => a.PaddingBottom = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.WritingMode), (a,b) => a.WritingMode = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.FontFamily), (a,b) => a.FontFamily = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.FontSize), (a,b) => a.FontSize = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.FontStyle), (a,b) => a.FontStyle = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.FontWeight), (a,b) => a.FontWeight = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.TextDecoration), (a,b) => a.TextDecoration = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.Direction), (a,b) => a.Direction = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.WrapMode), (a,b) => a.WrapMode = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.Color), (a,b) => a.Color = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.TextAlign), (a,b) => a.TextAlign = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.TextJustify), (a,b) => a.TextJustify = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.VerticalAlign), (a,b) => a.VerticalAlign = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.Format), (a,b) => a.Format = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.LineHeight), (a,b) => a.LineHeight = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.Language), (a,b) => a.Language = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.BackgroundGradientType), (a,b) => a.BackgroundGradientType = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.BackgroundGradientEndColor), (a,b) => a.BackgroundGradientEndColor = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.Calendar), (a,b) => a.Calendar = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.NumeralLanguage), (a,b) => a.NumeralLanguage = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.NumberingStyle), (a,b) => a.NumberingStyle = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.NumeralVariant), (a,b) => a.NumeralVariant = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.LineSpacing), (a,b) => a.LineSpacing = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.CharacterSpacing), (a,b) => a.CharacterSpacing = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.ShadowOffset), (a,b) => a.ShadowOffset = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.ShrinkToFit), (a,b) => a.ShrinkToFit = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.MinCondenseRate), (a,b) => a.MinCondenseRate = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.HeadingLevel), (a,b) => a.HeadingLevel = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.MaxLevel), (a,b) => a.MaxLevel = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.LeadingChar), (a,b) => a.LeadingChar = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.LabelExpression), (a,b) => a.LabelExpression = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.TextIndent), (a,b) => a.TextIndent = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.UnicodeBiDi), (a,b) => a.UnicodeBiDi = b},
            { nameof(GrapeCity.ActiveReports.PageReportModel.Style.UprightInVerticalText), (a,b) => a.UprightInVerticalText = b}
        };
    }
    /// <summary>
    /// Pairs a property name with a raw, unconverted value. The name is used as the key into
    /// StyleSetters, and the value is later turned into an expression through Convert.ToString.
    /// </summary>
    internal class StyleBinding
    {
        /// <summary>
        /// Set only by the constructor; it must match a StyleSetters key exactly, including case,
        /// or the binding is ignored.
        /// </summary>
        public string PropertyName { get; }
        /// <summary>
        /// May be null or any object; its conversion is deferred to TryCreateExpression, so a bad
        /// value is found only when the style is applied.
        /// </summary>
        public object Value { get; }

        public StyleBinding(string a, object b)
        {
            this.PropertyName = a;
            this.Value = b;
        }

    }
}
