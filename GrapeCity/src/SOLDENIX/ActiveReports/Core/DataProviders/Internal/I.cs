/*
 * Turns JSON text into ADO.NET-style rows. JsonDataReader finds the JSON text in one of several
 * places: the command's located source, inline content, an HTTP URI or a resource locator. It
 * parses the text, selects rows with a JSONPath and exposes each row's fields through a ColumnMap
 * built from a supplied or generated schema. JsonTypeExtensions maps schema and token types to CLR
 * types and converts JsonElement values to objects, while JsonPathParser splits a path string into
 * segments. When a schema source is given, data loading is deferred until the first Read or
 * HasRows call; otherwise the constructor loads at once, and either way loading must happen before
 * GetValue because it creates the row enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Text.Json;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.JsonPath;
using GrapeCity.BI.Data.DataProviders.Json.Schema;
using GrapeCity.BI.Utils.Extensions.Annotations;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	[NotNull]
	internal sealed class JsonDataReader : TextDbDataReader
	{
		/// <summary>
		/// With a schema source, the schema is loaded here and the column map is built from it
		/// right away, while the data waits for EnsureInitialized. Without a schema source,
		/// EnsureInitialized runs now and generates the schema from the data itself.
		/// </summary>
		internal JsonDataReader([CanBeNull] JsonDataSource2 schemaSource, [CanBeNull] JsonDataSource2 dataSource, [NotNull] string jsonPath, [NotNull] Func<string, Stream> resourceLocator, [NotNull] JsonDbCommand command, CommandBehavior behavior)
		{
			this.jsonPath = jsonPath;
			this.dataSource = dataSource;
			this.resourceLocator = resourceLocator;
			this.command = command;
			// The schema goes through OpenReader, so it can come from HTTP, the resource locator
			// or inline content, using the command timeout.
			this.schema = ((schemaSource != null) ? JsonSchemaLoader.LoadSchema(this.OpenReader(schemaSource, resourceLocator, this.command.CommandTimeout)) : null);
			this.commandBehavior = behavior;
			if (this.schema == null)
			{
				this.EnsureInitialized();
				return;
			}
			// The mapper works on the part of the schema found at jsonPath, after StripRootNames,
			// so columns describe one selected row rather than the whole document.
			JsonSchemaColumnMapper columnMapper = new JsonSchemaColumnMapper(JsonSchemaElementExtensions.StripRootNames(JsonSchemaElementExtensions.FindByPath(this.schema, this.jsonPath)));
			this.columnMap = new ColumnMap(columnMapper);
		}

		/// <summary>
		/// Builds a reader over rows that were already selected, as GetDbDataReader does for child
		/// readers; setting initialized means no data is ever located or parsed.
		/// </summary>
		internal JsonDataReader([NotNull] IEnumerable<JsonElement> rows, [NotNull] ColumnMap columnMap, [NotNull] string jsonPath, [CanBeNull] JsonSchemaElement schema, CommandBehavior behavior)
		{
			if (rows == null)
			{
				throw new ArgumentNullException(ResourceLookup.LookupString(23043));
			}
			this.schema = schema;
			this.jsonPath = jsonPath;
			this.columnMap = columnMap;
			this.rowEnumerator = rows.GetEnumerator();
			// Any() takes its own enumeration of rows, leaving rowEnumerator positioned before the
			// first row for Read.
			this.hasRows = rows.Any<JsonElement>();
			this.initialized = true;
			this.commandBehavior = behavior;
		}

		/// <summary>
		/// Lazy load, guarded by initialized so it runs once: validate the path, fetch the text,
		/// select the rows, then build a column map from the data only if none came from a schema
		/// source.
		/// </summary>
		private void EnsureInitialized()
		{
			if (this.initialized)
			{
				return;
			}
			this.ValidatePath(this.jsonPath);
			string json = this.ReadJson();
			IEnumerator<JsonElement> selected = this.SelectRows(json);
			// Buffering the matches in a list lets hasRows be known without advancing the
			// enumerator that Read uses.
			List<JsonElement> rows = new List<JsonElement>();
			while (selected.MoveNext())
			{
				rows.Add(selected.Current);
			}
			this.hasRows = rows.Count > 0;
			this.rowEnumerator = ((IEnumerable<JsonElement>)rows).GetEnumerator();
			if (this.columnMap == null)
			{
				// This replaces schema with one generated from the data, and GetDbDataReader later
				// looks up child paths in that schema.
				this.BuildColumnMap(json);
			}
			this.initialized = true;
		}

		/// <summary>
		/// Parse failures and path failures are wrapped in different provider exceptions so callers
		/// can tell bad data from a bad path.
		/// </summary>
		private IEnumerator<JsonElement> SelectRows(string json)
		{
			JsonElement root;
			try
			{
				// Trailing commas are accepted, so "[1,2,]" parses. Clone keeps the root valid
				// independently of the JsonDocument, which is not kept.
				root = JsonDocument.Parse(json, new JsonDocumentOptions
				{
					AllowTrailingCommas = true
				}).RootElement.Clone();
			}
			catch (JsonException exception)
			{
				throw JsonDataProviderException.InvalidJsonException(exception);
			}
			try
			{
				return root.SelectTokens(this.jsonPath, false).GetEnumerator();
			}
			catch (JsonException exception)
			{
				throw JsonDataProviderException.InvalidJsonPathException(exception);
			}
		}

		/// <summary>
		/// Generates a schema from the raw text, converts it, and then maps columns exactly as the
		/// schema-source constructor does.
		/// </summary>
		private void BuildColumnMap(string json)
		{
			this.schema = JsonSchemaLoader.ConvertSchema(JsonSchemaGenerator.GenerateSchema(json, Formatting.Indented));
			JsonSchemaColumnMapper columnMapper = new JsonSchemaColumnMapper(JsonSchemaElementExtensions.StripRootNames(JsonSchemaElementExtensions.FindByPath(this.schema, this.jsonPath)));
			this.columnMap = new ColumnMap(columnMapper);
		}

		/// <summary>
		/// Order of choice: a SourceUri wins over Content. An http or https URI is loaded over the
		/// network with the timeout, and any other URI is passed as written to the locator. A null
		/// stream raises DataSourceNotFound, and a missing locator raises
		/// ResourceLocatorNotSpecified.
		/// </summary>
		private TextReader OpenReader(JsonDataSource2 source, Func<string, Stream> locator, int timeout = 0)
		{
			if (source.SourceUri != null)
			{
				if (this.IsHttpUri(source.SourceUri))
				{
					Stream stream = HttpStreamLoader.Load(source, timeout);
					if (stream == null)
					{
						throw JsonDataProviderException.DataSourceNotFoundException;
					}
					return new StreamReader(stream);
				}
				else
				{
					if (locator != null)
					{
						Stream stream2 = locator(source.SourceUri.OriginalString);
						if (stream2 == null)
						{
							throw JsonDataProviderException.DataSourceNotFoundException;
						}
						return new StreamReader(stream2);
					}
					else
					{
						throw JsonDataProviderException.ResourceLocatorNotSpecified;
					}
				}
			}
			else
			{
				return new StringReader(source.Content);
			}
		}

		private bool IsHttpUri(Uri uri)
		{
			// This is a case-sensitive prefix test on the URI text as written. Because "http" is a
			// prefix of "https", the first test already accepts both.
			return uri.OriginalString.StartsWith(Uri.UriSchemeHttp) || uri.OriginalString.StartsWith(Uri.UriSchemeHttps);
		}

		/// <summary>
		/// The located source is cached on the command, so later readers created from the same
		/// command reuse it. It must be a non-empty string; any other object fails with its type
		/// name in the message.
		/// </summary>
		private string ReadJson()
		{
			Func<object> locateDataSource = this.command.LocateDataSource;
			if (locateDataSource == null)
			{
				locateDataSource = this.command.NullDataSourceLocator;
			}
			Func<object> func = locateDataSource;
			// The locator runs only while nothing is cached. If it returns null, nothing is stored
			// and the next call asks again before falling back to dataSource.
			if (this.command.locatedSource != null || (this.command.locatedSource = func()) != null)
			{
				string text = this.command.locatedSource as string;
				if (string.IsNullOrEmpty(text))
				{
					throw new NotSupportedException(ResourceLookup.LookupString(22998) + this.command.locatedSource.GetType().Name + ResourceLookup.LookupString(23024));
				}
				return text;
			}
			else
			{
				// Falling back needs a data source with either a URI or non-empty inline content.
				if (this.dataSource == null || (this.dataSource.SourceUri == null && string.IsNullOrEmpty(this.dataSource.Content)))
				{
					throw JsonDataProviderException.NoDataNoLocateException;
				}
				// The whole stream is read into one string, and an empty result counts as not
				// found.
				string text2 = this.OpenReader(this.dataSource, this.resourceLocator, this.command.CommandTimeout).ReadToEnd();
				if (string.IsNullOrEmpty(text2))
				{
					throw JsonDataProviderException.DataSourceNotFoundException;
				}
				return text2;
			}
		}

		/// <summary>
		/// Runs only under SingleRow. The path is tried against a document parsed from a resource
		/// string, so a malformed path fails early even though no data is selected.
		/// </summary>
		private void ValidatePath(string path)
		{
			if (this.commandBehavior != CommandBehavior.SingleRow)
			{
				return;
			}
			JsonElement jsonElement;
			try
			{
				jsonElement = JsonDocument.Parse(ResourceLookup.LookupString(22914), default(JsonDocumentOptions)).RootElement.Clone();
			}
			catch (JsonException exception)
			{
				throw JsonDataProviderException.InvalidJsonException(exception);
			}
			try
			{
				jsonElement.SelectTokens(path, false).GetEnumerator();
			}
			catch (JsonException exception)
			{
				throw JsonDataProviderException.InvalidJsonPathException(exception);
			}
		}

		/// <summary>
		/// Only array columns whose items are objects or arrays can open a child reader. The child
		/// gets its own path, a column map taken from the schema at that path, and the current
		/// row's array as its rows.
		/// </summary>
		protected override DbDataReader GetDbDataReader(int ordinal)
		{
			ColumnInfo column = this.columnMap.GetColumn(ordinal);
			if (column.TokenType != JTokenType.Array || (column.ItemTokenType != JTokenType.Object && column.ItemTokenType != JTokenType.Array))
			{
				throw new DataException(ResourceLookup.LookupString(22919));
			}
			// The child path is jsonPath plus a fixed suffix when the column has the special name.
			// Otherwise it is jsonPath, a separator, the column name and that same special string.
			string text = (column.Name == ResourceLookup.LookupString(22953)) ? (this.jsonPath + ResourceLookup.LookupString(22867)) : (string.Concat(new string[]
			{
				this.jsonPath,
				ResourceLookup.LookupString(22957),
				column.Name,
				ResourceLookup.LookupString(22953)
			}));
			ColumnMap childColumnMap = new ColumnMap(new JsonSchemaColumnMapper(JsonSchemaElementExtensions.StripRootNames(JsonSchemaElementExtensions.FindByPath(this.schema, text))));
			IEnumerable<JsonElement> enumerable = Enumerable.Empty<JsonElement>();
			// Under SingleRow no values are selected, so the child reader is empty and only its
			// schema-derived columns are usable.
			if (this.commandBehavior != CommandBehavior.SingleRow)
			{
				enumerable = this.rowEnumerator.Current.SelectTokens(column.Path, false);
			}
			JsonElement[] array = (enumerable as JsonElement[]) ?? enumerable.ToArray<JsonElement>();
			// Exactly one match is needed. Zero or several matches give an empty child reader, and
			// a single match that is not a JSON array raises DataException.
			if (array.Length == 1)
			{
				JsonElement jsonElement = array[0];
				if (jsonElement.ValueKind != JsonValueKind.Array)
				{
					throw new DataException(ResourceLookup.LookupString(22870));
				}
				return new JsonDataReader(jsonElement.EnumerateArray(), childColumnMap, text, this.schema, this.commandBehavior);
			}
			else
			{
				IEnumerable<JsonElement> empty = Enumerable.Empty<JsonElement>();
				return new JsonDataReader(empty, childColumnMap, text, this.schema, this.commandBehavior);
			}
		}

		public override void Close()
		{
		}

		/// <summary>
		/// Read triggers the lazy load and then advances; it returns false once the buffered rows
		/// are exhausted.
		/// </summary>
		public override bool Read()
		{
			this.EnsureInitialized();
			return this.rowEnumerator.MoveNext();
		}

		public override Type GetFieldType(int ordinal)
		{
			return this.GetColumnType(this.columnMap.GetColumn(ordinal));
		}

		/// <summary>
		/// Scalars map through ToClrType. Arrays of objects or arrays report IDataReader, which
		/// GetDbDataReader supplies. Arrays of scalars report a typed array, so Integer items give
		/// long[].
		/// </summary>
		private Type GetColumnType(ColumnInfo column)
		{
			if (column.TokenType != JTokenType.Array)
			{
				return column.TokenType.ToClrType();
			}
			if (column.ItemTokenType == JTokenType.Object || column.ItemTokenType == JTokenType.Array)
			{
				return typeof(IDataReader);
			}
			return column.ItemTokenType.ToClrType().MakeArrayType();
		}

		public override string GetName(int ordinal)
		{
			return this.columnMap.GetColumn(ordinal).Name;
		}

		/// <summary>
		/// A name that is not in the map becomes a new column whose path is the name itself. For
		/// example, with ordinals 0–2 taken, an unknown "price" is added and gets 3.
		/// </summary>
		public override int GetOrdinal(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException(ResourceLookup.LookupString(22860));
			}
			int num = this.columnMap.FindIndex(name);
			if (num < 0)
			{
				return this.columnMap.AddColumn(name, name);
			}
			return num;
		}

		public override int FieldCount
		{
			get
			{
				// Reports 0 while no column map exists yet.
				return this.columnMap?.Count ?? 0;
			}
		}

		public override bool HasRows
		{
			get
			{
				// Forces the lazy load so the answer reflects the selected rows even before the
				// first Read.
				this.EnsureInitialized();
				return this.hasRows;
			}
		}

		/// <summary>
		/// Requires a current row from Read. The column path is run against that row: exactly one
		/// match is converted, and zero or several matches give DBNull. A JSON null also gives
		/// DBNull because ToValue returns null.
		/// </summary>
		public override object GetValue(int ordinal)
		{
			ColumnInfo column = this.columnMap.GetColumn(ordinal);
			IEnumerable<JsonElement> enumerable = this.rowEnumerator.Current.SelectTokens(column.Path, false);
			JsonElement[] array = (enumerable as JsonElement[]) ?? enumerable.ToArray<JsonElement>();
			if (array.Count<JsonElement>() == 1)
			{
				return array.First<JsonElement>().ToValue(column.TokenType, column.ItemTokenType) ?? DBNull.Value;
			}
			return DBNull.Value;
		}

		/// <summary>
		/// Fills indexes below both the array length and FieldCount. For example, a 5-slot array
		/// with 3 fields gets indexes 0–2 filled, leaves 3–4 unchanged, and the method returns 5.
		/// </summary>
		public override int GetValues(object[] values)
		{
			if (values == null)
			{
				return 0;
			}
			for (int i = 0; i < values.Length; i++)
			{
				if (i >= this.FieldCount)
				{
					break;
				}
				values[i] = this.GetValue(i);
			}
			return values.Length;
		}

		/// <summary>
		/// Null until it is built from a schema source, generated from the data, or passed in.
		/// </summary>
		private ColumnMap columnMap;

		/// <summary>
		/// Null until EnsureInitialized runs or the row-list constructor sets it.
		/// </summary>
		private IEnumerator<JsonElement> rowEnumerator;

		private readonly JsonDataSource2 dataSource;

		private bool initialized;

		private readonly Func<string, Stream> resourceLocator;

		private readonly JsonDbCommand command;

		private readonly string jsonPath;

		private readonly CommandBehavior commandBehavior;

		/// <summary>
		/// May be replaced by a generated schema during loading.
		/// </summary>
		private JsonSchemaElement schema;

		private bool hasRows;
	}

	internal static class JsonTypeExtensions
	{
		/// <summary>
		/// Date and Datetime both map to DateTime. Every unlisted kind, including Object, Array and
		/// Null, maps to string.
		/// </summary>
		public static Type ToClrType(this JTokenType tokenType)
		{
			switch (tokenType)
			{
			case JTokenType.Boolean:
				return typeof(bool);
			case JTokenType.Integer:
				return typeof(long);
			case JTokenType.Float:
				return typeof(double);
			case JTokenType.Date:
			case JTokenType.Datetime:
				return typeof(DateTime);
			case JTokenType.TimeSpan:
				return typeof(TimeSpan);
			}
			return typeof(string);
		}

		/// <summary>
		/// Number becomes Float. Unlisted schema types fall through to String.
		/// </summary>
		public static JTokenType ToTokenType(this JsonSchemaElementType elementType)
		{
			switch (elementType)
			{
			case JsonSchemaElementType.Null:
				return JTokenType.Null;
			case JsonSchemaElementType.Array:
				return JTokenType.Array;
			case JsonSchemaElementType.Object:
				return JTokenType.Object;
			case JsonSchemaElementType.Number:
				return JTokenType.Float;
			case JsonSchemaElementType.Integer:
				return JTokenType.Integer;
			case JsonSchemaElementType.Boolean:
				return JTokenType.Boolean;
			case JsonSchemaElementType.Datetime:
				return JTokenType.Datetime;
			}
			return JTokenType.String;
		}

		/// <summary>
		/// The result follows the element's actual JSON kind. The column types matter only for
		/// Datetime strings and for arrays.
		/// </summary>
		public static object ToValue(this JsonElement element, JTokenType tokenType, JTokenType itemTokenType)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.String:
				// A string becomes a DateTime only for a Datetime column and only when
				// TryGetDateTime accepts it; otherwise the raw string is returned.
				if (tokenType == JTokenType.Datetime)
				{
					DateTime dateTime;
					if (element.TryGetDateTime(out dateTime))
					{
						return dateTime;
					}
				}
				return element.GetString();
			case JsonValueKind.Number:
			{
				// Numbers take the narrowest fitting type: 42 gives int, 5000000000 gives long and
				// 1.5 gives double.
				int num;
				if (element.TryGetInt32(out num))
				{
					return num;
				}
				long num2;
				if (element.TryGetInt64(out num2))
				{
					return num2;
				}
				double value;
				if (element.TryGetDouble(out value))
				{
					return value;
				}
				return element.ToString();
			}
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			case JsonValueKind.Undefined:
			case JsonValueKind.Null:
				return null;
			// Array items are converted by the declared item type, and GetInt64 and the similar
			// calls throw for items that do not match it. For Boolean items, anything other than
			// true becomes false. Nested arrays are rejected, and other item types return the raw
			// JSON text.
			case JsonValueKind.Array:
				switch (itemTokenType)
				{
				case JTokenType.Integer:
					return (from item in element.EnumerateArray()
					select item.GetInt64()).ToArray<long>();
				case JTokenType.Float:
					return (from item in element.EnumerateArray()
					select item.GetDouble()).ToArray<double>();
				case JTokenType.String:
					return (from item in element.EnumerateArray()
					select item.GetString()).ToArray<string>();
				case JTokenType.Boolean:
					return (from item in element.EnumerateArray()
					select item.ValueKind == JsonValueKind.True).ToArray<bool>();
				case JTokenType.Date:
				case JTokenType.Datetime:
					return (from item in element.EnumerateArray()
					select item.GetDateTime()).ToArray<DateTime>();
				case JTokenType.Array:
					throw new NotSupportedException(ResourceLookup.LookupString(22904));
				}
				return element.ToString();
			default:
				// Objects and other kinds come back as their raw JSON text.
				return element.ToString();
			}
		}
	}

	/// <summary>
	/// Describes one column: its name, its token type and the path run against each row.
	/// ItemTokenType is publicly settable and stays at its default unless it is assigned.
	/// </summary>
	internal struct ColumnInfo
	{
		public ColumnInfo(string name, JTokenType tokenType, string path)
		{
			// A struct constructor must assign the whole value before calling property setters, so
			// default is assigned first.
			this = default(ColumnInfo);
			this.Name = name;
			this.TokenType = tokenType;
			this.Path = path;
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			private set
			{
				this.name = value;
			}
		}

		public JTokenType TokenType
		{
			get
			{
				return this.tokenType;
			}
			private set
			{
				this.tokenType = value;
			}
		}

		public string Path
		{
			get
			{
				return this.path;
			}
			private set
			{
				this.path = value;
			}
		}

		public JTokenType ItemTokenType
		{
			get
			{
				return this.itemTokenType;
			}
			set
			{
				this.itemTokenType = value;
			}
		}

		private string name;

		private JTokenType tokenType;

		private string path;

		private JTokenType itemTokenType;
	}

	/// <summary>
	/// Holds the columns by ordinal and an ordinal lookup by name, seeded from an IJsonTokenMap;
	/// Count reads the token map's item count.
	/// </summary>
	[NotNull]
	internal sealed class ColumnMap
	{
		public ColumnMap([NotNull] IJsonTokenMap tokenMap)
		{
			this.tokenMap = tokenMap;
			// The columns and the name index are loaded into this map's own dictionaries, which
			// AddColumn later extends.
			CollectionExtensions2.AddItems<IDictionary<int, ColumnInfo>, KeyValuePair<int, ColumnInfo>>(this.columnsById, tokenMap.ItemsById);
			CollectionExtensions2.AddItems<IDictionary<string, int>, KeyValuePair<string, int>>(this.indexByName, tokenMap.IndexByName);
		}

		public int Count
		{
			get
			{
				return this.tokenMap.ItemsById.Count;
			}
		}

		[NotNull]
		public ColumnInfo GetColumn(int index)
		{
			// Ordinals are dictionary keys, not list positions, so any key that is missing throws.
			if (!this.columnsById.ContainsKey(index))
			{
				throw new ArgumentOutOfRangeException(ResourceLookup.LookupString(22754), ResourceLookup.LookupString(22767));
			}
			return this.columnsById[index];
		}

		/// <summary>
		/// Uses the default case-sensitive string comparison and returns -1 when the name is not
		/// found.
		/// </summary>
		public int FindIndex([NotNull] string name)
		{
			if (!this.indexByName.ContainsKey(name))
			{
				return -1;
			}
			return this.indexByName[name];
		}

		/// <summary>
		/// The new ordinal equals the current column count, so with ordinals 0 to n-1 it gets n.
		/// Reusing a name repoints the name index to the new column, and the token type is resolved
		/// from the path by the token map.
		/// </summary>
		public int AddColumn([NotNull] string name, [NotNull] string path)
		{
			JTokenType jtokenType = this.tokenMap.GetTokenType(path);
			int count = this.columnsById.Count;
			this.columnsById[count] = new ColumnInfo(name, jtokenType, path);
			this.indexByName[name] = count;
			return count;
		}

		public const string DefaultFieldName = "Field1";

		private const string InvalidFieldIndexMessage = "Invalid field index!";

		private readonly IJsonTokenMap tokenMap;

		private readonly IDictionary<int, ColumnInfo> columnsById = new Dictionary<int, ColumnInfo>();

		private readonly IDictionary<string, int> indexByName = new Dictionary<string, int>();
	}

	internal static class JsonPathParser
	{
		[NotNull]
		[ItemNotNull]
		public static string[] SplitPath(string path, bool skipRoot = false)
		{
			List<string> list = new List<string>();
			CharEnumerator charEnumerator = path.GetEnumerator();
			if (!charEnumerator.MoveNext())
			{
				return new string[0];
			}
			string item;
			bool finished = charEnumerator.ReadToken(out item, new char[]
			{
				'.',
				'['
			}, false, null);
			// With skipRoot set, a first token equal to the resource root name is dropped.
			// Surrounding whitespace is ignored for this comparison only.
			if (!skipRoot || item.Trim() != ResourceLookup.LookupString(22658))
			{
				list.Add(item);
			}
			while (!finished)
			{
				JsonPathParser.PathSegment segment = charEnumerator.ReadSegment();
				finished = charEnumerator.ReadToken(out item, segment.Terminators, segment.Quoted, segment.Delimiter);
				switch (segment.ValueType)
				{
				case JsonPathParser.ExpectedValueType.Field:
					list.Add(item);
					break;
				case JsonPathParser.ExpectedValueType.Indexer:
					list.Add(string.Format(ResourceLookup.LookupString(22656), item.Trim()));
					break;
				}
			}
			return list.ToArray();
		}

		[NotNull]
		private static bool ReadToken(this CharEnumerator enumerator, out string token, char[] terminators, bool quoted = false, string delimiter = null)
		{
			bool finished = false;
			string text = string.Empty;
			do
			{
				if (enumerator.Current == '\\')
				{
					if (!enumerator.MoveNext())
					{
						throw JsonDataProviderException.UnexpectedEndOfJsonException;
					}
				}
				else if (terminators.Contains(enumerator.Current))
				{
					// A quoted segment steps past its closing character. Unquoted terminators stay
					// current so that ReadSegment can dispatch on them.
					if (quoted)
					{
						finished = !enumerator.MoveNext();
					}
					// If a delimiter is set, whitespace is skipped and then that exact text must
					// follow.
					if (!string.IsNullOrEmpty(delimiter))
					{
						enumerator.SkipWhiteSpace();
						finished = enumerator.ReadExpected(delimiter);
					}
					token = text;
					return finished;
				}
				text += enumerator.Current.ToString();
			}
			while (enumerator.MoveNext());
			token = text;
			return true;
		}

		[NotNull]
		private static JsonPathParser.PathSegment ReadSegment(this CharEnumerator enumerator)
		{
			if (enumerator.Current == '.')
			{
				if (!enumerator.MoveNext())
				{
					throw JsonDataProviderException.UnexpectedEndOfJsonException;
				}
				if (enumerator.Current != '[')
				{
					return new JsonPathParser.PathSegment
					{
						ValueType = JsonPathParser.ExpectedValueType.Field,
						Terminators = new char[]
						{
							'.',
							'['
						}
					};
				}
			}
			if (enumerator.Current != '[')
			{
				throw JsonDataProviderException.UnexpectedSymbolInPathException(enumerator.Current);
			}
			if (!enumerator.MoveNext())
			{
				throw JsonDataProviderException.UnexpectedEndOfJsonException;
			}
			// Whitespace after '[' is allowed, so "[ 0]" works like "[0]".
			enumerator.SkipWhiteSpace();
			if (enumerator.Current == '"')
			{
				if (!enumerator.MoveNext())
				{
					throw JsonDataProviderException.UnexpectedEndOfJsonException;
				}
				return new JsonPathParser.PathSegment
				{
					ValueType = JsonPathParser.ExpectedValueType.Field,
					Terminators = new char[]
					{
						'"'
					},
					Quoted = true,
					Delimiter = ResourceLookup.LookupString(22669)
				};
			}
			else
			{
				if (enumerator.Current != '\'')
				{
					return new JsonPathParser.PathSegment
					{
						ValueType = JsonPathParser.ExpectedValueType.Indexer,
						Terminators = new char[]
						{
							']'
						},
						Quoted = true
					};
				}
				if (!enumerator.MoveNext())
				{
					throw JsonDataProviderException.UnexpectedEndOfJsonException;
				}
				return new JsonPathParser.PathSegment
				{
					ValueType = JsonPathParser.ExpectedValueType.Field,
					Terminators = new char[]
					{
						'\''
					},
					Quoted = true,
					Delimiter = ResourceLookup.LookupString(22669)
				};
			}
		}

		/// <summary>
		/// Stops on the first non-whitespace character, or at the end with the last whitespace
		/// still current.
		/// </summary>
		private static void SkipWhiteSpace(this CharEnumerator enumerator)
		{
			while (char.IsWhiteSpace(enumerator.Current))
			{
				if (!enumerator.MoveNext())
				{
					return;
				}
			}
		}

		/// <summary>
		/// Every expected character must match in order. Returns true if the input ends exactly
		/// after them and false if more follows; running out earlier throws.
		/// </summary>
		private static bool ReadExpected([NotNull] this CharEnumerator enumerator, string expected)
		{
			for (int i = 0; i < expected.Length; i++)
			{
				if (enumerator.Current != expected[i])
				{
					throw JsonDataProviderException.UnexpectedSymbolPairInPathException(expected[i], enumerator.Current);
				}
				if (!enumerator.MoveNext())
				{
					if (i != expected.Length - 1)
					{
						throw JsonDataProviderException.UnexpectedEndOfJsonException;
					}
					return true;
				}
			}
			return false;
		}

		private enum ExpectedValueType
		{
			[UsedImplicitly]
			Field,
			Indexer
		}

		private struct PathSegment
		{
			public JsonPathParser.ExpectedValueType ValueType;

			public char[] Terminators;

			public bool Quoted;

			public string Delimiter;
		}
	}
}

namespace GrapeCity.BI.Data.DataProviders.Json.Schema
{
	/// <summary>
	/// A schema node: an object uses Properties, an array uses Items. Name is not a data member, so
	/// it is set only through the constructors.
	/// </summary>
	[DataContract]
	internal sealed class JsonSchemaElement
	{
		public string Name
		{
			get
			{
				return this.name;
			}
			private set
			{
				this.name = value;
			}
		}

		[DataMember(Name = "type")]
		public JsonSchemaElementType Type
		{
			get
			{
				return this.type;
			}
			private set
			{
				this.type = value;
			}
		}

		[DataMember(Name = "properties")]
		public IDictionary<string, JsonSchemaElement> Properties
		{
			get
			{
				return this.properties;
			}
			private set
			{
				this.properties = value;
			}
		}

		[DataMember(Name = "items")]
		public JsonSchemaElement Items
		{
			get
			{
				return this.items;
			}
			private set
			{
				this.items = value;
			}
		}

		public JsonSchemaElement([NotNull] string name, JsonSchemaElementType type)
		{
			this.Name = name;
			this.Type = type;
		}

		/// <summary>
		/// The properties may be null, which describes an object with no known members.
		/// </summary>
		public JsonSchemaElement([NotNull] string name, [CanBeNull] IDictionary<string, JsonSchemaElement> properties) : this(name, JsonSchemaElementType.Object)
		{
			this.Properties = properties;
		}

		public JsonSchemaElement([NotNull] string name, [NotNull] JsonSchemaElement items) : this(name, JsonSchemaElementType.Array)
		{
			this.Items = items;
		}

		public JsonSchemaElement([NotNull] string name, JsonSchemaElementType type, [CanBeNull] IDictionary<string, JsonSchemaElement> properties, [CanBeNull] JsonSchemaElement items) : this(name, type)
		{
			this.Properties = properties;
			this.Items = items;
		}

		private string name;

		private JsonSchemaElementType type;

		private IDictionary<string, JsonSchemaElement> properties;

		private JsonSchemaElement items;
	}
}
