#nullable enable

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace GrapeCity.BI.Data.DataProviders.TextProvidersBase
{
    /// <summary>
    /// Base implementation of a <see cref="DbConnection"/> for text-based data providers like CSV where the only object you care about is the command when reading data
    /// To implement your own data provider inherit this class and override the <see cref="DbConnection.CreateDbCommand"/> method
    /// </summary>
    public abstract class TextDbConnection : DbConnection, IDataSourceLocatorEnabled
    {
        /// <summary>
        /// Used by <see cref="TextDbConnection.GetSchema()"/>
        /// </summary>
        protected static class Collections
        {
            /// <summary>
            /// "MetaDataCollections"
            /// </summary>
            public const string MetaData = "MetaDataCollections";

            /// <summary>
            /// "Tables"
            /// </summary>
            public const string Tables = "Tables";

            /// <summary>
            /// "Columns"
            /// </summary>
            public const string Columns = "Columns";

            /// <summary>
            /// "Foreign Keys"
            /// </summary>
            public const string ForeignKeys = "Foreign Keys";
        }

        /// <summary>
        /// Starts as default(ConnectionState), which is Closed; only Open and Close change it.
        /// </summary>
        private ConnectionState _state;
        private string _connectionString = string.Empty;

        /// <inheritdoc/>
        public override string ConnectionString
        {
            get => _connectionString;
            // A null assignment is stored as an empty string, so the getter never returns null.
            set => _connectionString = value ?? string.Empty;
        }

        /// <inheritdoc/>
        public override void Open() => _state = ConnectionState.Open;

        /// <inheritdoc/>
        public override void Close()
        {
            // State is set to Closed before disposing, so anything that reads State during
            // disposal already sees Closed.
            _state = ConnectionState.Closed;
            Dispose();
        }

        /// <inheritdoc/>
        public override ConnectionState State => _state;

        /// <inheritdoc/>
        public override string Database => throw new NotImplementedException();

        /// <inheritdoc/>
        public override string DataSource => throw new NotImplementedException();

        /// <inheritdoc/>
        public override string ServerVersion => throw new NotImplementedException();

        /// <inheritdoc/>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();

        /// <inheritdoc/>
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        /// <inheritdoc/>
        public Action<LocateDataSourceArgs>? LocateDataSource { get; set; } = null;

        /// <inheritdoc/>
        public override DataTable GetSchema() => GetSchema("MetaDataCollections");

        /// <inheritdoc/>
        public override DataTable GetSchema(string collectionName) => GetSchema(collectionName, Array.Empty<string>());

        /// <inheritdoc/>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // Names are matched exactly and case-sensitively against Collections; any other name
            // goes to the DbConnection implementation.
            switch (collectionName)
            {
                case Collections.MetaData:
                    {
                        // One row per name from GetSchemaCollections, in the order returned;
                        // duplicate names give duplicate rows.
                        var table = new DataTable();
                        table.Columns.Add("CollectionName");
                        string[] collections = GetSchemaCollections();
                        for (int i = 0; i < collections.Length; i++)
                        {
                            string collectionWeGot = collections[i];
                            table.Rows.Add(collectionWeGot);
                        }
                        return table;
                    }
                case Collections.Tables:
                    {
                        // Has no rows unless GetSchemaTables is overridden.
                        var table = new DataTable();
                        table.Columns.Add("table_name");
                        string[] tables = GetSchemaTables();
                        for (int i = 0; i < tables.Length; i++)
                        {
                            string tableWeGot = tables[i];
                            table.Rows.Add(tableWeGot);
                        }
                        return table;
                    }
                case Collections.Columns:
                    {
                        // The first restriction value names the table. With no restrictions it is
                        // null, and the null-forgiving operator still passes null on, so overrides
                        // of GetSchemaTableColumns must accept null.
                        string? sourceName = restrictionValues.Length >= 1 ? restrictionValues[0] : null;
                        var table = new DataTable();
                        table.Columns.Add("table_name");
                        table.Columns.Add("column_name");
                        // This column holds the Type object itself; the other columns use the
                        // default string type of DataColumn.
                        table.Columns.Add("data_type", typeof(Type));
                        foreach (var column in GetSchemaTableColumns(sourceName!))
                        {
                            // Every row repeats the requested table name, even though the columns
                            // come only from the override.
                            table.Rows.Add(sourceName, column.Name, column.DataType);
                        }
                        return table;
                    }
                case Collections.ForeignKeys:
                    {
                        var table = new DataTable();
                        table.Columns.Add("table_from");
                        table.Columns.Add("table_to");
                        table.Columns.Add("column_name");
                        foreach (var foreignKey in GetSchemaForeignKeys())
                        {
                            table.Rows.Add(foreignKey.SourceName, foreignKey.DestinationName, foreignKey.ColumnName);
                        }
                        return table;
                    }
                // Unknown collection names are left to the base class rather than answered with an
                // empty table.
                default: return base.GetSchema(collectionName, restrictionValues);
            }
        }

        ///<summary>
        /// Query for names of schema collections to get from the data source
        ///</summary>
        ///<remarks>
        /// The underlying implementation returns [ "MetaDataCollections", "Tables", "Columns", "Foreign Keys" ]
        /// In your own implementation you might consider overriding this to add more... or revert the change and simply ONLY return the subset you need
        /// <para>See <see cref="GetSchemaTables"/> and <see cref="GetSchemaTableColumns(string)"/> for more overridable methods, as well as <see cref="GetSchemaForeignKeys"/>, although that last one isn't as much used</para>
        ///</remarks>
        ///<returns>The collection of schema names that you want to expose</returns>
        protected virtual string[] GetSchemaCollections()
            => new[]
            {
                Collections.MetaData,
                Collections.Tables,
                Collections.Columns,
                Collections.ForeignKeys
            };

        /// <summary>
        /// Query for all table names
        /// </summary>
        /// <returns>Names of all tables</returns>
        protected virtual string[] GetSchemaTables() => Array.Empty<string>();

        /// <summary>
        /// Query for columns for a given table
        /// </summary>
        /// <param name="tableName">Name of the table/source to query for columns</param>
        /// <returns>Infos about columns in that given table</returns>
        protected virtual ColumnInfo[] GetSchemaTableColumns(string tableName) => Array.Empty<ColumnInfo>();

        /// <summary>
        /// Query for foreign keys
        /// </summary>
        /// <remarks>See <see cref="GetSchemaCollections"/> method for list of what this final part is used for</remarks>
        /// <returns>List of foreign keys in this schema</returns>
        protected virtual ForeignKeyInfo[] GetSchemaForeignKeys() => Array.Empty<ForeignKeyInfo>();

        /// <summary>
        /// A description of a column
        /// </summary>
        protected struct ColumnInfo : IEquatable<ColumnInfo>
        {
            /// <summary>
            /// Name of the column
            /// </summary>
            public readonly string Name;

            /// <summary>
            /// Type of stored data for this column
            /// </summary>
            public readonly Type DataType;

            /// <summary>
            /// Instantiate a description of a column
            /// </summary>
            /// <param name="Name">The <see cref="Name"/> member initiation value</param>
            /// <param name="DataType">The <see cref="DataType"/> member initiation value</param>
            public ColumnInfo(string Name, Type DataType)
            {
                this.Name = Name;
                this.DataType = DataType;
            }

            ///<inheritdoc/>
            public override string ToString()
            {
                // For example, "ColumnInfo { Name = Id, DataType = System.Int32 }".
                var b = new StringBuilder();
                b.Append("ColumnInfo");
                b.Append(" { ");
                // PrintMembers always returns true, so a space always comes before the closing
                // brace.
                if (PrintMembers(b)) {
                    b.Append(' ');
                }
                b.Append('}');
                return b.ToString();
            }

            private readonly bool PrintMembers(StringBuilder builder)
            {
                builder.Append("Name = ");
                // The cast picks the Append(object) overload, and a null member appends nothing.
                builder.Append((object?)Name);
                builder.Append(", DataType = ");
                builder.Append((object?)DataType);
                return true;
            }
            ///<inheritdoc/>
            public static bool operator !=(ColumnInfo left, ColumnInfo right) => !(left == right);
            ///<inheritdoc/>
            public static bool operator ==(ColumnInfo left, ColumnInfo right) => left.Equals(right);
            ///<inheritdoc/>
            public override int GetHashCode()
                => EqualityComparer<string>.Default.GetHashCode(Name) * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(DataType);
            ///<inheritdoc/>
            public override bool Equals(object? obj) => obj is ColumnInfo info && Equals(info);
            ///<inheritdoc/>
            public bool Equals(ColumnInfo other) => EqualityComparer<string>.Default.Equals(Name, other.Name) &&
                       EqualityComparer<Type>.Default.Equals(DataType, other.DataType);

            /// <summary>
            /// Splits the description into its name and data type
            /// </summary>
            /// <param name="Name">Receives the <see cref="Name"/> member</param>
            /// <param name="DataType">Receives the <see cref="DataType"/> member</param>
            public void Deconstruct(out string Name, out Type DataType)
            {
                Name = this.Name;
                DataType = this.DataType;
            }
        }

        /// <summary>
        /// A definition of a column in this source refering to a column in another source
        /// </summary>
        protected struct ForeignKeyInfo : IEquatable<ForeignKeyInfo>
        {
            /// <summary>
            /// The source where the referal is stored
            /// </summary>
            public string SourceName;

            /// <summary>
            /// The source that is referenced
            /// </summary>
            public string DestinationName;

            /// <summary>
            /// The column that contains the reference
            /// </summary>
            public string ColumnName;

            ///<inheritdoc/>
            public override string ToString()
            {
                // For example, "ForeignKeyInfo { SourceName = Orders, DestinationName = Customers,
                // ColumnName = CustomerId }".
                var b = new StringBuilder();
                b.Append("ForeignKeyInfo");
                b.Append(" { ");
                if (PrintMembers(b)) {
                    b.Append(' ');
                }
                b.Append('}');
                return b.ToString();
            }

            /// <summary>
            /// The fields are public and mutable, so default(ForeignKeyInfo) has all three null;
            /// the equality and hash code members accept null.
            /// </summary>
            private readonly bool PrintMembers(StringBuilder builder)
            {
                builder.Append("SourceName = ");
                // The casts pick Append(object), so a null field appends nothing.
                builder.Append((object?)SourceName);
                builder.Append(", DestinationName = ");
                builder.Append((object?)DestinationName);
                builder.Append(", ColumnName = ");
                builder.Append((object?)ColumnName);
                return true;
            }
            ///<inheritdoc/>
            public static bool operator !=(ForeignKeyInfo left, ForeignKeyInfo right) => !(left == right);
            ///<inheritdoc/>
            public static bool operator ==(ForeignKeyInfo left, ForeignKeyInfo right) => left.Equals(right);
            ///<inheritdoc/>
            public override int GetHashCode()
                => ((EqualityComparer<string>.Default.GetHashCode(SourceName) * -1521134295) + EqualityComparer<string>.Default.GetHashCode(DestinationName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ColumnName);
            ///<inheritdoc/>
            public override bool Equals(object? obj) => obj is ForeignKeyInfo info && Equals(info);
            ///<inheritdoc/>
            public bool Equals(ForeignKeyInfo other) => EqualityComparer<string>.Default.Equals(SourceName, other.SourceName) &&
                       EqualityComparer<string>.Default.Equals(DestinationName, other.DestinationName) &&
                       EqualityComparer<string>.Default.Equals(ColumnName, other.ColumnName);
        }
    }
}
