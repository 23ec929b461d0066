/*
 * Clones format options: a new _FormatOption gets the source's option() value, and its type and
 * value are assigned directly with no nested cloning.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _FormatOptionCloneMarker : ICloneMaker<IFormatOption>
	{
		public static readonly _FormatOptionCloneMarker _formatOptionCloneMarker = new _FormatOptionCloneMarker();

		public IFormatOption _cloneOf(IFormatOption other)
		{
			var ret = new _FormatOption(null, false);
			ret._setOption(other.option());
			ret.type = other.type;
			ret.value = other.value;
			return ret;
		}
	}
}
