/*
 * Three font styles valued by position: Normal 0 (the default), Italic 1, Oblique 2.
 */
namespace GrapeCity.DataVisualization.Chart {
	public enum FontStyle {
		Normal,
		Italic,
		Oblique
	}
}
