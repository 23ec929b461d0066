using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Action with which to navigate from this item.
	/// </summary>
	[Serializable]
	public sealed class Action : IValidateable
	{

		/// <summary>
		/// Bookmark to which to navigate. Return value must be a valid bookmark (all leading/trailing spaces are removed).
		/// </summary>
		public ExpressionInfo BookmarkLink { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Settings with which to navigate to an external report.
		/// </summary>
		public Drillthrough Drillthrough { get; set; } = new Drillthrough();
		/// <summary>
		/// Hyperlink for navigating from this Action.
		/// </summary>
		public ExpressionInfo Hyperlink { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Create a new Action.
		/// </summary>
		public Action() { }

		/// <exclude />
		public SliceAction Slice { get; set; }

		/// <exclude />
		public ApplyParametersAction ApplyParameters { get; set; }

		/// <summary>
		/// Validate this report Action.
		/// </summary>
		/// <param name="context">The ValidationContext used to validate this Action.</param>
		/// <returns>A collection of validation entries for the parts of this Action that failed validation.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var results = new List<ValidationEntry>();

			// These checks run even when the expressions are empty, so any errors from the
			// expression validator come before the navigation rules below.
			ExpressionValidator.Validate(BookmarkLink, results, context, "InvalidUnnamedElementExpression", new object[] { "Action", "BookmarkLink", BookmarkLink }, this);
			ExpressionValidator.Validate(Hyperlink, results, context, "InvalidUnnamedElementExpression", new object[] { "Action", "Hyperlink", Hyperlink }, this);

			// BookmarkLink and Drillthrough are Exclusive
			if (BookmarkLink != null && !BookmarkLink.IsEmptyString && !Drillthrough.ReportName.IsEmptyString)
			{
				string message = Resources.edg;
				results.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// Drillthrough is validated every time, while Slice only when it is set.
			// ApplyParameters is never validated from here.
			results.AddRange(Drillthrough.Validate(context));
			if (Slice != null)
				results.AddRange(Slice.Validate(context));
			return results.ToArray();
		}
	}

	/// <exclude />
	public sealed class ApplyParametersAction : IValidateable
	{
		/// <exclude />
		public ApplyParametersCollection Parameters { get; } = new ApplyParametersCollection();

		/// <exclude />
		public ApplyParametersAction() { }

		/// <exclude />
		public ExpressionInfo TargetBookmark { get; set; }

		/// <exclude />
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var results = new List<ValidationEntry>();

			// An ApplyParameters action with no parameters is an error. Each parameter that is
			// present must also have a name.
			if (Parameters.Count == 0)
			{
				var exception = ValidationReportException.MissingRequiredElement("ApplyParameters", "Parameters");
				results.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
			}

			foreach (var parameter in Parameters)
			{
				// Only the Name is checked. Value and Type are not checked.
				if (string.IsNullOrEmpty(parameter.Name))
				{
					var exception = ValidationReportException.MissingRequiredElement("Parameter", "Name");
					results.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
				}
			}

			return results.ToArray();
		}
	}

	/// <exclude />
	public sealed class ApplyParametersCollection : System.Collections.ObjectModel.Collection<ApplyParameter> { }

	/// <exclude />
	public sealed class ApplyParameter
	{
		/// <exclude />
		public string Name { get; set; }
		/// <exclude />
		public ExpressionInfo Value { get; set; }
		/// <exclude />
		public ApplyParameterType Type { get; set; }
	}

	/// <summary>
	/// Settings with which to navigate to an external report on drill action.
	/// </summary>
	[Serializable]
	public sealed class Drillthrough : IValidateable
	{
		private ExpressionInfo _reportName = ExpressionInfo.EmptyString;
		private readonly ParameterCollection _parameters = new ParameterCollection();

		/// <summary>
		///   Create a new <see cref="Drillthrough" />.
		/// </summary>
		public Drillthrough()
		{
		}

		/// <summary>
		/// Name of the external report, including the extension, to drillthrough to. Use a relative path to the report that
		/// initially referenced this report.
		/// </summary>
		public ExpressionInfo ReportName
		{
			get => _reportName;
			// Null is stored as EmptyString, so IsEmptyString in Validate cannot hit a null
			// reference.
			set => _reportName = value ?? ExpressionInfo.EmptyString;
		}
		
		/// <summary>
		/// Gets a list of parameters.
		/// </summary>
		/// <value>A collection of report parameter values to pass to the target report.</value>
		public ParameterCollection Parameters => _parameters;

		/// <summary>
		/// Validate this Drillthrough.
		/// </summary>
		/// <param name="context">The ValidationContext used to validate this Drillthrough.</param>
		/// <returns>A collection of validation entries for the parts of this Drillthrough that failed validation.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var results = new List<ValidationEntry>();

			// ReportName is required only when parameters are passed. An empty drillthrough with
			// no parameters is the normal default and gives no error.
			if (Parameters.Count > 0)
			{
				if (ReportName.IsEmptyString)
				{
					var exception = ValidationReportException.MissingRequiredElement("Drillthrough", "ReportName");
					results.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
				}
			}

			return results.ToArray();
		}
	}

	/// <exclude />
	public sealed class SliceAction : IValidateable
	{
		/// <exclude />
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			var results = new List<ValidationEntry>();

			// A slice action with no slicers is an error. Every slicer must also have a non-empty
			// name.
			if (Slicers.Count == 0)
			{
				var exception = ValidationReportException.MissingRequiredElement("Slicer", "Slicers");
				results.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
			}

			foreach (var slicer in Slicers)
			{
				if (string.IsNullOrEmpty(slicer.Name))
				{
					var exception = ValidationReportException.MissingRequiredElement("Slicer", "Name");
					results.Add(new ValidationEntry(Severity.Error, exception.Message, exception, this));
				}
			}

			return results.ToArray();
		}

		/// <exclude />
		public SlicersCollection Slicers { get; } = new SlicersCollection();

		/// <exclude />
		public SliceAction() {}
	}

	/// <exclude />
	public sealed class SlicersCollection : System.Collections.ObjectModel.Collection<Slicer> { }

	/// <exclude />
	public sealed class Slicer
	{
		/// <exclude />
		public string Name { get; set; }
		/// <exclude />
		public ExpressionInfo Value { get; set; }
		/// <exclude />
		public SliceType Type { get; set; }
	}
}
