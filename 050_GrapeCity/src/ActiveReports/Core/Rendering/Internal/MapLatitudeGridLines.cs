/*
 * Adds no behaviour of its own: the grid-line definition, expression evaluator and style factory
 * go unchanged to MapGridLinesBase, and this type only marks the lines as horizontal.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Class for map horizontal gridlines.
	/// </summary>
	internal sealed class MapLatitudeGridLines : MapGridLinesBase
	{
		public MapLatitudeGridLines(MapGridLines definition, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory) : base(definition, evaluator, styleFactory)
		{
		}
	}
}
