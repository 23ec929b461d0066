using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;

namespace GrapeCity.ActiveReports.Internal;

/// <summary>
/// Every lookup resolves the ordinal by name, and an unknown name throws from GetOrdinal.
/// </summary>
internal static class DataRecordExtensions
{
	/// <summary>
	/// Iterate over all records in a reader.
	/// </summary>
	/// <param name="reader">Reader.</param>
	/// <returns>Records.</returns>
	public static IEnumerable<IDataRecord> ReadAll(this IDataReader reader)
	{
		// The same reader instance is yielded for every row, so a record is valid only until the
		// next Read; callers must copy values before moving on.
		while (reader.Read())
		{
			yield return reader;
		}
	}

	/// <summary>
	/// Get string from record by name.
	/// </summary>
	/// <param name="record">Record.</param>
	/// <param name="name">Name.</param>
	/// <returns>String.</returns>
	public static string GetString(this IDataRecord record, string name)
		=> Convert.ToString(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);

	/// <summary>
	/// Get int32 from record by name.
	/// </summary>
	/// <param name="record">Record.</param>
	/// <param name="name">Name.</param>
	/// <returns>Int32.</returns>
	public static int GetInt32(this IDataRecord record, string name)
		=> Convert.ToInt32(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);

	/// <summary>
	/// Get bool from record by name.
	/// </summary>
	/// <param name="record">Record.</param>
	/// <param name="name">Name.</param>
	/// <returns>Boolean value of the record.</returns>
	public static bool GetBoolean(this IDataRecord record, string name)
		=> Convert.ToBoolean(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);

	/// <summary>
	/// Check if value in record is database null.
	/// </summary>
	/// <param name="record">Record.</param>
	/// <param name="name">Name.</param>
	/// <returns>Is record equal to database NULL.</returns>
	public static bool IsDBNull(this IDataRecord record, string name)
		=> record.GetValue(record.GetOrdinal(name)) == DBNull.Value;
}
