/*
 * Converts a report data snapshot to and from a JSON object holding its version, data definition
 * and the record, aggregate and result trees. Write always emits Version and skips each part that
 * is null. Read accepts the properties in any order and leaves missing parts null. Each nested
 * part is passed to JsonSerializer with the same options, so the converters registered there
 * handle the trees.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Core.Rendering.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ReportDataSnapshotConverter : JsonConverter<ReportDataSnapshot>
	{
		public override ReportDataSnapshot Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			int version = 0;
			GrapeCity.Enterprise.Data.DataEngine.Definitions.Report definition = null;
			GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot resultTree = null;
			GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.Snapshot aggregateTree = null;
			GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.DataProcessing.RecordsTree.RecordNode>.Snapshot recordTree = null;
			// Reading ends at the snapshot's own EndObject. For example,
			// {"Version":3,"ResultTree":{...}} yields version 3 with a null definition, record
			// tree and aggregate tree.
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
						case nameof(ReportDataSnapshot.Version):
							version = reader.GetInt32();
							break;
						case nameof(ReportDataSnapshot.ReportDataDefinition):
							definition = JsonSerializer.Deserialize<GrapeCity.Enterprise.Data.DataEngine.Definitions.Report>(ref reader, options);
							break;
						case nameof(ReportDataSnapshot.AggregateTree):
							aggregateTree = JsonSerializer.Deserialize<GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>.Snapshot>(ref reader, options);
							break;
						case nameof(ReportDataSnapshot.ResultTree):
							resultTree = JsonSerializer.Deserialize<GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot>(ref reader, options);
							break;
						// The records tree is matched by the literal name RecordsTree, the same
						// name Write emits.
						case "RecordsTree":
							recordTree = JsonSerializer.Deserialize<GrapeCity.Enterprise.Data.DataEngine.DataTree<GrapeCity.Enterprise.Data.DataEngine.DataProcessing.RecordsTree.RecordNode>.Snapshot>(ref reader, options);
							break;
					}
				}
			}
			// The action list is always passed as null because Write never puts it in the JSON.
			return new ReportDataSnapshot(definition, recordTree, aggregateTree, resultTree, (IList<Action>)null, version);
		}

		public override void Write(Utf8JsonWriter writer, ReportDataSnapshot value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			writer.WriteNumber(nameof(ReportDataSnapshot.Version), value.Version);
			if (value.ReportDataDefinition != null)
			{
				writer.WritePropertyName(nameof(ReportDataSnapshot.ReportDataDefinition));
				// Serializing with the runtime type lets a converter registered for the actual
				// type handle the value instead of one for the declared type.
				JsonSerializer.Serialize(writer, value.ReportDataDefinition, value.ReportDataDefinition.GetType(), options);
			}
			if (value.RecordsTree != null)
			{
				writer.WritePropertyName("RecordsTree");
				JsonSerializer.Serialize(writer, value.RecordsTree, value.RecordsTree.GetType(), options);
			}
			if (value.AggregateTree != null)
			{
				writer.WritePropertyName(nameof(ReportDataSnapshot.AggregateTree));
				JsonSerializer.Serialize(writer, value.AggregateTree, value.AggregateTree.GetType(), options);
			}
			if (value.ResultTree != null)
			{
				writer.WritePropertyName(nameof(ReportDataSnapshot.ResultTree));
				JsonSerializer.Serialize(writer, value.ResultTree, value.ResultTree.GetType(), options);
			}
			writer.WriteEndObject();
		}
	}
}
