/*
 * Derived readers are read through GetValue, GetName, GetFieldType and GetOrdinal, and the
 * indexers and GetDataTypeName here are built on those.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Xml.XPath;

namespace GrapeCity.BI.Data.DataProviders.DataProviders
{
	public abstract class TextDbDataReader : DbDataReader
	{
		/// <summary>
		/// protected internal limits construction to subclasses and to this assembly.
		/// </summary>
		protected internal TextDbDataReader()
		{
		}

		public override bool GetBoolean(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override byte GetByte(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			throw new NotImplementedException();
		}

		public override char GetChar(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			throw new NotImplementedException();
		}

		public override Guid GetGuid(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override short GetInt16(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override int GetInt32(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override long GetInt64(int ordinal)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// These getter-only auto-properties are never assigned here, so they always read 0, false
		/// and 0.
		/// </summary>
		public override int Depth { get; }
		public override bool IsClosed { get; }
		public override int RecordsAffected { get; }

		public override string GetDataTypeName(int ordinal)
		{
			// Returns the CLR type's short name, for example "String" for typeof(string), and null
			// when GetFieldType returns null.
			return GetFieldType(ordinal)?.Name;
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			throw new NotImplementedException();
		}

		public override int GetValues(object[] values)
		{
			throw new NotImplementedException();
		}

		public override bool IsDBNull(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override DateTime GetDateTime(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override string GetString(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override decimal GetDecimal(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override double GetDouble(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override float GetFloat(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override DataTable GetSchemaTable()
		{
			throw new NotImplementedException();
		}

		public override object this[int ordinal] => GetValue(ordinal);

		/// <summary>
		/// Each name lookup calls GetOrdinal and then GetValue, so with XPathDataReader this call
		/// can register a new field.
		/// </summary>
		public override object this[string name] => GetValue(GetOrdinal(name));

		public override bool NextResult()
		{
            // Only one result set is exposed, so NextResult never advances.
            return false;
        }

        public override void Close()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// XPathDataReader overrides this with a value computed at construction.
		/// </summary>
		public override bool HasRows => true;

	}
}
