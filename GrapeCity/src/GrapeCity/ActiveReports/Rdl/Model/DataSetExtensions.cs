using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rdl.Model
{
	/// <summary>
	/// A nested data set: one whose query's data source name is "$dataset:&lt;parent data set&gt;/&lt;parent field&gt;"
	/// (the form NestedDataSetExtensions.IsChildOf reads), so its rows come from a field of its parent's rows.
	/// Declared nowhere in the tree; written from its callers (RecordSetFactory, NestedDataSetExtensions, ReportBuilder).
	/// </summary>
	public static class DataSetExtensions
	{
		private const string Prefix = "$dataset:";

		public static bool IsNested(this IDataSet dataSet)
		{
			return dataSet?.Query?.DataSourceName?.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) == true;
		}

		public static string GetParentDataSetName(this IDataSet dataSet)
		{
			if (!dataSet.IsNested())
				return null;
			var name = dataSet.Query.DataSourceName;
			var slash = name.IndexOf('/');
			return slash < 0 ? name.Substring(Prefix.Length) : name.Substring(Prefix.Length, slash - Prefix.Length);
		}

		public static string GetParentFieldName(this IDataSet dataSet)
		{
			if (!dataSet.IsNested())
				return null;
			var name = dataSet.Query.DataSourceName;
			var slash = name.IndexOf('/');
			return slash < 0 ? null : name.Substring(slash + 1);
		}

		/// <summary>Makes the data set a nested one: its rows come from the field of the parent data set's rows.</summary>
		public static void SetParentDataSet(this IDataSet dataSet, string parentDataSetName, string parentFieldName)
		{
			if (dataSet.Query == null)
				dataSet.Query = new Query();
			dataSet.Query.DataSourceName = Prefix + parentDataSetName + (parentFieldName == null ? null : "/" + parentFieldName);
		}

		/// <summary>The top data set of a nested data set's parent chain (the data set itself when it is not nested).</summary>
		public static IDataSet GetRootDataSet(this IDataSet dataSet, Func<string, IDataSet> findDataSet)
		{
			for (var i = 0; dataSet != null && dataSet.IsNested() && i < 64; i++)
				dataSet = findDataSet(dataSet.GetParentDataSetName()) ?? dataSet;
			return dataSet;
		}
	}
}
