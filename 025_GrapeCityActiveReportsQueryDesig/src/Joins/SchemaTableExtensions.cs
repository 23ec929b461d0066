using System;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

/// <summary>
/// Lookups of schema tables by name; Find methods return null, Get methods throw when the table is
/// absent.
/// </summary>
internal static class SchemaTableExtensions
{
	/// <summary>
	/// Finds table by specified <paramref name="name"/> in the current schema, ignoring case when no schema name is given.
	/// </summary>
	/// <param name="schema">Schema instance.</param>
	/// <param name="name"><see cref="Table.Name"/> </param>
	/// <returns>Found table. Null if the table is not found.</returns>
	public static Table FindTable(this DataSchema schema, DbName name)
	{
		if (schema == null)
			throw new ArgumentNullException("schema");
		// With a schema name the full name must match through DbName equality, whose case rules
		// come from DbName; with none, only the table name matches, ignoring case, and the first
		// match wins.
		return schema.Tables.FirstOrDefault(t =>
			!string.IsNullOrEmpty(name.Schema)
			? object.Equals(t.Name, name)
			: string.Equals(t.Name.Name, name.Name, StringComparison.InvariantCultureIgnoreCase));
	}

	/// <summary>
	/// Gets table by specified <paramref name="name"/> in the current schema.
	/// </summary>
	public static Table GetTable(this DataSchema schema, DbName name)
	{
		if (schema == null)
			throw new ArgumentNullException("schema");
		var tableInfo = schema.FindTable(name);
		// Absence here is treated as a broken state, not as an expected outcome.
		if (tableInfo == null)
			throw new InvalidOperationException(string.Format("Unable to find table '{0}'", name));
		return tableInfo;
	}

	public static Table GetTable(this DataSchema schema, string schemaName, string tableName)
	{
		return GetTable(schema, new DbName(tableName, schemaName));
	}

	public static Table GetTable(this DataSchema schema, TableReference source)
	{
		return GetTable(schema, new DbName(source.TableName, source.SchemaName));
	}

	public static string[] GetColumns(this DataSchema schema, TableReference source)
	{
		// Throws when the referenced table is not in the schema, because it goes through GetTable.
		return schema.GetTable(source).Columns.Select(x => x.Name).ToArray();
	}

	public static string[] GetColumns(this DataSchema schema, Table table)
	{
		return table.Columns.Select(x => x.Name).ToArray();
	}

	/// <summary>
	/// Finds table by specified <paramref name="qname"/> in the current schema.
	/// </summary>
	/// <param name="schema">Schema instance.</param>
	/// <param name="qname">Un-quoted identifier split by '.'.</param>
	/// <returns>Found table. Null if the table is not found.</returns>
	/// <exception cref="ArgumentException"><paramref name="qname"/> is empty.</exception>
	internal static Table FindTableByQualifiedName(this DataSchema schema, string[] qname)
	{
		if (schema == null)
			throw new ArgumentNullException("schema");
		if (qname == null)
			throw new ArgumentNullException("qname");
		if (qname.Length == 0)
			throw new ArgumentException("qname is empty");
		// Uses only the last two parts as schema and table, so "db.dbo.Orders" looks up table
		// "Orders" in schema "dbo".
		if (qname.Length > 1)
			return schema.FindTable(new DbName(qname[qname.Length - 1], qname[qname.Length - 2]));
		// A single part passes an empty schema name, which selects the case-insensitive match on
		// table name alone.
		return schema.FindTable(new DbName(qname[qname.Length - 1], ""));
	}
}
