/*
 * Converts a data-tree snapshot (a report definition plus a tree of scopes, record nodes and list
 * or tablix regions) to JSON and back with System.Text.Json. Writing walks scopes recursively: the
 * first time a set of records is met, a scope writes a FieldNames map and the full values, and
 * WriteContext indexes each record by reference so that later scopes holding those same records
 * write only RecordRefs with array positions. Reading mirrors this with ReadContext2, which keeps
 * the current field map and records array so that refs can be resolved. Each region pushes and
 * pops this shared state in the same order on both sides, so the writer and reader must keep their
 * traversal order in step. A fresh context is created for each Data property, so no state is
 * shared across calls.
 */
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class SnapshotJsonConverter : JsonConverter<DataTree<RecordNode>.Snapshot>
	{
		/// <summary>
		/// Reads property by property until the snapshot's closing EndObject; property order does
		/// not matter here, and a missing Definition or Data leaves null, which is passed to the
		/// Snapshot constructor.
		/// </summary>
		public override DataTree<RecordNode>.Snapshot Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			Report? definition = null;
			DataTree<RecordNode>.Scope? data = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					// Advances from the property name onto its value token, which is where the
					// nested readers expect to start.
					reader.Read();
					switch (propertyName)
					{
						case "Definition":
							definition = JsonSerializer.Deserialize<Report>(ref reader, options);
							break;
						case "Data":
							var context = new ReadContext2();
							data = ReadDataScope(ref reader, context, options);
							break;
					}
				}
			}

			return new DataTree<RecordNode>.Snapshot(definition!, data!);
		}

		/// <summary>
		/// Null members are omitted rather than written as JSON null, so Read sees them as absent.
		/// </summary>
		public override void Write(Utf8JsonWriter writer, DataTree<RecordNode>.Snapshot value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();

			if (value.Definition != null)
			{
				writer.WritePropertyName("Definition");
				// Serialized with the same options, so any converters registered for Report apply.
				JsonSerializer.Serialize(writer, value.Definition, options);
			}

			if (value.Data != null)
			{
				writer.WritePropertyName("Data");

				var context = new WriteContext();
				WriteDataScope(writer, value.Data, context, options);
			}

			writer.WriteEndObject();
		}

		/// <summary>
		/// Chooses between full values and references by checking only the first node: if its
		/// record is already indexed by an enclosing scope, the whole Values array is written as
		/// RecordRefs. The Record of that first node is dereferenced without a null check. Empty
		/// Values writes neither form.
		/// </summary>
		private static void WriteDataScope(Utf8JsonWriter writer, DataTree<RecordNode>.Scope scope, WriteContext context, JsonSerializerOptions options)
		{
			writer.WriteStartObject();

			writer.WriteNumber("Id", scope.Id);

			if (scope.Values.Length > 0)
			{
				var sampleNode = scope.Values[0];
				if (context.TryGetRecordIndex(sampleNode.Record!, out var _))
					WriteRecordRefs(writer, scope.Values, context);
				else
					WriteRecordValues(writer, scope.Values, context, options);
			}
			if (scope.Regions.Length > 0)
			{
				writer.WritePropertyName("Regions");
				WriteRegions(writer, scope.Regions, context, options);
			}

			writer.WriteEndObject();
		}

		/// <summary>
		/// Each ref holds the node id and the record's position in the indexed array, which is not
		/// its Record.Index. A record that is not found gets no Index property, and the reader then
		/// falls back to position 0.
		/// </summary>
		private static void WriteRecordRefs(Utf8JsonWriter writer, RecordNode[] nodes, WriteContext context)
		{
			writer.WritePropertyName("RecordRefs");

			writer.WriteStartArray();
			foreach (var node in nodes)
			{
				writer.WriteStartObject();

				if (node.Id.HasValue)
					writer.WriteNumber("NodeId", node.Id.Value);
				else
					writer.WriteNull("NodeId");

				if (context.TryGetRecordIndex(node.Record!, out int recordIndex))
				{
					writer.WriteNumber("Index", recordIndex);
				}

				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}

		/// <summary>
		/// Writes one shared field-name map taken from the first record, then each record's values
		/// as a positional array. For example, if the first record enumerates keys A, B, A, the map
		/// becomes {A:0, B:1}, because a repeated key keeps its first index.
		/// </summary>
		private static void WriteRecordValues(Utf8JsonWriter writer, RecordNode[] nodes, WriteContext context, JsonSerializerOptions options)
		{
			if (nodes.Length == 0)
				return;

			var record0 = nodes[0].Record!;

			Dictionary<string, int> fieldNames = new Dictionary<string, int>();
			int fieldIndex = 0;
			foreach (KeyValuePair<string, Variant> kv in (IEnumerable<KeyValuePair<string, Variant>>)record0)
			{
				if (fieldNames.ContainsKey(kv.Key))
					continue;
				fieldNames[kv.Key] = fieldIndex++;
			}
			writer.WritePropertyName("FieldNames");
			writer.WriteStartObject();
			foreach (var kv in fieldNames)
			{
				writer.WriteNumber(kv.Key, kv.Value);
			}
			writer.WriteEndObject();

			// Starts a new record index for this scope, saving the enclosing one, so that nested
			// scopes can refer back to these records; the matching pop is done by WriteRegion.
			context.PushContext();

			writer.WritePropertyName("Records");
			writer.WriteStartArray();
			for (int nodeIndex = 0; nodeIndex < nodes.Length; nodeIndex++)
			{
				var node = nodes[nodeIndex];
				var nodeRecord = node.Record!;
				// Registers by array position (nodeIndex), which is the number ReadRecordRefs uses
				// to index the rebuilt array. For example, the third node is registered as 2.
				context.RegisterRecord(nodeRecord, nodeIndex);

				writer.WriteStartObject();

				if (node.Id.HasValue)
					writer.WriteNumber("NodeId", node.Id.Value);
				else
					writer.WriteNull("NodeId");

				// This is the record's own Index, stored so that the reader can rebuild the Record
				// with it; it is separate from the array position registered above.
				writer.WriteNumber("Index", nodeRecord.Index);
				writer.WritePropertyName("Data");
				WriteRecordData(writer, nodeRecord, options);

				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}

		/// <summary>
		/// Values are written by positional index from 0 to Count - 1, matching the order
		/// ReadRecordData rebuilds them in.
		/// </summary>
		private static void WriteRecordData(Utf8JsonWriter writer, Record record, JsonSerializerOptions options)
		{
			writer.WriteStartArray();

			for (int fieldIndex = 0; fieldIndex < record.Count; fieldIndex++)
			{
				VariantJsonCodec.WriteVariant(writer, record[fieldIndex], options);
			}

			writer.WriteEndArray();
		}

		private static void WriteRegions(Utf8JsonWriter writer, DataTree<RecordNode>.DataRegion[] regions, WriteContext context, JsonSerializerOptions options)
		{
			writer.WriteStartArray();

			foreach (var region in regions)
			{
				WriteRegion(writer, region, context, options);
			}

			writer.WriteEndArray();
		}

		/// <summary>
		/// Both region kinds write a $type discriminator first, then pop the record index after
		/// their children, so that sibling regions see the enclosing scope's records again. Any
		/// other DataRegion subtype throws.
		/// </summary>
		private static void WriteRegion(Utf8JsonWriter writer, DataTree<RecordNode>.DataRegion region, WriteContext context, JsonSerializerOptions options)
		{
			writer.WriteStartObject();

			if (region is DataTree<RecordNode>.List list)
			{
				writer.WriteString("$type", "list");
				writer.WriteString("Name", list.Name);

				if (!list.Scope.IsNull)
				{
					writer.WritePropertyName("Scope");
					WriteDataScope(writer, list.Scope, context, options);
				}

				if (list.Groups.Count > 0)
				{
					writer.WritePropertyName("Groups");
					writer.WriteStartArray();
					foreach (var group in list.Groups)
					{
						WriteDataScope(writer, group, context, options);
					}
					writer.WriteEndArray();
				}

				// Undoes the PushContext done while writing this region's scopes, mirroring the
				// PopContextIfNeeded in ReadRegion.
				context.PopContextIfNeeded();
			}
			else if (region is DataTree<RecordNode>.Tablix tablix)
			{
				writer.WriteString("$type", "tablix");
				writer.WriteString("Name", tablix.Name);

				if (!tablix.Scope.IsNull)
				{
					writer.WritePropertyName("Scope");
					WriteDataScope(writer, tablix.Scope, context, options);
				}

				if (tablix.ColumnMembers.Length > 0)
				{
					writer.WritePropertyName("ColumnMembers");
					WriteTablixMembers(writer, tablix.ColumnMembers, context, options);
				}
				if (tablix.RowMembers.Length > 0)
				{
					writer.WritePropertyName("RowMembers");
					WriteTablixMembers(writer, tablix.RowMembers, context, options);
				}
				if (tablix.Body.Count > 0)
				{
					writer.WritePropertyName("Body");
					writer.WriteStartArray();
					foreach (var row in tablix.Body)
					{
						WriteTablixRow(writer, row, context, options);
					}
					writer.WriteEndArray();
				}

				context.PopContextIfNeeded();
			}
			else
				throw new NotSupportedException("Unknown DataRegion type: " + region.GetType().Name);

			writer.WriteEndObject();
		}

		private static void WriteTablixMembers(Utf8JsonWriter writer, DataTree<RecordNode>.TablixMember[] tablixMembers, WriteContext context, JsonSerializerOptions options)
		{
			writer.WriteStartArray();

			foreach (var tablixMember in tablixMembers)
			{
				WriteTablixMember(writer, tablixMember, context, options);
			}

			writer.WriteEndArray();
		}

		/// <summary>
		/// Recursive over nested Members; the header scope is written only when it is not
		/// Scope.Null.
		/// </summary>
		private static void WriteTablixMember(Utf8JsonWriter writer, DataTree<RecordNode>.TablixMember tablixMember, WriteContext context, JsonSerializerOptions options)
		{
			writer.WriteStartObject();

			writer.WriteNumber("Id", tablixMember.Id);

			writer.WriteBoolean("IsCollection", tablixMember.IsCollection);

			if (!tablixMember.Header.IsNull)
			{
				writer.WritePropertyName("Header");
				WriteDataScope(writer, tablixMember.Header, context, options);
			}

			if (tablixMember.Members.Count > 0)
			{
				writer.WritePropertyName("Members");
				writer.WriteStartArray();
				foreach (var member in tablixMember.Members)
				{
					WriteTablixMember(writer, member, context, options);
				}
				writer.WriteEndArray();
			}

			writer.WriteEndObject();
		}

		/// <summary>
		/// An empty Cells array is omitted, and ReadTablixRow then passes null cells.
		/// </summary>
		private static void WriteTablixRow(Utf8JsonWriter writer, DataTree<RecordNode>.TablixRow tablixRow, WriteContext context, JsonSerializerOptions options)
		{
			writer.WriteStartObject();

			if (tablixRow.Cells.Length > 0)
			{
				writer.WritePropertyName("Cells");
				writer.WriteStartArray();
				foreach (var cell in tablixRow.Cells)
				{
					WriteDataScope(writer, cell, context, options);
				}
				writer.WriteEndArray();
			}

			writer.WriteEndObject();
		}

		/// <summary>
		/// Provides records serialization context.
		/// </summary>
		private class WriteContext
		{
			/// <summary>
			/// Holds the saved indexes of enclosing scopes; the active one is kept outside the
			/// stack in scopeRecodsIndex.
			/// </summary>
			private readonly Stack<Dictionary<Record, int>> scopeStack = new Stack<Dictionary<Record, int>>();
			private Dictionary<Record, int>? scopeRecodsIndex;
			/// <summary>
			/// A single flag rather than a counter: after one pop, further pops do nothing until
			/// the next push.
			/// </summary>
			private bool scopeMustBeRemoved;

			public bool TryGetRecordIndex(Record record, out int index)
			{
				index = 0;
				// Returns false when no scope has registered records yet, which makes the first
				// scope with values write them in full.
				return scopeRecodsIndex != null && scopeRecodsIndex.TryGetValue(record, out index);
			}

			public void RegisterRecord(Record record, int index)
			{
				if (scopeRecodsIndex == null)
					scopeRecodsIndex = new Dictionary<Record, int>(ReferenceRecordComparer.Instance);
				scopeRecodsIndex[record] = index;
			}

			/// <summary>
			/// The first push with no active index saves nothing, so the outermost index is never
			/// popped, because the stack stays empty for it.
			/// </summary>
			public void PushContext()
			{
				if (scopeRecodsIndex != null)
					scopeStack.Push(scopeRecodsIndex);
				scopeRecodsIndex = new Dictionary<Record, int>(ReferenceRecordComparer.Instance);
				scopeMustBeRemoved = true;
			}

			public void PopContextIfNeeded()
			{
				// Popping needs a saved index; without one, the current index stays active.
				if (scopeMustBeRemoved && scopeStack.Count > 0)
				{
					scopeRecodsIndex = scopeStack.Pop();
					scopeMustBeRemoved = false;
				}
			}
		}

		/// <summary>
		/// Id defaults to 0 when absent. FieldNames must come before Records, because
		/// ReadRecordValues takes the map once at its start; the writer emits them in that order.
		/// </summary>
		private static DataTree<RecordNode>.Scope ReadDataScope(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var id = 0;
			RecordNode[]? nodes = null;
			DataTree<RecordNode>.DataRegion[]? regions = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					reader.Read();
					switch (propertyName)
					{
						case "Id":
							id = reader.GetInt32();
							break;
						case "FieldNames":
							// Stored on the shared context rather than locally, so the map remains
							// in effect for later scopes until another FieldNames replaces it.
							context.CurrentFieldNames = ReadFieldNamesDictionary(ref reader);
							break;
						case "Records":
							nodes = ReadRecordValues(ref reader, context, options);
							break;
						case "RecordRefs":
							nodes = ReadRecordRefs(ref reader, context);
							break;
						case "Regions":
							regions = ReadRegions(ref reader, context, options);
							break;
					}
				}
			}

			// Missing values become an empty array, while missing regions are passed as null.
			return new DataTree<RecordNode>.Scope(nodes ?? Array.Empty<RecordNode>(), regions, id);
		}
		private static IDictionary<string, int> ReadFieldNamesDictionary(ref Utf8JsonReader reader)
		{
			// Keys are compared case-insensitively with the invariant culture, so names that
			// differ only in case share one entry, and the last index read wins.
			var names = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var field = reader.GetString();
					reader.Read();
					var index = reader.GetInt32();
					names[field] = index;
				}
			}
			return names;
		}

		/// <summary>
		/// Every Record built here shares the same field map instance. The records array is pushed
		/// only after the whole Records array is read, so refs inside this scope's regions resolve
		/// against it by position.
		/// </summary>
		private static RecordNode[] ReadRecordValues(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var nodes = new List<RecordNode>();
			var records = new List<Record>();

			var map = context.CurrentFieldNames;
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;

				if (reader.TokenType == JsonTokenType.StartObject)
				{
					var (id, recordIndex, data) = ReadRecordObject(ref reader, options);
					var record = new Record(recordIndex, map, data);
					records.Add(record);
					nodes.Add(new RecordNode(id, record));
				}
			}
			context.PushContext(records.ToArray());
			return nodes.ToArray();
		}

		/// <summary>
		/// A missing or JSON-null NodeId gives null, a missing Index gives 0, and missing Data
		/// gives an empty value array.
		/// </summary>
		private static (int? nodeId, int recordIndex, Variant[] data) ReadRecordObject(ref Utf8JsonReader reader, JsonSerializerOptions options)
		{
			int? nodeId = default;
			int recordIndex = 0;
			Variant[]? data = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					reader.Read();
					switch (propertyName)
					{
						case "NodeId":
							nodeId = reader.TokenType != JsonTokenType.Null ? reader.GetInt32() : default(int?);
							break;
						case "Index":
							recordIndex = reader.GetInt32();
							break;
						case "Data":
							data = ReadRecordData(ref reader, options);
							break;
					}
				}
			}

			return (nodeId, recordIndex, data ?? Array.Empty<Variant>());
		}

		/// <summary>
		/// Each token up to the closing EndArray is treated as the start of one value and handed to
		/// VariantJsonCodec, which is expected to consume the whole value.
		/// </summary>
		private static Variant[] ReadRecordData(ref Utf8JsonReader reader, JsonSerializerOptions options)
		{
			var data = new List<Variant>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;

				var value = VariantJsonCodec.ReadVariant(ref reader, options);
				data.Add(value);
			}
			return data.ToArray();
		}

		/// <summary>
		/// Resolves each ref against the records array that is current when reading starts. Refs
		/// whose index is not below the array length, or read when no records exist, are dropped,
		/// so the result can be shorter than the JSON array. For example, index 3 against 3 records
		/// is skipped.
		/// </summary>
		private static RecordNode[] ReadRecordRefs(ref Utf8JsonReader reader, ReadContext2 context)
		{
			var nodes = new List<RecordNode>();
			var records = context.CurrentRecords;
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;
				if (reader.TokenType == JsonTokenType.StartObject)
				{
					int? nodeId = default;
					int recordIndex = 0;
					while (reader.Read())
					{
						if (reader.TokenType == JsonTokenType.EndObject)
							break;
						if (reader.TokenType == JsonTokenType.PropertyName)
						{
							var propertyName = reader.GetString();
							reader.Read();
							switch (propertyName)
							{
								case "NodeId":
									nodeId = reader.TokenType != JsonTokenType.Null ? reader.GetInt32() : default(int?);
									break;
								case "Index":
									recordIndex = reader.GetInt32();
									break;
							}
						}
					}
					if (records != null && recordIndex < records.Length)
						nodes.Add(new RecordNode(nodeId, records[recordIndex]));
				}
			}
			return nodes.ToArray();
		}

		private static DataTree<RecordNode>.DataRegion[] ReadRegions(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var regions = new List<DataTree<RecordNode>.DataRegion>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;
				if (reader.TokenType == JsonTokenType.StartObject)
					regions.Add(ReadRegion(ref reader, context, options));
			}

			return regions.ToArray();
		}

		/// <summary>
		/// The region type is chosen only after all properties are read, so $type may appear
		/// anywhere in the object.
		/// </summary>
		private static DataTree<RecordNode>.DataRegion ReadRegion(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			string? regionType = null;
			string? name = null;
			DataTree<RecordNode>.Scope? scope = null;
			List<DataTree<RecordNode>.Scope>? groups = null;
			DataTree<RecordNode>.TablixMember[]? columns = null;
			DataTree<RecordNode>.TablixMember[]? rows = null;
			List<DataTree<RecordNode>.TablixRow>? body = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					reader.Read();
					switch (propertyName)
					{
						case "$type":
							regionType = reader.GetString();
							break;
						case "Name":
							name = reader.GetString();
							break;
						case "Scope":
							scope = ReadDataScope(ref reader, context, options);
							break;
						case "Groups":
							groups = ReadDataScopeList(ref reader, context, options);
							break;
						case "ColumnMembers":
							columns = ReadTablixMemberList(ref reader, context, options);
							break;
						case "RowMembers":
							rows = ReadTablixMemberList(ref reader, context, options);
							break;
						case "Body":
							body = ReadTablixRowList(ref reader, context, options);
							break;
					}
				}
			}
			// Restores the enclosing records array once the region's scopes have been read,
			// matching the pop in WriteRegion.
			context.PopContextIfNeeded();

			switch (regionType)
			{
				case "list":
					// A missing Scope becomes Scope.Null, and absent Groups are passed as null.
					return new DataTree<RecordNode>.List(scope ?? DataTree<RecordNode>.Scope.Null, groups?.ToArray(), name);
				case "tablix":
					return new DataTree<RecordNode>.Tablix(scope ?? DataTree<RecordNode>.Scope.Null, columns ?? Array.Empty<DataTree<RecordNode>.TablixMember>(), rows ?? Array.Empty<DataTree<RecordNode>.TablixMember>(), body?.ToArray() ?? Array.Empty<DataTree<RecordNode>.TablixRow>(), name);
				default:
					// An unknown or missing $type throws after the whole region object has been
					// consumed.
					throw new NotSupportedException("Unknown region type: " + regionType);
			}
		}

		private static List<DataTree<RecordNode>.Scope> ReadDataScopeList(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var scopes = new List<DataTree<RecordNode>.Scope>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;
				if (reader.TokenType == JsonTokenType.StartObject)
					scopes.Add(ReadDataScope(ref reader, context, options));
			}
			return scopes;
		}

		private static DataTree<RecordNode>.TablixMember[] ReadTablixMemberList(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var members = new List<DataTree<RecordNode>.TablixMember>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;
				if (reader.TokenType == JsonTokenType.StartObject)
					members.Add(ReadTablixMember(ref reader, context, options));
			}
			return members.ToArray();
		}

		/// <summary>
		/// Id defaults to -1 and Header to Scope.Null when absent; Members stays null if the
		/// property is missing.
		/// </summary>
		private static DataTree<RecordNode>.TablixMember ReadTablixMember(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var id = -1;
			var isCollection = false;
			DataTree<RecordNode>.Scope? header = null;
			List<DataTree<RecordNode>.TablixMember>? members = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					reader.Read();
					switch (propertyName)
					{
						case "Id":
							id = reader.GetInt32();
							break;
						case "IsCollection":
							isCollection = reader.GetBoolean();
							break;
						case "Header":
							header = ReadDataScope(ref reader, context, options);
							break;
						case "Members":
							members = ReadTablixMembers(ref reader, context, options);
							break;
					}
				}
			}
			return new DataTree<RecordNode>.TablixMember(header ?? DataTree<RecordNode>.Scope.Null, members?.ToArray(), isCollection, id);
		}

		/// <summary>
		/// Same loop as ReadTablixMemberList but returns the list itself, which is used for nested
		/// Members.
		/// </summary>
		private static List<DataTree<RecordNode>.TablixMember> ReadTablixMembers(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var members = new List<DataTree<RecordNode>.TablixMember>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;
				if (reader.TokenType == JsonTokenType.StartObject)
					members.Add(ReadTablixMember(ref reader, context, options));
			}
			return members;
		}

		private static List<DataTree<RecordNode>.TablixRow> ReadTablixRowList(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			var rows = new List<DataTree<RecordNode>.TablixRow>();
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndArray)
					break;
				if (reader.TokenType == JsonTokenType.StartObject)
					rows.Add(ReadTablixRow(ref reader, context, options));
			}
			return rows;
		}

		private static DataTree<RecordNode>.TablixRow ReadTablixRow(ref Utf8JsonReader reader, ReadContext2 context, JsonSerializerOptions options)
		{
			List<DataTree<RecordNode>.Scope>? cells = null;

			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
					break;
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					reader.Read();
					switch (propertyName)
					{
						case "Cells":
							cells = ReadDataScopeList(ref reader, context, options);
							break;
					}
				}
			}
			return new DataTree<RecordNode>.TablixRow(cells?.ToArray());
		}

		/// <summary>
		/// Provides records deserialization context.
		/// </summary>
		private class ReadContext2
		{
			/// <summary>
			/// Holds only record arrays; CurrentFieldNames is not stacked, so it keeps whatever map
			/// was read last.
			/// </summary>
			private readonly Stack<Record[]> recordsStack = new Stack<Record[]>();
			private bool scopeMustBeRemoved;

			public IDictionary<string, int>? CurrentFieldNames { get; set; }
			public Record[]? CurrentRecords { get; private set; }

			/// <summary>
			/// Saves the current array, if any, before replacing it, and marks that the next pop
			/// should restore it.
			/// </summary>
			public void PushContext(Record[] records)
			{
				if (CurrentRecords != null)
					recordsStack.Push(CurrentRecords);
				CurrentRecords = records;
				scopeMustBeRemoved = true;
			}

			public void PopContextIfNeeded()
			{
				if (scopeMustBeRemoved && recordsStack.Count > 0)
				{
					CurrentRecords = recordsStack.Pop();
					scopeMustBeRemoved = false;
				}
			}
		}

		/// <summary>
		/// Compares records by reference.
		/// </summary>
		private class ReferenceRecordComparer : IEqualityComparer<Record>
		{
			public static readonly ReferenceRecordComparer Instance = new ReferenceRecordComparer();

			/// <summary>
			/// Uses identity, so two distinct records with equal values stay separate keys, and any
			/// Equals override on Record is ignored.
			/// </summary>
			public bool Equals(Record x, Record y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(Record obj)
			{
				// An identity hash matching the reference equality above, independent of any
				// GetHashCode override.
				return RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
