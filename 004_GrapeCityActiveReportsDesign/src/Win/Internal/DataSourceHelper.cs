/*
 * Static helpers the designer uses to read preview rows and schemas from ADO.NET readers, bind
 * report query parameters to a command, and pick a default data provider. ReadDataTable and
 * GetSchema both build their columns with GetColumnsFromSingleResultReader, which recurses into
 * columns that hold nested readers. SetCommandParameters either hands its parameters to an adapter
 * or writes them straight to the command, evaluating values through EvaluateQueryParamerterValue
 * or EvaluateExpressionAsObject. GetDefaultDataProvider sorts the configured providers with
 * DataProviderComparer and takes the first one.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
    internal static class DataSourceHelper
    {
        #region Methods

        #region Static methods

        /// <summary>
        /// Reads up to previewLimit rows into a detached table. With a previewLimit of zero or
        /// less, no rows are returned.
        /// </summary>
        public static GrapeCity.ActiveReports.Extensibility.Data.DataTable ReadDataTable(DbDataReader reader, int previewLimit)
        {
            var newColumns = new List<GrapeCity.ActiveReports.Extensibility.Data.DataColumn>();
            var rows = new List<GrapeCity.ActiveReports.Extensibility.Data.DataRow>();

            // The loop stops at the end of the reader or after previewLimit rows, whichever comes
            // first. Example: a limit of 3 on a reader with 10 rows gives 3 rows.
            for (var readed = 0; reader.Read() && previewLimit > 0 && readed < previewLimit; readed++)
            {
                var values = new List<object>();
                for (var columnIndex = 0; columnIndex < reader.FieldCount; columnIndex++)
                {
                    // Columns are built only while the first row is read, so later rows add values
                    // only.
                    if (rows.Count == 0)
                    {
                        var columnName = reader.GetName(columnIndex);
                        // A null field type falls back to object. The column stores the type's
                        // full name as a string, not the Type itself.
                        var fieldType = reader.GetFieldType(columnIndex) ?? typeof(object);
                        newColumns.Add(new GrapeCity.ActiveReports.Extensibility.Data.DataColumn(columnName, fieldType.ToString()));
                    }
                    values.Add(reader.GetValue(columnIndex));
                }
                rows.Add(new GrapeCity.ActiveReports.Extensibility.Data.DataRow(values.ToArray()));
            }

            // When no row was read, the columns come from the reader's schema instead, so an empty
            // result still has columns.
            if (newColumns.Count == 0)
            {
                newColumns.AddRange(GetColumnsFromSingleResultReader(reader).Select(x => new GrapeCity.ActiveReports.Extensibility.Data.DataColumn(x.Name, x.DataType.ToString())));
            }

            return new GrapeCity.ActiveReports.Extensibility.Data.DataTable(newColumns, rows);
        }

        /// <summary> Returns the schema fields of the columns of <paramref name="reader"/>; a column holding a nested reader
        /// gets the fields of that reader. </summary>
        public static ISchemaField[] GetColumnsFromSingleResultReader(IDataReader reader)
        {
            // GetData needs a current row, so Read is called once, before the first nested-reader
            // column, and that row is reused for any later nested columns.
            var readerOpened = true;
            var newFields = new ISchemaField[reader.FieldCount];
            for (var columnIndex = 0; columnIndex < reader.FieldCount; columnIndex++)
            {
                var columnType = reader.GetFieldType(columnIndex);
                var columnName = reader.GetName(columnIndex);

                // A column typed IDataReader holds a nested result. Its fields are read
                // recursively from the reader that GetData returns for the current row.
                if (columnType == typeof(IDataReader))
                {
                    if (readerOpened)
                    {
                        reader.Read();
                        readerOpened = false;
                    }

                    var nestedTable = reader.GetData(columnIndex);
                    newFields[columnIndex] = new NestedSchemaField(columnName, columnType, GetColumnsFromSingleResultReader(nestedTable));
                }
                else
                {
                    newFields[columnIndex] = new SchemaField2(columnName, columnType);
                }
            }

            return newFields;
        }
        

        /// <summary>
        /// Returns <see cref="ISchemaField"/> with a valid name.
        /// </summary>
        /// <param name="schemaField">The field the valid name is determined for.</param>
        internal static ISchemaField GetFieldWithValidName(ISchemaField schemaField, List<string> existingNames)
        {
            // Keeps the data type and takes the name that DataSetUtils.GetValidFieldName derives
            // against existingNames.
            return new SchemaField2(DataSetUtils.GetValidFieldName(schemaField, existingNames), schemaField.DataType);
        }

        /// <summary>
        /// A null value gives DBNull. An expression is evaluated only when an evaluator is present,
        /// and a null result is also mapped to DBNull. Otherwise the value's text is used.
        /// </summary>
        private static object EvaluateQueryParamerterValue(ExpressionInfo value, IExpressionEvaluatorService evaluatorService)
        {
            if (value == null)
            {
                return DBNull.Value;
            }

            if (value.IsExpression && evaluatorService != null)
            {
                return EvaluateExpressionAsObject(value, evaluatorService) ?? DBNull.Value;
            }

            return value.ToString();
        }

        /// <summary>
        /// With an adapter, the parameters are collected into a list and handed over in one call.
        /// Without one, the command's parameters are replaced by one new parameter per query
        /// parameter.
        /// </summary>
        public static void SetCommandParameters(IDbCommandParametersAdapter adapter, QueryParameterCollection queryParameters, DbCommand command, IExpressionEvaluatorService evaluatorService)
        {
            if (adapter != null)
            {
                var commandParameters = new List<CommandParameter>();
                foreach (var queryParameter in queryParameters)
                {
                    // Skips any name already added, so the first query parameter with a given name
                    // wins on the adapter path.
                    if (!commandParameters.Any(p => p.Name == queryParameter.Name) && queryParameter != null)
                    {
                        var paramValue = EvaluateQueryParamerterValue(queryParameter.Value, evaluatorService) ?? DBNull.Value;
                        var newCommandParameter = new CommandParameter(queryParameter.Name, paramValue);

                        commandParameters.Add(newCommandParameter);
                    }
                }

                adapter.SetParameters(command, commandParameters);
            }
            else
            {
                // Clearing first lets the same command be reused without parameters piling up.
                command.Parameters.Clear();

                foreach (var queryParameter in queryParameters)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = queryParameter.Name;
                    // Without an evaluator this stores the text of the value as the parameter
                    // value, and a null value becomes DBNull.
                    parameter.Value = (evaluatorService != null ? EvaluateExpressionAsObject(queryParameter.Value, evaluatorService) : EvaluateQueryParamerterValue(queryParameter.Value, evaluatorService)) ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Read-only wrapper that exposes the fields array as the ISchemaView returned by
        /// GetSchema.
        /// </summary>
        private sealed class SchemaResult : DataSchema2
        {
            public ReadOnlyCollection<ISchemaField> Fields { get; private set; }

            public SchemaResult(ISchemaField[] fields)
            {
                Fields = new ReadOnlyCollection<ISchemaField>(fields);
            }
        }

        /// <summary>
        /// Plain name and type pair. It is left unsealed so that NestedSchemaField can extend it.
        /// </summary>
        private class SchemaField2 : ISchemaField
        {
            public string Name { get; private set; }
            public Type DataType { get; private set; }

            public SchemaField2(string name, Type dataType)
            {
                Name = name;
                DataType = dataType;
            }
        }

        /// <summary>
        /// Field for a column whose values are readers. Fields holds the columns of the nested
        /// reader.
        /// </summary>
        private sealed class NestedSchemaField : SchemaField2, ISchemaArrayField
        {
            public NestedSchemaField(string name, Type dataType, IReadOnlyCollection<ISchemaField> fields) : base(name, dataType)
            {
                Fields = fields;
            }

            public IReadOnlyCollection<ISchemaField> Fields { get; }
        }

        /// <summary>
        /// OLE DB commands that have parameters open their reader with SingleResult, and all others
        /// with SingleRow. The reader is disposed once its columns have been read.
        /// </summary>
        public static DataSchema2 GetSchema(IDbCommand cmd, bool isOleDb)
        {
            var reader = isOleDb && cmd.Parameters.Count > 0 ? cmd.ExecuteReader(CommandBehavior.SingleResult) : cmd.ExecuteReader(CommandBehavior.SingleRow);
            using (reader)
            {
                var schemaFields = GetColumnsFromSingleResultReader(reader);
                return new SchemaResult(schemaFields);
            }
        }

        /// <summary>
        /// With no evaluator, this returns the ExpressionInfo itself rather than a value, so
        /// callers can receive the unevaluated object.
        /// </summary>
        internal static object EvaluateExpressionAsObject(ExpressionInfo expression, IExpressionEvaluatorService eval)
        {
            if (eval == null)
            {
                return expression;
            }

            return eval.Evaluate(expression);
        }

        /// <summary>
        /// Returns an empty string when there is no service provider or no configured provider.
        /// Otherwise it returns the invariant name of the first provider after sorting.
        /// </summary>
        public static string GetDefaultDataProvider(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                return string.Empty;
            }

            var configurationManager = ServiceProviderExtension.GetService<GrapeCity.ActiveReports.Configuration.IConfigurationManager>(serviceProvider);
            
            DataProviderInfo[] allProviders = configurationManager.DataProviders.ToArray();

            if (allProviders.Length == 0)
            {
                return string.Empty;
            }

            Array.Sort(allProviders, new DataProviderComparer());
            return allProviders[0].InvariantName;
        }

        public static ISchemaField ConvertToSchemaField(this Field field, Type fieldType)
        {
            return new SchemaField2(field.Name, fieldType);
        }

        /// <summary>
        /// Gives the field the type object.
        /// </summary>
        public static ISchemaField ConvertToSchemaField(this Field field)
        {
            return ConvertToSchemaField(field, typeof(object));
        }

        /// <summary>
        /// Orders providers so that the one whose invariant name is SQL comes first, and the rest
        /// by human-readable name, case-sensitively in the current UI culture. Example: providers
        /// named Beta, SQL and Alpha sort as SQL, Alpha, Beta.
        /// </summary>
        private sealed class DataProviderComparer : System.Collections.IComparer
        {
            private static int Compare(DataProviderInfo x, DataProviderInfo y)
            {
                // Equal invariant names compare as equal before the SQL checks run, so two SQL
                // entries do not each claim to come first.
                if (string.CompareOrdinal(x.InvariantName, y.InvariantName) == 0)
                {
                    return 0;
                }

                if (string.CompareOrdinal("SQL", x.InvariantName) == 0)
                {
                    return -1;
                }

                if (string.CompareOrdinal("SQL", y.InvariantName) == 0)
                {
                    return 1;
                }

                return string.Compare(x.HumanReadableName, y.HumanReadableName, false, CultureInfo.CurrentUICulture);
            }

            #region IComparer Members

            /// <summary>
            /// Non-generic entry point that Array.Sort uses. Elements must be DataProviderInfo, or
            /// the cast throws.
            /// </summary>
            int System.Collections.IComparer.Compare(object x, object y)
            {
                return Compare((DataProviderInfo)x, (DataProviderInfo)y);
            }

            #endregion
        }

        #endregion


        #endregion
    }
}
