/*
 * Exposes a delimited or fixed-width text source, described by a connection string, as an ADO.NET
 * data reader. Setup is lazy: most members first call PrepareReader, which opens the stream
 * through the supplied or default callback, skips DataStartLine lines and works out column names
 * and types. Read then parses one row per call and converts each text value to its column's type
 * using the configured culture, falling back to DBNull. Reaching the end of the data or calling
 * Close releases the source, while Dispose also drops the parser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Core.DataProviders.Adapters;
using GrapeCity.BI.Data.DataProviders.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.Csv
{
	public class CsvDataReader : TextDbDataReader
	{
		#region Private fields

		private readonly Dictionary<string, int> _columnLookup = new Dictionary<string, int>();
		private FieldSignature[] _columns;
		private object[] _currentRow;
		private bool _endReached;
		private bool _closed;
		private CsvTextParser _reader;
		private IList<string> _tempData;
		private readonly CsvConnectionString _csvConnectionString;
		private readonly CultureInfo _cultureInfo;
		private readonly Func<string, Stream> _getStream;
		#endregion

		public CsvDataReader(string connectionString, Func<string, Stream> getStream = null)
		{
			_getStream = getStream ?? DefaultGetStream;
			_csvConnectionString = new CsvConnectionString(connectionString);
			_cultureInfo = _csvConnectionString.Locale ?? CultureInfo.InvariantCulture;
		}

		private static Stream DefaultGetStream(string path)
		{
			var fileInfo = new FileInfo(path);
			// ReadWrite sharing lets the file be read while another process still has it open for
			// writing.
			return fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		private void PrepareReader()
		{
			// Runs only on first use, so header reading and column detection happen once per
			// parser.
			if (_reader == null)
			{
				_endReached = false;
				_reader = CreateCsvReader(_csvConnectionString);
				_reader.SkipHeader();
				InitColumns(_csvConnectionString);
				_tempData = new List<string>(_columns.Length);
			}
		}

		private CsvTextParser CreateCsvReader(CsvConnectionString connectionString)
		{
			var encoding = connectionString.Encoding ?? System.Text.Encoding.UTF8;

			System.IO.Stream stream = null;
			try
			{
				stream = _getStream(connectionString.Path);
			}
			catch (Exception e) when (!(e is DataException))
			{
				throw CsvDataProviderException.DataAccessError(e);
			}
			if (stream == null)
				throw CsvDataProviderException.DataNotFound(connectionString.Path);

			var reader = new StreamReader(stream, encoding);

			TextParserSettings settings = new TextParserSettings()
			{
				ColumnsSeparators = connectionString.ColumnsSeparator != null ? new[] { connectionString.ColumnsSeparator } : null,
				DataStartLine = connectionString.DataStartLine,
				ColumnsWidths = connectionString.Columns.Select(x => x.Width).Where(x => x != 0).ToArray(),
				RowsSeparators = connectionString.RowsSeparator != null ? new[] { connectionString.RowsSeparator } : null,
				TextQualifier = connectionString.TextQualifier,
				JoinColumnsSeparators = connectionString.JoinColumnsSeparators,
				JoinRowsSeparators = connectionString.JoinRowsSeparators,
			};
			return new CsvTextParser(reader, settings);
		}

		private void InitColumns(CsvConnectionString connectionString)
		{
			var headerColumnNames = new List<string>();
			if (connectionString.HasHeaders)
			{
				// Consumes the header row so that the first Read starts on data.
				_reader.ReadHeader(headerColumnNames);
			}

			if (connectionString.Columns != null && connectionString.Columns.Count > 0)
			{
				_columns = GetColumnsFromConnectionString(connectionString, headerColumnNames);
			}
			else if (headerColumnNames.Count > 0)
			{
				var correctedColumnNames = HeaderNameResolver.ResolveNames(headerColumnNames, null);
				_columns = correctedColumnNames.Select(c =>
				{
					var column = CsvConnectionString.Column.FromString(c);
					if (string.IsNullOrEmpty(column.Name))
					{
						column.Name = c;
					}
					return new FieldSignature(column.Name, DataTypeResolver.ToClrType(column.Type));
				}).ToArray();
			}
			else
			{
				// With no configured columns and no header, a second parser on a new stream from
				// _getStream reads the first data row only to count its fields. The columns are
				// named Column1, Column2 and so on, typed as string, and the main parser's
				// position is left untouched.
				using (var reader = CreateCsvReader(connectionString))
				{
					reader.SkipHeader();
					var fields = new List<string>();
					reader.ReadFields(fields);
					_columns = fields.Select((v, i) => new FieldSignature("Column" + (i + 1).ToString(), typeof(string))).ToArray();
				}
			}

			_columnLookup.Clear();
			for (var i = 0; i < _columns.Length; i++)
			{
				// Dictionary.Add throws if two resolved columns share a name.
				_columnLookup.Add(_columns[i].FieldName, i);
			}
		}

		private FieldSignature[] GetColumnsFromConnectionString(CsvConnectionString connectionString, IList<string> headerColumnNames)
		{
			var connectionCsvColumnNames = connectionString.Columns.Select(x => x.Name).ToArray();
			var correctedHeaderColumnNames = HeaderNameResolver.ResolveNames(headerColumnNames, connectionCsvColumnNames);
			var columns = new List<FieldSignature>();
			for (int index = 0; index < connectionString.Columns.Count; index++)
			{
				// The name comes from the resolved list at the same position; the type comes from
				// the configured column.
				var columnName = correctedHeaderColumnNames[index];
				var type = DataTypeResolver.ToClrType(connectionString.Columns[index].Type);
				columns.Add(new FieldSignature(columnName, type));
			}
			return columns.ToArray();
		}

		private bool ParseDataRow()
		{
			PrepareReader();
			// Once the end is seen, the source is closed and every later call returns false
			// without reading.
			if (_endReached || _reader.End)
			{
				_endReached = true;
				_reader.CloseReader();
				return false;
			}
			_tempData.Clear();
			if (!_reader.ReadFields(_tempData))
				return false;

			// The row is sized by column count: extra fields are ignored and missing ones stay
			// null, so 3 columns and the line a, tab, b give a, b, null.
			_currentRow = new object[_columns.Length];

			for (var i = 0; i < Math.Min(_columns.Length, _tempData.Count); i++)
			{
				_currentRow[i] = ConvertValue(GetFieldType(i), _tempData[i]);
			}

			return true;
		}

		private object ConvertValue(Type type, string originalValue)
		{
			try
			{
				// Checked before the column type, so these texts map the same way for string
				// columns: two quote characters or a single space become an empty string, and an
				// empty field or the word DBNull becomes DBNull.
				switch (originalValue)
				{
					case "\"\"":
						return string.Empty;
					case " ":
						return string.Empty;
					case "":
					case "DBNull":
						return DBNull.Value;
				}

				if (type == typeof(string))
					return originalValue;

				// Uses the connection string locale or the invariant culture; any conversion
				// failure, such as abc in an int column, yields DBNull.
				return Convert.ChangeType(originalValue, type, _cultureInfo);
			}
			catch (Exception)
			{
				return DBNull.Value;
			}
		}

		public string FilePath => _csvConnectionString?.Path ?? string.Empty;

		/// <summary>
		/// Linear search that returns -1 for an unknown name, whereas GetOrdinal throws.
		/// </summary>
		public int FindIndexColumn(string name)
		{
			PrepareReader();
			for (var i = 0; i < FieldCount; i++)
			{
				if (_columns[i].FieldName == name)
					return i;
			}
			return -1;
		}

		#region DbDataReader members

		public override int GetValues(object[] values)
		{
			if (values == null)
				return 0;

			for (var i = 0; i < values.Length; i++)
			{
				if (i >= _columns.Count())
					break;

				values[i] = GetValue(i);
			}

			// Returns how many slots were filled, which is the smaller of the array length and the
			// column count.
			return Math.Min(values.Length, _columns.Count());
		}

		public override bool Read()
		{
			return ParseDataRow();
		}

		public override bool IsClosed => _closed;

		public override void Close()
		{
			// Keeps the parser object, so metadata such as FieldCount stays available after
			// closing.
			_reader?.CloseReader();
			_closed = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_reader?.Dispose();
			_reader = null;
			_closed = true;
		}

		public override int FieldCount
		{
			get
			{
				PrepareReader();
				if (_columns == null)
					_columns = new FieldSignature[] { };
				return _columns.Length;
			}
		}

		public override bool HasRows
		{
			get
			{
				PrepareReader();
				// Stays true after the last row has been read, because _currentRow is never
				// cleared.
				return _currentRow != null || !(_endReached || _reader.End);
			}
		}

		public override Type GetFieldType(int i)
		{
			PrepareReader();
			if (i > _columns.Length - 1)
				return null;

			return _columns[i].DataType;
		}

		public override string GetName(int i)
		{
			PrepareReader();
			if (i > _columns.Length - 1)
				return string.Empty;

			return _columns[i].FieldName;
		}

		public override int GetOrdinal(string name)
		{
			PrepareReader();
			if (_columnLookup.TryGetValue(name, out var idx))
				return idx;

			throw new IndexOutOfRangeException("name");
		}

		public override object GetValue(int i)
		{
			PrepareReader();
			// Null before the first successful Read or for an index past the last column.
			if (i > _columns.Length - 1 || _currentRow == null)
				return null;

			return _currentRow[i];
		}

		#endregion

		/// <summary>
		/// Does not call PrepareReader, so it is false until the reader has been used.
		/// </summary>
		internal bool End => _endReached || (_reader != null && _reader.End);
	}
}
