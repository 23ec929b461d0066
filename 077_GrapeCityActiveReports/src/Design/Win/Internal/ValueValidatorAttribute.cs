/*
 * Attaches a predicate that MappedExpressionConverter runs on evaluated constant values; a null
 * predicate is rejected.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ValueValidatorAttribute : Attribute
	{
		private readonly Func<object, bool> _validate;

		public ValueValidatorAttribute(Func<object, bool> validate)
		{
			if (validate == null)
			{
				throw new ArgumentNullException(nameof(validate));
			}
			_validate = validate;
		}

		public bool Validate(object value)
		{
			return _validate(value);
		}

		public static ValueValidatorAttribute Int(int min, int max)
		{
			return new ValueValidatorAttribute(value => ValidateInt(value, min, max));
		}

		private static bool ValidateInt(object value, int min, int max)
		{
			// Int(1, 10) accepts 5 or "5" but rejects 11, 5.0 and "5.5". Floating types and
			// strings containing a dot fail before conversion, and the bounds are inclusive.
			if (value is float || value is double || value is decimal || (value is string && ((string)value).Contains(".")))
			{
				return false;
			}

			var i = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
			return i >= min && i <= max;
		}
	}
}
