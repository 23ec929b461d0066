/*
 * Report item program that also exposes evaluators for the no-rows text and the page name.
 */
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IProgramEvaluator<out T> : IReportItemProgram<T>, IProgram
	{
		EvalFunc<string> NoRows { get; }

		EvalFunc<string> PageName { get; }
	}
}
