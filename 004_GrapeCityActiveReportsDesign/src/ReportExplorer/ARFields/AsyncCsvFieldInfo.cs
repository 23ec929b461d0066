/*
 * Builds a task that reads the column names of a CSV data source and returns them as one Document
 * field node with one child field per column. The connection string is captured when GetFieldsFn
 * is called, and the CSV source is opened and disposed only when the returned function runs.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;
using GrapeCity.ActiveReports.Design.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
	/// <summary>
	/// Provides functionality to get fields information for <see cref="CsvDataSource"/>.
	/// </summary>
	internal static class AsyncCsvFieldInfo
	{
		/// <summary>
		/// Gets fields asynchronously information for <see cref="CsvDataSource"/> which is encapsulated in <see cref="DataSource"/>.
		/// </summary>
		public static AsyncFieldsTask Create(DataSource dataSource, GrapeCity.ActiveReports.ResourceLocator resourceLocator, Control owner)
		{
			return new AsyncFieldsTask(owner, GetFieldsFn(dataSource, resourceLocator));
		}

		private static System.Func<List<FieldInfo>> GetFieldsFn(DataSource dataSource, GrapeCity.ActiveReports.ResourceLocator resourceLocator)
		{
			var connectionString = dataSource.CsvConnectionString;
			// When invoked, the function opens the CSV source through the resource locator and
			// reads its columns. It throws when there are none.
			return () =>
			{
				using var csvDataSource = new CsvDataSource
				{
					ConnectionString = connectionString
				};

				csvDataSource.MoveFirst(resourceLocator);
				var columns = csvDataSource.GetColumns();

				if (columns is null || columns.Count == 0)
				{
					throw new System.Exception(string.Format(CommonResources.InvalidExpressionInConnectionString));
				}

				var documents = new FieldInfo { Name = CommonResources.ReportExplorerXmlDocument, Type = FieldInfoType.Document };
				// Each column becomes a child field whose Name and DataField are both the column
				// name. The single node is the whole returned list.
				documents.Children.AddRange(
					columns.Select(x => new FieldInfo
					{
						Name = x,
						DataField = x
					}));

				return new List<FieldInfo>(1)
				{
					documents
				};
			};
		}
	}
}
