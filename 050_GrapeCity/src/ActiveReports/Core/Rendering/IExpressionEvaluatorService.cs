using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation.ExecutionEngine;
using Environment = GrapeCity.ActiveReports.Rdl.Evaluation.Environment;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    /// <summary>
    /// Provides externally visible methods of the expression evaluation services.
    /// </summary>
    public interface IExpressionEvaluatorService
    {

        /// <summary>
        /// Evaluates an expression using the specific <see cref="IEvaluationContext"/>.
        /// </summary>
        /// <param name="expression">The specified expression.</param>
        object Evaluate(ExpressionInfo expression);

        /// <summary>
        /// Determines whether an expression is valid.
        /// </summary>
        /// <param name="expression">The specified expression.</param>
        bool IsValid(ExpressionInfo expression);
    }
}
