/*
 * Adapts a report data source to the query designer's host interface so the designer can read the
 * schema, validate queries and run them. Queries arrive as plain text plus IDataParameter values
 * and are converted into a report Query with typed constant parameters. That Query is then passed,
 * together with the stored credentials, to the data source service. The schema is fetched through
 * the supplied delegate each time it is read.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal class QueryDesignerHost : IQueryDesignerHostInternal
	{
		private readonly Credentials2 _credentials;
		private readonly IDataSourceService _schemaProvider;
		private readonly DataSource _dataSource;
		private readonly Func<DataSchema> _obtainSchema;

		public SqlDialect Dialect { get; private set; }
		public IParametersConverter ParametersConverter { get; private set; }

		/// <summary>
		/// Calls the delegate on every read without caching; null when no delegate was given.
		/// </summary>
		public DataSchema Schema
		{
			get
			{
				if (_obtainSchema == null)
					return null;
				return _obtainSchema();
			}
		}

		/// <summary>
		/// Creates IQueryDesignerHost instance
		/// </summary>
		/// <param name="schemaProvider">Provides the data schema for dataSource</param>
		/// <param name="dataSource">Data source instance</param>
		/// <param name="credentials">Credentials issued for dataSource</param>
		/// <param name="dialect">Sql dialect supported by a query designer</param>
		/// <param name="schemaAdapter">Schema adapter that will request an actual db schema.</param>
		/// <param name="parametersConverter">Converts Query parameters to IDataParameters</param>
		public QueryDesignerHost(Func<DataSchema> schemaProvider, DataSource dataSource, Credentials2 credentials, SqlDialect dialect, IDataSourceService schemaAdapter, IParametersConverter parametersConverter = null)
		{
			_dataSource = dataSource;
			_credentials = credentials;
			_schemaProvider = schemaAdapter;
			_obtainSchema = schemaProvider;
			ParametersConverter = parametersConverter;
			Dialect = dialect;
		}

		/// <summary>
		/// Throws ReportException for an empty query; otherwise runs it through the data source
		/// service with getRows passed on and maps the returned schema into a DataTable.
		/// </summary>
		public DataTable ExecuteQuery(string query, IDataParameter[] parameters, int getRows)
		{
			if (string.IsNullOrEmpty(query))
			{
				throw new ReportException(CommonResources.QueryIsEmptyError);
			}
			var pageReportQuery = PrepareQuery(query, parameters);
			var schema = _schemaProvider.Execute(_dataSource, _credentials, pageReportQuery, getRows);
			return DataSchemaMapper.MapDataTable(schema);
		}

		/// <summary>
		/// Returns the service's message only when the result is Invalid or NotSupported, and null
		/// for any other result; an empty query returns the empty-query message without calling the
		/// service.
		/// </summary>
		public string ValidateQuery(string query, IDataParameter[] parameters)
		{
			if (string.IsNullOrEmpty(query))
			{
				return CommonResources.QueryIsEmptyError;
			}
			var pageReportQuery = PrepareQuery(query, parameters);
			var runtimeValidationResult = _schemaProvider.ValidateQuery(_dataSource, pageReportQuery, _credentials);
			var validationResult = runtimeValidationResult.Result == QueryValidationResult.Invalid || runtimeValidationResult.Result == QueryValidationResult.NotSupported ? runtimeValidationResult.Message : null;
			return validationResult;
		}

		/// <summary>
		/// Each parameter keeps its name and gets a typed constant, so a parameter "id" with value
		/// 5 becomes an Integer constant "5".
		/// </summary>
		private static Query PrepareQuery(string query, IDataParameter[] parameters)
		{
			var pageReportQuery = new Query
			{
				CommandText = query,
			};
			foreach (var dataParameter in parameters)
			{
				var parameter = new QueryParameter
				{
					Name = dataParameter.ParameterName,
				};
				parameter.Value = CreateTypedConstantExpression(dataParameter.Value);
				pageReportQuery.QueryParameters.Add(parameter);
			}
			return pageReportQuery;
		}

		/// <summary>
		/// Builds a constant whose text is the value's invariant-culture string and whose result
		/// type follows its runtime type: 3.5 becomes Float "3.5", true becomes Boolean "True", and
		/// types not listed, such as Char or String, stay String. Null becomes an empty Variant
		/// constant.
		/// </summary>
		private static ConstantExpressionInfo CreateTypedConstantExpression(object value)
		{
			if (value == null)
			{
				return new ConstantExpressionInfo(
					string.Empty,
					null,
					ExpressionResultType.Variant,
					true);
			}
			// The invariant culture keeps decimal separators and date formats independent of the
			// user's locale, so 1.5 is never written as "1,5".
			var constant = Convert.ToString(value, CultureInfo.InvariantCulture);
			var resultType = ExpressionResultType.String;
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean:
					resultType = ExpressionResultType.Boolean;
					break;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					resultType = ExpressionResultType.Integer;
					break;
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					resultType = ExpressionResultType.Float;
					break;
				case TypeCode.DateTime:
					resultType = ExpressionResultType.DateTime;
					break;
			}
			return new ConstantExpressionInfo(
				constant,
				value,
				resultType,
				true);
		}
	}
}
