using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel {
	using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
	/// <summary>
	/// Grouping definition of a dataset.
	/// </summary>
	[Serializable]
    public sealed class Grouping: IValidateable
    {
		private bool _newSection;
		private bool _printFooterAtBottom;
		/// <summary>
		/// Expression properties start as the empty expression instead of null, so validation and
		/// expression listing can read them without a null check.
		/// </summary>
		private ExpressionInfo _label = ExpressionInfo.EmptyString;
		private readonly ExpressionInfoCollection _groupExpressions = new ExpressionInfoCollection();
		private Custom _custom = new Custom();
		private readonly IList<Filter> _filters = new List<Filter>();
		/// <summary>
		/// String properties are never null: each setter turns null into an empty string.
		/// </summary>
		private string _name = "";
		private ExpressionInfo _parent = ExpressionInfo.EmptyString;
		private string _dataElementName = "";
		private string _dataCollectionName = "";
		private DataElementOutput _dataElementOutput = DataElementOutput.Output;
		private string _domainScope = "";
		private PageBreak _pageBreak = new PageBreak();
		private ExpressionInfo _pageName = ExpressionInfo.EmptyString;
		private readonly List<Variable> _variables = new List<Variable>();

		/// <summary>
		/// Instantiates a new <See cref="Grouping"/>
		/// </summary>
		public Grouping()
		{ }

		/// <summary>
		/// Label expression of the group.
		/// </summary>
		public ExpressionInfo Label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
			}
		}

		/// <summary>
		/// True if each group starts a new section.
		/// </summary>
		public bool NewSection
		{
			get
			{
				return _newSection;
			}
			set
			{
				_newSection = value;
			}
		}

		/// <summary>
		/// Expressions the data is grouped by.
		/// </summary>
		public ExpressionInfoCollection GroupExpressions
		{
			get
			{
				return _groupExpressions;
			}
		}

		/// <summary>
		/// Custom information for the grouping.
		/// </summary>
		public Custom Custom
		{
			get
			{
				return _custom;
			}
			set
			{
				_custom = value;
			}
		}

		/// <summary>
		/// Collection of filters for grouping.
		/// </summary>
		public IList<Filter> Filters
		{
			get
			{
				return _filters;
			}
		}

		/// <summary>
		/// Grouping name.
		/// </summary>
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

		/// <summary>
		/// Group parent expression.
		/// </summary>
		public ExpressionInfo Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}

		/// <summary>
		/// Group footer at bottom of page
		/// </summary>
		public bool PrintFooterAtBottom
		{
			get
			{
				return _printFooterAtBottom;
			}
			set
			{
				_printFooterAtBottom = value;
			}
		}

		/// <summary>
		/// Name of element for group data
		/// </summary>
		public string DataElementName
		{
			get
			{
				return _dataElementName;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_dataElementName = value;
			}
		}

		/// <summary>
		/// Name of element for collection of group data
		/// </summary>
		public string DataCollectionName
		{
			get
			{
				return _dataCollectionName;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_dataCollectionName = value;
			}
		}

		/// <summary>
		/// Data elements explicitly included into the output
		/// </summary>
		public DataElementOutput DataElementOutput
		{
			get
			{
				return _dataElementOutput;
			}
			set
			{
				// The value is checked against the enum before it is stored, so an undefined value
				// never replaces the current one.
				ReportValidator.ValidateEnum(value, typeof(DataElementOutput));
				_dataElementOutput = value;
			}
		}

		/// <summary>
		/// Defines Data Domains
		/// </summary>
		public string DomainScope
		{
			get
			{
				return _domainScope;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_domainScope = value;
			}
		}

		/// <summary>
		/// Grouping PageBreak.
		/// </summary>
		public PageBreak PageBreak
		{
			get
			{
				return _pageBreak;
			}
			set
			{
				_pageBreak = value;
			}
		}

		/// <summary>
		/// String to control page naming
		/// </summary>
		public ExpressionInfo PageName
		{
			get
			{
				return _pageName;
			}
			set
			{
				_pageName = value;
			}
		}

		/// <summary>
		/// Collection of defined variables.
		/// </summary>
		public List<Variable> Variables
		{
			get
			{
				return _variables;
			}
		}

		/// <summary>
		/// Validation of the grouping.
		/// </summary>
		/// <param name="context">Validation context.</param>
		/// <returns>Collection of validation messages.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// A null context has no name validator or contextual information to work with, so it
			// is rejected before any entry is collected.
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}
			var entries = new List<ValidationEntry>();
			if (!context.NameValidator.ValidateName(this.Name, NameType.Grouping))
			{
				var e = ValidationReportException.InvalidGroupingName(this.Name);
				entries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			// A collection holding only one empty expression counts as missing, so a freshly added
			// blank expression does not satisfy the required element.
			if (this.GroupExpressions == null || this.GroupExpressions.Count == 0 ||
				(this.GroupExpressions.Count == 1 && this.GroupExpressions[0] == ExpressionInfo.EmptyString))
			{
				var e = ValidationReportException.MissingRequiredElement("Grouping", "GroupExpressions");
				entries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			ReportComponentValidation.AddExpressionWarning(this.Label, entries, context, "InvalidGroupingExpression", new object[] { this.Name, "Label", this.Label }, this);
			ReportComponentValidation.AddExpressionWarning(this.Parent, entries, context, "InvalidGroupingExpression", new object[] { this.Name, "parent", this.Parent }, this);

			// A parent expression builds a recursive hierarchy and is reported as an error when
			// more than one group expression is present; a null or empty parent skips the check.
			if (this.Parent != null && this.Parent != ExpressionInfo.EmptyString && this.GroupExpressions != null && this.GroupExpressions.Count > 1)
			{
				var e = ValidationReportException.InvalidGroupingParent(this.Name);
				entries.Add(new ValidationEntry(Severity.Error, e.Message, e, this));
			}

			// Filters read the "FilterSource" key while validating, so it is added before the loop
			// and removed after it. An exception thrown by a filter skips the removal and leaves
			// the key in the context, and a key left by an earlier run makes this Add fail on the
			// next run.
			context.ContextualInformation.Add("FilterSource", "Grouping");
			foreach (var filter in this.Filters)
			{
				entries.AddRange(filter.Validate(context));
			}
			context.ContextualInformation.Remove("FilterSource");

			if (this.GroupExpressions != null)
			{
				foreach (var exp in this.GroupExpressions)
				{
					// Empty expressions are skipped here because the missing-expression case is
					// already reported above.
					if (exp == ExpressionInfo.EmptyString)
						continue;
					ReportComponentValidation.AddExpressionWarningFlagged(exp, entries, context, "InvalidGroupingExpression", new object[] { this.Name, "GroupExpression", exp }, this, false);
					// A group expression that contains an aggregate is an error rather than a
					// warning.
					if (exp.ContainsAggregates())
					{
						var err = string.Format(AssemblyResources.Resources.TheGrouping0containsGroupExpression1ThisExpre, this.Name, exp);
						entries.Add(new ValidationEntry(Severity.Error, err, new InvalidOperationException(err), this));
					}
				}
			}

			return entries.ToArray();
		}

		/// <summary>
		/// Lists the group expressions first, then Label, Parent and PageName, then one filter
		/// expression per filter. Empty or null entries are not removed.
		/// </summary>
		internal ExpressionInfo[] GetExpressions()
		{
			return GroupExpressions.Concat(new[] { Label, Parent, PageName })
				.Concat(Filters.Select(f => f.FilterExpression))
				.ToArray();
		}
    }

	/// <summary>
	/// Variable defined in the report.
	/// </summary>
	public class Variable
	{
		private bool _writable;
		private string _name = "";
		private ExpressionInfo _value = ExpressionInfo.EmptyString;

		/// <summary>
		/// Variable name.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if(value == null)
				{
					value = "";
				}
				_name = value;
			}
		}

		/// <summary>
		/// Variable value expression.
		/// </summary>
		public ExpressionInfo Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// True if variable is writable.
		/// </summary>
		public bool Writable
		{
			get
			{
				return _writable;
			}
			set
			{
				_writable = value;
			}
		}
	}

	/// <summary>
	/// Contains names for custom report items.
	/// </summary>
    public class CustomReportItemNames
    {
		/// <summary>
		/// Naming for banded list element.
		/// </summary>
		public const string BandedList = "BandedList";

		/// <summary>
		/// Naming for barcode element.
		/// </summary>
		public const string Barcode = "Barcode";

		/// <summary>
		/// Naming for bullet list element.
		/// </summary>
		public const string Bullet = "Bullet";

		/// <summary>
		/// Naming for calendar element.
		/// </summary>
		public const string Calendar = "Calendar";

		/// <summary>
		/// Naming for formatted text element.
		/// </summary>
		public const string FormattedText = "FormattedText";

		/// <summary>
		/// Naming for input field element.
		/// </summary>
		public const string InputField = "InputField";

		/// <summary>
		/// Naming for sparkline element.
		/// </summary>
		public const string Sparkline = "Sparkline";

		/// <summary>
		/// Naming for content placeholder element.
		/// </summary>
		public const string ContentPlaceHolder = "ContentPlaceHolder";
    }
}
