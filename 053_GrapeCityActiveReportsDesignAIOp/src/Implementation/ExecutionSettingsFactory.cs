/*
 * Turns build settings into OpenAI execution settings that ask for a structured JSON reply.
 * JsonSchemaFactory picks the schema for the requested data region type. The response format is
 * named after that type plus "_results", so Chart gives "Chart_results". Strict mode asks the
 * service to follow the schema exactly.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using Microsoft.SemanticKernel.Connectors.OpenAI;
using OpenAI.Chat;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation
{
    internal static class ExecutionSettingsFactory
    {
        public static OpenAIPromptExecutionSettings Build(BuildSettings generationSettings)
        {
            if (generationSettings == null)
            {
                throw new System.ArgumentNullException(nameof(generationSettings));
            }

            var jsonSchema = JsonSchemaFactory.CreateJsonSchema(generationSettings);

            var responseFormat = ChatResponseFormat.CreateJsonSchemaFormat(
                jsonSchemaFormatName: generationSettings.DataRegionBuilderType + "_results",
                jsonSchema: BinaryData.FromString(jsonSchema),
                jsonSchemaIsStrict: true);

            return new OpenAIPromptExecutionSettings
            {
                ResponseFormat = responseFormat
            };
        }
    }
}
