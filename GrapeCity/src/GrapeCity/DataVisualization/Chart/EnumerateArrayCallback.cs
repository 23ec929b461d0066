/*
 * Per-element callback receiving a value of type T together with its int index.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate void EnumerateArrayCallback<T>(T value, int index);
}
