/*
 * Converts loosely typed values to and from DataValueType wrappers, tests and coerces their kind,
 * and parses date strings. _toDataValueType wraps booleans, numbers, strings and dates and passes
 * existing wrappers through; _toAnyObject and _toObjectItem unwrap them again according to the
 * wrapper's Type. The comparer delegates equality to DataValueType.Equals. _DateStringParser
 * either hands strings to platform parsing when it has no format list, or tries each format in
 * turn with a lazily built default parser.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _DataValueTypeEqualityComparer : IEqualityComparer<DataValueType>
	{
		public static readonly _DataValueTypeEqualityComparer  _dataValueTypeEqualityComparer = new _DataValueTypeEqualityComparer();

		/// <summary>
		/// Static initializers run in textual order, so this array comparer must stay below the
		/// element comparer it is given, or it would receive null.
		/// </summary>
		public static readonly _ArrayEqualityComparer<DataValueType>  _dataValueTypeArrayEqualityComparer = new _ArrayEqualityComparer<DataValueType>(_dataValueTypeEqualityComparer);

		public bool _equalsWith(DataValueType a, DataValueType b)
		{
			return _DataValueTypeExtension._equalsWith(a, b);
		}
	}

	public class _DataValueTypeExtension
	{
		public static DataValueType _toDataValueType(object value)
		{
			if (value == null)
			{
				return null;
			}

			DataValueType result = value as DataValueType;
			// The cast to object makes this a plain reference check, bypassing any == overload on
			// DataValueType.
			if ((object)result != null)
			{
				return result;
			}

			// Only the four kinds checked below are wrapped; any other input, such as an arbitrary
			// object, falls through and yields null.
			string type = TypeScript.Functions.TypeOf(value);
			if (type == "boolean")
			{
				return new DataValueType(value, (string)null);
			}

			if (type == "number")
			{
				return new DataValueType(value, (string)null);
			}

			if (type == "string")
			{
				return new DataValueType(value, (string)null);
			}

			if (_AnyTypeExtension._isDate(value))
			{
				return new DataValueType(value, (string)null);
			}

			return null;
		}

		public static object _toAnyObject(DataValueType value)
		{
			if (value == (DataValueType)null)
			{
				return null;
			}

			// A Type outside these four cases yields null rather than an error.
			string type = value.Type;
			if (type == "number")
			{
				return value.valueOf();
			}

			if (type == "date")
			{
				return value.valueOf();
			}

			if (type == "string")
			{
				return value.toString();
			}

			if (type == "boolean")
			{
				return value.Value;
			}

			return null;
		}

		public static global::System.Collections.Generic.Dictionary<string, object> _toObjectItem(global::System.Collections.Generic.Dictionary<string, DataValueType> item)
		{
			var result = new global::System.Collections.Generic.Dictionary<string, object>();
			foreach (var kvp in item)
			{
				result[kvp.Key] = _DataValueTypeExtension._toAnyObject(kvp.Value);
			}

			return result;
		}

		public static bool _isBoolean(DataValueType value)
		{
			return TypeScript.Functions.TypeOf(value) == "boolean";
		}

		public static bool _isDate(DataValueType value)
		{
			if (value == (DataValueType)null)
			{
				return false;
			}

			return value.Value is GrapeCity.DataVisualization.TypeScript.Date;
		}

		public static bool _isNumber(DataValueType value)
		{
			return TypeScript.Functions.TypeOf(value) == "number";
		}

		public static bool _isString(DataValueType value)
		{
			return TypeScript.Functions.TypeOf(value) == "string";
		}

		public static bool _toBool(DataValueType value)
		{
			if (value == (DataValueType)null)
			{
				return false;
			}

			string type = value.Type;
			if (type == "number")
			{
				// Follows script truthiness: 0 and NaN are false, and any other number, such as 3
				// or -0.5, is true.
				double v = (double)value.valueOf();
				if (v == 0.0)
				{
					return false;
				}

				return !TypeScript.Functions.isNaN(v);
			}

			if (type == "date")
			{
				return true;
			}

			if (type == "string")
			{
				// Only the empty string is false.
				return value.toString() != "";
			}

			if (type == "boolean")
			{
				return (bool)value.Value;
			}

			// Unlike _toAnyObject, an unrecognized Type is an error here, not null.
			throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { value });
		}

		public static GrapeCity.DataVisualization.TypeScript.Date _toDate(DataValueType value)
		{
			if (value.Value is GrapeCity.DataVisualization.TypeScript.Date)
			{
				return (GrapeCity.DataVisualization.TypeScript.Date)value;
			}

			throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { value });
		}

		public static double _toNumber(DataValueType value)
		{
			if (TypeScript.Functions.TypeOf(value) == "number")
			{
				return (double)value;
			}

			throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { value });
		}

		public static string _toString(DataValueType value)
		{
			if (TypeScript.Functions.TypeOf(value) == "string")
			{
				return (string)value;
			}

			throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { value });
		}

		public static bool _equalsWith(DataValueType a, DataValueType b)
		{
			return DataValueType.Equals(a, b);
		}
	}

	public class _DateStringParser : IDateStringParser
	{
		public static readonly _DateStringParser  _dateStringParser = new _DateStringParser();

		private readonly global::System.Collections.Generic.List<string> _formats;

		private readonly PluginCollection _pluginCollection;

		/// <summary>
		/// Built on first use by GetDateParser and then kept for later calls on this instance.
		/// </summary>
		private IDateParser _dateParser;

		/// <summary>
		/// Static, so every parser instance serializes its lazy construction through this one lock.
		/// </summary>
		private static readonly object _syncRoot = new object();

		public _DateStringParser(global::System.Collections.Generic.List<string> formats = null, PluginCollection pluginCollection = null)
		{
			_formats = formats;
			this._pluginCollection = pluginCollection;
		}

		private IDateParser GetDateParser()
		{
			var syncRoot = _syncRoot;

			bool lockTaken = false;

			try
			{
				global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
				// The null check is repeated inside the lock, so two callers that both missed the
				// unlocked check in _parseDate still build the parser only once.
				if (this._dateParser == null)
				{
					var options = new global::System.Collections.Generic.List<IConfigPluginOption>();
					// Every instance asks for the builder named "Default", with an empty option
					// list and this instance's plugin collection.
					this._dateParser = _BuildInDateParserBuilderCollection._defaultBuildInDateParserBuilders()._dateParser("Default", options, this._pluginCollection);
				}

				return this._dateParser;
			}
			finally
			{
				if (lockTaken)
				{
					global::System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		public GrapeCity.DataVisualization.TypeScript.Date _parseDate(string value)
		{
			if (value == null)
			{
				return null;
			}

			if (TypeScript.Functions.TypeOf((DataValueType)value) != "string")
			{
				return null;
			}

			// With no format list, parsing falls to the platform, and an unparseable string gives
			// null.
			if (_formats == null)
			{
				double? time = _NativeExtension._parseDateByPlatform(value);
				if (!time.HasValue)
				{
					return null;
				}

				return new GrapeCity.DataVisualization.TypeScript.Date(time, (global::System.TimeZoneInfo)null);
			}

			// The unlocked read skips the lock once the parser has been built.
			IDateParser parser = this._dateParser;
			if (parser == null)
			{
				parser = this.GetDateParser();
			}

			// A null parser from the builder means no date can be produced, so null is returned.
			if (parser == null)
			{
				return null;
			}

			// Formats are tried in list order and the first one that yields a date whose time
			// value is not NaN wins. An empty list, or a string that no format accepts, returns
			// null.
			foreach (var format in _formats)
			{
				var date = parser.parse(value, format);
				if (date != null && !TypeScript.Functions.isNaN(date.valueOf()))
				{
					return date;
				}
			}

			return null;
		}
	}
}
