/*
 * Builds a Semantic Kernel with OpenAI chat completion from a name/value settings collection. Both
 * arguments must be non-null. SettingsValidator must pass before any HTTP client is made, so a
 * missing model or key fails early with an AIDataRegionException instead of at request time. Each
 * call creates its own HttpClient, which carries the timeout.
 */
using System.Collections.Specialized;
using Microsoft.SemanticKernel;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal static class KernelFactory
    {
        public static Kernel Build(IKernelBuilder baseKernelBuilder, NameValueCollection settings)
        {
            if (baseKernelBuilder == null)
            {
                throw new System.ArgumentNullException(nameof(baseKernelBuilder));
            }
            
            if (settings == null)
            {
                throw new System.ArgumentNullException(nameof(settings));
            }

            SettingsValidator.Validate(settings);

            return baseKernelBuilder.AddOpenAIChatCompletion(
                modelId: settings["Model"], 
                apiKey: settings["ApiKey"],
                httpClient: new System.Net.Http.HttpClient
                {
                    Timeout = System.TimeSpan.FromMilliseconds(value: GetTimeout(settings)),
                    // The service's address is a setting (e.g. a local OpenAI-compatible server); none keeps the public one.
                    BaseAddress = string.IsNullOrWhiteSpace(settings["Endpoint"]) ? null : new System.Uri(settings["Endpoint"])
                }).Build();
        }

        /// <summary>
        /// Reads the timeout in milliseconds. A missing or unparsable value such as "abc" falls
        /// back to 90000 (90 seconds), the same as the configuration default.
        /// </summary>
        private static double GetTimeout(NameValueCollection settings)
        {
            if (!double.TryParse(settings["Timeout"], out double timeout))
            {
                return 90000;
            }

            return timeout; 
        }
    }
}
