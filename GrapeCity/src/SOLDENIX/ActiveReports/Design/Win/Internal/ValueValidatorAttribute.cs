using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Value Validator Attribute Class.
	/// </summary>
	internal class ValueValidatorAttribute : System.Attribute
	{
		private readonly Func<object, bool> _validate;
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="validate">Validation function.</param>
		/// <exception cref="System.ArgumentNullException">Throws exception if parameter is null.</exception>
		public ValueValidatorAttribute(Func<object, bool> validate)
		{
			if (validate == null)
			{
				throw new System.ArgumentNullException(nameof(validate));
			}
			_validate = validate;
		}

		/// <summary>
		/// Validates the value with the validation function.
		/// </summary>
		/// <param name="value">Passed in value to validate function.</param>
		/// <returns>True if value is valid.</returns>
		public bool Validate(object value)
		{
			return _validate(value);
		}

		/// <summary>
		/// Creation of limits of integer value.
		/// </summary>
		/// <param name="min">Lower bound.</param>
		/// <param name="max">Upper bound.</param>
		/// <returns>Returns limit.</returns>
		public static ValueValidatorAttribute Int(int min, int max)
		{
			return new ValueValidatorAttribute(by => ValidateInt(by, min, max));
		}

		private static bool ValidateInt(object value, int min, int max)
		{
			// Fractional types and strings holding a dot are refused before conversion, so 2.0
			// fails instead of rounding to 2.
			if (value is float || value is double || value is decimal || (value is string && ((string)value).Contains(".")))
			{
				return false;
			}
			// A non-numeric string or an out-of-range number throws here instead of returning
			// false.
			var val = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			// Both bounds are inclusive: Int(1, 10) accepts 1 and 10.
			return val >= min && val <= max;
		}
	}
}
