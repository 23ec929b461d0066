using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Base validator for checking properties of object
	/// </summary>
	/// <typeparam name="T">Class of validated objects</typeparam>
	public class ValidatorBase<T> where T : class
	{
		/// <summary>
		/// Validate and throw exception if object is not valid
		/// </summary>
		/// <param name="obj">Checked object</param>
		public void ValidateAndTrow(T obj)
		{
			// Stops at the first failing rule, in the order the rules were registered through
			// RuleFor and the rule methods; later rules are not run.
			foreach (var item in _validators)
				item.ValidateAndTrow(obj);
		}

		/// <summary>
		/// Validate object
		/// </summary>
		/// <param name="obj">Checked object</param>
		/// <returns><see cref="Tuple{bool, string}"/> - where 1st param - result of validating<br/>and 2nd param - error message (if validating fails)</returns>
		public IEnumerable<Tuple<bool, string>> Validate(T obj)
		{
			// Lazy iterator: no rule runs until the caller enumerates, and each enumeration reads
			// the property again and reruns every rule. Passing rules yield (true, null), so the
			// result holds one entry per rule, not only failures.
			foreach (var item in _validators)
				foreach (var result in item.Validate(obj))
					yield return result;
		}

		#region Configurers

		/// <summary>
		/// Get validator for defined property
		/// </summary>
		/// <typeparam name="TProperty"><see cref="Type"/> of property for validation</typeparam>
		/// <param name="getProperty">Getter of property for validation</param>
		/// <returns>new <see cref="Validator{TProperty}"/></returns>
		protected Validator<TProperty> RuleFor<TProperty>(Func<T, TProperty> getProperty)
		{
			// The validator is kept in the list before it is returned, so rules chained onto it
			// afterwards still take part in validation.
			Validator<TProperty> item = new Validator<TProperty>(getProperty);
			_validators.Add(item);
			return item;
		}
		#endregion

		#region Implementation

		/// <summary>
		/// Shared by all instances of this derived class; RuleFor is expected to be called from the
		/// constructor, once per property rule set.
		/// </summary>
		private readonly List<IValidator> _validators = new List<IValidator>();

		private interface IValidator
		{
			IEnumerable<Tuple<bool, string>> Validate(T obj);
			void ValidateAndTrow(T obj);
		}

		protected class Validator<TProperty> : IValidator
		{
			private readonly Func<T, TProperty> _getProperty;
			private readonly List<Func<TProperty, Tuple<bool, string>>> _rules = new List<Func<TProperty, Tuple<bool, string>>>();

			public Validator(Func<T, TProperty> getProperty)
			{
				_getProperty = getProperty;
			}

			public IEnumerable<Tuple<bool, string>> Validate(T obj)
			{
				// The getter runs when enumeration starts, once per Validate call, so all rules of
				// this property see the same value.
				TProperty value = _getProperty(obj);
				foreach (Func<TProperty, Tuple<bool, string>> item in _rules)
					yield return item(value);
			}

			public void ValidateAndTrow(T obj)
			{
				foreach (Tuple<bool, string> tuple in Validate(obj))
				{
					bool isOk = tuple.Item1;
					string errorMessage = tuple.Item2;

					if (!isOk)
						throw new ValidationException(errorMessage);
				}
			}
			#region Rules

			/// <summary>
			/// Add rule for non empty of property
			/// </summary>
			/// <param name="errorMessage">Message of error - if value is empty</param>
			/// <returns>Current instance of <see cref="Validator{TProperty}"/></returns>
			public Validator<TProperty> NotEmpty(string errorMessage = null)
			{
				// The message is captured now; when it is null, the default text is chosen later,
				// at validation time.
				_rules.Add((obj) => NotEmpty(obj, errorMessage));
				return this;
			}

			/// <summary>
			/// Add rule for greater compare to minValue
			/// </summary>
			/// <param name="minValue">Min value for compare</param>
			/// <param name="errorMessage">Message of error - if value is not greater than minValue</param>
			/// <returns>Current instance of <see cref="Validator{TProperty}"/></returns>
			public Validator<TProperty> GreaterThan(double minValue, string errorMessage = null)
			{
				// The bound is a double for every property type; for strings the comparison is on
				// Length, so GreaterThan(0) means "at least one character".
				_rules.Add((obj) => GreaterThan(obj, minValue, errorMessage, allowEqual: false));
				return this;
			}

			/// <summary>
			/// Add rule for greater compare to minValue <para/>
			/// Supports only numeric system and <see cref="string"/>
			/// </summary>
			/// <param name="minValue">Min value for compare</param>
			/// <param name="errorMessage">Message of error - if value is less than minValue</param>
			/// <returns>Current instance of <see cref="Validator{TProperty}"/></returns>
			public Validator<TProperty> GreaterThanOrEqualTo(double minValue, string errorMessage = null)
			{
				_rules.Add((obj) => GreaterThan(obj, minValue, errorMessage, allowEqual: true));
				return this;
			}

			/// <summary>
			/// Add rule for less compare to maxValue <para/>
			/// Supports only numeric system and <see cref="string"/>
			/// </summary>
			/// <param name="maxValue">Max value for compare</param>
			/// <param name="errorMessage">Message of error - if value is greater than maxValue</param>
			/// <returns>Current instance of <see cref="Validator{TProperty}"/></returns>
			public Validator<TProperty> LessThanOrEqualTo(double maxValue, string errorMessage = null)
			{
				_rules.Add((obj) => LessThan(obj, maxValue, errorMessage, allowEqual: true));
				return this;
			}

			/// <summary>
			/// Add custom rule
			/// </summary>
			/// <param name="validate">Condition for checking</param>
			/// <param name="errorMessage">Message of error - if condition fails</param>
			/// <returns>Current instance of <see cref="Validator{TProperty}"/></returns>
			public Validator<TProperty> Must(Func<TProperty, bool> validate, string errorMessage)
			{
				// Unlike the other rules, a null message stays null in the failure result, because
				// Must has no default text.
				_rules.Add((obj) => Result(validate(obj)));

				return this;

				Tuple<bool, string> Result(bool isOk)
				{
					if (!isOk)
						return new Tuple<bool, string>(false, errorMessage);

					return new Tuple<bool, string>(true, null);
				}
			}

			/// <summary>
			/// Add rule for checking on maximal length of a string property
			/// </summary>
			/// <param name="maxLength">Max length of a string property</param>
			/// <param name="errorMessage">Message of error - if length is more than <see cref="maxLength"/></param>
			/// <returns>Current instance of <see cref="Validator{TProperty}"/></returns>
			public Validator<TProperty> MaxLength(int maxLength, string errorMessage = null)
			{
				// The minimum is fixed at 0, so only the maximum can fail. A non-string property
				// throws ArgumentException when validated, not when the rule is added.
				_rules.Add((obj) => Length(obj, 0, maxLength, errorMessage));
				return this;
			}

			#endregion

			#region Implementation

			private static Tuple<bool, string> NotEmpty(TProperty value, string errorMessage = null)
			{
				Tuple<bool, string> Result(bool isOk)
				{
					if (!isOk)
						return new Tuple<bool, string>(false, errorMessage ?? "Value cannot be empty");

					return new Tuple<bool, string>(true, null);
				}

				// A string counts as empty when it is null or has zero length; whitespace passes.
				// Any other type fails only on null, so a value type such as 0 always passes.
				if (value is string strValue)
					return Result(!string.IsNullOrEmpty(strValue));

				return Result(value != null);
			}

			private static Tuple<bool, string> Length(TProperty value, int minLength, int maxLength, string errorMessage = null)
			{
				Tuple<bool, string> Result(bool minOk, bool maxOk)
				{
					if (!(minOk && maxOk))
						return new Tuple<bool, string>(false, errorMessage
							?? (!minOk
								? $"The length of value must be at least {minLength} characters"
								: $"The length of value must be less than {maxLength} characters"));

					return new Tuple<bool, string>(true, null);
				}

				// A null string also lands here, since the pattern does not match null.
				if (!(value is string strValue))
					throw new ArgumentException("Value is not a string");

				return Result(strValue.Length >= minLength, strValue.Length <= maxLength);
			}

			private static Tuple<bool, string> GreaterThan(TProperty value, double minValue, string errorMessage, bool allowEqual)
			{
				Tuple<bool, string> Result(bool isOk)
				{
					if (!isOk)
						return new Tuple<bool, string>(false, errorMessage
							?? (allowEqual
								? $"Value must be greater than or equal to {minValue}"
								: $"Value must be greater than {minValue}"));
					return new Tuple<bool, string>(true, null);
				}

				// Each numeric type is compared against the double bound after a widening
				// conversion; ulong and decimal instead convert the bound, so a negative or
				// fractional bound is converted to the property type before the comparison.
				switch (value)
				{
					case sbyte number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case byte number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case short number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case ushort number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case int number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case uint number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case long number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case ulong number:
						return Result(allowEqual ? number >= (ulong)minValue : number > (ulong)minValue);
					case float number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case double number:
						return Result(allowEqual ? number >= minValue : number > minValue);
					case decimal number:
						return Result(allowEqual ? number >= (decimal)minValue : number > (decimal)minValue);
					case string number:
						return Result(allowEqual ? number.Length >= minValue : number.Length > minValue);
					default:
						// A null value reaches this branch and the call to GetType throws
						// NullReferenceException instead of ArgumentException.
						throw new ArgumentException($"Value type: {value.GetType().Name} is not supported for GreaterThan");
				}
			}

			private static Tuple<bool, string> LessThan(TProperty value, double maxValue, string errorMessage, bool allowEqual)
			{
				Tuple<bool, string> Result(bool isOk)
				{
					if (!isOk)
						return new Tuple<bool, string>(false, errorMessage
							?? (allowEqual
								? $"Value must be less than or equal to {maxValue}"
								: $"Value must be less than {maxValue}"));
					return new Tuple<bool, string>(true, null);
				}

				// Mirrors GreaterThan type for type, including Length for strings and the
				// conversion of the bound for ulong and decimal.
				switch (value)
				{
					case sbyte number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case byte number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case short number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case ushort number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case int number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case uint number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case long number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case ulong number:
						return Result(allowEqual ? number <= (ulong)maxValue : number < (ulong)maxValue);
					case float number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case double number:
						return Result(allowEqual ? number <= maxValue : number < maxValue);
					case decimal number:
						return Result(allowEqual ? number <= (decimal)maxValue : number < (decimal)maxValue);
					case string number:
						return Result(allowEqual ? number.Length <= maxValue : number.Length < maxValue);
					default:
						throw new ArgumentException($"Value type: {value.GetType().Name} is not supported for GreaterThan");
				}
			}
			#endregion
		}

		#endregion
	}

	/// <summary>
	/// Validation error
	/// </summary>
	[Serializable]
	public class ValidationException : Exception
	{
		/// <summary>
		/// Constructor for <see cref="ValidationException"/>
		/// </summary>
		/// <param name="message">Message with information about error</param>
		public ValidationException(string message) :
			base(message)
		{ }

		/// <summary>
		/// Constructor for <see cref="ValidationException"/>
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ValidationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
