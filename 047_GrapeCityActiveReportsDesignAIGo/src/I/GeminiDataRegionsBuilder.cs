/*
 * Supplies the Gemini-specific pieces, chosen by data region type. These are a check that Model
 * and ApiKey are present, and prompt and JSON schema builders for charts, tables and tablixes.
 * Each builder only returns a template from GoogleAIResources, and the inherited Build methods
 * fill it in. Prompts are built from the full BuildSettings, schemas from the field list alone.
 * PromptFactory and SchemaFactory create a fresh builder on each call and return an empty string
 * for any other region type.
 */
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.SchemasAndPrompts;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;
using GrapeCity.ActiveReports.Design.AI.Google.I;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.AI.Google.I
{
    internal static class SettingsValidator
    {
        /// <summary>
        /// Timeout is not checked because KernelFactory falls back to 90000 when it is missing or
        /// unparsable. Whitespace-only values count as missing, and the exception carries the name
        /// of the offending key.
        /// </summary>
        internal static void Validate(NameValueCollection settings)
        {
            if (string.IsNullOrWhiteSpace(settings["Model"]))
                throw new AIDataRegionException(AIDataRegionErrorCode.InvalidArgument, "Model");

            if (string.IsNullOrWhiteSpace(settings["ApiKey"]))
                throw new AIDataRegionException(AIDataRegionErrorCode.InvalidArgument, "ApiKey");
        }
    }

    /// <summary>
    /// Only the template differs between the chart, table and tablix prompt builders; the filling
    /// logic comes from FieldBasedPromptBuilder.
    /// </summary>
    internal sealed class ChartPromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt()
        {
            return GoogleAIResources.ChartPromptTemplate;
        }
    }

    internal static class PromptFactory
    {
        /// <summary>
        /// CreateBuilderCore passes this method to SemanticKernelBuilderCore as its prompt factory,
        /// so it runs once per build request.
        /// </summary>
        public static string CreatePrompt(GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings)
        {
            switch (buildSettings.DataRegionBuilderType)
            {
                case GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Chart:
                    return new ChartPromptBuilder().Build(buildSettings);
                case GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Table:
                    return new TablePromptBuilder().Build(buildSettings);
                case GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Tablix:
                    return new TablixPromptBuilder().Build(buildSettings);
                // An unrecognized region type yields an empty prompt rather than an exception.
                default:
                    return string.Empty;
            }
        }
    }

    internal sealed class TablePromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt()
        {
            return GoogleAIResources.TablePromptTemplate;
        }
    }

    internal sealed class TablixPromptBuilder : FieldBasedPromptBuilder
    {
        public override string GetPrompt()
        {
            return GoogleAIResources.TablixPromptTemplate;
        }
    }

    internal sealed class ChartSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema()
        {
            return GoogleAIResources.ChartJsonSchemaTemplate;
        }
    }

    internal static class SchemaFactory
    {
        /// <summary>
        /// The result is used in two places. ExecutionSettingsFactory parses it into the response
        /// schema, and GeminiRequestHandler adds it to the HTTP body when no responseSchema is
        /// present there.
        /// </summary>
        public static string CreateJsonSchema(GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder.BuildSettings buildSettings)
        {
            switch (buildSettings.DataRegionBuilderType)
            {
                case GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Chart:
                    // Schema builders receive only the field list, while prompt builders receive
                    // the whole BuildSettings.
                    return new ChartSchemaBuilder().Build(buildSettings.Fields);
                case GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Table:
                    return new TableSchemaBuilder().Build(buildSettings.Fields);
                case GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder.DataRegionBuilderType.Tablix:
                    return new TablixSchemaBuilder().Build(buildSettings.Fields);
                // An empty string here makes JsonDocument.Parse in ExecutionSettingsFactory throw,
                // while GeminiRequestHandler just skips adding a schema.
                default:
                    return string.Empty;
            }
        }
    }

    internal sealed class TableSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema()
        {
            return GoogleAIResources.TableJsonSchemaTemplate;
        }
    }

    internal sealed class TablixSchemaBuilder : FieldBasedSchemaBuilder
    {
        public override string GetJsonSchema()
        {
            return GoogleAIResources.TablixJsonSchemaTemplate;
        }
    }
}
