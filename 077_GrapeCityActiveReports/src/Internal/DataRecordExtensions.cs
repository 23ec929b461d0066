/*
 * Extension helpers that turn an IDataReader into a sequence of records and read columns by name.
 * ReadAll yields the same reader object after each Read, so consume each record before requesting
 * the next. The getters look up the ordinal, then convert with invariant culture.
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
			while (reader.Read())
				yield return reader;
		}

		public static string GetString(this IDataRecord record, string name)
		{
			// A DBNull value converts to an empty string here.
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
