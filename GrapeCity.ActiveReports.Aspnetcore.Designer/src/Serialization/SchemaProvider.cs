/*
 * Discovers the field and parameter schema of a report data set. GetSchema opens a connection
 * through the data providers factory, builds a command from the data set's query with its
 * parameters, and executes it for a single row or single result. The reader's columns become a
 * flat list of DataSetInfo entries; columns that are themselves readers add child data sets linked
 * by parent name. The command's parameters are reported alongside.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using IDataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory;
using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
using TextProvidersBase = GrapeCity.BI.Data.DataProviders.TextProvidersBase;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class SchemaProvider
    {
        /// <summary>
        /// Schema of one data set: its fields, the name of the data set it is nested in (null at
        /// the top level), and its own name.
        /// </summary>
        public class DataSetInfo
        {
            public Field[] fields { get; set; }
            public string parent { get; set; }
            public string name { get; set; }
        }
        public class Result
        {
            public DataSetInfo[] datasets { get; set; }
            public Parameter[] parameters { get; set; }
        }

        public class Field
        {
            public Field(string name, string type)
            {
                this.name = name;
                this.type = type;
            }
            public string name { get; set; }
            public string type { get; set; }
        }

        public class Parameter
        {
            public Parameter(string name, string type, bool nullable)
            {
                this.name = name;
                this.type = type;
                this.nullable = nullable;
            }
            public string name { get; set; }
            public string type { get; set; }
            public bool nullable { get; set; }
        }

        /// <summary>
        /// Connection expressions are evaluated in the given context, and data content comes from
        /// locateDataSource when set, else from the Data resource named by args.Name. The
        /// connection and command are disposed on return, and errors from opening or executing
        /// reach the caller.
        /// </summary>
        public static Result GetSchema(IDataProvidersFactory factory, DataSource dataSource, DataSet dataSet, IExpressionContext context, IResourceProvider resourceProvider, Func<object> locateDataSource)
        {
            ConnectionProperties connectionProperties = dataSource.ConnectionProperties;
            Func<ExpressionInfo, object> evaluateExpression = e => Eval.Compile(e).Invoke(Eval.CreateContext(context)).ToObject();
            using var connection = factory.CreateConnection(connectionProperties, evaluateExpression, LoginPasswordCredentials.Empty, new ResourceLocatorAdapter(resourceProvider), args =>
            {
                if (locateDataSource != null)
                    return locateDataSource();
                else
                {
                    if (!string.IsNullOrEmpty(args.Name))
                    {
                        return resourceProvider?.GetResource(new ResourceInfo(args.Name, ResourceType.Data));
                    }
                    return null;
                }
            });
            connection.Open();
            // The provider factory is looked up by the name exactly as written in the connection
            // properties and is used to create the query and stored procedure parameters.
            var dbFactory = factory.GetFactory(connectionProperties.DataProvider);
            using var dbCommand = CreateCommand(connection, dbFactory, dataSet.Query);
            return GetSchema(dbCommand, dataSet.Name);
        }

        /// <summary>
        /// Before describing the reader, rejects field names that differ only by case and results
        /// with no columns, both as InvalidQuery.
        /// </summary>
        public static Result GetSchema(IDbCommand cmd, string name = null)
        {
            CommandBehavior behavior = CommandBehavior.SingleRow;
            if (cmd.GetType().Name == "OleDbCommand" && cmd.Parameters.Count > 0)
            {
                // CommandBehavior.SingleRow cause error "OleDbConnection does not support parameters"
                behavior = CommandBehavior.SingleResult;
            }

            using IDataReader reader = cmd.ExecuteReader(behavior);
            // Names are grouped upper-cased, so columns "Id" and "ID" are reported as the single
            // conflict "ID".
            var conflictFields = GetConflictFields(reader).ToArray();
            if (conflictFields.Length != 0)
                throw new CodedException(string.Format(CommonResources.QueryHasDuplicateFields, string.Join(", ", conflictFields)), ErrorCode.InvalidQuery);
            if (reader.FieldCount == 0)
                throw new CodedException(CommonResources.InvalidQuery, ErrorCode.InvalidQuery);
            return new Result()
            {
                datasets = GetSchemaFromReader(null, reader, name),
                parameters = GetSchemaParameters(cmd)
            };

        }

        private static IEnumerable<string> GetConflictFields(IDataReader reader)
        {
            return Enumerable.Range(0, reader.FieldCount)
                .Select<int, string>(reader.GetName)
                .GroupBy(i => i.ToUpper())
                .Where(g => g.Count() > 1)
                .Select(g => g.Key);
        }

        /// <summary>
        /// Commands of type TextDbCommand get no parameters. Text queries use only the declared
        /// query parameters. Stored procedures use the declared ones when present, otherwise those
        /// derived from the procedure. TableDirect gets none.
        /// </summary>
        private static DbCommand CreateCommand(DbConnection connection, DbProviderFactory dbFactory, Query query)
        {
            var dbCommand = connection.CreateCommand();
            if (dbCommand.Connection == null)
                dbCommand.Connection = connection;
            dbCommand.CommandText = query.CommandText.EvaluateAsString();
            dbCommand.CommandTimeout = query.Timeout;
            dbCommand.CommandType = GetCommandType(query.CommandType);
            if (dbCommand is not TextProvidersBase.TextDbCommand)
            {
                switch (query.CommandType)
                {
                    case QueryCommandType.Text:
                        var textParams = ParameterFactory.GetQueryParameters(dbFactory, query).ToArray();
                        if (textParams.Length > 0)
                            dbCommand.Parameters.AddRange(textParams);
                        break;
                    case QueryCommandType.StoredProcedure:
                        var qryParams = ParameterFactory.GetQueryParameters(dbFactory, query).ToArray();
                        if (qryParams.Length == 0)
                            qryParams = ParameterFactory.GetStoredProcedureParameters(dbFactory, connection, (string)query.CommandText).ToArray();
                        if (qryParams.Length > 0)
                            dbCommand.Parameters.AddRange(qryParams);
                        break;
                    case QueryCommandType.TableDirect:
                        break;
                }
            }
            return dbCommand;
        }

        private static CommandType GetCommandType(QueryCommandType type)
        {
            switch (type)
            {
                case QueryCommandType.Text:
                    return CommandType.Text;
                case QueryCommandType.TableDirect:
                    return CommandType.TableDirect;
                case QueryCommandType.StoredProcedure:
                    return CommandType.StoredProcedure;
                // Any value outside the three mapped kinds throws instead of falling back to a
                // default command type.
                default: throw new Exception("Unexpected QueryCommandType: " + type);
            }
        }

        /// <summary>
        /// Turns the reader's columns into one DataSetInfo, then recurses into each column whose
        /// type is an IDataReader to append child data sets after it. For example, data set
        /// "Orders" with a reader-typed column "Items" gives [Orders (parent null), Items (parent
        /// "Orders")].
        /// </summary>
        private static DataSetInfo[] GetSchemaFromReader(string parent, IDataReader reader, string name)
        {
            var results = new List<DataSetInfo>();
            var result = new DataSetInfo();
            results.Add(result);
            // The first row is read once, when the first nested column is met, because GetData
            // needs a current row; readers without nested columns are never advanced.
            bool override_datarow = true;
            var fields = new List<Field>(reader.FieldCount);
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var childType = reader.GetFieldType(i);
                fields.Add(new Field(reader.GetName(i), DbTypeMapper.GetClientTypeName(childType)));
                if (typeof(IDataReader).IsAssignableFrom(childType))
                {
                    if (override_datarow)
                    {
                        reader.Read();
                        override_datarow = false;
                    }
                    var dr = reader.GetData(i);
                    // A null nested reader adds no child data set, but its column stays in the
                    // parent's field list.
                    if (dr != null)
                        results.AddRange(GetSchemaFromReader(name, dr, reader.GetName(i)));
                }
            }
            result.fields = fields.ToArray();
            result.parent = parent;
            result.name = name;
            return results.ToArray();
        }

        /// <summary>
        /// Reports each command parameter's name, client type name and nullability in command
        /// order; a TextDbCommand or a null collection gives an empty array.
        /// </summary>
        private static Parameter[] GetSchemaParameters(IDbCommand cmd)
        {
            if (cmd is not TextProvidersBase.TextDbCommand && cmd.Parameters != null)
            {
                Parameter[] pm = new Parameter[cmd.Parameters.Count];
                for (int i = 0; i < cmd.Parameters.Count; i++)
                {
                    var param = (IDataParameter)cmd.Parameters[i];
                    pm[i] = new Parameter(param.ParameterName, DbTypeMapper.GetClientTypeName(param.DbType), param.IsNullable);
                }
                return pm;
            }
            return Array.Empty<Parameter>();
        }
    }
}
