/*
 * Render engine element for a rectangle. Its bounds are get-only, while fill, stroke, opacities,
 * dash pattern and stroke scaling are settable, and the nullable ones may stay unset.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangleRenderEngineElement : IRenderEngineElement
	{
		double left { get; }
		double top { get; }
		double width { get; }
		double height { get; }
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
