/*
 * Supplies the fixed list of calendar names that ExtendedEnumExpressionInfoConverter offers as
 * drop-down values and accepts as constant input, and returns DesignerDefaults.Calendar for empty
 * text.
 */
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class CalendarExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
    {
        /// <summary>
        /// The base class matches typed constants case-insensitively but stores the spelling from
        /// this array, so "hebrew" is kept as "Hebrew".
        /// </summary>
        private static string[] _pseudoEnumValues = new[]
                    {
                        "Gregorian",
                        "Gregorian Arabic",
                        "Gregorian Middle East French",
                        "Gregorian Transliterated English",
                        "Gregorian Transliterated French",
                        "Gregorian US English",
                        "Hebrew",
                        "Hijri",
                        "Japanese",
                        "Korea",
                        "Taiwan",
                        "Thai Buddhist"
                    };

        protected override string[] GetPseudoEnums()
        {
            return _pseudoEnumValues;
        }

        protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
        {
            return DesignerDefaults.Calendar;
        }
    }
}
