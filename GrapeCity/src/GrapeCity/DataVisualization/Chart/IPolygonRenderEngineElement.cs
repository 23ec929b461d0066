/*
 * Render engine element for a polygon whose vertices are kept as separate x and y lists. The fill
 * and stroke settings are nullable or reference-typed, so each can be left unset.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolygonRenderEngineElement : IRenderEngineElement
	{
		List<double> xs { get; }
		List<double> ys { get; }
		double? fillOpacity { get; set;
		}
		IColor fill { get; set; }
		double? strokeOpacity { get; set; }
		IColor stroke { get; set; }
		double? strokeWidth { get; set; }
		string strokeDasharray { get; set; }
		bool? scalingStroke { get; set; }
	}
}
