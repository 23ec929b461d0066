/*
 * Builds a table, column and foreign-key schema by running the command text "/" on a connection
 * and walking the reader it returns. ReadSchema names the root table from the first field's name,
 * then BuildSchema reads every row. Each field becomes a column, and any field whose type is an
 * IDataReader becomes a nested table, recursed into and linked to its parent by a foreign key.
 * Tables and columns are matched by name, so rows with differing fields merge into one schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal static class SchemaReader
	{
		public static DataSchema ReadSchema(DbConnection connection)
		{
			using (DbCommand command = connection.CreateCommand())
			{
				string cmdText = "/";
				command.CommandText = cmdText;
				using (DbDataReader schemaData = command.ExecuteReader())
				{
					// GetName(0) needs at least one field; a first name such as "root/id" gives
					// the root table "root", and a name without '/' is used whole.
					Table rootTable = new Table(schemaData.GetName(0).Split('/')[0], new List<Column>());
					List<Table> tables = new List<Table>(1) { rootTable };
					List<ForeignKey> foreignKeys = new List<ForeignKey>();
					BuildSchema(schemaData, rootTable, tables, foreignKeys);
					return new DataSchema(tables, foreignKeys);
				}
			}
		}

		private static void BuildSchema(IDataReader reader, Table table, List<Table> tables, List<ForeignKey> foreignKeys, string tableName = null)
		{
			// ReadAll yields the reader itself after each Read, so a record is valid only until
			// the next iteration; every row is visited, so fields met in later rows are still
			// added.
			foreach (IDataRecord record in reader.ReadAll())
			{
				int fieldCount = record.FieldCount;
				for (int i = 0; i < fieldCount; ++i)
				{
					var field = new
					{
						Name = record.GetName(i),
						DataType = record.GetFieldType(i)
					};

					string columnName;
					// Inside nested tables names are kept as they are. At the top level only the
					// part after the first '/' is kept, so "root/id" becomes "id", while a name
					// with no '/' or starting with '/' (index 0) stays whole.
					if (!string.IsNullOrEmpty(tableName))
					{
						columnName = field.Name;
					}
					else
					{
						int delimiterIdx = field.Name.IndexOf('/');
						columnName = delimiterIdx > 0 ? field.Name.Substring(delimiterIdx + 1) : field.Name;
					}

					var col = new
					{
						DataType = field.DataType,
						columnName = columnName
					};

					Type dataType = field.DataType;
					ForeignKey foreignKey = null;
					if (typeof(IDataReader).IsAssignableFrom(field.DataType))
					{
						// Nested table names are full paths: top-level field "root/items" names
						// table "root/items", and its field "sub" then names table
						// "root/items/sub".
						string tableNameItem = string.IsNullOrEmpty(tableName) ? field.Name : (tableName + "/" + field.Name);
						Table nestedTable = tables.FirstOrDefault(c => (c.Name.Equals(tableNameItem)));
						// The foreign key is created only together with the table, so later rows
						// that repeat the same nested field reuse the table and add no second key;
						// the key's column is the parent's stripped column name.
						if (nestedTable == null)
						{
							nestedTable = new Table(tableNameItem, new List<Column>());
							tables.Add(nestedTable);
							foreignKey = new ForeignKey(table, nestedTable, col.columnName);
							foreignKeys.Add(foreignKey);
						}

						// The nested reader is read to its end for every parent row, merging its
						// columns into the shared nested table.
						BuildSchema(record.GetData(i), nestedTable, tables, foreignKeys, tableNameItem);
					}

					// Add Column if it's not exists.
					if (!table.Columns.Any(c => c.Name.Equals(col.columnName)))
					{
						// Fields holding nested readers reach here too, so the parent keeps a
						// column typed as the reader type next to its foreign key.
						Column column = new Column(col.columnName, dataType);
						table.Columns.Add(column);
					}
				}
			}
		}

		public static IEnumerable<IDataRecord> ReadAll(this IDataReader reader)
		{
			while (reader.Read())
			{
				yield return reader;
			}
		}

		public class Table
		{
			public Table(string name, List<Column> columns)
			{
				this.Name = name;
				this.Columns = columns;
			}

			public string Name { get; private set; }

			public List<Column> Columns { get; private set; }
		}

		public class DataSchema
		{
			internal DataSchema(IEnumerable<Table> tables, IEnumerable<ForeignKey> foreighKeys)
			{
				// Both sequences are copied, so later changes to the lists passed in do not show
				// in the schema.
				this.Tables = tables.ToList().AsReadOnly();
				this.ForeignKeys = foreighKeys.ToList().AsReadOnly();
			}

			public IReadOnlyCollection<Table> Tables { get; private set; }

			public IReadOnlyCollection<ForeignKey> ForeignKeys { get; private set; }
		}

		public class ForeignKey
		{
			internal ForeignKey(Table source, Table destination, string column)
			{
				this.Source = source;
				this.Destination = destination;
				this.ColumnName = column;
			}

			public Table Source { get; private set; }

			public Table Destination { get; private set; }

			public string ColumnName { get; private set; }
		}

		public class Column
		{
			internal Column(string name, Type dataType)
			{
				this.DataType = dataType;
				this.Name = name;
			}

			public string Name { get; private set; }

			public Type DataType { get; private set; }
		}
	}
}
