/*
 * Builds a data schema from the connection's default schema rows. Rows that share the text of
 * their second field become one table, and the first field of each row names a column. No foreign
 * keys are reported.
 */
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data;
using SchemaModel = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Represents a provider for retrieving an Excel schema.
	/// </summary>
	public class ExcelSchemaProvider : IDbSchemaProvider
	{
		/// <inheritdoc/>
		public SchemaModel.DataSchema GetSchema(DbConnection connection)
		{
			// Every column is typed as string whatever the data holds, and LINQ grouping keeps
			// tables in the order their names first appear.
			return new SchemaModel.DataSchema(
				from r in connection.GetSchema().Rows.Cast<System.Data.DataRow>().GroupBy(row => row[1].ToString())
				select new SchemaModel.Table(
					new SchemaModel.DbName(r.Key, null),
					SchemaModel.TableType.Table,
					from c in r.ToList()
					select new SchemaModel.Column(c[0].ToString(), typeof(string), false)), Enumerable.Empty<SchemaModel.ForeignKey>());
		}
	}
}
