using System.Data.Common;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Extensibility.Data
{
	/// <summary>
	/// Reads the tables, columns and foreign keys of a database through an open connection; a data
	/// provider names its schema provider in the configuration.
	/// </summary>
	public interface IDbSchemaProvider
	{
		DataSchema GetSchema(DbConnection connection);
	}
}
