/*
 * Adds no behaviour of its own: the grid-line definition, expression evaluator and style factory
 * go unchanged to MapGridLinesBase, and this type only marks the lines as vertical.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Class for map vertical gridlines.
	/// </summary>
	internal sealed class MapLongitudeGridLines : MapGridLinesBase
	{
		public MapLongitudeGridLines(MapGridLines definition, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory) : base(definition, evaluator, styleFactory)
		{
		}
	}
}
