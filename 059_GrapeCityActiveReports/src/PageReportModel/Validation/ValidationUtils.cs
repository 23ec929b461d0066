using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using ExpressionInfo=GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.PageReportModel.Validation
{
	/// <summary>
	/// Represents an utility which validates objects for invariants.
	/// </summary>
	public sealed class ValidationUtils
	{
		/// <summary>
		/// Lower bound for lengths checked without explicit limits; 160 inches is the matching
		/// upper bound.
		/// </summary>
		internal static readonly Length lengthMin = Length.Zero;
		internal static readonly Length lengthMax = new Length("160in");

		/// <summary>
		/// Validates the given value to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="min">The minimum value.</param>
		/// <param name="max">The maximum value.</param>
		/// <returns>The validated value.</returns>
		public static int ValidateInteger(int value, int min, int max)
		{
			// Both bounds are inclusive, so min and max themselves pass.
			if (value < min || value > max)
#pragma warning disable 612,618
				throw ReportDefinitionException.InvalidIntegerRange(min, max);
#pragma warning restore 612,618

			return value;
		}

		/// <summary>
		/// Validates the given value to be between 0 and <see cref="int.MaxValue"/>.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <returns>The validated value.</returns>
		public static int ValidateInteger(int value)
		{
			return ValidateInteger(value, 0, int.MaxValue);
		}

		/// <summary>
		/// Validates the given value to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="min">The minimum value.</param>
		/// <param name="max">The maximum value.</param>
		public static void ValidateInteger(int? value, int min, int max)
		{
			// A null value means the property is unset and needs no check.
			if (value.HasValue)
				ValidateInteger(value.Value, min, max);
		}

		/// <summary>
		/// Validates the given value to be between 0 and <see cref="int.MaxValue"/>.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		public static void ValidateInteger(int? value)
		{
			if (value.HasValue)
				ValidateInteger(value, 0, int.MaxValue);
		}

		/// <summary>
		/// Validates the given expression to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="expression">The <see cref="ExpressionInfo"/> containing the expression to be validated.</param>
		/// <param name="min">The minimum value.</param>
		/// <param name="max">The maximum value.</param>
		public static void ValidateInteger(ExpressionInfo expression, int min, int max)
		{
			// Only constant, non-empty expressions can be checked at design time; anything
			// evaluated at run time is skipped.
			if (expression == null || !expression.IsConstant || expression.IsEmptyString)
				return;

			int result;
			var value = expression.EvalConst();
			if (value == null)
				return;

			// Text that does not parse as an integer is let through here, so only numeric
			// constants outside the range raise an error.
			if (int.TryParse(value.ToString(), out result))
				ValidateInteger(result, min, max);
		}

		/// <summary>
		/// Validates the given value to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="min">The minimum value.</param>
		/// <param name="max">The maximum value.</param>
		public static void ValidateDouble(double value, double min, double max)
		{
			// The range from double.Epsilon to double.MaxValue means "positive, non-zero", so a
			// value below it gets that specific message instead of the generic range error.
			if (min == double.Epsilon && max == double.MaxValue && value < min)
#pragma warning disable 612,618
				throw ReportDefinitionException.PostiveNonZeroValueRequired();
#pragma warning restore 612,618
			// The generic range error is reused for doubles, with min and max passed as given.
			if (value < min || value > max)
#pragma warning disable 612,618
				throw ReportDefinitionException.InvalidIntegerRange(min, max);
#pragma warning restore 612,618
		}

		/// <summary>
		/// Bounds of double.MinValue and double.MaxValue make every parsed number pass, so this
		/// rejects nothing that parses.
		/// </summary>
		internal static void ValidateDouble(ExpressionInfo value)
		{
			ValidateDouble(value, double.MinValue, double.MaxValue);
		}


		/// <summary>
		/// Validates the given expression to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="expression">The <see cref="ExpressionInfo"/> containing the expression to be validated.</param>
		/// <param name="min">The minimum value.</param>
		/// <param name="max">The maximum value.</param>
		public static void ValidateDouble(ExpressionInfo expression, double min, double max)
		{
			if (expression == null || !expression.IsConstant || expression.IsEmptyString)
				return;

			double result;
			var value = expression.EvalConst();
			if (value == null)
				return;

			// The string form is parsed with the current culture, so a constant like "1.5" may
			// fail to parse under a comma-decimal culture and then go unchecked.
			if (double.TryParse(value.ToString(), out result))
				ValidateDouble(result, min, max);
		}

		/// <summary>
		/// Validates the given value to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="min">The minimum length.</param>
		/// <param name="max">The maximum length.</param>
		/// <param name="extraValues">
		/// One or more values which are also valid, e.g. because they cannot
		/// be compared to the minimum or maximum, or their absolute values are exceptionally high.</param>
		public static void ValidateLength(Length value, Length min, Length max, params Length[] extraValues)
		{
			if (extraValues != null)
			{
				// Extra values are tested before the empty and validity checks, so a listed value
				// is accepted even if it is invalid or out of range.
				if (extraValues.Any(value.Equals))
					return;
			}

			// An empty length counts as unset and is always accepted.
			if (value == Length.Empty)
				return;

			if (!value.IsValid)
				throw new InvalidLengthException(Resources.eff);

			// Comparing in twips lets values in different units be checked against each other,
			// e.g. 1in is 1440 twips against 160in at 230400.
			if (value.ToTwips() < min.ToTwips() || value.ToTwips() > max.ToTwips())
#pragma warning disable 612,618
				throw ReportDefinitionException.InvalidLengthUnitRange(min, max);
#pragma warning restore 612,618
		}

		/// <summary>
		/// Validates the given value to be between 0 and 160 inches.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="extraValues">
		/// One or more values which are also valid, e.g. because they cannot
		/// be compared to the minimum or maximum, or their absolute values are exceptionally high.</param>
		/// <returns>The validated value.</returns>
		public static Length ValidateLength(Length value, params Length[] extraValues)
		{
			ValidateLength(value, lengthMin, lengthMax, extraValues);
			return value;
		}

		/// <summary>
		/// Validates the given value to be not less than 0 
		/// and, unless there is no maximum, not greater than 160 inches.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="hasNoMaxValue">
		/// True if the property associated with this value has no maximum value.
		/// </param>
		public static void ValidateLength(Length value, bool hasNoMaxValue)
		{
			// Empty is checked first because it would otherwise fail the validity check.
			if (value == Length.Empty)
				return;

			// With a maximum, this call already covers validity and the 0 to 160 inch range; the
			// checks below then matter only when there is no maximum.
			if (!hasNoMaxValue)
				ValidateLength(value);

			if (!value.IsValid)
				throw new InvalidLengthException(Resources.eff);

			// The error reports float.MaxValue twips as the upper bound because there is no real
			// maximum here.
			if (value.ToTwips() < lengthMin.ToTwips())
				throw ReportDefinitionException.InvalidLengthUnitRange(
					lengthMin, Length.FromTwips(float.MaxValue, lengthMin.OriginalUnit));
		}

		/// <summary>
		/// Validates the given value to be between the specified minimum and maximum values.
		/// </summary>
		/// <param name="expression">The <see cref="ExpressionInfo"/> containing the expression to be validated.</param>
		/// <param name="min">The minimum length.</param>
		/// <param name="max">The maximum length.</param>
		public static void ValidateLength(ExpressionInfo expression, Length min, Length max)
		{
			if (expression == null)
				return;

			if (!expression.IsConstant || expression.IsEmptyString)
				return;

			var value = expression.EvalConst();
			if (value == null)
				return;

			var length = value.ToString();
			// An empty evaluated string is treated as unset, the same as an empty length.
			if (length.Length <= 0)
				return;

			// Surrounding whitespace is trimmed before conversion so padded constants still parse.
			ValidateLength((Length)length.Trim(), min, max);
		}

		/// <summary>
		/// Validates the given value to be between 0 and 160 inches.
		/// </summary>
		/// <param name="expression">The <see cref="ExpressionInfo"/> containing the expression to be validated.</param>
		public static void ValidateLength(ExpressionInfo expression)
		{
			ValidateLength(expression, lengthMin, lengthMax);
		}

		/// <summary>
		/// Validates the given value to be a constant in the specified enumeration.
		/// </summary>
		/// <param name="value">The value to be validated.</param>
		/// <param name="type">The <see cref="Type"/> of the enumeration.</param>
		public static void ValidateEnum(object value, Type type)
		{
			// Enum.IsDefined throws if value is neither of the enum's type, its underlying type
			// nor a string, and string matching is case-sensitive.
			if (!Enum.IsDefined(type, value))
			{
				var exception = new InvalidEnumArgumentException(string.Format(Resources.eek, value.ToString(), type.Name));
				// The allowed names go into Data so callers can list valid choices alongside the
				// message.
				exception.Data["Values"] = Enum.GetNames(type);
				throw exception;
			}
		}

		/// <summary>
		/// Validates the given expression to be a constant in the specified enumeration.
		/// </summary>
		/// <param name="expression">The <see cref="ExpressionInfo"/> containing the expression to be validated.</param>
		/// <param name="type">The <see cref="Type"/> of the enumeration.</param>
		public static void ValidateEnum(ExpressionInfo expression, Type type)
		{
			ValidateEnum(expression, type, null);
		}

		/// <summary>
		/// Validates the given expression to be a constant in the specified enumeration.
		/// </summary>
		/// <param name="expression">The <see cref="ExpressionInfo"/> containing the expression to be validated.</param>
		/// <param name="type">The <see cref="Type"/> of the enumeration.</param>
		/// <param name="additionalValues">additional values for validation</param>
		public static void ValidateEnum(ExpressionInfo expression, Type type, System.Collections.Generic.IList<string> additionalValues)
		{
			if (expression == null || !expression.IsConstant)
				return;

			var value = expression.EvalConst();
			if (value == null)
				return;

			var temp = value.ToString();
			// Additional values match case-insensitively with the invariant culture, unlike the
			// case-sensitive enum name check that follows.
			if (additionalValues != null && additionalValues.Any(s => string.Compare(s, temp, StringComparison.InvariantCultureIgnoreCase) == 0))
				return;

			// An empty string counts as unset and is not checked against the enum.
			if (temp.Length > 0)
				ValidateEnum(temp, type);
		}

		/// <summary>
		/// Validates the given expression to be a valid <see cref="bool"/>ean value.
		/// </summary>
		/// <param name="expression"></param>
		public static void ValidateBoolean(ExpressionInfo expression)
		{
			if (expression == null || !expression.IsConstant)
				return;

			var value = expression.EvalConst();
			if (value == null)
				return;

			var result = value.ToString();
			if (string.IsNullOrEmpty(result))
				return;

			// Only "True" or "False", in any case and with surrounding whitespace, pass; "1" or
			// "yes" are rejected.
			if (!bool.TryParse(result, out var ignore))
				throw new InvalidBooleanExpressionException(string.Format(Resources.edi, result));
		}

		/// <summary>
		/// Uses the default 0 to 160 inch range with no extra allowed values.
		/// </summary>
		public static Length Validate(Length value)
		{
			ValidateLength(value);
			return value;
		}

		/// <summary>
		/// The constraint ensures the boxed value matches typeof(T), so Enum.IsDefined gets a value
		/// of the right type; flag combinations not declared as a single member still fail.
		/// </summary>
		public static T Validate<T>(T value) where T : Enum
		{
			ValidateEnum(value, typeof(T));
			return value;
		}
	}
}
