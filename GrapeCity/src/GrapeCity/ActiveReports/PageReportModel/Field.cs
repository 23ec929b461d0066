/*
 * Describes one data set field, which is either bound to a source column through DataField or
 * computed from the Value expression. The setters and the default constructor replace null with
 * empty values, and Validate returns errors and warnings as an array without throwing.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	[Serializable]
	public class Field : IValidateable
	{
		private string _dataField;

		private ExpressionInfo _value;

		private string _name;

		public string DataField
		{
			get
			{
				return _dataField;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_dataField = value;
			}
		}

		public ExpressionInfo Value
		{
			get
			{
				return _value;
			}
			set
			{
				if (value == null)
				{
					value = ExpressionInfo.EmptyString;
				}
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

		public Field()
		{
			_value = ExpressionInfo.EmptyString;
			_dataField = "";
			_name = "";
		}

		public Field(string name, string dataField, ExpressionInfo value)
		{
			if (value == null)
			{
				value = ExpressionInfo.EmptyString;
			}
			_name = name;
			_dataField = dataField;
			_value = value;
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			bool dataFieldEmpty = string.IsNullOrEmpty(DataField);
			bool valueEmpty = Value == null || Value.IsEmptyString;
			// Exactly one source must be set, so both empty or both filled is an error. For
			// example, DataField "Amount" with Value "=1" fails, and so does a field with neither.
			if ((dataFieldEmpty && valueEmpty) || (!dataFieldEmpty && !valueEmpty))
			{
				string text = string.Format(Resources.bpqf, Name);
				list.Add(new ValidationEntry(Severity.Error, text, new InvalidOperationException(text), this));
			}
			// Problems in the Value expression are added through AddExpressionWarning, with the
			// field's name passed as a message argument.
			ReportComponentValidation.AddExpressionWarning(Value, list, context, "InvalidFieldValueExpression", new object[]
			{
				"Field",
				Name,
				Value
			}, this);
			// Aggregates in a field value are reported with Warning severity, not Error.
			if (Value != null && !Value.IsEmptyString && Value.ContainsAggregates())
			{
				string text2 = string.Format(Resources.bpqi, Name, Value);
				list.Add(new ValidationEntry(Severity.Warning, text2, new InvalidOperationException(text2), this));
			}
			return list.ToArray();
		}
	}
}
