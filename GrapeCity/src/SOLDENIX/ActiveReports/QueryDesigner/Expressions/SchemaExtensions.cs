/*
 * Extension methods that look up tables and their column names in a data schema. Find methods
 * return null when no table matches, while GetTable throws instead.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal static class SchemaExtensions
	{
		public static Table FindTable(this DataSchema schema, DbName name)
		{
			if (schema == null)
				throw new ArgumentNullException("schema");
			// With no schema name, the first table whose bare name matches case-insensitively
			// wins; otherwise the whole DbName must be equal.
			return schema.Tables.FirstOrDefault(x => string.IsNullOrEmpty(name.Schema) ? string.Equals(x.Name.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) : Equals(x.Name, name));
		}

		public static Table GetTable(this DataSchema schema, DbName name)
		{
			if (schema == null)
				throw new ArgumentNullException("schema");
			var result = FindTable(schema, name);
			// Turns a failed lookup into an exception that names the DbName, so callers never
			// receive null.
			if (result == null)
				throw new InvalidOperationException(string.Format("Table {0} is not found in the schema.", name));
			return result;
		}

		public static Table GetTable(this DataSchema schema, string schemaName, string name)
		{
			return schema.GetTable(new DbName(name, schemaName));
		}

		public static Table GetTable(this DataSchema schema, TableReference relation)
		{
			return schema.GetTable(new DbName(relation.TableName, relation.SchemaName));
		}

		public static string[] GetColumns(this DataSchema schema, TableReference relation)
		{
			return schema.GetTable(relation).Columns.Select(x => x.Name).ToArray();
		}

		public static string[] GetColumns(this DataSchema schema, Table table)
		{
			return table.Columns.Select(x => x.Name).ToArray();
		}

		internal static Table FindTableByQName(this DataSchema schema, string[] qname)
		{
			if (schema == null)
				throw new ArgumentNullException("schema");
			if (qname == null)
				throw new ArgumentNullException("qname");
			if (qname.Length == 0)
				throw new ArgumentException("qname.Length");
			// The last part of the name is the table and the part before it is the schema; for
			// example, {"db","dbo","Orders"} looks up dbo.Orders, and {"Orders"} matches Orders in
			// any schema.
			return qname.Length <= 1
				? schema.FindTable(new DbName(qname[qname.Length - 1], ""))
			: schema.FindTable(new DbName(qname[qname.Length - 1], qname[qname.Length - 2]));
		}
	}
}
