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

internal static class PageReportBuilder
{
	/// <summary>
	/// Builds data engine report definition from AR 18 report definition.
	/// </summary>
	/// <param name="report">Page Report.</param>
	/// <param name="store">Report store used in interactive sort to hold subreports data. If null is passed, internal store will be created and used.</param>
	/// <returns>Data engine report definition.</returns>
	public static Report BuildReport(PageReport report, ReportStore? store = null)
	{
		// Null report, document or data yield null subreport info rather than an exception.
		var subreportsInfo = report?.Document?.Data?.Subreports;
		// A supplied store is kept as passed; otherwise one is built from the report, and a null
		// report fails at this point.
		store ??= new ReportStore(report!.Report, report.ResourceLocator);
		var subreportsData = new SubreportService(report!.Report, store, subreportsInfo);
		// The same store is shared by the subreport service and the build context, so subreport
		// data lives in one place.
		return ReportBuilder.Build(new ReportBuilder.Context(report.Report, report.ResourceLocator, store, subreportsData), report.Report, true);
	}
}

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
