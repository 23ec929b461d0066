/*
 * Turns build settings into Azure OpenAI execution settings that make the chat reply follow a
 * strict JSON schema generated for the requested data region type.
 */
namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Helpers
{
    using System;
    using Contracts.Specification.DataRegionsBuilder;
    using global::OpenAI.Chat;
    using Microsoft.SemanticKernel;
    using Microsoft.SemanticKernel.Connectors.OpenAI;
    using Microsoft.SemanticKernel.Connectors.AzureOpenAI;

    internal static class ExecutionSettingsFactory
    {
        public static OpenAIPromptExecutionSettings Build(BuildSettings generationSettings)
        {
            if (generationSettings == null)
                throw new ArgumentNullException(nameof(generationSettings));

            // For a region type JsonSchemaFactory doesn't handle, this is an empty string, and it
            // is still passed on as the schema.
            var responseSchema = JsonSchemaFactory.CreateJsonSchema(generationSettings);
            // The format name is the region type plus "_results", so Chart gives "Chart_results".
            var jsonSchemaFormat = ChatResponseFormat.CreateJsonSchemaFormat(
                $"{generationSettings.DataRegionBuilderType}_results",
                BinaryData.FromString(responseSchema),
                jsonSchemaIsStrict: true);

            return new AzureOpenAIPromptExecutionSettings
            {
                ResponseFormat = jsonSchemaFormat
            };
        }
    }
}
