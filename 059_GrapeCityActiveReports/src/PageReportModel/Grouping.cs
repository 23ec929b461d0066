/*
 * Holds one grouping of a page report: its group expressions, label, parent, filters, interactive
 * filters, page break, page name, variables and data-output names. The constructor fills every
 * collection and default, and the string setters turn null into an empty string, so those
 * properties never return null. Validate gathers problems as ValidationEntry items instead of
 * throwing (only a null context throws). It checks the name, the group expressions, the parent and
 * each filter, in that order. GetExpressions flattens the grouping's expressions into one array.
 * Variable is a plain holder for a name, a value expression and a writable flag.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	[Serializable]
	public sealed class Grouping : IValidateable
	{
		private bool _newSection;

		private bool _printFooterAtBottom;

		private ExpressionInfo _label = ExpressionInfo.EmptyString;

		private readonly ExpressionInfoCollection _groupExpressions;

		private Custom _custom;

		private readonly IList<Filter> _filters;

		private readonly IList<InteractiveFilter> _interactiveFilters;

		private string _name;

		private ExpressionInfo _parent;

		private string _dataElementName;

		private string _dataCollectionName;

		private DataElementOutput _dataElementOutput;

		private string _domainScope;

		private PageBreak _pageBreak;

		private ExpressionInfo _pageName;

		private readonly List<Variable> _variables;

		/// <summary>
		/// Sets the defaults: empty strings for the name and data names, EmptyString for Parent and
		/// PageName, Output for DataElementOutput, and empty collections. Enabled is not set here,
		/// so it starts as null.
		/// </summary>
		public Grouping()
		{
			_groupExpressions = new ExpressionInfoCollection();
			_custom = new Custom();
			_filters = new List<Filter>();
			_interactiveFilters = new InteractiveFiltersCollection();
			_name = "";
			_parent = ExpressionInfo.EmptyString;
			_dataElementName = "";
			_dataCollectionName = "";
			_dataElementOutput = DataElementOutput.Output;
			_domainScope = "";
			_pageBreak = new PageBreak();
			_pageName = ExpressionInfo.EmptyString;
			_variables = new List<Variable>();
		}

		public ExpressionInfo Enabled { get; set; }

		public ExpressionInfo Label
		{
			get => _label;
			set => _label = value;
		}

		public bool NewSection
		{
			get => _newSection;
			set => _newSection = value;
		}

		public IList<ExpressionInfo> GroupExpressions => _groupExpressions;

		public Custom Custom
		{
			get => _custom;
			set => _custom = value;
		}

		public IList<Filter> Filters => _filters;

		public IList<InteractiveFilter> InteractiveFilters => _interactiveFilters;

		public string Name
		{
			get => _name;
			// Null is stored as "", so the name validator in Validate always receives a string.
			set
			{
				if (value == null)
				{
					value = "";
				}

				_name = value;
			}
		}

		/// <summary>
		/// Unlike Name, this setter accepts null, which is why Validate tests Parent for null
		/// before comparing it.
		/// </summary>
		public ExpressionInfo Parent
		{
			get => _parent;
			set => _parent = value;
		}

		public bool PrintFooterAtBottom
		{
			get => _printFooterAtBottom;
			set => _printFooterAtBottom = value;
		}

		public string DataElementName
		{
			get => _dataElementName;
			set
			{
				_dataElementName = value ?? "";
			}
		}

		public string DataCollectionName
		{
			get => _dataCollectionName;
			set
			{
				_dataCollectionName = value ?? "";
			}
		}

		public DataElementOutput DataElementOutput
		{
			get => _dataElementOutput;
			set
			{
				// The value is checked before it is stored.
				PageReportModel.Validation.ValidationUtils.ValidateEnum(value, typeof(DataElementOutput));
				_dataElementOutput = value;
			}
		}

		public string DomainScope
		{
			get => _domainScope;
			set
			{
				_domainScope = value ?? "";
			}
		}

		public PageBreak PageBreak
		{
			get => _pageBreak;
			set => _pageBreak = value;
		}

		public ExpressionInfo PageName
		{
			get => _pageName;
			set => _pageName = value;
		}

		public List<Variable> Variables => _variables;
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var validationEntries = new List<ValidationEntry>();

			// The name is checked against the rules the context's NameValidator applies to
			// NameType.Grouping.
			if (!context.NameValidator.ValidateName(Name, NameType.Grouping))
			{
				var exception = ValidationReportException.InvalidGroupingName(Name);
				validationEntries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
			}

			// A list holding a single EmptyString counts as missing. For example, [EmptyString] is
			// reported, but [EmptyString, "=Fields!A.Value"] is not, because its count is 2.
			if (GroupExpressions == null
				|| GroupExpressions.Count == 0
				|| (GroupExpressions.Count == 1 && GroupExpressions[0] == ExpressionInfo.EmptyString))
			{
				var exception = ValidationReportException.MissingRequiredElement("Grouping", "GroupExpressions");
				validationEntries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
			}

			ExpressionValidator.Validate(Label, validationEntries, context, "InvalidGroupingExpression", new object[] { Name, "Label", Label }, this);
			ExpressionValidator.Validate(Parent, validationEntries, context, "InvalidGroupingExpression", new object[] { Name, "parent", Parent }, this);
			// A parent is accepted only when there is at most one group expression. With two or
			// more group expressions and a non-empty Parent, the error is reported.
			if (Parent != null && Parent != ExpressionInfo.EmptyString && GroupExpressions != null &&
				GroupExpressions.Count > 1)
			{
				var exception = ValidationReportException.InvalidGroupingParent(Name);
				validationEntries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
			}

			// Each filter is validated while "FilterSource" is set to "Grouping", so the filter's
			// own checks can tell where it came from. The key is removed once the loop ends.
			context.ContextualInformation.Add("FilterSource", "Grouping");
			foreach (Filter filter in Filters)
			{
				validationEntries.AddRange(filter.Validate(context));
			}

			context.ContextualInformation.Remove("FilterSource");
			if (GroupExpressions != null)
				foreach (var value in GroupExpressions)
			{
				// Empty entries are skipped here; an all-empty single entry was already reported
				// as missing above.
				if (value == ExpressionInfo.EmptyString)
				{
					continue;
				}

				ExpressionValidator.ValidateExpression(value, validationEntries, context, "InvalidGroupingExpression", new object[] { Name, "GroupExpression", value }, this, false);
				// Group expressions must not contain aggregates. The resource message is formatted
				// with the grouping name and the offending expression.
				if (value.ContainsAggregates())
				{
					var message = string.Format(Resources.eev, Name, value);
					validationEntries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
				}
			}

			return validationEntries.ToArray();
		}

		/// <summary>
		/// The order is the group expressions, then Label, Parent and PageName, then each filter's
		/// FilterExpression. Nothing removes null entries, and interactive filters and variables
		/// are not included.
		/// </summary>
		internal ExpressionInfo[] GetExpressions()
		{
			return GroupExpressions
				.Concat(new[] { Label, Parent, PageName })
				.Concat(Filters.Select(f => f.FilterExpression)).ToArray();
		}
	}

	/// <summary>
	/// Name is normalized from null to "", but Value keeps whatever is assigned, including null.
	/// </summary>
	public class Variable
	{
		private bool _writable;

		private string _name = "";

		private ExpressionInfo _value = ExpressionInfo.EmptyString;

		public Variable()
		{
		}

		public string Name
		{
			get => _name;
			set
			{
				_name = value ?? "";
			}
		}

		public ExpressionInfo Value
		{
			get => _value;
			set => _value = value;
		}

		public bool Writable
		{
			get => _writable;
			set => _writable = value;
		}
	}
}
