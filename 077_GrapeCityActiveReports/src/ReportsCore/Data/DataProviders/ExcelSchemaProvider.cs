/*
 * Builds a data schema from the connection's default GetSchema table. It groups rows by their
 * second column into tables, takes column names from the first column, types every column as
 * string, and adds no foreign keys.
 */
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	public class ExcelSchemaProvider : IDbSchemaProvider
	{
		public DataSchema GetSchema(DbConnection connection)
		{
			return new DataSchema(
				connection
					.GetSchema()
					.Rows
					.Cast<System.Data.DataRow>()
					.GroupBy(a => a[1].ToString())
					.Select(a => new Table(
						new DbName(a.Key),
						TableType.Table,
						a.ToList().Select(b => new Column(b[0].ToString(), typeof(string), false)))),
				Enumerable.Empty<ForeignKey>());
		}
	}
}
