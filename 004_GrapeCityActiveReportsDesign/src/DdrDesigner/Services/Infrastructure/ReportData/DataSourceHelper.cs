/*
 * Turns ADO.NET readers and commands into the designer's schema and preview-table types, and
 * applies report query parameters to commands. ReadDataTable copies up to a preview count of rows.
 * When it read no row, it falls back to the recursive column walk in
 * GetColumnsFromSingleResultReader, which GetSchema also uses after running a command with a
 * single-row or single-result behavior. SetCommandParameters evaluates each query parameter
 * through EvaluateQueryParamerterValue and either hands the list to a provider adapter or writes
 * DbParameters directly. GetDefaultDataProvider returns the first configured provider after
 * sorting with ProviderNameComparer, and the nested private types are the schema objects these
 * methods return.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.ObjectModel;
using System.Data;
using GrapeCity.ActiveReports.PageReportModel;
using DataColumn = GrapeCity.ActiveReports.Extensibility.Data.DataColumn;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
#pragma warning disable SA1204
    internal static class DataSourceHelper
#pragma warning restore SA1204
    {
        /// <summary>
        /// Keeps rows while the reader advances and fewer than previewLimit rows are kept, so a
        /// limit of zero or below keeps none. Column names and types are taken from the reader's
        /// metadata while the first row is filled. Example: previewLimit 3 over ten rows yields
        /// three DataRows.
        /// </summary>
        public static GrapeCity.ActiveReports.Extensibility.Data.DataTable ReadDataTable(DbDataReader reader, int previewLimit)
        {
            var columns = new List<GrapeCity.ActiveReports.Extensibility.Data.DataColumn>();
            var rows = new List<GrapeCity.ActiveReports.Extensibility.Data.DataRow>();
            // Read() is evaluated before the limit test, so when the limit ends the loop the
            // reader has already moved one row past the last kept row.
            for (var i = 0; reader.Read() && (previewLimit > 0 && i < previewLimit); i++)
            {
                var cells = new List<object>();
                for (var col = 0; col < reader.FieldCount; col++)
                {
                    if (rows.Count == 0)
                    {
                        var colName = reader.GetName(col);
                        // A provider that reports no field type falls back to object, and the type
                        // is stored as its name string.
                        var colType = reader.GetFieldType(col) ?? typeof(object);
                        columns.Add(new DataColumn(colName, colType.ToString()));
                    }

                    cells.Add(reader.GetValue(col));
                }

                rows.Add(new GrapeCity.ActiveReports.Extensibility.Data.DataRow(cells.ToArray()));
            }

            // No columns means no row was read, either because the result was empty or because the
            // limit was not positive. The schema then comes from field metadata alone, which can
            // still call Read() when a field holds a nested reader.
            if (columns.Count == 0)
            {
                columns.AddRange(GetColumnsFromSingleResultReader(reader).Select(x => new DataColumn(x.Name, x.DataType.ToString())));
            }

            return new GrapeCity.ActiveReports.Extensibility.Data.DataTable(columns, rows);
        }

        /// <summary>
        /// Builds one schema field per column, in column order. A column of type IDataReader
        /// becomes an array field whose children are found by recursing into that column's nested
        /// reader on the first row. The outer reader is advanced once, on the first such column
        /// only, and that row is reused for any later nested columns.
        /// </summary>
        public static ISchemaField[] GetColumnsFromSingleResultReader(IDataReader reader)
        {
            var firstRow = true;
            var hasRow = false;
            var schemaFields = new ISchemaField[reader.FieldCount];
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var fieldType = reader.GetFieldType(i);
                var fieldName = reader.GetName(i);
                if (fieldType == typeof(IDataReader))
                {
                    if (firstRow)
                    {
                        // With an empty result there is no current row, so no nested reader is read.
                        hasRow = reader.Read();
                        firstRow = false;
                    }

                    if (hasRow)
                    {
                        var rowsReader = reader.GetData(i); // Data - child reader (data table)
                        schemaFields[i] = new SchemaArrayField(fieldName, fieldType, GetColumnsFromSingleResultReader(rowsReader));
                    }
                    else
                    {
                        // Without a row the nested columns are unknown, so the array field gets no
                        // children.
                        schemaFields[i] = new SchemaArrayField(fieldName, fieldType, new ISchemaField[0]);
                    }
                }
                else
                {
                    schemaFields[i] = new SchemaField(fieldName, fieldType);
                }
            }

            return schemaFields;
        }

        internal static ISchemaField GetFieldWithValidName(ISchemaField schemaField, List<string> existingNames)
        {
            return new SchemaField(Designers.DataSet.DataSetUtils.GetValidFieldName(schemaField, existingNames), schemaField.DataType);
        }

        /// <summary>
        /// A missing value becomes DBNull. An expression is evaluated when an evaluator is present,
        /// and a null result is turned into DBNull. Anything else, including an expression when no
        /// evaluator is given, is passed in its string form.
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
        /// With an adapter, parameters are collected by name, keeping the first occurrence of each
        /// name so a later duplicate is dropped, and the adapter applies the list to the command.
        /// Without an adapter, the command's existing parameters are cleared and one DbParameter is
        /// created per query parameter, in order, with no name check.
        /// </summary>
        public static void SetCommandParameters(IDbCommandParametersAdapter adapter, QueryParameterCollection queryParameters, DbCommand command, IExpressionEvaluatorService evaluatorService)
        {
            if (adapter != null)
            {
                var commandParameters = new List<CommandParameter>();
                foreach (var queryParameter in queryParameters)
                {
                    if (!commandParameters.Any(p => p.Name == queryParameter.Name) && queryParameter != null)
                    {
                        var value = EvaluateQueryParamerterValue(queryParameter.Value, evaluatorService) ?? DBNull.Value;
                        var queryParameterCommandParameter = new CommandParameter(queryParameter.Name, value);
                        commandParameters.Add(queryParameterCommandParameter);
                    }
                }

                adapter.SetParameters(command, commandParameters);
            }
            else
            {
                command.Parameters.Clear();
                foreach (var queryParameter in queryParameters)
                {
                    var commandParameter = command.CreateParameter();
                    commandParameter.ParameterName = queryParameter.Name;
                    // The value is evaluated the same way as on the adapter path.
                    commandParameter.Value = EvaluateQueryParamerterValue(queryParameter.Value, evaluatorService) ?? DBNull.Value;
                    command.Parameters.Add(commandParameter);
                }
            }
        }

        /// <summary>
        /// OLE DB commands that have parameters run with SingleResult and all other commands with
        /// SingleRow. The reader is disposed on return, after the schema array has been fully built
        /// from it.
        /// </summary>
        public static ISchemaView GetSchema(IDbCommand cmd, bool isOleDb)
        {
            var commandBehavior = isOleDb && cmd.Parameters.Count > 0 ? CommandBehavior.SingleResult : CommandBehavior.SingleRow;
            using (var dataReader = cmd.ExecuteReader(commandBehavior))
            {
                return new SchemaView(GetColumnsFromSingleResultReader(dataReader));
            }
        }

        /// <summary>
        /// With no evaluator the ExpressionInfo itself is returned, not a computed value.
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
        /// Returns an empty string when there is no service provider or no configured provider, and
        /// otherwise the invariant name that sorts first. Example: providers with invariant names
        /// OLEDB, SQL and ODBC yield SQL.
        /// </summary>
        public static string GetDefaultDataProvider(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                return string.Empty;
            }

            var dataProviders = serviceProvider.GetService<IConfigurationManager>().DataProviders.ToArray();
            if (dataProviders.Length == 0)
            {
                return string.Empty;
            }

            Array.Sort(dataProviders, new ProviderNameComparer());
            return dataProviders[0].InvariantName;
        }

        public static ISchemaField ConvertToSchemaField(Field field, Type fieldType)
        {
            return new SchemaField(field.Name, fieldType);
        }

        public static ISchemaField ConvertToSchemaField(Field field)
        {
            return ConvertToSchemaField(field, typeof(object));
        }

        private sealed class SchemaView : ISchemaView
        {
            public SchemaView(ISchemaField[] fields)
            {
                this.Fields = new ReadOnlyCollection<ISchemaField>(fields);
            }

            public ReadOnlyCollection<ISchemaField> Fields { get; private set; }
        }

        private class SchemaField : ISchemaField
        {
            public SchemaField(string name, Type dataType)
            {
                this.Name = name;
                this.DataType = dataType;
            }

            public string Name { get; private set; }

            public Type DataType { get; private set; }
        }

        private sealed class SchemaArrayField : SchemaField, ISchemaArrayField
        {
            public SchemaArrayField(string name, Type dataType, IReadOnlyCollection<ISchemaField> fields)
                : base(name, dataType)
            {
                this.Fields = fields;
            }

            public IReadOnlyCollection<ISchemaField> Fields { get; }
        }

        /// <summary>
        /// Providers with equal invariant names compare as equal. A provider whose invariant name
        /// is exactly SQL sorts before every other provider. All the rest sort case-sensitively by
        /// display name in the current UI culture.
        /// </summary>
        private sealed class ProviderNameComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                return Compare((DataProviderInfo)x, (DataProviderInfo)y);
            }

            private static int Compare(DataProviderInfo x, DataProviderInfo y)
            {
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

                return string.Compare(x.HumanReadableName, y.HumanReadableName, false, System.Globalization.CultureInfo.CurrentUICulture);
            }
        }
    }
}
