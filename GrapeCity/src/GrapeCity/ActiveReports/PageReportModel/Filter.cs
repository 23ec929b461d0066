/*
 * Describes one row filter: an expression, a comparison operator and a list of value expressions.
 * Validate checks how many values the operator needs and parses the expression and each value. It
 * also applies extra rules chosen by a FilterSource entry that a caller puts in the validation
 * context, as DataSet.Validate does with "DataSet". In final validation mode it also checks that
 * literal TopN/BottomN and TopPercent/BottomPercent values are numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	[Serializable]
	public sealed class Filter : IValidateable
	{
		private FilterOperator _operator;

		private ExpressionInfo _filterExpression;

		private readonly ExpressionInfoCollection _filterValues;

		public ExpressionInfo FilterExpression
		{
			get
			{
				return _filterExpression;
			}
			set
			{
				_filterExpression = value;
			}
		}

		public FilterOperator Operator
		{
			get
			{
				return _operator;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(FilterOperator));
				_operator = value;
			}
		}

		public ExpressionInfoCollection FilterValues
		{
			get
			{
				return _filterValues;
			}
		}

		/// <summary>
		/// Starts with an empty expression and no values, so a new filter fails Validate until both
		/// are set; Operator keeps its default value.
		/// </summary>
		public Filter()
		{
			_filterExpression = ExpressionInfo.EmptyString;
			_filterValues = new ExpressionInfoCollection();
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			string text = "";
			if (FilterExpression == null || FilterExpression.IsEmptyString)
			{
				ValidationReportException validationReportException = ValidationReportException.MissingRequiredElement("Filter", "FilterExpression");
				list.Add(new ValidationEntry(Severity.Error, validationReportException.Message, validationReportException, this));
			}
			// The count checks below overlap with this one, so an empty value list also triggers
			// the operator's own count error: Between needs exactly 2 values, In at least 1, and
			// every other operator exactly 1.
			if (FilterValues.Count == 0)
			{
				ValidationReportException validationReportException2 = ValidationReportException.MissingRequiredElement("Filter", "FilterValues");
				list.Add(new ValidationEntry(Severity.Error, validationReportException2.Message, validationReportException2, this));
			}
			if (Operator != FilterOperator.Between && Operator != FilterOperator.In && FilterValues.Count != 1)
			{
				string bpql_ = Resources.bpql;
				list.Add(new ValidationEntry(Severity.Error, bpql_, new InvalidOperationException(bpql_), this));
			}
			if (Operator == FilterOperator.Between && FilterValues.Count != 2)
			{
				string bpqn_ = Resources.bpqn;
				list.Add(new ValidationEntry(Severity.Error, bpqn_, new InvalidOperationException(bpqn_), this));
			}
			if (Operator == FilterOperator.In && FilterValues.Count < 1)
			{
				string bpqm_ = Resources.bpqm;
				list.Add(new ValidationEntry(Severity.Error, bpqm_, new InvalidOperationException(bpqm_), this));
			}
			// The source stays empty unless a caller put FilterSource in the context, and only
			// then are the source-specific rules below applied.
			if (context.ContextualInformation.Contains("FilterSource"))
			{
				text = (context.ContextualInformation["FilterSource"] as string);
			}
			ReportComponentValidation.ValidateExpression(FilterExpression, list, context, "InvalidFilterExpression", new object[]
			{
				"Filter",
				"FilterExpression",
				FilterExpression
			}, Severity.Error, this, false);
			if (!string.IsNullOrEmpty(text))
			{
				// Matched ignoring case: a filter under a data set or data region may not use
				// aggregates, while a filter under a grouping may not use RunningValue or
				// RowNumber.
				if (string.Compare(text, "dataset", true, CultureInfo.InvariantCulture) == 0 || string.Compare(text, "dataregion", true, CultureInfo.InvariantCulture) == 0)
				{
					if (FilterExpression != null && FilterExpression.ContainsAggregates())
					{
						string text2 = string.Format(Resources.bppu, FilterExpression);
						list.Add(new ValidationEntry(Severity.Error, text2, new InvalidOperationException(text2), this));
					}
				}
				else if (string.Compare(text, "grouping", true, CultureInfo.InvariantCulture) == 0 && FilterExpression.ContainsRunningValueOrRowNumber())
				{
					string text3 = string.Format(Resources.bpqq, FilterExpression);
					list.Add(new ValidationEntry(Severity.Error, text3, new InvalidOperationException(text3), this));
				}
			}
			foreach (ExpressionInfo expressionInfo in FilterValues)
			{
				// Empty values get no expression or source checks here, though the count checks
				// above still counted them.
				if (!expressionInfo.IsEmptyString)
				{
					ReportComponentValidation.ValidateExpression(expressionInfo, list, context, "InvalidFilterExpressionValueExpression", new object[]
					{
						"Filter",
						"Value",
						expressionInfo
					}, Severity.Error, this, false);
					if (text.Length > 0)
					{
						if (string.Compare(text, "dataset", true, CultureInfo.InvariantCulture) == 0 || string.Compare(text, "dataregion", true, CultureInfo.InvariantCulture) == 0)
						{
							if (expressionInfo.ContainsAggregates())
							{
								string text7 = string.Format(Resources.bppu, expressionInfo);
								list.Add(new ValidationEntry(Severity.Error, text7, new InvalidOperationException(text7), this));
							}
						}
						else if (string.Compare(text, "grouping", true, CultureInfo.InvariantCulture) == 0 && expressionInfo.ContainsRunningValueOrRowNumber())
						{
							string text4 = string.Format(Resources.bpqq, expressionInfo);
							list.Add(new ValidationEntry(Severity.Error, text4, new InvalidOperationException(text4), this));
						}
					}
				}
			}
			// Only in final mode: a literal TopN or BottomN value must parse as an int unless its
			// result type is Integer. For example, "5" passes and "5.5" fails; expression values
			// are not checked.
			if (context.Mode == ValidationMode.Final && (Operator == FilterOperator.TopN || Operator == FilterOperator.BottomN))
			{
				foreach (ExpressionInfo expressionInfo2 in FilterValues)
				{
					int num;
					if (!expressionInfo2.IsExpression && !int.TryParse((string)expressionInfo2, out num) && expressionInfo2.ResultType != ExpressionResultType.Integer)
					{
						string text5 = string.Format(Resources.bpsz, expressionInfo2);
						list.Add(new ValidationEntry(Severity.Error, text5, new InvalidOperationException(text5), this));
					}
				}
			}
			// Literal percent values are parsed as float with the invariant culture and
			// NumberStyles.Any, so "12.5" passes and "abc" fails; values whose result type is
			// Integer or Float also pass.
			if (context.Mode == ValidationMode.Final && (Operator == FilterOperator.TopPercent || Operator == FilterOperator.BottomPercent))
			{
				foreach (ExpressionInfo expressionInfo3 in FilterValues)
				{
					float num2;
					if (!expressionInfo3.IsExpression && !float.TryParse((string)expressionInfo3, NumberStyles.Any, CultureInfo.InvariantCulture, out num2) && expressionInfo3.ResultType != ExpressionResultType.Integer && expressionInfo3.ResultType != ExpressionResultType.Float)
					{
						string text6 = string.Format(Resources.bpta, expressionInfo3);
						list.Add(new ValidationEntry(Severity.Error, text6, new InvalidOperationException(text6), this));
					}
				}
			}
			return list.ToArray();
		}
	}
}
