using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Used to create the <see cref="IStyle"/> interface for style programs.
    /// </summary>
    public interface IStyleEvaluatorFactory
    {
        /// <summary>
        /// Creates the <see cref="IStyle"/> interface for the style program.
        /// </summary>
        /// <param name="style">The report definition style.</param>
        /// <param name="expressionEvaluatorService">The evaluator service to compute style values.</param>
        /// <returns>The style evaluator.</returns>
        IStyle CreateStyleEvaluator(Style style, IExpressionEvaluatorService expressionEvaluatorService);
    }
}
