/*
 * Exposes rows from an IExcelRowReader as a forward-only DbDataReader with one result set. The
 * constructor pulls the first row at once, so HasRows is known before any Read, and the first Read
 * returns that stored row. Later Reads call MoveNext and then Current, which can skip past empty
 * or hidden rows on the enumerator's side. Values come back only as objects through GetValue,
 * GetValues and the indexers; the typed getters, IsDBNull and enumeration throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Excel.Internal;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	/// <summary>
	/// 	Provides a way of reading rows from an Excel data source.
	/// </summary>
	public sealed class ExcelDataReader : DbDataReader
	{
		/// <summary>
		/// Name-to-ordinal map, built lazily from the schema on the first name lookup.
		/// </summary>
		private Dictionary<string, int> _columnLookup;
		private IExcelRowReader _rowIterator;
		private object[] _currentRow;
		/// <summary>
		/// True while the row fetched in the constructor has not yet been handed out by Read.
		/// </summary>
		private bool _hasPeeked;
		private object[] _peekedRow;

		private Dictionary<string, int> ColumnLookup
		{
			get
			{
				if (_columnLookup == null)
				{
					// The schema is fixed once the enumerator is built, so the map is built once
					// and reused.
					_columnLookup = CreateLookupTable(_rowIterator.Schema);
				}
				return _columnLookup;
			}
		}
		/// <inheritdoc />
		public override object this[int ordinal]
		{
			get { return GetValue(ordinal); }
		}

		/// <inheritdoc />
		public override object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		/// <inheritdoc />
		public override int Depth
		{
			// A flat sheet has no nesting, so depth is always 0.
			get { return 0; }
		}

		/// <inheritdoc />
		public override int FieldCount { get; }

		/// <inheritdoc />
		public override bool HasRows { get; }

		/// <inheritdoc />
		public override bool IsClosed { get; }

		/// <inheritdoc />
		public override int RecordsAffected { get; }

		internal ExcelDataReader(IExcelRowReader rowIterator)
		{
			_rowIterator = rowIterator;
			// FieldCount is fixed here from the schema, which the enumerator built from the header
			// and first data row.
			FieldCount = _rowIterator.Schema.Length;
			_hasPeeked = true;
			// Current does the row skipping and returns null when no row remains, so a range
			// holding only a header, or only skipped rows, gives HasRows false.
			_peekedRow = _rowIterator.MoveNext() ? _rowIterator.Current : null;
			HasRows = _peekedRow != null;
		}

		/// <inheritdoc />
		public override Type GetFieldType(int ordinal)
		{
			// An ordinal past the last column gives object instead of throwing.
			if (ordinal > FieldCount - 1)
			{
				return typeof(object);
			}
			return _rowIterator.Schema[ordinal].DataType;
		}

		/// <inheritdoc />
		public override string GetName(int ordinal)
		{
			if (ordinal > FieldCount - 1)
			{
				return string.Empty;
			}
			return _rowIterator.Schema[ordinal].Name;
		}

		/// <inheritdoc />
		public override int GetOrdinal(string name)
		{
			int ordinal;
			// Lookup is case-sensitive, since the map uses the default string comparer.
			if (!ColumnLookup.TryGetValue(name, out ordinal))
			{
				throw new IndexOutOfRangeException(nameof(name));
			}
			return ordinal;
		}

		/// <inheritdoc />
		public override object GetValue(int ordinal)
		{
			// Returns null before the first Read, after a failed Read, and for ordinals past the
			// last column.
			if (ordinal > FieldCount - 1 || _currentRow == null)
			{
				return null;
			}
			return _currentRow[ordinal];
		}

		/// <inheritdoc />
		public override bool NextResult()
		{
			return false;
		}

		/// <inheritdoc />
		public override bool Read()
		{
			// The first call returns the stored row; null means the source had no rows.
			if (_hasPeeked)
			{
				_hasPeeked = false;
				_currentRow = _peekedRow;
				return _currentRow != null;
			}
			// MoveNext only advances by one; Current below skips any empty or hidden rows that
			// follow.
			bool hasMoreData = _rowIterator.MoveNext();
			if (!hasMoreData)
			{
				return false;
			}

			_currentRow = _rowIterator.Current;
			if (_currentRow == null)
			{
				// Current can still return null after a successful MoveNext, when only skipped
				// rows remain.
				return false;
			}
			return hasMoreData;
		}

		/// <inheritdoc />
		public override bool GetBoolean(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override byte GetByte(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override char GetChar(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override string GetDataTypeName(int ordinal)
		{
			// Returns the full type name, which is System.Object for untyped or out-of-range
			// columns.
			return GetFieldType(ordinal)?.FullName;
		}

		/// <inheritdoc />
		public override DateTime GetDateTime(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override decimal GetDecimal(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override double GetDouble(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override IEnumerator GetEnumerator()
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override float GetFloat(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override Guid GetGuid(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override short GetInt16(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override int GetInt32(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override long GetInt64(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override string GetString(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override bool IsDBNull(int ordinal)
		{
			throw new NotSupportedException();
		}

		/// <inheritdoc />
		public override DataTable GetSchemaTable()
		{
            // Builds two columns, ColumnName and DataType, with one row per schema entry in
            // ordinal order.
            var table = new DataTable();
            table.Columns.Add(new DataColumn("ColumnName", typeof(string)));
            table.Columns.Add(new DataColumn("DataType", typeof(Type)));
            foreach (var c in _rowIterator.Schema)
            {
                table.Rows.Add(c.Name, c.DataType);
            }

            return table;
        }

		/// <inheritdoc />
		public override int GetValues(object[] values)
		{
			if (values == null)
			{
				throw new ArgumentNullException();
			}
			// Copies as many values as both sides allow. With FieldCount 3 and an array of 5,
			// slots 0 to 2 are filled and 3 is returned.
			var upperBound = FieldCount < values.Length ? FieldCount : values.Length;
			for (var i = 0; i < upperBound; i++)
			{
				values[i] = GetValue(i);
			}
			return upperBound;
		}

		private static Dictionary<string, int> CreateLookupTable(ColumnInfo[] schema)
		{
			var result = new Dictionary<string, int>();
			for (int i = 0; i < schema.Length; i++)
			{
				string name = schema[i].Name;
				// A repeated name is overwritten by the later column. Two "Name" columns at
				// ordinals 0 and 2 map "Name" to 2.
				result[name] = i;
			}
			return result;
		}
	}
}
