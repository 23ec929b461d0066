/*
 * Annotation overlay settings: label text, style, placement, position, an offset string and a
 * point path.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public interface IAnnotationOverlayOption : IOverlayOption
	{
		string offset { get; set; }
		IOverlayStyleOption style { get; set; }
		string label { get; set; }
		Placement placement { get; set; }
		AnnotationPosition position { get; set; }

        string pointPath { get; set; }
	}
}
