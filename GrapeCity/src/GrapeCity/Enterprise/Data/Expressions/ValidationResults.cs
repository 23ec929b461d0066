/*
 * Collects validation errors, each pairing a message with a source span. A null or empty error
 * array means valid. Two results can be merged, so errors from separate checks accumulate in
 * left-then-right order.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions.Parser;

namespace GrapeCity.Enterprise.Data.Expressions
{
    [Serializable]
    public sealed class ValidationResults
    {
        /// <summary>
        /// Shared valid result whose error array stays null, so ErrorDetails returns null for it.
        /// </summary>
        internal static readonly ValidationResults Valid = new ValidationResults();
        private ErrorInformation[] _errors;

        private ValidationResults()
        {
        }

        public ValidationResults(string errorMessage, Span errorSpan) : this(new[]
        {
            new ErrorInformation(errorMessage, errorSpan),
        })
        {
        }

        public ValidationResults(ErrorInformation[] errors)
        {
            _errors = errors;
        }

        /// <summary>
        /// When only one side has errors, its array is reused rather than copied.
        /// </summary>
        public ValidationResults(ValidationResults resultsLeft, ValidationResults resultsRight)
        {
            if (resultsLeft.IsValid && resultsRight.IsValid)
            {
                return;
            }
            else if (resultsLeft.IsValid)
                _errors = resultsRight.ErrorDetails;
            else if (resultsRight.IsValid)
                _errors = resultsLeft.ErrorDetails;
            else
            {
                // Example: two left errors and one right error give three entries, with the left
                // ones at indices 0 and 1 and the right one at 2.
                _errors = new ErrorInformation[resultsLeft.ErrorDetails.Length + resultsRight.ErrorDetails.Length];
                var i = 0;
                foreach (var e in resultsLeft.ErrorDetails)
                {
                    _errors[i++] = e;
                }
                foreach (var e in resultsRight.ErrorDetails)
                {
                    _errors[i++] = e;
                }
            }
        }

        public bool IsValid
        {
            get { return (_errors == null) || (_errors.Length == 0); }
        }

        public ErrorInformation[] ErrorDetails
        {
            get { return _errors; }
        }

        [Serializable]
        public sealed class ErrorInformation
        {
            private string _errorMessage;
            private Span _errorSpan;

            public ErrorInformation(string message, Span span)
            {
                _errorMessage = message;
                _errorSpan = span;
            }

            public string ErrorMessage
            {
                get { return _errorMessage; }
            }

            public Span ErrorSpan
            {
                get { return _errorSpan; }
            }
        }
    }
}
