/*
 * Declares a builder that turns field text into an ExpressionInfo, using EncodingParameters.Quotes
 * by default, plus format patterns for expressions.
 */
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ExpressionBuilder2
    {
        ExpressionInfo BuildExpressionValue(string fieldValueText, EncodingParameters eParams = EncodingParameters.Quotes);
    }

    internal static class ExpressionPatterns
    {
        /// <summary>
        /// Under string.Format the doubled braces become literal ones, so Country yields {Country}.
        /// </summary>
        internal const string UserInterfacePattern = @"{{{0}}}";

        // Report parameter  Parameters!Country.Value
        internal const string CommonParameterPattern = @"Parameters!{0}.Value";
    }
}
