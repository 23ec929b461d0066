/*
 * Binds a parsed SelectQuery to a DataSchema by looking up each table the query references in the
 * schema by qualified name. Tables the schema can't find are dropped, so Tables can be shorter
 * than the query's table list, or empty.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal struct QuerySchema
	{
		public readonly DataSchema Schema;

		public readonly Table[] Tables;

		public QuerySchema(DataSchema schema, SelectQuery query)
		{
			// Both arguments are required; a null for either throws ArgumentNullException.
			if (schema == null)
				throw new ArgumentNullException(StringResolver.GetString(28898));
			if (query == null)
				throw new ArgumentNullException(StringResolver.GetString(28874));
			Schema = schema;
			Tables = query.Tables().Select(t => SchemaExtensions.FindTableByQName(schema, t.QualifiedName))
				.Where(t => t != null)
				.ToArray();
		}
	}
}
