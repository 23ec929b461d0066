/*
 * Turns a model style into a rendered style for a data scope. It asks the rendering context for
 * the style's program in that scope, then creates the style from that program in the same scope.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class ReportStyleExtensions
	{
		public static GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle GetStyle(this GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext renderingContext, GrapeCity.ActiveReports.PageReportModel.Style style, GrapeCity.ActiveReports.Rendering.IDataScopeInternal scope)
		{
			var program = renderingContext.GetProgram(style, scope, null);
			return renderingContext.CreateStyle(program, scope);
		}
	}
}
