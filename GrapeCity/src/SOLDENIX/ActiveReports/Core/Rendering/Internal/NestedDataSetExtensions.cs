/*
 * Resolves the parent of a nested data set. GetParentDataSet looks up the parent's name in a
 * name-keyed dictionary. IsChildOf parses the query's DataSourceName, which is expected to look
 * like "$dataset:<source>/<set>", and compares both parts with the given names.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections.Generic;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rdl.Model;

	internal static class NestedDataSetExtensions
	{
		public static GrapeCity.ActiveReports.PageReportModel.IDataSet GetParentDataSet(
		   this GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet,
		   System.Collections.Generic.IDictionary<string, GrapeCity.ActiveReports.PageReportModel.IDataSet> dataSets)
		{
			if (dataSets == null || !dataSet.IsNested())
				return null;
			var parentDataSetName = dataSet.GetParentDataSetName();

			GrapeCity.ActiveReports.PageReportModel.IDataSet parentDataSet;
			// TryGetValue leaves parentDataSet null when the name is absent, so a missing parent
			// returns null instead of throwing.
			dataSets.TryGetValue(parentDataSetName, out parentDataSet);
			return parentDataSet;
		}

		public static bool IsChildOf(this GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, string parentDataSourceName, string parentDataSetName)
		{
			if (!dataSet.IsNested())
				return false;
			var dataSourceName = dataSet.Query.DataSourceName;
			if (dataSourceName.EndsWith("/"))
				throw new ArgumentException("Wrong data source name");
			const string prefix = "$dataset:";
			var dataSetNameStart = prefix.Length;
			var dataSetNameEnd = dataSourceName?.IndexOf("/") ?? -1;
			// A name with no slash, or one that ends with a slash, cannot be split into two parts
			// and is rejected.
			if (dataSetNameEnd < 0 || dataSetNameEnd == dataSourceName.Length - 1)
				throw new ArgumentException("Wrong data source name");
			// For "$dataset:Src/Orders", the prefix is 9 characters and the first slash is at
			// index 12. The source is Substring(9, 3) = "Src" and the set is "Orders". Because
			// IndexOf finds the first slash, the source part never contains '/'.
			if (dataSourceName.Substring(dataSetNameStart, dataSetNameEnd - dataSetNameStart) != parentDataSourceName)
				return false;
			return dataSourceName.Substring(dataSetNameEnd + 1) == parentDataSetName;
		}
	}
}
