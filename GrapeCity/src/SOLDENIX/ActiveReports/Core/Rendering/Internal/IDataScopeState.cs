/*
 * Data scope that also evaluates expressions and reports whether its data produced no rows.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDataScopeState : IDataScopeInternal, IDataScope, IExpressionEvaluatorService
	{
		bool NoRows { get; }
	}
}
