using System;
using GrapeCity.ActiveReports.Rdl.Ast;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Rdl.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using Environment = GrapeCity.ActiveReports.Rdl.Evaluation.Environment;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    /// <summary>
    /// Provides externally visible methods of the expression evaluation context.
    /// </summary>
    public interface IEvaluationContext :
        IExpressionContext,
        IDynamicObject
    {

        /// <summary>
        /// Creates a new expression evaluation context based on the parent evaluation context with a specific rendering context.
        /// </summary>
        /// <param name="renderingContext">The specified rendering context.</param>
        IEvaluationContext Fork(RenderingContext renderingContext);
    }
}
