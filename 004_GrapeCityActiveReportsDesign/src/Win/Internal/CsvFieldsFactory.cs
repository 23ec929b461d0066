/*
 * Creates a FieldLoadTask that opens the CSV source described by the adapter and turns its columns
 * into a tree: one Document-type root node whose children are one node per column name.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class CsvFieldsFactory
	{
		public static FieldLoadTask Create(
			DataSourceAdapter dataSource,
			ResourceLocator resourceLocator,
			System.Windows.Forms.Control owner)
		{
			return new FieldLoadTask(owner, GetFieldsFn(dataSource, resourceLocator));
		}

		private static Func< System.Collections.Generic.List<FieldNode>> GetFieldsFn(
			DataSourceAdapter dataSource,
			ResourceLocator resourceLocator)
		{
			// The connection string is copied when the task is built, so later edits to the
			// adapter do not affect a task already created.
			string connectionString = dataSource.CsvConnectionString;
			return () =>
			{
                using (CsvDataSource adapter = new CsvDataSource() {ConnectionString = connectionString})
				{
					// Columns are read only after MoveFirst, which is given the resource locator
					// to use.
					adapter.MoveFirst(resourceLocator);
					var fields = adapter.GetColumns();
					// A source with no columns is reported as an error instead of producing an
					// empty tree.
					if (fields == null || fields.Count == 0)
						throw new Exception(string.Format(CommonResources.InvalidExpressionInConnectionString));

					var Root = new FieldNode()
					{
						Name = CommonResources.ReportExplorerXmlDocument,
						Type = FieldInfoType.Document
                    };
					Root.Children.AddRange(fields.Select(x => new FieldNode() { Name = x, DataField = x }));

					return new System.Collections.Generic.List<FieldNode>() { Root };
				}
			};
		}
	}
}
