/*
 * Checks the configured options before use: a null or empty API endpoint raises
 * AIReportingException with the InvalidApiEndPoint code, and no other option is checked.
 */
using GrapeCity.ActiveReports.AI.Web.Configuration;
using GrapeCity.ActiveReports.AI.Web.Exceptions;
using GrapeCity.ActiveReports.AI.Web.Resources;

namespace GrapeCity.ActiveReports.AI.Web.Internals
{
    internal static class OptionsValidator
    {
        internal static void ValidateOptions(AIReportingOptions options)
        {
            if (string.IsNullOrEmpty(options.ApiEndPoint))
            {
                throw new AIReportingException(AIReportingErrorCode.InvalidApiEndPoint, AIReportingErrorMessages.InvalidApiEndPoint);
            }
        }
    }
}
