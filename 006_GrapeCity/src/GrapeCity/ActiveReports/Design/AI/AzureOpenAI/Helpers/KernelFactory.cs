namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using System;
    using System.Collections.Specialized;
    using System.Net.Http;
    using Microsoft.SemanticKernel;

    // Disable warning "Interface and type AzureOpenAISettings are experimental and for evaluation purposes only."
#pragma warning disable SKEXP0011

    /// <summary>
    /// Factory for the Azure OpenAI kernel.
    /// </summary>
    internal static class KernelFactory
    {
        /// <summary>
        /// Build instance of the Azure OpenAI kernel (with base services).
        /// </summary>
        /// <param name="baseKernelBuilder">Base kernel builder without any services configured.</param>
        /// <param name="settings">Settings for the Azure OpenAI.</param>
        /// <returns>Azure OpenAI kernel with base services.</returns>
        public static Kernel Build(IKernelBuilder baseKernelBuilder, NameValueCollection settings)
        {
            // Null checks run before validation so a missing argument reports as
            // ArgumentNullException rather than a settings error.
            if (baseKernelBuilder == null)
                throw new ArgumentNullException(nameof(baseKernelBuilder));

            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // Validation runs before any value is read, so a blank required setting stops the
            // build before a client is created.
            SettingsValidator.Validate(settings);

            var deployment = settings["DeploymentName"];
            var modelId = settings["Model"];
            var apiKey = settings["ApiKey"];

            // Each kernel gets its own HttpClient whose timeout comes from the settings, in
            // milliseconds; for example "30000" gives a 30 second limit.
            return baseKernelBuilder
                .AddAzureOpenAIChatCompletion(deployment, settings["Endpoint"], apiKey, modelId: modelId, httpClient: new HttpClient { Timeout = TimeSpan.FromMilliseconds(GetTimeout(settings)) })
                .Build();
        }

        /// <summary>
        /// Converts the Timeout value in the Settings to double.
        /// </summary>
        /// <param name="settings">The NameValue collection that contains the Timeout property.</param>
        /// <returns>timeout. Deafault 90 sec.</returns>
        private static double GetTimeout(NameValueCollection settings)
        {
            // Missing, empty or non-numeric Timeout text fails the parse and yields the default
            // instead of throwing.
            if(!Double.TryParse(settings["Timeout"], out double timeout))
            {
                return 90000; // 90 sec
            }
            return timeout;
        }
    }
}
