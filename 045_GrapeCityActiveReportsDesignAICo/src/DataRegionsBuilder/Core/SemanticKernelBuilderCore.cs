using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.Helpers;
using Microsoft.SemanticKernel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core
{
    /// <summary>
    /// Builds data regions based on data fields, report prompts and dataset objects
    /// using semantic kernel.
    /// </summary>
    public sealed class SemanticKernelBuilderCore : IDataRegionsBuilderCore
    {
        private readonly Kernel kernel;
        private readonly Func<BuildSettings, PromptExecutionSettings> getPromptExecutionSettings;
        private readonly Func<BuildSettings, string> getPrompt;

        /// <summary>
        /// Creates a data regions builder that invokes prompts through the given kernel.
        /// </summary>
        /// <param name="kernel">The semantic kernel used to invoke prompts.</param>
        /// <param name="getPromptExecutionSettings">Provides the prompt execution settings for the build settings.</param>
        /// <param name="getPrompt">Provides the prompt for the build settings.</param>
        public SemanticKernelBuilderCore(
            Kernel kernel,
            Func<BuildSettings, PromptExecutionSettings> getPromptExecutionSettings,
            Func<BuildSettings, string> getPrompt)
        {
            this.kernel = kernel;
            this.getPromptExecutionSettings = getPromptExecutionSettings;
            this.getPrompt = getPrompt;
        }

        /// <summary>
        /// Builds data regions (RDL text) based on the build settings and report prompts.
        /// </summary>
        /// <param name="buildSettings">The data build settings.</param>
        /// <returns>Generated data regions.</returns>
        public async Task<string> BuildDataRegionsAsync(BuildSettings buildSettings)
        {
            // These checks run on each call rather than in the constructor, so a builder with null
            // dependencies can be created and only fails when used.
            if (kernel == null)
            {
                throw new ArgumentException(nameof(kernel));
            }

            if (getPrompt == null)
            {
                throw new ArgumentException(nameof(getPrompt));
            }

            if (getPromptExecutionSettings == null)
            {
                throw new ArgumentException(nameof(getPromptExecutionSettings));
            }

            // Both delegates receive the same build settings, and the execution settings are
            // passed again to the repair helpers so the repair call uses the same model
            // configuration.
            var prompt = getPrompt(buildSettings);
            var promptExecutionSettings = getPromptExecutionSettings(buildSettings);

            try
            {
                // With no token in the build settings the first call cannot be cancelled.
                var result = await kernel.InvokePromptAsync(
                    prompt,
                    new KernelArguments(promptExecutionSettings),
                    cancellationToken: buildSettings.CancellationToken ?? CancellationToken.None);

                // Post-processing runs inside the try, so cancellation exceptions raised while
                // rebuilding are converted as well.
                return await ProcessDataRegionsAsync(result, buildSettings);
            }
            catch (KernelFunctionCanceledException exk)
            {
                // Kernel cancellation is rethrown as TaskCanceledException with the original as
                // inner exception, so callers can handle it as ordinary task cancellation.
                throw new TaskCanceledException(exk.Message, exk);
            }
        }

        /// <summary>
        /// Process data regions based on the selected DataRegionBuilderType.
        /// Table output is processed by the table rebuilder and TablixNew output is
        /// validated and repaired; any other output is returned unchanged.
        /// </summary>
        /// <param name="originalResult">The original result from LLM.</param>
        /// <param name="buildSettings">The data build settings.</param>
        /// <returns>Processed data regions result based on DataRegionBuilderType.</returns>
        private async Task<string> ProcessDataRegionsAsync(FunctionResult originalResult, BuildSettings buildSettings)
        {
            // A null result becomes an empty string, which both processors return unchanged.
            var originalJson = originalResult?.ToString() ?? string.Empty;

            // A new helper is made per call and holds no state between builds; builder types other
            // than Table and TablixNew pass the model output through untouched.
            return buildSettings.DataRegionBuilderType switch
            {
                DataRegionBuilderType.Table => await new TableRebuilder(kernel, getPromptExecutionSettings)
                    .ProcessAsync(originalJson, buildSettings),
                DataRegionBuilderType.Tablix => await new TablixRepairer(kernel, getPromptExecutionSettings)
                    .ProcessAsync(originalJson, buildSettings),
                _ => originalJson
            };
        }
    }
}
