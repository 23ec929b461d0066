/*
 * Creates a FieldLoadTask that opens a JSON source with the adapter's connection string and JSON
 * path. It returns a flat list with one node per column, with no root node and no check for an
 * empty result.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class JsonFieldsFactory
	{
		public static FieldLoadTask Create(
			DataSourceAdapter dataSource,
			ResourceLocator resourceLocator,
			System.Windows.Forms.Control owner)
		{
			return new FieldLoadTask(owner, GetFieldsFn(dataSource, resourceLocator));
		}

		private static Func<System.Collections.Generic.List<FieldNode>> GetFieldsFn(
			DataSourceAdapter dataSource,
			ResourceLocator resourceLocator)
		{
			// Both values are copied when the task is built, not when it runs.
			string connectionString = dataSource.JsonConnectionString;
            string jsonPath = dataSource.JsonPath;
			return () =>
			{
				using (JsonDataSource adapter = new JsonDataSource() { ConnectionString = connectionString, JsonPath = jsonPath })
				{
					adapter.MoveFirst(resourceLocator);
					return adapter.GetColumns().Select(column => new FieldNode() { Name = column, DataField = column }).ToList();
				}
			};
		}
	}
}
