/*
 * Converts a report snapshot to and from a JSON object. The snapshot holds template text, an
 * evaluation message, a signature, subreports, parameters, a data snapshot and slicer states.
 * Write includes only the parts that hold something. Read fills a local for each property it
 * recognizes and builds the snapshot from them once it reaches the end of the object. Nested parts
 * go to JsonSerializer with the same options, so the registered data snapshot and polymorphic
 * converters handle them.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ReportSnapshotConverter : JsonConverter<ReportSnapshot>
    {
        public override ReportSnapshot Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            string template = null;
            SubreportsInfo subreports = null;
            Dictionary<string, List<ReportParameterInfo<object>>> parameters = null;
            ReportDataSnapshot data = null;
            string evaluationMessage = null;
            string signature = null;
			ReportSlicerState[] slicers = null;
            // The reader starts on the snapshot's StartObject. Each property name is followed by
            // reader.Read(), so the value token is current when the switch reads it.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }

                if (reader.TokenType == JsonTokenType.PropertyName)
                {
                    string propertyName = reader.GetString();
                    reader.Read();

                    switch (propertyName)
                    {
                        case nameof(ReportSnapshot.Template):
                            template = reader.GetString();
                            break;
                        case nameof(ReportSnapshot.EvaluationMessage):
                            evaluationMessage = reader.GetString();
                            break;
                        case nameof(ReportSnapshot.Signature):
                            signature = reader.GetString();
                            break;
                        case nameof(ReportSnapshot.Subreports):
                            subreports = JsonSerializer.Deserialize<SubreportsInfo>(ref reader, options);
                            break;
                        case nameof(ReportSnapshot.Parameters):
                            // Parameters are read as a map from a string key to a list of
                            // parameter infos with object values.
                            parameters = JsonSerializer.Deserialize < Dictionary < string, List<ReportParameterInfo < object>>>>(ref reader, options);
                            break;
                        case nameof(ReportSnapshot.Data):
                            data = JsonSerializer.Deserialize<ReportDataSnapshot>(ref reader, options);
                            break;
                        case nameof(ReportSnapshot.Slicers):
                            slicers = JsonSerializer.Deserialize<ReportSlicerState[]>(ref reader, options);
                            break;
                    }
                }
            }
            // Any part not found in the JSON reaches the constructor as null, for example when a
            // snapshot has no slicers or no parameters.
            return new ReportSnapshot(data, template, subreports, evaluationMessage, signature, parameters, slicers);
        }

        public override void Write(Utf8JsonWriter writer, ReportSnapshot value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            // Empty strings are dropped the same way as null ones, so a Template of "" reads back
            // as null.
            if (!string.IsNullOrEmpty(value.Template))
            {
                writer.WriteString(nameof(ReportSnapshot.Template), value.Template);
            }
            if (!string.IsNullOrEmpty(value.EvaluationMessage))
            {
                writer.WriteString(nameof(ReportSnapshot.EvaluationMessage), value.EvaluationMessage);
            }
            if (!string.IsNullOrEmpty(value.Signature))
            {
                writer.WriteString(nameof(ReportSnapshot.Signature), value.Signature);
            }
            if (value.Subreports != null)
            {
                writer.WritePropertyName(nameof(ReportSnapshot.Subreports));
                // Serializing with the runtime type lets the converter registered for the actual
                // subreports type handle it.
                JsonSerializer.Serialize(writer, value.Subreports, value.Subreports.GetType(), options);
            }
            // Parameters are written only when the collection has entries, so an empty collection
            // reads back as null.
            if (value.Parameters.Count > 0)
            {
                writer.WritePropertyName(nameof(ReportSnapshot.Parameters));
                JsonSerializer.Serialize(writer, value.Parameters, value.Parameters.GetType(), options);
            }
            if (value.Data != null)
            {
                writer.WritePropertyName(nameof(ReportSnapshot.Data));
                JsonSerializer.Serialize(writer, value.Data, value.Data.GetType(), options);
            }
            // Slicers may be null, so both null and a zero-length array are skipped.
            var slicers = value.Slicers;
            if (slicers != null && slicers.Length > 0)
            {
                writer.WritePropertyName(nameof(ReportSnapshot.Slicers));
                JsonSerializer.Serialize(writer, value.Slicers, value.Slicers.GetType(), options);
            }
            writer.WriteEndObject();
        }
    }
}
