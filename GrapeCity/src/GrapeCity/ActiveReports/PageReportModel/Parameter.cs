using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a query parameter.
	/// </summary>
	/// <seealso cref="IValidateable" />
	[Serializable]
	public sealed  class Parameter : IValidateable
	{
		/// <summary>
		/// Value starts as an empty string, which Validate reports as a missing element until a
		/// real expression is set.
		/// </summary>
		private ExpressionInfo _value = ExpressionInfo.EmptyString;
		/// <summary>
		/// Omit starts as the constant false, which matches its DefaultValue(false) attribute.
		/// </summary>
		private ExpressionInfo _omit = ExpressionInfo.Parse("false");
		private string _name = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="Parameter" /> class.
		/// </summary>
		public Parameter()
		{
		}

		/// <summary>
		/// Gets or sets an <see cref="ExpressionInfo"/> reference to a data source which provides the values for this parameter. 
		/// </summary>
		/// <value>The value.</value>
		public ExpressionInfo Value
		{
			get { return _value; }
			// No check is made on assignment. Validate treats a null Value the same as an empty
			// one.
			set { _value = value; }
		}

		/// <summary>
		/// Gets or sets a boolean expression indicating whether this parameter should be passed 
		/// to the data source when the report is processed. Default is false.
		/// </summary>
		/// <value>The omit.</value>
		[ExpressionBaseType(typeof(bool)), DefaultValue(false)]
		public ExpressionInfo Omit
		{
			get { return _omit; }
			set
			{
				// The field is written only after ValidateBoolean returns.
				ReportValidator.ValidateBoolean(value);
				_omit = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the parameter.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return _name; }
			set
			{
				// Null is stored as an empty string, so Name.Length in Validate never sees null.
				if (value == null)
					value = "";
				_name = value;
			}
		}

		/// <summary>
		/// Validates this object model according to the specification.
		/// </summary>
		/// <param name="context">The context <see cref="ValidationContext"/>, which contains intermediate state for all validations which can be used to check the object model. </param>
		/// <returns>An array of validation conditions (<see cref="ValidationEntry"/>). This is not null.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			List<ValidationEntry> validationErrors = new List<ValidationEntry>();

			// Expression warnings come before the required-element errors. The message arguments
			// are the parameter name, the property label and the expression.
			ReportComponentValidation.AddExpressionWarning(Value, validationErrors, context, "InvalidParameterExpression", new object[] { Name, "Value", Value }, this);
			ReportComponentValidation.AddExpressionWarning(Omit, validationErrors, context, "InvalidParameterExpression", new object[] { Name, "Omit", Omit }, this);

			// An empty name, whether assigned or defaulted, is an error.
			if (Name.Length == 0)
			{
				ValidationReportException ex = ValidationReportException.MissingRequiredElement("Parameter", "Name");
				validationErrors.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}

			// A null Value and an empty Value both count as a missing required element.
			if (Value == null || Value.IsEmptyString)
			{
				ValidationReportException ex = ValidationReportException.MissingRequiredElement("Parameter", "Value");
				validationErrors.Add(new ValidationEntry(Severity.Error, ex.Message, ex, this));
			}
			return validationErrors.ToArray();
		}
	}
}
