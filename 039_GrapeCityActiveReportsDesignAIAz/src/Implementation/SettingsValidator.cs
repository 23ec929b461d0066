/*
 * Requires non-blank "ApiKey" and "Endpoint" values, checked in that order. The first one that is
 * missing throws ReportFromImageException with SettingNameNotFound and the name of that key. The
 * analyzer's constructor relies on this check before it reads both keys.
 */
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.Exceptions;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage.ErrorCodes;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.AI.AzureAI.DocumentIntelligence.Implementation
{
    internal static class SettingsValidator
    {
        internal const string ApiKeyAttribute = "ApiKey";
        internal const string EndpointAttribute = "Endpoint";

        internal static void Validate(NameValueCollection settings)
        {
            // The NameValueCollection indexer gives null for an absent key, so absent, empty and
            // whitespace-only values all fail here.
            if (string.IsNullOrWhiteSpace(settings[ApiKeyAttribute]))
            {
                throw new ReportFromImageException(ReportFromImageErrorCode.SettingNameNotFound, ApiKeyAttribute);
            }

            if (string.IsNullOrWhiteSpace(settings[EndpointAttribute]))
            {
                throw new ReportFromImageException(ReportFromImageErrorCode.SettingNameNotFound, EndpointAttribute);
            }
        }
    }
}
