/*
 * Looks up the designer's expression evaluator service once at construction, then evaluates or
 * validates expressions through it. A missing service, a null expression or a failed evaluation is
 * turned into a neutral result, such as null, an empty string, a default Length or false, rather
 * than passed on as an error; EvaluateAsLength catches only InvalidCastException.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using System;
using System.ComponentModel;
using System.Globalization;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using Expressions = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    ///<summary>
    /// Encapsulates creation and use of our implementation of IExpressionEvaluatorService.
    ///</summary>
    internal sealed class ExpressionEvaluator2
    {
        private readonly IExpressionEvaluatorService evaluator;
        /// <summary>
        /// Reads the service from the component's site, so the component must be sited; a missing
        /// service leaves the evaluator null.
        /// </summary>
        public ExpressionEvaluator2(IComponent component)
        {
            evaluator = component.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
            _ = this.evaluator;
        }
        public ExpressionEvaluator2(IServiceProvider serviceProvider)
        {
            evaluator = serviceProvider.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
            _ = this.evaluator;
        }
        public object Evaluate(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo exprInfo)
        {
            if (evaluator == null)
            {
                return null;
            }
            try
            {
                // Any exception thrown during evaluation is swallowed and reported as null.
                return evaluator.Evaluate(exprInfo);
            }
            catch (Exception)
            {
                return null;
            }
        }
        public string EvaluateAsString(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo exprInfo)
        {
            if (exprInfo == null)
                return string.Empty;
            try
            {
                // A null result, including one caused by a missing service or a failed evaluation,
                // converts to an empty string; values are formatted with the invariant culture, so
                // 1.5 becomes "1.5" regardless of locale.
                return Convert.ToString(Evaluate(exprInfo), CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
            }
            return string.Empty;
        }
        public PageReportModel.Length EvaluateAsLength(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo exprInfo)
        {
            if (exprInfo == null)
                return new PageReportModel.Length();
            try
            {
                // The evaluated text is parsed as a Length; only an InvalidCastException falls
                // back to a default Length.
                return new PageReportModel.Length(EvaluateAsString(exprInfo));
            }
            catch (InvalidCastException)
            {
            }
            return new PageReportModel.Length();
        }
        public bool IsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo exprInfo)
        {
            if (exprInfo == null)
            {
                return false;
            }
            if (evaluator == null)
            {
                return false;
            }
            // Validity is decided entirely by the service; a null expression or a missing service
            // is reported as invalid.
            return evaluator.IsValid(exprInfo);
        }
    }
}
