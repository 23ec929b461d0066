/*
 * Converts a ReportDataSnapshot to and from a JSON object with a Version number and optional
 * ReportDataDefinition, AggregateTree and ResultTree members. Write always emits Version and
 * leaves out each null member. Read accepts the members in any order, leaves absent ones null and
 * leaves Version at 0 when it is missing. Nested values are handed to JsonSerializer with the same
 * options, so whatever converters those options hold apply to them.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.Enterprise.Data.DataEngine;
    using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
    using GrapeCity.Enterprise.Data.DataEngine.Definitions;

    internal class ReportDataSnapshotConverter : JsonConverter<ReportDataSnapshot>
    {
        public override ReportDataSnapshot Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var version = 0;
            Report? reportDataDefinition = null;
            DataTree<object>.Snapshot? resultTree = null;
            DataTree<Aggregate>.Snapshot? aggregateTree = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;

                if (reader.TokenType != JsonTokenType.PropertyName)
                    continue;

                string propName = reader.GetString();
                // Steps onto the value token, so that GetInt32 or Deserialize starts at the value.
                reader.Read();

                switch (propName)
                {
                    case "Version":
                        version = reader.GetInt32();
                        break;

                    case "ReportDataDefinition":
                        reportDataDefinition = JsonSerializer.Deserialize<Report>(ref reader, options);
                        break;

                    case "AggregateTree":
                        aggregateTree = JsonSerializer.Deserialize<DataTree<Aggregate>.Snapshot>(ref reader, options);
                        break;

                    case "ResultTree":
                        resultTree = JsonSerializer.Deserialize<DataTree<object>.Snapshot>(ref reader, options);
                        break;
                }
            }

            // The fourth constructor argument is always null here because the JSON carries nothing
            // for it, so that part of a snapshot does not survive a write and read.
            return new ReportDataSnapshot(
                reportDataDefinition,
                aggregateTree,
                resultTree,
                null,
                version);
        }

        public override void Write(Utf8JsonWriter writer, ReportDataSnapshot value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            writer.WriteNumber("Version", value.Version);

            if (value.ReportDataDefinition != null)
            {
                writer.WritePropertyName("ReportDataDefinition");
                // Serializing with the runtime type rather than the declared type also writes the
                // members of a derived type.
                JsonSerializer.Serialize(writer, value.ReportDataDefinition, value.ReportDataDefinition.GetType(), options);
            }

            if (value.AggregateTree != null)
            {
                writer.WritePropertyName("AggregateTree");
                JsonSerializer.Serialize(writer, value.AggregateTree, value.AggregateTree.GetType(), options);
            }

            if (value.ResultTree != null)
            {
                writer.WritePropertyName("ResultTree");
                JsonSerializer.Serialize(writer, value.ResultTree, value.ResultTree.GetType(), options);
            }

            writer.WriteEndObject();
        }
    }
}
