/*
 * Builds a data schema from a connection's metadata collections. Each row of Tables becomes a
 * table, with its columns read from Columns, and foreign keys are read from Foreign Keys. Foreign
 * key rows are cut to the first row per source table and column. They are then linked to the
 * tables by name, each with an empty target column list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Extensibility.Data;
namespace GrapeCity.ActiveReports.Internal
{
	internal class DbSchemaProvider : IDbSchemaProvider
	{
		public DataSchema GetSchema(DbConnection a)
		{
			(var b, var c) = FillSchemaPrototype(a);
			// ToDictionary throws when two tables share a name. The foreign key query below is
			// deferred, so a table name missing from Tables throws only when the keys are
			// enumerated.
			var d = b.ToDictionary(t => t.Name);
			var e = c.GroupBy(h => new
			{
				Source = h.Source,
				ColumnName = h.ColumnName
			}).Select(i => i.First()).Select(k => new
			{
				k,
				t = new
				{
					source = d[new DbName(k.Source)],
					target = d[new DbName(k.Target)]
				}
			}).Select(p => new ForeignKey(p.t.source, p.t.target, p.t.source.Columns.Where(col => col.Name == p.k.ColumnName), Array.Empty<Column>()));
			return new DataSchema(d.Values, e);
		}
		private Tuple<List<Table>, List<ForeignKeyInfo>> FillSchemaPrototype(DbConnection a)
		{
			var b = new List<Table>();
			foreach (var d in a.GetSchema("Tables").Rows)
			{
				var e = ((DataRow) d)["table_name"].ToString();
				var f = a.GetSchema("Columns", new string[] {e}).Rows.OfType<DataRow>().Select(g =>
				{
					// A column typed IDataReader is recorded as a nested Table rather than as a
					// scalar type.
					return new Column(g["column_name"].ToString(), (Type) g["data_type"] == typeof(IDataReader) ? typeof(Table) : (Type) g["data_type"], false);
				}).ToList();
				b.Add(new Table(new DbName(e), TableType.Table, f));
			}

			var c = a.GetSchema("Foreign Keys").Rows.OfType<DataRow>().Select(h =>
			{
				return new ForeignKeyInfo(h["table_from"].ToString(), h["table_to"].ToString(), h["column_name"].ToString());
			}).ToList();
			return new Tuple<List<Table>, List<ForeignKeyInfo>>(b, c);
		}
		private class ForeignKeyInfo
		{
			public ForeignKeyInfo(string a, string b, string c)
			{
				Source = a;
				Target = b;
				ColumnName = c;
			}
			public string Source { get; }
			public string Target { get; }
			public string ColumnName { get; }
		}
	}
}
