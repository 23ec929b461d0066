/*
 * Turns a report style definition into a rendered style: the context first builds a style program
 * for the data scope, then creates the style from it.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class StyleExtensions2
	{
		public static IStyle GetStyle(this IReportRenderingContext context, Style style, IDataScopeInternal dataScope)
		{
			StyleProgram program = context.GetProgram(style, dataScope, null);
			// The same data scope goes to both calls, so the program and the style are evaluated
			// against one scope.
			return context.CreateStyle(program, dataScope);
		}
	}
}
