using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using GrapeCity.ActiveReports.PageReportModel;
using System.Globalization;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Evaluates report expressions at design time through IExpressionEvaluatorService. Evaluation
    /// failures come back as null, empty or default values rather than exceptions.
    /// </summary>
    internal sealed class ExpressionEvaluatorHelper
    {
        private readonly IExpressionEvaluatorService evaluator;

        public ExpressionEvaluatorHelper(IComponent component)
        {
            // Requires a sited component. The evaluator stays null when the site does not provide
            // the service.
            evaluator = component.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
        }

        /// <summary>
        /// Create a new instance of the ExpressionEvaluatorHelper class that takes the expression evaluator from the specified service provider
        /// </summary>
        public ExpressionEvaluatorHelper(System.IServiceProvider serviceProvider)
        {
            evaluator = serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
        }

        /// <summary>
        /// Evaluates an expression and returns the result.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <returns>The evaluated expression.</returns>
        public object Evaluate(ExpressionInfo expression)
        {
            // A missing service gives the same null result as a failed or null evaluation.
            if (evaluator == null)
            {
                return null;
            }

            try
            {
                // Every exception from the evaluator is swallowed, so callers cannot tell a
                // failure from a null result.
                return evaluator.Evaluate(expression);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Evaluate an expression and return the result as a string.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <returns>The string</returns>
        public string EvaluateAsString(ExpressionInfo expression)
        {
            if (expression == null)
            {
                return string.Empty;
            }

            try
            {
                object result = Evaluate(expression);

                // A VariantError result gives null, unlike the empty string for a null expression.
                // Invariant culture keeps a value such as 1.5 as "1.5" whatever the current
                // culture.
                return result is VariantError 
                    ? null 
                    : System.Convert.ToString(result, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Evaluates an expression and returns it as a <see cref="Length"/>.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <returns>The length</returns>
        public Length EvaluateAsLength(ExpressionInfo expression)
        {
            if (expression == null)
            {
                return new Length();
            }

            try
            {
                // The length is built from the evaluated text, so a null text from an error result
                // is passed on to Length. Only InvalidCastException falls back to the default
                // Length.
                return new Length(EvaluateAsString(expression));
            }
            catch (InvalidCastException)
            {
            }

            return new Length();
        }

        /// <summary>
        /// Determines if an expression is valid.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <returns>true if the expression is valid, otherwise false</returns>
        public bool IsValid(ExpressionInfo expression)
        {
            // A null expression or a missing evaluator is reported as invalid, not as an error.
            if (expression == null)
            {
                return false;
            }

            if (evaluator == null)
            {
                return false;
            }

            return evaluator.IsValid(expression);
        }
    }
}
