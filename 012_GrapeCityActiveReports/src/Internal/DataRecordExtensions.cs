/*
 * Extension helpers that let LINQ enumerate a data reader and read a record's field by column
 * name, converting the value with invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class DataRecordExtensions
	{
		public static IEnumerable<IDataRecord> ReadAll(this IDataReader reader)
		{
			// Each item yielded is the reader itself, so its values must be copied out before the
			// next item is requested.
			while (reader.Read())
				yield return reader;
		}

		public static string GetString(this IDataRecord record, string name)
		{
			// A DBNull field comes back as an empty string.
			return Convert.ToString(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
		}

		public static int GetInt32(this IDataRecord record, string name)
		{
			return Convert.ToInt32(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
		}

		public static bool GetBoolean(this IDataRecord record, string name)
		{
			return Convert.ToBoolean(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
		}

		public static bool IsDBNull(this IDataRecord record, string name)
		{
			return record.GetValue(record.GetOrdinal(name)) == DBNull.Value;
		}
	}
}
