/*
 * Ellipse annotation that adds a width, a height and an optional angle.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options {
	public interface IEllipseOverlayOption : IAnnotationOverlayOption {
		double width { get; set; }
		double height { get; set; }
        double? angle { get; set;}
	}
}
