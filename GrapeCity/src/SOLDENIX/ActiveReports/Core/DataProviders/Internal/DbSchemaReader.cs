/*
 * Runs one query over a connection and infers a hierarchy of tables from the shape of the rows it
 * returns. ReadSchema names the root table after the first column's name up to its first '/'.
 * ReadColumns then walks every record. For each field whose type is a data reader, it registers a
 * child table and a parent-child relation and recurses into the nested reader. Columns and tables
 * are added only once each, matched by exact name through the two small filter classes, so the
 * result is the union of the fields seen across all rows. The collected lists are finally frozen
 * into a SchemaResult.
 */
using System.Collections.Generic;
using System.Data;
using System;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    /// <summary>
    /// Provides methods for schema discovery.
    /// </summary>
    internal static class DbSchemaReader
    {
        /// <summary>
        /// The class representing table structure
        /// </summary>
        public class DataSetInfo
        {
            private string tableName;

            /// <summary>
            /// Set once by the constructor, but ReadColumns keeps appending to this same list while
            /// the schema is read, so it fills in after construction.
            /// </summary>
            private List<ColumnInfo> columns;

            ///<summary>  
            /// Constructor  
            ///</summary>  
            public DataSetInfo(string tableName, List<ColumnInfo> columns)
            {
                TableName = tableName;
                Columns = columns;
            }

            ///<summary>  
            /// Table name  
            ///</summary>  
            public string TableName
            {
                get { return tableName; }
                private set { tableName = value; }
            }

            ///<summary>  
            /// Table fields  
            ///</summary>  
            public List<ColumnInfo> Columns
            {
                get { return columns; }
                private set { columns = value; }
            }
        }

        /// <summary>
        /// The class representing the database structure.
        /// </summary>
        public class SchemaResult
        {
            private System.Collections.Generic.IReadOnlyCollection<DataSetInfo> dataSets;

            private System.Collections.Generic.IReadOnlyCollection<RelationInfo> relations;

            ///<summary>  
            /// Internal constructor.  
            ///</summary>  
            internal SchemaResult(IEnumerable<DataSetInfo> dataSets, IEnumerable<RelationInfo> relations)
            {
                // ToList copies each sequence, so later changes to the lists passed in are not
                // reflected here, and AsReadOnly keeps callers from changing the copies.
                DataSets = dataSets.ToList().AsReadOnly();
                Relations = relations.ToList().AsReadOnly();
            }

            ///<summary>  
            /// Tables exposed by the connection.  
            ///</summary>  
            public System.Collections.Generic.IReadOnlyCollection<DataSetInfo> DataSets
            {
                get { return dataSets; }
                private set { dataSets = value; }
            }

            ///<summary>  
            /// Parent-Child relationships between tables.  
            ///</summary>  
            public System.Collections.Generic.IReadOnlyCollection<RelationInfo> Relations
            {
                get { return relations; }
                private set { relations = value; }
            }
        }

        /// <summary>
        /// The class represents relationships between tables
        /// </summary>
        public class RelationInfo
        {
            private DataSetInfo parentSet;

            private DataSetInfo childSet;

            /// <summary>
            /// For relations built by ReadColumns, this is the name of the parent-record field that
            /// holds the nested reader, after any root-level prefix up to '/' is removed.
            /// </summary>
            private string columnName;

            ///<summary>  
            /// Internal constructor.  
            ///</summary>  
            internal RelationInfo(DataSetInfo parentSet, DataSetInfo childSet, string columnName)
            {
                ParentSet = parentSet;
                ChildSet = childSet;
                ColumnName = columnName;
            }

            ///<summary>  
            /// Parent table.  
            ///</summary>  
            public DataSetInfo ParentSet
            {
                get { return parentSet; }
                private set { parentSet = value; }
            }

            ///<summary>  
            /// Child table.  
            ///</summary>  
            public DataSetInfo ChildSet
            {
                get { return childSet; }
                private set { childSet = value; }
            }

            ///<summary>  
            /// Relationship field name within the child table.  
            ///</summary>  
            public string ColumnName
            {
                get { return columnName; }
                private set { columnName = value; }
            }
        }

        /// <summary>
        /// The class represents field of the table.
        /// </summary>
        public class ColumnInfo
        {
            private string name;

            /// <summary>
            /// Holds whatever GetFieldType reported for the field; for a nested table it is a type
            /// assignable to IDataReader.
            /// </summary>
            private Type dataType;

            ///<summary>  
            /// Internal constructor.  
            ///</summary>  
            internal ColumnInfo(string name, Type dataType)
            {
                DataType = dataType;
                Name = name;
            }

            ///<summary>  
            /// The field name.  
            ///</summary>  
            public string Name
            {
                get { return name; }
                private set { name = value; }
            }

            ///<summary>  
            /// The type of the field
            ///</summary>  
            public Type DataType
            {
                get { return dataType; }
                private set { dataType = value; }
            }
        }

        ///<summary>  
        /// Gets database schema.  
        ///</summary>  
        public static SchemaResult ReadSchema(DbConnection connection)
        {
            // Command and reader are both disposed when the method returns, after the whole
            // result, nested readers included, has been walked.
            using (var command = connection.CreateCommand())
            {
                // The query text is a resource string, and the schema is inferred from the rows it
                // returns rather than from catalog metadata.
                command.CommandText =
                    ResourceLookup.LookupString(
                        19335);
                using (var reader = command.ExecuteReader())
                {
                    // Requires the result to have at least one column. The root name is the first
                    // column's name up to its first '/': "Orders/Id" gives "Orders", and a name
                    // without '/' is used whole.
                    var rootSet = new DataSetInfo(reader.GetName(0)
                        .Split(new[] { '/' })[0], new List<ColumnInfo>());
                    var dataSets = new List<DataSetInfo>(1) { rootSet };
                    var relations = new List<RelationInfo>();
                    // Fills rootSet.Columns, dataSets and relations in place; the root stays first
                    // in dataSets.
                    DbSchemaReader.ReadColumns(reader, rootSet, dataSets, relations);
                    return new SchemaResult(dataSets, relations);
                }
            }
        }

        /// <summary>
        /// Adds each field of every record in reader to dataSet.Columns and recurses into fields
        /// that hold nested readers. parentPath is null at the root and carries the child table's
        /// full name below it, which is what gives deeper tables unique names.
        /// </summary>
        private static void ReadColumns(IDataReader reader, DataSetInfo dataSet, List<DataSetInfo> dataSets, List<RelationInfo> relations,
            string parentPath = null)
        {
            foreach (var record in reader.ReadRecords())
            {
                var fieldCount = record.FieldCount;
                for (var index = 0; index < fieldCount; index++)
                {
                    // A fresh filter per field carries the name used for the duplicate check
                    // further down.
                    ColumnNameFilter columnFilter = new ColumnNameFilter();
                    string fieldName = record.GetName(index);
                    Type fieldType = record.GetFieldType(index);
                    // Only at root level, and only when '/' sits past the first character, is the
                    // prefix up to it dropped: "Orders/Id" becomes "Id", while "/Id" and all
                    // nested names stay as given.
                    columnFilter.ColumnName =
                        String.IsNullOrEmpty(parentPath) && fieldName.IndexOf('/') > 0
                            ? fieldName.Substring(fieldName.IndexOf('/') + 1)
                            : fieldName;
                    RelationInfo relation = null;
                    // A field whose type is a data reader is treated as a nested table rather than
                    // a plain value.
                    if (typeof(IDataReader)
                        .IsAssignableFrom(fieldType))
                    {
                        ChildNameFilter childFilter =
                            new ChildNameFilter();
                        // Root-level children are named by the field alone. Deeper ones join the
                        // parent path and field name with a resource separator, so equal field
                        // names under different parents give different tables.
                        childFilter.ChildName =
                            String.IsNullOrEmpty(parentPath) ? fieldName : parentPath + ResourceLookup.LookupString(19387) + fieldName;
                        DataSetInfo childSet =
                            dataSets.FirstOrDefault(
                                childFilter.MatchesName);
                        // The child table and its relation are created only the first time this
                        // name is met; later rows reuse the table so their columns merge into it.
                        if (childSet == null)
                        {
                            childSet = new DataSetInfo(childFilter.ChildName, new List<ColumnInfo>());
                            dataSets.Add(childSet);
                            relation = new RelationInfo(dataSet, childSet, columnFilter.ColumnName);
                            relations.Add(relation);
                        }

                        // Recursion runs for every row, not just the first, so fields that appear
                        // only in some nested readers still end up in the child table.
                        DbSchemaReader.ReadColumns(record.GetData(index), childSet, dataSets, relations, childFilter.ChildName);
                    }

                    // The nested-reader field is also recorded as a column of the parent, typed as
                    // the reader. Names are compared exactly, so the first row's type wins for a
                    // repeated name.
                    if (!dataSet.Columns.Any(columnFilter.MatchesColumn))
                    {
                        ColumnInfo column =
                            new ColumnInfo(columnFilter.ColumnName, fieldType);
                        dataSet.Columns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields the reader itself once per successful Read, so each item is only valid
        /// until the enumeration moves on, and nothing is read until the sequence is enumerated.
        /// </summary>
        public static IEnumerable<IDataRecord> ReadRecords(this IDataReader reader)
        {
            while (reader.Read())
            {
                yield return reader;
            }
        }

        /// <summary>
        /// Holds one column name so MatchesColumn can be passed as a predicate to Any.
        /// </summary>
        private sealed class ColumnNameFilter
        {
            public string ColumnName;

            public ColumnNameFilter()
            {
            }

            internal bool MatchesColumn(ColumnInfo column)
            {
                // Ordinal, case-sensitive comparison, so names differing only in case count as
                // different columns.
                return column.Name.Equals(ColumnName);
            }
        }

        /// <summary>
        /// Holds a child table name so MatchesName can be passed as a predicate to FirstOrDefault.
        /// </summary>
        private sealed class ChildNameFilter
        {
            public string ChildName;

            public ChildNameFilter()
            {
            }

            internal bool MatchesName(DataSetInfo dataSet)
            {
                return dataSet.TableName.Equals(ChildName);
            }
        }
    }
}
