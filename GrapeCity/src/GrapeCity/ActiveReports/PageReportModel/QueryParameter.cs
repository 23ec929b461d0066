/*
 * Describes one named parameter passed to a query, with its value as an expression. Validate
 * requires a name and a non-null value. It checks the expression of a non-empty value and rejects
 * values that use aggregates or refer to fields.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	[Serializable]
	public sealed class QueryParameter : IValidateable
	{
		private string _name;

		private ExpressionInfo _value;

		public ExpressionInfo Value
		{
			get
			{
				return _value;
			}
			// Unlike Name, null is stored as given, which is why Validate reports a null Value as
			// a missing element.
			set
			{
				_value = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_name = value;
			}
		}

		public QueryParameter()
		{
			_value = ExpressionInfo.EmptyString;
			_name = "";
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			if (Name.Length == 0)
			{
				ValidationReportException validationReportException = ValidationReportException.MissingRequiredElement("QueryParameter", "Name");
				list.Add(new ValidationEntry(Severity.Error, validationReportException.Message, validationReportException, this));
			}
			if (Value == null)
			{
				ValidationReportException validationReportException2 = ValidationReportException.MissingRequiredElement("QueryParameter", "Value");
				list.Add(new ValidationEntry(Severity.Error, validationReportException2.Message, validationReportException2, this));
			}
			else if (Value != ExpressionInfo.EmptyString)
			{
				// A Value equal to ExpressionInfo.EmptyString skips both the expression check and
				// the aggregate and field checks.
				ReportComponentValidation.AddExpressionWarning(Value, list, context, "InvalidQueryParameterValueExpression", new object[]
				{
					"QueryParameter",
					Name,
					Value
				}, this);
				// An aggregate or a field reference in a parameter value is an error here, whereas
				// aggregates in Field.Validate are only a warning.
				if (Value.ContainsAggregates() || Value.ReferencesFields())
				{
					string text = string.Format(Resources.bpru, Name, Value);
					list.Add(new ValidationEntry(Severity.Error, text, new InvalidOperationException(text), this));
				}
			}
			return list.ToArray();
		}
	}
}
