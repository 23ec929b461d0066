/*
 * Four color kinds: LinearGradient 0, RadialGradient 1, CssColor 2, Pattern 3.
 */
namespace GrapeCity.DataVisualization.Chart {
	public enum ColorType {
		LinearGradient = 0,
		RadialGradient,
		CssColor,
		Pattern
	}
}
