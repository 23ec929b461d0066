/*
 * Provides a small rule-based validator: a derived class calls RuleFor with a property selector,
 * then chains rules such as NotEmpty or MaxLength onto the returned Validator. Each rule maps the
 * selected property value to a pass flag and a message. Validate yields every rule's result across
 * all validators in registration order, while ValidateAndTrow stops at the first failing rule by
 * throwing ValidationException with its message.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// Simple library for basic validation.
    /// For complex cases use libraries FluentValidation or System.ComponentModel.DataAnnotations.
    public partial class ValidatorBase<T> where T : class
    {
        /// <summary>
        /// Validators in the order RuleFor created them; both public methods walk this list in that
        /// order.
        /// </summary>
        private readonly List<IValidator> _validators = new List<IValidator>();

        public void ValidateAndTrow(T obj)
        {
            foreach (var validation in _validators)
                validation.ValidateAndTrow(obj);
        }
        /// <summary>
        /// Results are produced lazily, so rules run only as the caller enumerates, and passing
        /// rules also yield a (true, null) entry.
        /// </summary>
        public IEnumerable<Tuple<bool, string>> Validate(T obj)
        {
            foreach (var validate in _validators)
                foreach (var result in validate.Validate(obj))
                    yield return result;
        }

        /// <summary>
        /// The returned validator is already registered, so rules chained onto it later still take
        /// part in validation.
        /// </summary>
        protected Validator<TProperty> RuleFor<TProperty>(Func<T, TProperty> getProperty)
        {
            var res = new Validator<TProperty>(getProperty);
            _validators.Add(res);
            return res;
        }

        protected partial class Validator<TProperty>: IValidator
        {
            private readonly Func<T, TProperty> _getProperty;

            private readonly List<Func<TProperty, Tuple<bool, string>>> _rules = new List<Func<TProperty, Tuple<bool, string>>>();

            public Validator(Func<T, TProperty> getProperty)
            {
                _getProperty = getProperty;
            }

            /// <summary>
            /// The property selector is called again for each rule rather than once per object.
            /// </summary>
            public IEnumerable<Tuple<bool, string>> Validate(T obj)
            {
                foreach (var rule in _rules)
                {
                    var res = rule(_getProperty(obj));
                    yield return res;
                }
            }

            /// <summary>
            /// Because Validate is lazy, rules after the first failure are never run.
            /// </summary>
            public void ValidateAndTrow(T obj)
            {
                foreach (var t in Validate(obj))
                {
                    var res = t.Item1;
                    if (!res)
                        throw new ValidationException(t.Item2);
                }
            }

            public Validator<TProperty> NotEmpty(string errorMessage = null)
            {
                _rules.Add(a => NotEmpty(a, errorMessage));
                return this;
            }
            static Tuple<bool, string> NotEmpty(TProperty a, string errorMessage = null)
            {
                Tuple<bool, string> Result(bool result)
                {
                    return result
                               ? new Tuple<bool, string>(true, null)
                               : new Tuple<bool, string>(false, errorMessage ?? $@"Value cannot be empty");
                }

                // Strings must be non-null and non-empty; any other value only needs to be
                // non-null, so a value type such as int 0 always passes.
                if (a is string @string)
                    return Result(!string.IsNullOrEmpty(@string));

                return Result(a != null);
            }

            public Validator<TProperty> GreaterThan(double minValue, string errorMessage = null)
            {
                _rules.Add(a => GreaterThan(a, minValue, errorMessage));
                return this;
            }
            public Validator<TProperty> GreaterThanOrEqualTo(double minValue, string errorMessage = null)
            {
                _rules.Add(a => GreaterThan(a, minValue, errorMessage, true));
                return this;
            }
            public Validator<TProperty> LessThanOrEqualTo(double maxValue, string errorMessage = null)
            {
                _rules.Add(a => LessThan(a, maxValue, errorMessage, true));
                return this;
            }
            /// <summary>
            /// The caller's predicate decides the pass flag; errorMessage is returned unchanged on
            /// failure, with no default text.
            /// </summary>
            public Validator<TProperty> Must(Func<TProperty, bool> validate, string errorMessage)
            {
                _rules.Add(a =>
                {
                    Tuple<bool, string> Result(bool result)
                    {
                        return result ? new Tuple<bool, string>(true, null) : new Tuple<bool, string>(false, errorMessage);
                    }
                    return Result(validate(a));
                });
                return this;
            }

            public Validator<TProperty> MaxLength(int maxLength, string errorMessage = null)
            {
                // The minimum is 0, so only the upper bound can fail; for "abcde" with maxLength 4
                // the rule fails.
                _rules.Add(a => Length(a, 0, maxLength, errorMessage));
                return this;
            }

            private static Tuple<bool, string> Length(TProperty a, int minLength, int maxLength, string errorMessage = null)
            {
                // When both bounds fail, the minimum-length message is chosen because result0 is
                // checked first.
                Tuple<bool, string> Result(bool result0, bool result)
                {
                    return result0 && result
                               ? new Tuple<bool, string>(true, null)
                               : new Tuple<bool, string>(false,
                                                         errorMessage ??
                                                         (!result0
                                                              ? $@"The length of value must be at least {minLength} characters"
                                                              : $@"The length of value must be less than {maxLength} characters"));
                }

                // A null value holds no characters, so it passes; a non-string value throws.
                var strA = a as string;
                if (a == null)
                    return Result(minLength <= 0, true);
                if (strA == null)
                    throw new ArgumentException("Value is not a string");
                // Both bounds are inclusive: with minLength 2 and maxLength 4, lengths 2 through 4
                // pass.
                return Result(strA.Length >= minLength, strA.Length <= maxLength);
            }
        }

        /// <summary>
        /// Lets the base class hold validators of different property types in one list.
        /// </summary>
        private interface IValidator
        {
            IEnumerable<Tuple<bool, string>> Validate(T obj);
            void ValidateAndTrow(T obj);
        }
    }

    /// <summary>
    /// Thrown by ValidateAndTrow with the failing rule's message; the protected constructor
    /// supports serialization.
    /// </summary>
    [Serializable]
    public class ValidationException: Exception
    {
        public ValidationException(string message) : base(message)
        {
        }

        protected ValidationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
