/*
 * Checks that the four settings KernelFactory reads to reach Azure OpenAI are present, throwing an
 * AIDataRegionException that names the first missing key.
 */
namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using System.Collections.Specialized;
    using DataRegionsBuilder.Exceptions;
    using DataRegionsBuilder.ErrorCodes;

    internal static class SettingsValidator
    {
        internal static void Validate(NameValueCollection settings)
        {
            // Checks run in a fixed order and stop at the first failure, so settings lacking both
            // DeploymentName and ApiKey report only DeploymentName; null, empty and
            // whitespace-only values all fail, and Timeout is not checked.
            if (string.IsNullOrWhiteSpace(settings["DeploymentName"]))
            {
                throw new AIDataRegionException(AIDataRegionErrorCode.RequiredSettingIsNull, "DeploymentName");
            }

            if (string.IsNullOrWhiteSpace(settings["Model"]))
            {
                throw new AIDataRegionException(AIDataRegionErrorCode.RequiredSettingIsNull, "Model");
            }

            if (string.IsNullOrWhiteSpace(settings["ApiKey"]))
            {
                throw new AIDataRegionException(AIDataRegionErrorCode.RequiredSettingIsNull, "ApiKey");
            }

            if (string.IsNullOrWhiteSpace(settings["Endpoint"]))
            {
                throw new AIDataRegionException(AIDataRegionErrorCode.RequiredSettingIsNull, "Endpoint");
            }
        }
    }
}
