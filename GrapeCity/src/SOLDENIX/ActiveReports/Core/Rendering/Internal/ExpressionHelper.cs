/*
 * Decides whether a property value may be cached. IsValueCacheable reads the property's content
 * and treats a missing or empty expression as cacheable. Otherwise it rejects only non-constant
 * expressions whose text matches the theme pattern. That pattern is built once, on first use, and
 * shared by all callers.
 */
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ExpressionHelper
    {
        /// <summary>
        /// This is a quoted empty string literal, treated the same as no expression.
        /// </summary>
        public const string EmptyExpression = "\"\"";

        public static string CombinePropertyName(string propertyNameA, string propertyNameB)
        {
            // Joins the two names with a dot, so "Style" and "Color" give "Style.Color".
            return propertyNameA + "." + propertyNameB;
        }

        private static bool IsEmptyExpression(ExpressionInfo expression)
        {
            return expression == null || expression == ExpressionInfo.FromString(string.Empty) ||
                   expression == ExpressionInfo.FromString(EmptyExpression);
        }

        public static bool IsValueCacheable(IPropertyBag propertyBag, string propertyName)
        {
            // Content that is not an ExpressionInfo becomes null here, so it counts as empty and
            // is therefore cacheable.
            var c = propertyBag.GetPropertyContent(propertyName) as ExpressionInfo;
            // Only theme-based expressions are not cached, since their values can change with the
            // theme.
            return IsEmptyExpression(c) || !IsThemeExpression(c);
        }

        private static bool IsThemeExpression(ExpressionInfo expression)
        {
            // Constant expressions are never matched, so only computed expression text is
            // searched.
            return !expression.IsConstant && GetThemeExpressionRegex().Match(expression.Expression).Success;
        }

        private static Regex GetThemeExpressionRegex()
        {
            // Double-checked lazy creation; volatile makes the published Regex visible to other
            // threads.
            if (_regexThemeExpression == null)
            {
                lock (SyncRoot)
                {
                    if (_regexThemeExpression == null)
                    {
                        // Matches "Theme", one non-word character, then Colors, Fonts or Constants
                        // in any case, so "=Theme.Colors!Accent1" matches while "=ThemeColors"
                        // does not.
                        _regexThemeExpression =
                            new Regex(@"Theme[\W](Colors|Fonts|Constants)",
                                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline |
                                RegexOptions.IgnorePatternWhitespace);
                    }
                }
            }
            return _regexThemeExpression;
        }

        private static readonly object SyncRoot = new object();
        private static volatile Regex _regexThemeExpression;
    }
}
