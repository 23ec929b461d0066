/*
 * Exposes XML data through an ADO.NET connection: GetSchema answers metadata queries from a schema
 * read from the connection itself, and CreateDbCommand builds an XmlCommand from the parsed
 * connection string. The schema is read on the first GetSchema call, whatever collection is asked
 * for, and kept in a field for later calls on the same instance. Collections not handled here go
 * to the base TextDbConnection.
 */
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.TextProvidersBase;
using GrapeCity.BI.Data.DataProviders.Xml;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
    internal sealed class XmlDataConnection : TextDbConnection, IResourceLocatorEnabled
    {
        private Func<string, System.IO.Stream> _resourceLocator;
        private DbSchemaReader.SchemaResult _xmlSchemaProvider;

        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            var info = _xmlSchemaProvider ?? (_xmlSchemaProvider = DbSchemaReader.ReadSchema(this));
            switch (collectionName)
            {
                // Returns three collection names, one per row in a single CollectionName column.
                case "MetaDataCollections":
                    {
                        var result = new DataTable();
                        result.Columns.Add("CollectionName");
                        result.Rows.Add("MetaDataCollections");
                        result.Rows.Add("DataSourceInformation");
                        result.Rows.Add("CollectionInformation");
                        return result;
                    }
            // Returns one row per data set in the schema, holding its table name; a schema with no
            // data sets gives an empty table.
            case "DataSourceInformation":
                    {
                        var result = new DataTable();
                        result.Columns.Add("CollectionName");
                        foreach (var c in info.DataSets)
                            result.Rows.Add(c.TableName);
                        return result;
                    }
                case "CollectionInformation":
                    {
                        // The first restriction value names the data set; an empty array or an
                        // unknown name throws ArgumentOutOfRangeException. For a set "Orders" with
                        // columns Id and Date, the result has rows (Orders, Id, its type) and
                        // (Orders, Date, its type).
                        if (restrictionValues.Length < 1)
                            throw new ArgumentOutOfRangeException("length", "Length must be greater than 0.");
                        var name = restrictionValues[0];
                        var collection = info.DataSets.FirstOrDefault(c => c.TableName == name);
                        if (collection == null)
                            throw new ArgumentOutOfRangeException("length", "Collection is not exists.");
                        var result = new DataTable();
                        result.Columns.Add("CollectionName");
                        result.Columns.Add("Name");
                        // Type is a System.Type column, so rows hold each column's CLR type rather
                        // than its name.
                        result.Columns.Add("Type", typeof(Type));
                        foreach (var r in collection.Columns)
                            result.Rows.Add(name, r.Name, r.DataType);
                        return result;
                    }
                // One row per relation: parent table, child table and the linking column name.
                case "Relations":
                    {
                        var result = new DataTable();
                        result.Columns.Add("ParentCollection");
                        result.Columns.Add("ChildCollection");
                        result.Columns.Add("FieldName");
                        foreach (var r in info.Relations)
                            result.Rows.Add(r.ParentSet.TableName, r.ChildSet.TableName, r.ColumnName);
                        return result;
                    }

				default:
                    return base.GetSchema(collectionName, restrictionValues);
            }
        }

		protected override DbCommand CreateDbCommand()
		{
            // A non-empty Uri wins and is loaded with the optional XSLT Uri; otherwise inline Data
            // is used, with inline XsltData when present, else with the XSLT Uri.
            XmlConnectionString connectionString = XmlConnectionString.FromString(this.ConnectionString);

            // An empty XsltUri leaves xsltUri null.
            Uri xsltUri = !String.IsNullOrEmpty(connectionString.XsltUri) ? new Uri(connectionString.XsltUri, UriKind.RelativeOrAbsolute) : null;
			XmlCommand cmd;
            if (String.IsNullOrEmpty(connectionString.Uri))
            {
                if (String.IsNullOrEmpty(connectionString.XsltData))
                {
                    cmd = new XmlCommand(connectionString.Data, xsltUri);
                    cmd.Connection = this;
                }
                else
                {
                    cmd = new XmlCommand(connectionString.Data, connectionString.XsltData);
                }
            }
            else
            {
                cmd = new XmlCommand(new Uri(connectionString.Uri, UriKind.RelativeOrAbsolute), xsltUri);
            }
            // Each branch reaches this line, so the command always gets this connection.
            cmd.Connection = this;
            return cmd;
        }

		[Obsolete]
		public Func<string, System.IO.Stream> ResourceLocator
		{
			get => _resourceLocator;
            set => _resourceLocator = value;
		}
    }
}
