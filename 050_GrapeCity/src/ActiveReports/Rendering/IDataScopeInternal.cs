using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Completes the dataset scope definition by the data context and expression evaluation.
    /// </summary>
    public interface IDataScopeInternal : IDataScope, IExpressionEvaluatorService
    {
        /// <summary>
        /// Gets the definition of the dataset scope attached to this item.
        /// </summary>
        DataTree<object>.Scope Scope { get; }
        /// <summary>
        /// Gets the data context of this item.
        /// </summary>
        Content DataContent { get; }

        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        /// <param name="index">
        /// The index of the field.
        /// </param>
        /// <returns>
        /// The value of the field.
        /// </returns>
        object GetFieldValue(int index);
        /// <summary>
        /// Gets the evaluation context of this item. Scope, DataContent and GetFieldValue give the
        /// data itself. This property gives the context, while evaluation comes from the inherited
        /// IExpressionEvaluatorService.
        /// </summary>
        IEvaluationContext EvaluationContext { get; }

        /// <summary>
        /// Gets the data region by name.
        /// </summary>
        /// <param name="name">
        /// The name of the region.
        /// </param>
        /// <returns>
        /// The <see cref="IDataScopeInternal"/> interface that represents the data source.
        /// </returns>
        IDataScopeInternal GetRegion(string name);
    }
}
