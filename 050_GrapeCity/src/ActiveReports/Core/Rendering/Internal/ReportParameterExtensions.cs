/*
 * Looks up localized text for report parameters and report items by building a key from a name and
 * a property suffix and asking the ILocalizationService for it.
 */
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using RsCore = GrapeCity.ActiveReports.Rendering.Core;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal static class ReportParameterExtensions {
        /// <summary>
        /// The key is parameterName + ".Prompt", so a parameter Region gives Region.Prompt. On a
        /// hit the text is turned into an expression with ExpressionInfo.FromString; on a miss it
        /// returns false and value is set to ExpressionInfo.EmptyString.
        /// </summary>
        public static bool TryGetParameterPrompt(this ILocalizationService service, string parameterName, out GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value) {
            string text;
            bool result = service.TryGetLocalizedValue(parameterName + ".Prompt", out text);
            value = (result ? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(text) : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString);
            return result;
        }

        /// <summary>
        /// Same lookup with the ".DisplayFormat" suffix and the same fallback on a miss.
        /// </summary>
        public static bool TryGetParameterDisplayFormat(this ILocalizationService service, string parameterName, out GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value) {
            string text;
            bool result = service.TryGetLocalizedValue(parameterName + ".DisplayFormat", out text);
            value = (result ? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(text) : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString);
            return result;
        }

        /// <summary>
        /// Looks up item.Name + "." + propertyName, so Title and Value give Title.Value. Unlike the
        /// parameter helpers, it reports a miss as null rather than as an empty expression.
        /// </summary>
        public static string GetPropertyValue(this ILocalizationService service, GrapeCity.ActiveReports.PageReportModel.ReportItem item, string propertyName) {
            if (!service.TryGetLocalizedValue(item.Name + "." + propertyName, out string value)) {
                return null;
            }

            return value;
        }
    }
}
