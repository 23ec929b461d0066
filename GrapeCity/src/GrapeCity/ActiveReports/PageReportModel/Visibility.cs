using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines the visibility for properties of an item, or parent groupings within Page Report.
	/// </summary>
	/// <seealso cref="GrapeCity.ActiveReports.PageReportModel.IValidateable" />
	[Serializable]
	public sealed  class Visibility : IValidateable
	{
		private string _toggleItem;

		/// <summary>
		/// Items are visible by default; Hidden starts as the constant false.
		/// </summary>
		private ExpressionInfo _hidden = ExpressionInfo.Parse("false");

		/// <summary>
		/// Initializes a new instance of the <see cref="Visibility" /> class.
		/// </summary>
		public Visibility()
		{
		}

		/// <summary>
		/// Gets or sets an <see cref="ExpressionInfo"/> that is used to evaluate whether
		/// this item is initially hidden in the Web report viewer.
		/// </summary>
		public ExpressionInfo Hidden
		{
			get
			{
				return _hidden;
			}
			set
			{
				// The field is written only after ValidateBoolean returns.
				ReportValidator.ValidateBoolean(value);
				this._hidden = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the report item that toggles the visibility of this item.
		/// </summary>
		/// <value>The name of the toggling report item; never null.</value>
		public string ToggleItem
		{
			// The field may hold null, since the setter stores null as is. The getter turns it
			// into an empty string.
			get { return _toggleItem ?? ""; }
			set { _toggleItem = value; }
		}

		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext" />, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry" />). This is not null.</returns>
		/// <exception cref="System.ArgumentNullException">context</exception>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> validationErrors = new List<ValidationEntry>();

			// The current entry on the component stack is taken as the item this Visibility
			// belongs to. Any other kind of component skips the item checks.
			var reportItem = context.ComponentStack.Current as ReportItem;

			bool isInPageHeaderFooter = false;

			// An item with no parent is treated as outside any page header or footer.
			if (reportItem != null && reportItem.Parent != null)
				isInPageHeaderFooter = ReportComponentValidation.IsControlInPageHeaderFooter(reportItem.Parent, context, reportItem.Name);

			ReportComponentValidation.AddExpressionWarningFlagged(Hidden, validationErrors, context, "InvalidHiddenExpression", new object[] { "Visibility", "Hidden", Hidden }, this, true);

			// Inside a page header or footer, Hidden may reference other report items. Everywhere
			// else any such reference is an error.
			if (reportItem != null && !isInPageHeaderFooter)
			{
				// Checking whether an expression contains reference to a textbox. These cannot be made in the report item being hidden
				if (Hidden.GetReferencedReportItems().Length > 0)
				{
					var ex = new ValidationReportException(ValidationReportException.ErrorCodes.InvalidUsingReportItemReference, String.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.ReportItemInVisibilityExpression, reportItem.Name));
					// The item name is also stored in the exception Data under "Name", so readers
					// can get it without parsing the message.
					ex.Data["Name"] = reportItem.Name;
					validationErrors.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
				}
			}

			return validationErrors.ToArray();
		}
	}
}
