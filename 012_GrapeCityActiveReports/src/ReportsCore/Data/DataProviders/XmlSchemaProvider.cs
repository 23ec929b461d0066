/*
 * Builds a data schema from the connection's generic schema collections "Tables", "Columns" and
 * "Foreign Keys". FillSchemaPrototype reads the tables and raw key name triples. GetSchema then
 * resolves those triples into ForeignKey objects. Every table is typed as a plain table, and no
 * column is marked primary.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    internal class XmlSchemaProvider : IDbSchemaProvider
    {
		/// <summary>
		/// Holds a key's table and column names until the tables it refers to exist.
		/// </summary>
		private class ForeignKeyProt
		{
			public ForeignKeyProt(string source, string target, string column)
			{
				Source = source;
				Target = target;
				ColumnName = column;
			}

			public string Source { get; }

			public string Target { get; }

			public string ColumnName { get; }
		}

		public DataSchema GetSchema(DbConnection connection)
		{
			var (tables, foreignKeysProt) = FillSchemaPrototype(connection);

			// ToDictionary throws on a repeated table name. Both this dictionary and the lookups
			// use a null schema part, so names built the same way match.
			var dictTables = tables.ToDictionary(x => x.Name, x => x);

			// Keeps only the first key for each source table and column pair. A key naming a table
			// missing from the dictionary throws KeyNotFoundException. Source columns are matched
			// by name and may be empty, and no target columns are given.
			var foreignKeys = foreignKeysProt.GroupBy(fk => (fk.Source, fk.ColumnName)).Select(g => g.First())
				.Select(k => (keyProt: k, tables: (source: dictTables[new DbName(k.Source, null)], target: dictTables[new DbName(k.Target, null)])))
				.Select(a => new ForeignKey(a.tables.source, a.tables.target,
					a.tables.source.Columns.Where(x => x.Name == a.keyProt.ColumnName),
					Array.Empty<Column>()));

			return new DataSchema(dictTables.Values, foreignKeys);
		}

		private Tuple<List<Table>, List<ForeignKeyProt>> FillSchemaPrototype(DbConnection connection)
		{
			// Read all tables and columns
			var tables = new List<Table>();
			foreach (var row in connection.GetSchema("Tables").Rows)
			{
				var sqlTable = row as System.Data.DataRow;
				var tableName = sqlTable["table_name"].ToString();
				// The table name is passed as the first restriction so that only its columns are
				// returned. The data_type value must be a Type, or the cast throws.
				var columns = connection.GetSchema("Columns", new[] { tableName }).Rows.OfType<System.Data.DataRow>()
					.Select(column =>
						new Column(
							column["column_name"].ToString(),
							(Type) column["data_type"] == typeof(System.Data.IDataReader)
								? typeof(Table)
								: (Type) column["data_type"],
							false)).ToList();
				tables.Add(new Table(new DbName(tableName, null), TableType.Table, columns));
			}

			// Read all foreign keys 
			var fks = connection.GetSchema("Foreign Keys").Rows.OfType<System.Data.DataRow>()
				.Select(keyRow =>
					new ForeignKeyProt(
						keyRow["table_from"].ToString(),
						keyRow["table_to"].ToString(),
						keyRow["column_name"].ToString())).ToList();
            
			return new Tuple<List<Table>, List<ForeignKeyProt>>(tables, fks);
		}
	}
}
