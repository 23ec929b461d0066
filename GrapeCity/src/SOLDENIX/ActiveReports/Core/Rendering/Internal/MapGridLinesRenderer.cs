/*
 * Passes a grid line definition, an expression evaluator and a style factory straight to
 * MapGridLinesBase and adds no behavior of its own.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class MapGridLinesRenderer : MapGridLinesBase
	{
		public MapGridLinesRenderer(GrapeCity.ActiveReports.PageReportModel.MapGridLines gridLines, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator, GrapeCity.ActiveReports.Rendering.Components.Map.IStyleFactory styleFactory) : base(gridLines, evaluator, styleFactory)
		{
		}
	}
}
