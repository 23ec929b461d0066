/*
 * Converts a ReportSnapshot, with its Template string, subreport information, parameters, data
 * snapshot, evaluation message, signature and slicer states, to and from one JSON object. Write
 * omits empty strings, a null Subreports or Data, an empty Parameters dictionary and a null or
 * empty Slicers array. Read fills only the properties it finds and passes defaults for the rest.
 * Nested Data is deserialized as ReportDataSnapshot through the same options, so whichever
 * converter those options supply for that type reads it.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;

    internal class ReportSnapshotConverter : JsonConverter<ReportSnapshot>
    {
        public override ReportSnapshot Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string? template = null;
            var subreportsInfo = default(SubreportsInfo);
            var reportParameters = default(Dictionary<string, List<ReportParameterInfo<object>>>);
            var data = default(ReportDataSnapshot);
            var evaluationMessage = default(string);
            var signature = default(string);
            var slicers = default(ReportSlicerState[]);
            // Properties may come in any order, and each recognised name overwrites its variable,
            // so a repeated name keeps its last value.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;

                if (reader.TokenType != JsonTokenType.PropertyName)
                    continue;

                string propName = reader.GetString();
                reader.Read();

                switch (propName)
                {
                    case "Template":
                        // GetString returns null for a JSON null token, so a null Template reads
                        // back as null.
                        template = reader.GetString();
                        break;

                    case "EvaluationMessage":
                        evaluationMessage = reader.GetString();
                        break;

                    case "Signature":
                        signature = reader.GetString();
                        break;

                    case "Subreports":
                        subreportsInfo = JsonSerializer.Deserialize<SubreportsInfo>(ref reader, options);
                        break;

                    case "Parameters":
                        reportParameters = JsonSerializer.Deserialize<Dictionary<string, List<ReportParameterInfo<object>>>>(ref reader, options);
                        break;

                    case "Data":
                        data = JsonSerializer.Deserialize<ReportDataSnapshot>(ref reader, options);
                        break;

                    case "Slicers":
                        slicers = JsonSerializer.Deserialize<ReportSlicerState[]>(ref reader, options);
                        break;
                }
            }

            // The constructor order differs from the order of the cases above: data comes first,
            // and parameters and slicers come last, so a new argument must be placed by position.
            return new ReportSnapshot(
                data,
                template,
                subreportsInfo,
                evaluationMessage,
                signature,
                reportParameters,
                slicers);
        }

        public override void Write(Utf8JsonWriter writer, ReportSnapshot value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            // An empty Template, EvaluationMessage or Signature is not written, so it reads back
            // as null rather than as an empty string.
            if (!string.IsNullOrEmpty(value.Template))
            {
                writer.WriteString("Template", value.Template);
            }

            if (!string.IsNullOrEmpty(value.EvaluationMessage))
            {
                writer.WriteString("EvaluationMessage", value.EvaluationMessage);
            }

            if (!string.IsNullOrEmpty(value.Signature))
            {
                writer.WriteString("Signature", value.Signature);
            }

            if (value.Subreports != null)
            {
                writer.WritePropertyName("Subreports");
                JsonSerializer.Serialize(writer, value.Subreports, value.Subreports.GetType(), options);
            }

            // Parameters is dereferenced for Count, so it must be non-null when writing; an empty
            // dictionary is left out and reads back as null.
            if (value.Parameters.Count > 0)
            {
                writer.WritePropertyName("Parameters");
                JsonSerializer.Serialize(writer, value.Parameters, value.Parameters.GetType(), options);
            }

            if (value.Data != null)
            {
                writer.WritePropertyName("Data");
                JsonSerializer.Serialize(writer, value.Data, value.Data.GetType(), options);
            }

            // Slicers is read once into a local for the null and length check.
            var _ = value.Slicers;
            if (_ != null && _.Length > 0)
            {
                writer.WritePropertyName("Slicers");
                JsonSerializer.Serialize(writer, value.Slicers, value.Slicers.GetType(), options);
            }

            writer.WriteEndObject();
        }
    }
}
