/*
 * Clones line style options into a new _LineStyleOption that gets the source's option() value.
 * Only the stroke colour is cloned through the colour clone maker; stroke opacity, width and dash
 * array are assigned directly.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineStyleOptionCloneMarker : ICloneMaker<ILineStyleOption>
	{
		public static readonly _LineStyleOptionCloneMarker _lineStyleOptionCloneMarker = new _LineStyleOptionCloneMarker();

		public ILineStyleOption _cloneOf(ILineStyleOption other)
		{
			var ret = new _LineStyleOption(null, false);
			ret._setOption(other.option());
			ret.strokeOpacity = other.strokeOpacity;
			ret.stroke = other.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke);
			ret.strokeWidth = other.strokeWidth;
			ret.strokeDasharray = other.strokeDasharray;
			return ret;
		}
	}
}
