/*
 * Connection for XML data that turns its connection string into an XmlCommand and answers schema
 * queries from a schema read through SchemaReader. CreateDbCommand picks the data source each time
 * it is called. The three schema methods share the lazily filled schema field, so the first schema
 * request reads the data and later ones reuse it.
 */
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal sealed class XmlDbConnection : GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbConnection
    {
        /// <summary>
        /// Null until the first schema request and not reset anywhere in this class, so it keeps
        /// the first schema read.
        /// </summary>
        private SchemaReader.DataSchema schema;

        public XmlDbConnection() : base()
        {
        }

        protected override System.Data.Common.DbCommand CreateDbCommand()
        {
            var connectionString = GrapeCity.BI.Data.DataProviders.Xml.XmlConnectionString.FromString(base.ConnectionString);
            Uri uri = !string.IsNullOrEmpty(connectionString.XsltUri) ? new Uri(connectionString.XsltUri, UriKind.RelativeOrAbsolute) : null;
            GrapeCity.BI.Data.DataProviders.Xml.XmlCommand cmd;
            // A Uri in the connection string wins over inline Data. Inline data is transformed by
            // inline XsltData when present, otherwise by the XsltUri stylesheet, which may be
            // null.
            if (string.IsNullOrEmpty(connectionString.Uri))
            {
                if (string.IsNullOrEmpty(connectionString.XsltData))
                {
                    cmd = new GrapeCity.BI.Data.DataProviders.Xml.XmlCommand(connectionString.Data, uri);
                    cmd.Connection = this;
                }
                else
                {
                    cmd = new GrapeCity.BI.Data.DataProviders.Xml.XmlCommand(connectionString.Data, connectionString.XsltData);
                }
            }
            else
            {
                cmd = new GrapeCity.BI.Data.DataProviders.Xml.XmlCommand(new Uri(connectionString.Uri, UriKind.RelativeOrAbsolute), uri);
            }
            cmd.Connection = this;
            return cmd;
        }

        protected override string[] GetSchemaTables()
        {
            return (schema ?? (schema = SchemaReader.ReadSchema(this))).Tables.Select(c => c.Name).ToArray();
        }

        protected override GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbConnection.ColumnInfo[] GetSchemaTableColumns(string tableName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName");
            }
            // Table names match exactly, case included; an unknown name throws
            // ArgumentOutOfRangeException.
            SchemaReader.Table table = (schema ?? (schema = SchemaReader.ReadSchema(this))).Tables.FirstOrDefault(c => c.Name == tableName);
            if (table == null)
            {
                throw new ArgumentOutOfRangeException("tableName", "Specified table has not been found in the schema.");
            }
            return table.Columns.Select(c => new GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbConnection.ColumnInfo(c.Name, c.DataType)).ToArray();
        }

        protected override GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbConnection.ForeignKeyInfo[] GetSchemaForeignKeys()
        {
            // Each foreign key is flattened to its column name and the names of its source and
            // destination tables.
            return (schema ?? (schema = SchemaReader.ReadSchema(this))).ForeignKeys.Select(c => new GrapeCity.BI.Data.DataProviders.TextProvidersBase.TextDbConnection.ForeignKeyInfo
            {
                ColumnName = c.ColumnName,
                SourceName = c.Source.Name,
                DestinationName = c.Destination.Name
            }).ToArray();
        }
    }
}
