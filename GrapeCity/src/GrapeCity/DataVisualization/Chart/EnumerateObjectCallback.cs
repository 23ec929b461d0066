/*
 * Per-entry callback receiving a value of type T together with its string key.
 */
namespace GrapeCity.DataVisualization.Chart {
	public delegate void EnumerateObjectCallback<T>(T value, string key);
}
