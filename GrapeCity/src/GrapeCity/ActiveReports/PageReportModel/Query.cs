/*
 * Describes the command that fills a data set: the data source name, the command type and text, a
 * timeout and a parameter list. Validate requires a data source name, passes the command text to
 * AddExpressionWarning and appends the entries from every query parameter.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	[Serializable]
	public class Query : IValidateable
	{
		private QueryCommandType _commandType;

		private int _timeout;

		private string _dataSourceName;

		private readonly QueryParameterCollection _queryParameters;

		private ExpressionInfo _commandText;

		public string DataSourceName
		{
			get
			{
				return _dataSourceName;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_dataSourceName = value;
			}
		}

		public QueryCommandType CommandType
		{
			get
			{
				return _commandType;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(QueryCommandType));
				_commandType = value;
			}
		}

		public ExpressionInfo CommandText
		{
			get
			{
				return _commandText;
			}
			set
			{
				_commandText = value;
			}
		}

		public QueryParameterCollection QueryParameters
		{
			get
			{
				return _queryParameters;
			}
		}

		/// <summary>
		/// Timeout defaults to 0, and each new value goes through ReportValidator.ValidateInteger
		/// before it is stored.
		/// </summary>
		public int Timeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				ReportValidator.ValidateInteger(value);
				_timeout = value;
			}
		}

		public Query()
		{
			// CommandText starts as the empty expression, but its setter stores null as given, so
			// DataSet.Validate checks for null as well as for empty.
			_commandText = ExpressionInfo.EmptyString;
			_timeout = 0;
			_dataSourceName = "";
			_queryParameters = new QueryParameterCollection();
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			// DataSourceName is never null, because its setter and the constructor store ""
			// instead, so the length test is enough.
			if (DataSourceName.Length == 0)
			{
				ValidationReportException validationReportException = ValidationReportException.MissingRequiredElement("Query", "DataSourceName");
				list.Add(new ValidationEntry(Severity.Error, validationReportException.Message, validationReportException, this));
			}
			ReportComponentValidation.AddExpressionWarning(CommandText, list, context, "InvalidQueryCommandTextExpression", new object[]
			{
				"Query",
				"CommandText",
				CommandText
			}, this);
			foreach (QueryParameter queryParameter in QueryParameters)
			{
				list.AddRange(queryParameter.Validate(context));
			}
			return list.ToArray();
		}
	}
}
