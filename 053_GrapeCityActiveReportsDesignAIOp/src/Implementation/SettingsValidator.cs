/*
 * Checks that the model and API key settings are present before a kernel is built. A null, empty
 * or whitespace value throws AIDataRegionException with UndefinedProperty and the name of the
 * missing key; Model is checked before ApiKey.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal static class SettingsValidator
    {
        internal static void Validate(NameValueCollection settings)
        {
            if (string.IsNullOrWhiteSpace(settings["Model"]))
            {
                throw new AIDataRegionException(AIDataRegionErrorCode.UndefinedProperty, "Model");
            }

            if (string.IsNullOrWhiteSpace(settings["ApiKey"]))
            {
                throw new AIDataRegionException(AIDataRegionErrorCode.UndefinedProperty, "ApiKey");
            }
        }
    }
}
