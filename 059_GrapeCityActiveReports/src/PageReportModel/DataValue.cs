/*
 * Holds a pair of expressions, a name and a value, and checks both through the shared expression
 * validator. Validate checks Value first and Name second. Each check uses the same message key,
 * with arguments that name this element and the property being checked.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections;
	using GrapeCity.ActiveReports.Core.Rdl.Serializers;
	using GrapeCity.ActiveReports.Rdl.Validation;
	using GrapeCity.Enterprise.Data.Expressions;

	[Serializable]
	public sealed class DataValue : IValidateable
	{
		/// <summary>
		/// Both fields start as empty string expressions. The setters below store whatever they are
		/// given, with no null substitution.
		/// </summary>
		ExpressionInfo _name = ExpressionInfo.EmptyString;
		ExpressionInfo _value = ExpressionInfo.EmptyString;

		public DataValue()
		{
		}

		public ExpressionInfo Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public ExpressionInfo Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var result = new ArrayList();

			ExpressionValidator.ValidateExpression(Value, result, context, "InvalidUnnamedElementExpression", new object[] { nameof(DataValue), nameof(Value), Value.Expression }, this);
			ExpressionValidator.ValidateExpression(Name, result, context, "InvalidUnnamedElementExpression", new object[] { nameof(DataValue), nameof(Name), Name.Expression }, this);

			return (ValidationEntry[])result.ToArray(typeof(ValidationEntry));
		}
	}
}
